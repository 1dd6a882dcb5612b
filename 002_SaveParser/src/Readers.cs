using System.IO;
using System.Text;
namespace SaveParser
{
	public static class Readers
	{
		// Length-prefixed text: 0 is "", a positive length is single-byte text, a negative one UTF-16; both end in NUL.
		public static string ReadLengthPrefixedString(this BinaryReader reader)
		{
			int length = reader.ReadInt32();
			if (length == 0) {
				return "";
			}
			byte[] bytes = length > 0 ? reader.ReadBytes(length) : reader.ReadBytes(-length * 2);
			if (bytes.Length != (length > 0 ? length : -length * 2)) {
				throw new EndOfStreamException();
			}
			return length > 0 ? Encoding.Latin1.GetString(bytes, 0, length - 1) : Encoding.Unicode.GetString(bytes, 0, bytes.Length - 2);
		}
	}
}
