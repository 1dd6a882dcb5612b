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
			int size = length > 0 ? length : -length * 2;
			byte[] bytes = reader.ReadBytes(size);
			if (bytes.Length != size) {
				throw new EndOfStreamException();
			}
			return length > 0 ? Encoding.Latin1.GetString(bytes, 0, length - 1) : Encoding.Unicode.GetString(bytes, 0, bytes.Length - 2);
		}

		// The inverse: 0 for "" and null, ASCII text with a positive length, any other text UTF-16 with a negative one.
		public static void WriteLengthPrefixedString(this BinaryWriter writer, string text)
		{
			if (string.IsNullOrEmpty(text)) {
				writer.Write(0);
				return;
			}
			bool ascii = Ascii.IsValid(text);
			writer.Write(ascii ? text.Length + 1 : -(text.Length + 1));
			writer.Write(ascii ? Encoding.ASCII.GetBytes(text + "\0") : Encoding.Unicode.GetBytes(text + "\0"));
		}
	}
}
