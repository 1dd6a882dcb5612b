using System;
using System.Collections.ObjectModel;

namespace Community_Editor
{
    public static class Utils
    {
        /// <summary>
        /// Hex text without separators, as SubToString writes it. "" (a null Hidden) gives null.
        /// </summary>
        public static byte[] StringToByteArray(string hex) => hex == "" ? null : Convert.FromHexString(hex);

        /// <summary>
        /// The name that a Windows-store container folder or file has for these 16 bytes: the GUID
        /// in upper case hex with no dashes.
        /// </summary>
        public static string GetGuid(byte[] id) => new Guid(id).ToString("N").ToUpperInvariant();

        /// <summary>
        /// Position of the first item that matches, or -1 when none does.
        /// </summary>
        public static int FindIndex<T>(this ObservableCollection<T> list, Predicate<T> match)
        {
            for (int i = 0; i < list.Count; i++)
                if (match(list[i])) return i;
            return -1;
        }
    }
}
