/*
 * Builds save files by hand and checks ReadFile and BuildFile against them. B and T assemble
 * little-endian property tags into Payload, and SaveFile compresses it with LZ4 behind the header
 * ReadFile expects. The facts check the parsed tree, a byte-for-byte rebuild, edits that survive a
 * rebuild, and three damaged files that must set err. Read fails a test on any Debug.Report
 * message, so a parse that reports a problem and carries on still fails.
 */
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
	/// <summary>
	/// The length counts the closing NUL: "ns" gives 3, then 'n', 's', 0.
	/// </summary>
	static byte[] Str(string s) => BitConverter.GetBytes(s.Length + 1).Concat(Encoding.ASCII.GetBytes(s + "\0")).ToArray();

	// Little-endian bytes of each part; a string is length-prefixed (UTF-16 when not ASCII).
	static byte[] B(params object[] parts) => parts.SelectMany(p => p switch {
		"" => new byte[4],
		string s when s.All(c => c < 128) => Str(s),
		string s => BitConverter.GetBytes(-s.Length - 1).Concat(Encoding.Unicode.GetBytes(s + "\0")),
		int i => BitConverter.GetBytes(i),
		uint u => BitConverter.GetBytes(u),
		long l => BitConverter.GetBytes(l),
		short h => BitConverter.GetBytes(h),
		float f => BitConverter.GetBytes(f),
		double d => BitConverter.GetBytes(d),
		byte b => new[] { b },
		byte[] a => a,
		_ => throw new ArgumentException()
	}).ToArray();

	// A property tag: name, type, size, index 0, the type's extras, no GUID, value.
	static byte[] T(string name, string type, byte[] value, params object[] extras) => B(name, type, value.Length, 0, B(extras), (byte)0, value);

	/// <summary>
	/// Bytes 1, 2, …, n; the cast wraps after 255. Used as filler that must come back unchanged.
	/// </summary>
	static byte[] R(int n) => Enumerable.Range(1, n).Select(i => (byte)i).ToArray();

	/// <summary>
	/// Leading int 6 and history byte 3, then 21 raw bytes, three strings, 46 raw bytes, the byte
	/// 'F', 16 raw bytes and three more strings; the reader spreads it over three stats with
	/// TheType "10".
	/// </summary>
	static readonly byte[] Text10 = B(6, (byte)3, R(21), "ns", "key", "Nick", R(46), (byte)'F', R(16), "", "", "Fourth");
	static readonly byte[] Elements = B(T("A", "IntProperty", B(1)), "None", T("A", "IntProperty", B(2)), "None");
	static readonly byte[] Relations = B(0, 1, 7, "Friend");
	/// <summary>
	/// The root's tags in order, then "None" and a zero int: 40 stats, the last a Terminator. Some
	/// are built with B because their layout differs from T: Scale has array index 2, bFlag writes
	/// an 8-byte zero and then its value byte before the GUID flag, and Odd has size 0 and index 5
	/// with 11 raw bytes after. UInts holds a value above int.MaxValue, and the Text tags cover
	/// history bytes 0, 255, 11 and 3.
	/// </summary>
	static readonly byte[] Payload = B(
		T("BuildIdLastSaved", "IntProperty", B(390333)),
		B("Scale", "FloatProperty", 4, 2, (byte)0, 3f),
		T("Dist", "DoubleProperty", B(2.25)),
		B("bFlag", "BoolProperty", 0L, (byte)1, (byte)0),
		T("Who", "NameProperty", B("Name_1")),
		T("Title", "StrProperty", B("Ünïcode ✓")),
		T("Class", "AssetObjectProperty", B("/Game/A.A_C")),
		T("NoClass", "AssetObjectProperty", B("")),
		T("Mode", "ByteProperty", B("EMode::On"), "EMode"),
		T("Level", "ByteProperty", new byte[] { 9 }, "None"),
		B("Odd", "ByteProperty", 0, 5, R(11)),
		T("SaveTime", "StructProperty", B(638000000000000000L), "DateTime", new byte[16]),
		T("Id", "StructProperty", R(16), "Guid", new byte[16]),
		T("Turn", "StructProperty", B(1f, 2f, 3f, 4f), "Quat", new byte[16]),
		T("Inner", "StructProperty", B(T("A", "IntProperty", B(5)), "None"), "InnerSave", new byte[16]),
		T("Ints", "ArrayProperty", B(2, 7, 8), "IntProperty"),
		T("UInts", "ArrayProperty", B(1, 4000000000u), "UInt32Property"),
		T("Floats", "ArrayProperty", B(1, 6f), "FloatProperty"),
		T("Names", "ArrayProperty", B(1, "N"), "NameProperty"),
		T("Assets", "ArrayProperty", B(2, "/Game/B", "Null"), "AssetObjectProperty"),
		T("Bits", "ArrayProperty", B(3, (byte)1, (byte)0, (byte)1), "ByteProperty"),
		T("ItemOrder", "ArrayProperty", B(1, "EItemTypeIndex::Ammo"), "ByteProperty"),
		T("Texts", "ArrayProperty", B(2, 0, (byte)0, "ns", "k", "Hi", Text10), "TextProperty"),
		T("Elems", "ArrayProperty", B(2, "Elems", "StructProperty", (long)Elements.Length, "ElemSave", new byte[17], Elements), "StructProperty"),
		T("NoElems", "ArrayProperty", B(0, "NoElems", "StructProperty", 0L, "ElemSave", new byte[17]), "StructProperty"),
		T("Vecs", "ArrayProperty", B(2, "Vecs", "StructProperty", 24L, "Vector", new byte[17], 1f, 2f, 3f, 4f, 5f, 6f), "StructProperty"),
		T("Tags", "SetProperty", B(0, 2, "a", "b")),
		T("CommunityMetCharacterIds", "SetProperty", B(0, 2, 5, 6)),
		T("NoMap", "MapProperty", B(0, 0)),
		T("Items", "MapProperty", B(0, 1, "/Game/Item", 3)),
		T("EnclaveRelationships", "MapProperty", B(0, 1, 42, "Entries", "MapProperty", Relations.Length, 0, (byte)0, Relations, "None")),
		T("BuildEscrowSaves", "MapProperty", B(0, 1, "Site", Enumerable.Range(0, 8).SelectMany(k => B("Res", "FloatProperty", 4, k, (byte)0, 0.5f)).ToArray(), R(39), 1, "/Game/Wood", 2, "None")),
		T("ActorSceneVariantsHeard", "MapProperty", B(0, 1, "Actor", "Scenes", "ArrayProperty", 0, 0, "StructProperty", (byte)0, 1, "Scenes", "StructProperty", 0, 0, "SceneSave", new byte[17],
			"Scene", "NameProperty", R(9), "Intro", "Variants", "ArrayProperty", R(8), "IntProperty", (byte)0, 1, 4, (short)2, "None", "None")),
		T("Text0", "TextProperty", B(0, (byte)0, "ns", "k0", "Zero")),
		T("Text8", "TextProperty", B(8, (byte)0, "", "k8", "Eight")),
		T("Text-5", "TextProperty", B(8, (byte)255)),
		T("Text-4", "TextProperty", B(1, (byte)255)),
		T("Text11", "TextProperty", B(4, (byte)11, R(7))),
		T("Text10", "TextProperty", Text10),
		"None", 0);

	/// <summary>
	/// Lays out a file as ReadFile expects it: 601 filler bytes, the int 3 at 601, the compressed
	/// size at 605, the uncompressed size at 609 and the LZ4 block from 613. UnreadableFileSetsErr
	/// patches the sizes at those offsets.
	/// </summary>
	static string SaveFile(byte[] payload)
	{
		// Sized for the worst case by MaximumOutputSize; Encode returns the real length c, and
		// only those bytes are kept.
		byte[] block = new byte[LZ4Codec.MaximumOutputSize(payload.Length)];
		int c = LZ4Codec.Encode(payload, 0, payload.Length, block, 0, block.Length);
		var file = new List<byte>(R(601));
		file.AddRange(BitConverter.GetBytes(3));
		file.AddRange(BitConverter.GetBytes(c));
		file.AddRange(BitConverter.GetBytes(payload.Length));
		file.AddRange(block.Take(c));
		string path = Path.GetTempFileName();
		File.WriteAllBytes(path, file.ToArray());
		return path;
	}

	/// <summary>
	/// Parses the file and fails the test on any Debug.Report message, since a report does not stop
	/// the parse.
	/// </summary>
	static ReadFile Read(string path)
	{
		var bugs = new List<string>();
		// Set before the constructor because the parse runs inside it; the hook stays on this list
		// afterwards.
		SaveParser.Debug.Report = bugs.Add;
		var save = new ReadFile(path);
		Assert.Empty(bugs);
		return save;
	}

	/// <summary>
	/// Writes the tree and parses the result, so assertions see what BuildFile wrote, not the
	/// edited objects.
	/// </summary>
	static ReadFile Rebuild(ReadFile save)
	{
		string path = Path.GetTempFileName();
		save.BuildFile(path);
		return Read(path);
	}

	/// <summary>
	/// Single throws unless exactly one child of the root has the name, so tag names in Payload
	/// must be unique.
	/// </summary>
	static CoreItem Sub(ReadFile save, string name) => save.TheSubs[0].TheSubs.Single(x => x.PropertyName == name);

	[Fact]
	public void ReadsEveryKindIntoTheTree()
	{
		var save = Read(SaveFile(Payload));

		Assert.False(save.err);
		var stats = save.TheSubs[0].TheStats;
		Assert.Equal(40, stats.Count);
		Assert.Equal(new[] { "390333", "3", "2" }, new[] { stats[0].Value, stats[1].Value, stats[1].TheType });
		// NoClass's empty path reads as null, not "", and Mode keeps its enum name in Value3.
		Assert.Equal(new[] { "1", "Ünïcode ✓", null, "EMode::On", "EMode", "9" }, new[] { stats[3].Value, stats[5].Value, stats[7].Value, stats[8].Value, stats[8].Value3, stats[9].Value });
		Assert.Equal("638000000000000000", Sub(save, "SaveTime").TheStats.Single().Value);
		Assert.Equal("0102030405060708090A0B0C0D0E0F10", Sub(save, "Id").TheStats.Single().Value);
		Assert.Equal("5", Sub(save, "Inner").TheStats[0].Value);
		Assert.Equal(new[] { "A", "None" }, Sub(save, "Elems").TheSubs[1].TheStats.Select(s => s.PropertyName));
		// Vector elements sit as stats of one sub, with x, y, z in Value, Value2, Value3: the
		// second vector (4, 5, 6) gives Value2 "5".
		Assert.Equal("5", Sub(save, "Vecs").TheSubs.Single().TheStats[1].Value2);
		// Raw byte arrays are marked "bit", which is how ArrayOutput tells them from enum-name
		// arrays such as ItemOrder.
		Assert.Equal(new[] { "bit", "bit", "bit" }, Sub(save, "Bits").TheStats.Select(s => s.TheType));
		// "Hi" is the plain text; "Nick", "F" and "Fourth" are the three stats Text10 spreads
		// over: the strings before its 46-byte run, the byte 'F', and the strings after.
		Assert.Equal(new[] { "Hi", "Nick", "F", "Fourth" }, Sub(save, "Texts").TheStats.Select(s => s.Value));
		Assert.Equal(new[] { "a", "b", "5", "6" }, Sub(save, "Tags").TheStats.Concat(Sub(save, "CommunityMetCharacterIds").TheStats).Select(s => s.Value));
		Assert.Equal(new[] { "/Game/Item", "3" }, new[] { Sub(save, "Items").TheSubs[0].TheStats[0].Value, Sub(save, "Items").TheSubs[0].TheStats[0].Value2 });
		// The outer key 42 is kept in the entry's SubStruct, and each inner pair becomes one stat.
		Assert.Equal(new[] { "42", "7", "Friend" }, new[] { Sub(save, "EnclaveRelationships").TheSubs[0].SubStruct, Sub(save, "EnclaveRelationships").TheSubs[0].TheStats[0].Value, Sub(save, "EnclaveRelationships").TheSubs[0].TheStats[0].Value2 });
		Assert.Equal("/Game/Wood", Sub(save, "BuildEscrowSaves").TheSubs[0].TheStats[8].Value);
		Assert.Equal("Intro", Sub(save, "ActorSceneVariantsHeard").TheSubs[0].TheStats[0].Value);
		// Stats 33 to 38 are Text0 to Text10 in Payload order; for the plain texts TheType is the
		// leading int (0 and 8), and the others get "-5", "-4", "11" and "10".
		Assert.Equal(new[] { "0", "8", "-5", "-4", "11", "10" }, stats.Skip(33).Take(6).Select(s => Sub(save, s.PropertyName).TheStats[0].TheType));
		Assert.Equal("Terminator", stats[39].PropertyType);
	}

	[Fact]
	public void RebuildGivesBackTheSameBytes()
	{
		string path = SaveFile(Payload);
		var save = Read(path);
		string outPath = Path.GetTempFileName();
		save.BuildFile(outPath);

		Assert.Equal(Payload, Read(outPath).Bytes);
		// Only the 601-byte prefix is compared: the sizes and the LZ4 block may differ even when
		// the payload is equal.
		Assert.Equal(File.ReadAllBytes(path).Take(601), File.ReadAllBytes(outPath).Take(601));
	}

	[Fact]
	public void EditedTreeIsWrittenAndReadBack()
	{
		var save = Read(SaveFile(Payload));
		var root = save.TheSubs[0];
		root.TheStats[0].Value = "390334";
		Sub(save, "Ints").TheStats.Add(new SaveObject { Index = 1, PropertyName = "Ints", PropertyType = "IntProperty", Value = "9" });
		// An empty -5 text given a Value is written as a plain text and reads back with TheType
		// "0".
		Sub(save, "Text-5").TheStats[0].Value = "Named";
		// StructOutput pairs a stat with its sub by Index, so the new stat and the added CoreItem
		// share this one.
		int index = root.TheStats.Count;
		root.TheStats.Insert(root.TheStats.Count - 1, new SaveObject { Index = index, PropertyName = "Added", PropertyType = "StructProperty", TheType = "AddedSave" });
		var added = new CoreItem { Index = index, PropertyName = "Added", SubStruct = "AddedSave" };
		added.TheStats.Add(new SaveObject { Index = 0, PropertyName = "Count", PropertyType = "IntProperty", Value = "" });
		added.TheStats.Add(new SaveObject { Index = 1, PropertyName = "None", PropertyType = "Terminator", Value = "NONE!" });
		root.TheSubs.Insert(0, added);

		var back = Rebuild(save);

		Assert.Equal("390334", back.TheSubs[0].TheStats[0].Value);
		Assert.Equal(new[] { "7", "8", "9" }, Sub(back, "Ints").TheStats.Select(s => s.Value));
		Assert.Equal(new[] { "0", "Named" }, new[] { Sub(back, "Text-5").TheStats[0].TheType, Sub(back, "Text-5").TheStats[0].Value });
		Assert.Equal(new[] { "Added", "None" }, back.TheSubs[0].TheStats.TakeLast(2).Select(s => s.PropertyName));
		Assert.Equal(new[] { "Count", "None" }, Sub(back, "Added").TheStats.Select(s => s.PropertyName));
		Assert.Equal("0", Sub(back, "Added").TheStats[0].Value);
	}

	[Fact]
	public void UnreadableFileSetsErr()
	{
		string shortFile = Path.GetTempFileName();
		File.WriteAllBytes(shortFile, new byte[612]);
		string longerBlock = SaveFile(Payload);
		byte[] bytes = File.ReadAllBytes(longerBlock);
		BitConverter.GetBytes(bytes.Length - 612).CopyTo(bytes, 605);
		File.WriteAllBytes(longerBlock, bytes);
		string longerPayload = SaveFile(Payload);
		bytes = File.ReadAllBytes(longerPayload);
		BitConverter.GetBytes(Payload.Length + 8).CopyTo(bytes, 609);
		File.WriteAllBytes(longerPayload, bytes);

		foreach (string path in new[] { shortFile, longerBlock, longerPayload }) {
			var save = new ReadFile(path);
			Assert.True(save.err);
			// A failed read leaves TheSubs null, so callers test err before touching the tree.
			Assert.Null(save.TheSubs);
		}
	}
}
