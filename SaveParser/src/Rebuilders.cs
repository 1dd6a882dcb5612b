/*
 * Turns a CoreItem tree back into the tagged binary form ReadFile parses. StructOutput writes a
 * struct's stats in order, pairing each container stat with its sub by Index, and hands nested
 * bodies to ArrayOutput, MapOutput and Texts; ArrayOutput calls StructOutput again for struct
 * elements. Each body is built in memory by Bytes first, so Tag can write its length ahead of it.
 * Numbers are parsed back from the stats' text by Int and Flt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace SaveParser
{
	public static class Rebuilders
	{
		/// <summary>
		/// Struct kinds whose body is bare numbers with no tags; an array of them counts stats, not
		/// subs.
		/// </summary>
		static readonly string[] Special = { "Guid", "DateTime", "Vector", "Rotator", "Quat" };

		// The struct body of a tree, the inverse of StructItem. Its kind is the sub's SubStruct, else the name the parent gives.
		public static byte[] StructOutput(CoreItem item, string substruct = null) {
			// Without its own SubStruct, an item takes the kind from its caller: the tag's TheType
			// or the array's SubStruct.
			string kind = string.IsNullOrEmpty(item.SubStruct) ? substruct : item.SubStruct;
			return Bytes(w => {
				foreach (SaveObject stat in item.TheStats) {
					switch (kind) {
						case "Guid":
							// A Guid Value must be hex of even length, or FromHexString throws.
							w.Write(Convert.FromHexString(stat.Value));
							continue;
						case "DateTime":
							w.Write(Convert.ToInt64(stat.Value));
							continue;
						case "Vector":
						case "Rotator":
						// One vector per stat as 4-byte floats: 12 bytes for Vector or Rotator, 16
						// for Quat.
						case "Quat":
							w.Write(Flt(stat.Value));
							w.Write(Flt(stat.Value2));
							w.Write(Flt(stat.Value3));
							if (kind == "Quat") {
								w.Write(Flt(stat.Value4));
							}
							continue;
					}
					if (stat.PropertyType == "Terminator") {
						w.WriteLengthPrefixedString("None");
						continue;
					}
					// Containers pair with their sub by Index, not by position.
					CoreItem sub = item.TheSubs.FirstOrDefault(x => x.Index == stat.Index) ?? new CoreItem();
					// A stat with no sub of its Index gets an empty CoreItem above, so its
					// container writes an empty body.
					w.WriteLengthPrefixedString(stat.PropertyName);
					w.WriteLengthPrefixedString(stat.PropertyType);
					switch (stat.PropertyType) {
						case "IntProperty":
							Tag(w, BitConverter.GetBytes(Int(stat.Value)));
							break;
						case "FloatProperty":
							// For floats TheType holds the tag's array index.
							Tag(w, BitConverter.GetBytes(Flt(stat.Value)), Int(stat.TheType));
							break;
						case "DoubleProperty":
							Tag(w, BitConverter.GetBytes(string.IsNullOrEmpty(stat.Value) ? 0 : Convert.ToDouble(stat.Value)));
							break;
						// The value sits outside the size: size and index as one 8-byte zero, then
						// the value byte, then the GUID flag.
						case "BoolProperty":
							w.Write(0L);
							w.Write((byte)Int(stat.Value));
							w.Write((byte)0);
							break;
						case "NameProperty":
						case "StrProperty":
						case "AssetObjectProperty":
							Tag(w, Bytes(b => b.WriteLengthPrefixedString(stat.Value)));
							break;
						case "ByteProperty":
							// Raw bytes in Hidden go out with size 0 and TheType as index; a
							// Value3 enum name means Value is the enum text; otherwise Value is
							// one byte with enum "None".
							if (stat.Hidden != null) {
								w.Write(0);
								w.Write(Int(stat.TheType));
								w.Write(stat.Hidden);
							} else if (!string.IsNullOrEmpty(stat.Value3)) {
								Tag(w, Bytes(b => b.WriteLengthPrefixedString(stat.Value)), Int(stat.TheType), stat.Value3);
							} else {
								Tag(w, new[] { (byte)Int(stat.Value) }, Int(stat.TheType), "None");
							}
							break;
						// Not Tag: StructProperty writes size, index 0, struct name and 17 zero
						// bytes itself, then the body.
						case "StructProperty": {
							byte[] body = StructOutput(sub, stat.TheType);
							w.Write(body.Length);
							w.Write(0);
							w.WriteLengthPrefixedString(stat.TheType);
							w.Write(new byte[17]);
							w.Write(body);
							break;
						}
						case "ArrayProperty":
							Tag(w, ArrayOutput(stat, sub), 0, stat.TheType);
							break;
						case "SetProperty":
							Tag(w, Bytes(b => {
								b.Write(0);
								b.Write(sub.TheStats.Count);
								foreach (SaveObject s in sub.TheStats) {
									// Only this set holds ints; every other set writes strings.
									if (stat.PropertyName == "CommunityMetCharacterIds") {
										b.Write(Int(s.Value));
									} else {
										b.WriteLengthPrefixedString(s.Value);
									}
								}
							}));
							break;
						case "MapProperty":
							// Hidden, when set, goes out unchanged; otherwise MapOutput rebuilds
							// the body, and it writes entries only for Items and
							// EnclaveRelationships.
							Tag(w, stat.Hidden ?? MapOutput(stat.PropertyName, sub));
							break;
						case "TextProperty":
							Tag(w, Bytes(b => Texts(b, sub.TheStats)));
							break;
					}
				}
			});
		}

		// Element count, then the elements, as ArrayItem reads them.
		static byte[] ArrayOutput(SaveObject stat, CoreItem sub) {
			return Bytes(w => {
				switch (stat.TheType) {
					case "StructProperty": {
						bool special = Special.Contains(sub.SubStruct);
						// Built first so the inner header can give their total length.
						byte[] elements = sub.TheSubs.SelectMany(x => StructOutput(x, sub.SubStruct)).ToArray();
						w.Write(special ? sub.TheSubs.Sum(x => x.TheStats.Count) : sub.TheSubs.Count);
						w.WriteLengthPrefixedString(stat.PropertyName);
						w.WriteLengthPrefixedString("StructProperty");
						w.Write((long)elements.Length);
						w.WriteLengthPrefixedString(sub.SubStruct);
						w.Write(new byte[17]);
						w.Write(elements);
						return;
					}
					case "TextProperty": {
						int count = 0;
						// Texts counts texts, not stats, so the three stats of a "10" text make
						// one element.
						byte[] elements = Bytes(b => count = Texts(b, sub.TheStats));
						w.Write(count);
						w.Write(elements);
						return;
					}
				}
				w.Write(sub.TheStats.Count);
				// Byte arrays go out as raw bytes only when every stat is marked "bit"; enum-name
				// arrays write each value as a string.
				bool bits = sub.TheStats.All(x => x.TheType == "bit");
				foreach (SaveObject s in sub.TheStats) {
					switch (stat.TheType) {
						case "IntProperty":
							w.Write(Int(s.Value));
							break;
						case "UInt32Property":
							// Parsed apart from Int because values above int.MaxValue, such as
							// 4000000000, would overflow it.
							w.Write(string.IsNullOrEmpty(s.Value) ? 0u : Convert.ToUInt32(s.Value));
							break;
						case "FloatProperty":
							w.Write(Flt(s.Value));
							break;
						case "ByteProperty" when bits:
							w.Write((byte)Int(s.Value));
							break;
						default:
							w.WriteLengthPrefixedString(s.Value);
							break;
					}
				}
			});
		}

		// Entry count, then the entries of the maps MapItem keeps whole.
		static byte[] MapOutput(string name, CoreItem sub) {
			return Bytes(w => {
				w.Write(0);
				w.Write(sub.TheSubs.Count);
				foreach (CoreItem entry in sub.TheSubs) {
					// Entries of any other map name write nothing after the count.
					if (name == "Items") {
						w.WriteLengthPrefixedString(entry.TheStats[0].Value);
						w.Write(Int(entry.TheStats[0].Value2));
					} else if (name == "EnclaveRelationships") {
						// The outer key is kept as text in SubStruct; each inner entry is an int
						// and a string.
						w.Write(Int(entry.SubStruct));
						w.WriteLengthPrefixedString("Entries");
						w.WriteLengthPrefixedString("MapProperty");
						Tag(w, Bytes(b => {
							b.Write(0);
							b.Write(entry.TheStats.Count);
							foreach (SaveObject s in entry.TheStats) {
								b.Write(Int(s.Value));
								b.WriteLengthPrefixedString(s.Value2);
							}
						}));
						w.WriteLengthPrefixedString("None");
					}
				}
			});
		}

		// FTexts as ArrayItem reads them; a type "10" text takes three stats. Value4 keeps the flags (and, on the
		// second stat of a "10", the history byte); an empty "-5"/"-4" text given a Value is written as a plain text.
		static int Texts(BinaryWriter w, IList<SaveObject> stats) {
			int count = 0;
			for (int i = 0; i < stats.Count; i++, count++) {
				SaveObject s = stats[i];
				// An edited -5 or -4 text goes out as a plain text with leading int 0.
				string type = (s.TheType == "-5" || s.TheType == "-4") && !string.IsNullOrEmpty(s.Value) ? "0" : s.TheType;
				switch (type) {
					case "-5":
						w.Write(Int(s.Value4));
						w.Write((byte)255);
						break;
					case "-4":
						w.Write(Int(s.Value4, 2));
						w.Write((byte)255);
						break;
					case "11":
						w.Write(Int(s.Value4, 2));
						w.Write((byte)11);
						w.Write(s.Hidden);
						break;
					case "10":
						w.Write(Int(s.Value4, 2));
						// The history byte comes from the next stat's Value4, 10 when empty.
						w.Write((byte)Int(stats[i + 1].Value4, 10));
						w.Write(s.Hidden);
						Strings(w, s);
						w.Write(stats[++i].Hidden);
						// The middle stat's first character is written as one byte, so its Value
						// must not be empty.
						w.Write((byte)stats[i].Value[0]);
						w.Write(stats[++i].Hidden);
						Strings(w, stats[i]);
						break;
					default:
						// Plain texts: TheType is the leading int, then history byte 0 and the
						// three strings.
						w.Write(Int(type));
						w.Write((byte)0);
						Strings(w, s);
						break;
				}
			}
			return count;
		}

		static void Strings(BinaryWriter w, SaveObject s) {
			w.WriteLengthPrefixedString(s.Value3);
			w.WriteLengthPrefixedString(s.Value2);
			w.WriteLengthPrefixedString(s.Value);
		}

		// Size, array index, the type's extra name, no property GUID, then the value.
		static void Tag(BinaryWriter w, byte[] value, int index = 0, string extra = null) {
			w.Write(value.Length);
			w.Write(index);
			if (extra != null) {
				w.WriteLengthPrefixedString(extra);
			}
			w.Write((byte)0);
			w.Write(value);
		}

		/// <summary>
		/// The writer is disposed before ToArray, which flushes it; ToArray still works on the
		/// closed MemoryStream.
		/// </summary>
		static byte[] Bytes(Action<BinaryWriter> write) {
			MemoryStream ms = new MemoryStream();
			using (BinaryWriter w = new BinaryWriter(ms)) {
				write(w);
			}
			return ms.ToArray();
		}

		// Numbers as the reader formats them, in the current culture; null and "" give the default.
		static int Int(string v, int empty = 0) => string.IsNullOrEmpty(v) ? empty : Convert.ToInt32(v);
		static float Flt(string v) => string.IsNullOrEmpty(v) ? 0 : Convert.ToSingle(v);
	}
}
