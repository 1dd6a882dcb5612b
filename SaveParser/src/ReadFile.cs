/*
 * Loads a save whose 613-byte header stores the LZ4-compressed payload length at offset 605 and
 * the decoded length at 609, decompresses that payload and parses it into a single root
 * StructItem. BuildFile does the reverse: it serializes that root, compresses it and reuses the
 * first 601 header bytes of the loaded file. Any failure while loading sets err and leaves Bytes
 * null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using K4os.Compression.LZ4;
namespace SaveParser
{
	public class ReadFile
	{
		public ObservableCollection<CoreItem> TheSubs { get; set; }
		public ObservableCollection<SaveObject> TheStats { get; set; }
		public byte[] fileBytes;
		public byte[] Bytes;
		public bool err;
		public ReadFile(string fileName)
		{
			fileBytes = File.ReadAllBytes(fileName);
			if (fileBytes.Length < 613)
			{
				err = true;
				Bytes = null;
				return;
			}
			int compressedLength = BitConverter.ToInt32(fileBytes, 605);
			int decodedLength = BitConverter.ToInt32(fileBytes, 609);
			// The compressed block must fit after the header, so a 1000-byte file allows at most
			// 387 bytes.
			if (compressedLength < 0 || compressedLength > fileBytes.Length - 613 || decodedLength < 0)
			{
				err = true;
				Bytes = null;
				return;
			}
			try
			{
				Bytes = new byte[decodedLength];
				// Decode returns how many bytes it wrote, and any count other than the announced
				// size is treated as corrupt.
				if (LZ4Codec.Decode(fileBytes, 613, compressedLength, Bytes, 0, decodedLength) != decodedLength)
					throw new InvalidDataException();
			}
			catch
			{
				err = true;
				Bytes = null;
				return;
			}

			TheSubs = new ObservableCollection<CoreItem>();
			TheStats = new ObservableCollection<SaveObject>();
			using (MemoryStream ms = new MemoryStream(Bytes))
			{
				using (BinaryReader br = new BinaryReader(ms))
				{
					TheSubs.Add(new StructItem(0, br, Bytes.Length, "Core Data"));
				}
			}
		}

		/// <summary>
		/// This needs a successful load, because TheSubs is created only after decoding succeeds.
		/// The four zero bytes follow the serialized root inside the compressed payload.
		/// </summary>
		public void BuildFile(string fileName)
		{
			List<byte> thebytes = new List<byte>();

			thebytes.AddRange(Rebuilders.StructOutput(TheSubs[0]));
			thebytes.AddRange(new byte[4]);

			byte[] payload = thebytes.ToArray();
			byte[] outputArray = new byte[LZ4Codec.MaximumOutputSize(payload.Length)];
			int compressedLength = LZ4Codec.Encode(payload, 0, payload.Length, outputArray, 0, outputArray.Length, LZ4Level.L00_FAST);

			byte[] fileData = new byte[compressedLength + 613];
			Buffer.BlockCopy(fileBytes, 0, fileData, 0, 601);
			Buffer.BlockCopy(BitConverter.GetBytes(3), 0, fileData, 601, 4);
			Buffer.BlockCopy(BitConverter.GetBytes(compressedLength), 0, fileData, 605, 4);
			Buffer.BlockCopy(BitConverter.GetBytes(payload.Length), 0, fileData, 609, 4);
			Buffer.BlockCopy(outputArray, 0, fileData, 613, compressedLength);

			File.WriteAllBytes(fileName, fileData);
		}
	}
}
