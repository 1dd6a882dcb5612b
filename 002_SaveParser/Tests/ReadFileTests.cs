using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using K4os.Compression.LZ4;
using SaveParser;
using Xunit;

public class ReadFileTests
{
	static byte[] Str(string s) => BitConverter.GetBytes(s.Length + 1).Concat(Encoding.ASCII.GetBytes(s + "\0")).ToArray();

	static string SaveFile(byte[] payload)
	{
		byte[] block = new byte[LZ4Codec.MaximumOutputSize(payload.Length)];
		int c = LZ4Codec.Encode(payload, 0, payload.Length, block, 0, block.Length);
		var file = new List<byte>(new byte[601]);
		file.AddRange(BitConverter.GetBytes(3));
		file.AddRange(BitConverter.GetBytes(c));
		file.AddRange(BitConverter.GetBytes(payload.Length));
		file.AddRange(block.Take(c));
		string path = Path.GetTempFileName();
		File.WriteAllBytes(path, file.ToArray());
		return path;
	}

	[Fact]
	public void ReadsIntPropertyAndTerminator()
	{
		var payload = new List<byte>();
		payload.AddRange(Str("BuildIdLastSaved"));
		payload.AddRange(Str("IntProperty"));
		payload.AddRange(BitConverter.GetBytes(4L));
		payload.Add(0);
		payload.AddRange(BitConverter.GetBytes(390333));
		payload.AddRange(Str("None"));
		payload.AddRange(new byte[4]);

		var save = new ReadFile(SaveFile(payload.ToArray()));

		Assert.False(save.err);
		var stats = save.TheSubs[0].TheStats;
		Assert.Equal(new[] { "BuildIdLastSaved", "None" }, stats.Select(s => s.PropertyName));
		Assert.Equal("390333", stats[0].Value);
		Assert.Equal("Terminator", stats[1].PropertyType);
	}
}
