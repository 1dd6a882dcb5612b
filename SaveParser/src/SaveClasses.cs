/*
 * Turns the decompressed save bytes into a tree of CoreItem nodes, where TheStats holds a node's
 * flat values and TheSubs its child nodes. StructItem reads name/type-tagged properties and hands
 * containers to ArrayItem, MapItem or a nested StructItem. MapItem picks EncRel, BuildEscrowSave,
 * ActorScene or EscrowItem by map name, and each of these reads a fixed layout. Every constructor
 * shares one BinaryReader, so each must consume exactly its own bytes, because the next property
 * starts wherever the last child stopped. A container property adds a placeholder SaveObject to
 * TheStats and a child to TheSubs with the same Index.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
namespace SaveParser
{
	public class SaveObject : UpdateClass
	{
		public int Index { get; set; }
		public string PropertyName { get; set; }
		public string PropertyType { get; set; }
		public string Value { get; set; }
		public string Value2 { get; set; }
		public string Value3 { get; set; }
		public string Value4 { get; set; }
		public string TheType { get; set; }
		public byte[] Hidden { get; set; }

		public SaveObject() { }
		/// <summary>
		/// Hidden is an array, so the copy and the source share the same byte buffer.
		/// </summary>
		public SaveObject(SaveObject copyThis) {
			Index = copyThis.Index;
			PropertyName = copyThis.PropertyName;
			PropertyType = copyThis.PropertyType;
			Value = copyThis.Value;
			Value2 = copyThis.Value2;
			Value3 = copyThis.Value3;
			Value4 = copyThis.Value4;
			TheType = copyThis.TheType;
			Hidden = copyThis.Hidden;
		}
	}

	public class CoreItem : UpdateClass
	{
		public ObservableCollection<SaveObject> TheStats { get; set; } = new ObservableCollection<SaveObject>();
		public ObservableCollection<CoreItem> TheSubs { get; set; } = new ObservableCollection<CoreItem>();
		public bool IsSelected { get; set; }
		public bool IsExpanded { get; set; }
		public bool IsVisible { get; set; } = true;
		public int Index { get; set; }
		public string PropertyName { get; set; }
		public string PropertyType { get; set; }
		public string ArrayType { get; set; }
		public string SubStruct { get; set; }

		public CoreItem() { }
		/// <summary>
		/// Deep-copies the stats and children, but every child comes out as a plain CoreItem rather
		/// than its subclass. IsExpanded is not copied, and IsVisible keeps its initializer value
		/// of true.
		/// </summary>
		public CoreItem(CoreItem copyThis) {
			Index = copyThis.Index;
			PropertyName = copyThis.PropertyName;
			PropertyType = copyThis.PropertyType;
			ArrayType = copyThis.ArrayType;
			SubStruct = copyThis.SubStruct;
			IsSelected = false;

			for (int i = 0; i < copyThis.TheStats.Count; i++) {
				TheStats.Add(new SaveObject(copyThis.TheStats[i]));
			}
			for (int i = 0; i < copyThis.TheSubs.Count; i++) {
				TheSubs.Add(new CoreItem(copyThis.TheSubs[i]));
			}
		}
		public CoreItem(int i, string arrayname) {
			Index = i;
			PropertyName = arrayname;
		}
	}

	public class ArrayItem : CoreItem
	{
		/// <summary>
		/// thelength bounds only the StructProperty branch, which reads until endpoint. Every other
		/// element type reads exactly arraycount elements, one per loop pass.
		/// </summary>
		public ArrayItem(int i, BinaryReader reader, long thelength, string arrayname, string arraytype, int arraycount):base(i,arrayname)
		{
			long length;
			int num = 0;
			long endpoint = reader.BaseStream.Position + thelength;

			PropertyType = "ArrayProperty";
			ArrayType = arraytype;

			// The struct header is read once for the whole array. Each element then gets a
			// StructItem in array-element mode, which stops at "None" or when its first property
			// name comes round again.
			if (arraytype != null && arraytype == "StructProperty") {
				arrayname = reader.ReadLengthPrefixedString();
				reader.ReadLengthPrefixedString();
				length = reader.ReadInt64();
				string newsub = reader.ReadLengthPrefixedString();
				SubStruct = newsub;
				reader.ReadChars(17);
				while (reader.BaseStream.Position < endpoint) {
					TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, TheType = newsub });
					// Each element is bounded by the full shared length, so the endpoint check
					// here and the element's own end detection are what keep elements apart.
					TheSubs.Add(new StructItem(num, reader, length, arrayname, newsub, true));
					num++;
				}
			} else
			if (arraycount != 0) {
				for (int j = 0; j < arraycount; j++, num++) {
					if (arraytype != null) {
						switch (arraytype) {
							case "AssetObjectProperty":
								TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value = reader.ReadLengthPrefixedString() });
								break;
							case "ByteProperty":
								// A payload as long as the count means one raw byte per element: 5
								// bytes for 5 elements gives five single-byte values. Otherwise
								// each element is read as a name.
								if (thelength == arraycount) {
									TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value = Convert.ToString(reader.ReadByte()), TheType = "bit" });
								} else {
									TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value = reader.ReadLengthPrefixedString() });
								}
								break;
							case "FloatProperty":
								TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value = reader.ReadSingle().ToString("R") });
								break;
							case "NameProperty":
								TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value = reader.ReadLengthPrefixedString() });
								break;
							case "SetProperty":
								// This one set holds int32 values; every other set reads strings.
								if (arrayname == "CommunityMetCharacterIds") {
									TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value = Convert.ToString(reader.ReadInt32()) });
								} else {
									TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value = reader.ReadLengthPrefixedString() });
								}
								break;
							case "TextProperty": {
								int texttype = reader.ReadInt32();
								if (texttype == 0 || texttype == 8) {
									if (reader.ReadByte() != 255) {
										// Object initializer members are evaluated in written
										// order, so the three strings are read into Value3, then
										// Value2, then Value.
										TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value3 = reader.ReadLengthPrefixedString(), Value2 = reader.ReadLengthPrefixedString(), Value = reader.ReadLengthPrefixedString(), TheType = Convert.ToString(texttype) });
									} else {
										// "-5" marks this empty variant; no strings follow the 255
										// byte.
										TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, TheType = "-5", Value4 = Convert.ToString(texttype) });
									}
								} else {
									int historyType = reader.ReadByte();
									if (historyType == 11) {
										// History type 11 is kept unparsed: the next thelength - 1
										// bytes go into Hidden.
										TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, TheType = "11", Hidden = reader.ReadBytes((int)thelength - 1), Value = "CANT READ THIS YET", Value4 = Convert.ToString(texttype) });
									} else if (historyType == 255) {
										TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, TheType = "-4", Value4 = Convert.ToString(texttype) });
									} else {
										// Three entries share Index num, separated by fixed
										// skipped blocks of 21, 46 and 16 bytes. The middle entry
										// holds one ASCII byte and carries historyType in Value4
										// instead of texttype.
										byte[] hidden = reader.ReadBytes(21);
										TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value3 = reader.ReadLengthPrefixedString(), Value2 = reader.ReadLengthPrefixedString(), Value = reader.ReadLengthPrefixedString(), TheType = "10", Hidden = hidden, Value4 = Convert.ToString(texttype) });
										hidden = reader.ReadBytes(46);
										TheStats.Add(new SaveObject { Index = num, PropertyName = "Gender", PropertyType = arraytype, Value = Encoding.ASCII.GetString(reader.ReadBytes(1)), TheType = "10", Hidden = hidden, Value4 = Convert.ToString(historyType) });
										hidden = reader.ReadBytes(16);
										TheStats.Add(new SaveObject { Index = num, PropertyName = "Fourth Name", PropertyType = arraytype, Value3 = reader.ReadLengthPrefixedString(), Value2 = reader.ReadLengthPrefixedString(), Value = reader.ReadLengthPrefixedString(), TheType = "10", Hidden = hidden });
									}
								}
								break;
							}
							case "IntProperty":
								TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value = Convert.ToString(reader.ReadInt32()) });
								break;
							case "UInt32Property":
								TheStats.Add(new SaveObject { Index = num, PropertyName = arrayname, PropertyType = arraytype, Value = Convert.ToString(reader.ReadUInt32()) });
								break;
							default:
								// No bytes are read for an unknown type, so the next element
								// starts at the same position.
								Debug.Bug("Unknown Array " + arraytype + " = " + reader.BaseStream.Position.ToString());
								break;
						}
					} else {
						Debug.Bug("Unknown Array " + arraytype + " = " + reader.BaseStream.Position.ToString());
					}
				}
			}
		}
	}

	public class StructItem : CoreItem
	{
		/// <summary>
		/// substruct selects a fixed binary layout, or the default tagged-property parsing.
		/// arrayElement switches on the end-of-element rules that ArrayItem relies on.
		/// </summary>
		public StructItem(int i, BinaryReader reader, long thelength, string arrayname, string substruct = "", bool arrayElement = false) : base(i, arrayname) {
			long length;
			int num = 0;
			long endpoint = reader.BaseStream.Position + thelength;
			PropertyType = "StructProperty";
			SubStruct = substruct;
			string firstProp = "";
			bool ender = false;

			// Reading also stops once four or fewer bytes remain in the stream, which is how the
			// root "Core Data" struct ends before the trailing bytes.
			while (reader.BaseStream.Position < endpoint && reader.BaseStream.Position < reader.BaseStream.Length - 4 && !ender) {
				switch (SubStruct) {
					case "Guid":
						// The 16 bytes are shown as hex without dashes, so bytes 0A 1B come out as
						// "0A1B". A fixed-layout struct repeats until endpoint, so a 32-byte Guid
						// struct yields two entries.
						TheStats.Add(new SaveObject { Index = num, PropertyName = SubStruct, PropertyType = SubStruct, Value = BitConverter.ToString(reader.ReadBytes(16)).Replace("-", string.Empty) });
						num++;
						break;
					case "DateTime":
						TheStats.Add(new SaveObject { Index = num, PropertyName = SubStruct, PropertyType = SubStruct, Value = Convert.ToString(reader.ReadInt64()) });
						num++;
						break;
					case "Rotator":
						TheStats.Add(new SaveObject { Index = num, PropertyName = SubStruct, PropertyType = SubStruct, Value = reader.ReadSingle().ToString("R"), Value2 = reader.ReadSingle().ToString("R"), Value3 = reader.ReadSingle().ToString("R") });
						num++;
						break;
					case "Vector":
						TheStats.Add(new SaveObject { Index = num, PropertyName = SubStruct, PropertyType = SubStruct, Value = reader.ReadSingle().ToString("R"), Value2 = reader.ReadSingle().ToString("R"), Value3 = reader.ReadSingle().ToString("R") });
						num++;
						break;
					case "Quat":
						TheStats.Add(new SaveObject { Index = num, PropertyName = SubStruct, PropertyType = SubStruct, Value = reader.ReadSingle().ToString("R"), Value2 = reader.ReadSingle().ToString("R"), Value3 = reader.ReadSingle().ToString("R"), Value4 = reader.ReadSingle().ToString("R") });
						num++;
						break;
					default:
						string newprop = reader.ReadLengthPrefixedString();
						// A repeated first name means the next array element has begun without a
						// "None". The position steps back newprop.Length + 5 bytes, the encoded
						// size this code assumes for the name, so the next StructItem reads that
						// name first. For "Id" that is 7 bytes.
						if (arrayElement && firstProp == newprop) {
							ender = true;
							reader.BaseStream.Position = reader.BaseStream.Position - newprop.Length - 5;
							break;
						}
						if (arrayElement && firstProp == "") {
							firstProp = newprop;
						}
						// The terminator is stored as an entry. It ends only array elements; an
						// ordinary struct keeps reading until its length runs out.
						if (newprop == "None") {
							TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = "Terminator", Value = "NONE!" });
							if (arrayElement) {
								ender = true;
							}
							num++;
							break;
						}
						string type = reader.ReadLengthPrefixedString();
						switch (type) {
							case "ArrayProperty":
								length = reader.ReadInt64();
								string arraystruct = reader.ReadLengthPrefixedString();
								reader.ReadByte();
								int itscount = reader.ReadInt32();
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, TheType = arraystruct });
								// The four-byte count sits inside the declared length, so a length
								// of 20 leaves 16 bytes for the elements.
								TheSubs.Add(new ArrayItem(num, reader, length - 4, newprop, arraystruct, itscount));
								break;
							case "AssetObjectProperty":
								length = reader.ReadInt64();
								reader.ReadByte();
								// A payload of four bytes or fewer has no string; those four bytes
								// are skipped.
								if (length > 4) {
									TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value = reader.ReadLengthPrefixedString() });
								} else {
									TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type });
                                    reader.ReadBytes(4);
								}
								break;
							case "BoolProperty":
								reader.ReadChars(8);
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value = Convert.ToString(reader.ReadByte()) });
								reader.ReadByte();
								break;
							case "ByteProperty":
								// The eight-byte length field is read here as two int32 halves,
								// and the second half is kept in TheType.
								length = reader.ReadInt32();
								int arrayIndex = reader.ReadInt32();
								// A length above 1 means an enum name plus a value name, a length
								// of 1 means a single raw byte, and any other length stores "None"
								// and keeps 11 raw bytes in Hidden.
								if (length > 1) {
									string enumName = reader.ReadLengthPrefixedString();
									reader.ReadByte();
									TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value3 = enumName, Value = reader.ReadLengthPrefixedString(), TheType = Convert.ToString(arrayIndex) });
								} else
								if (length == 1) {
									reader.ReadLengthPrefixedString();
									reader.ReadByte();
									byte newbyte = reader.ReadByte();
									TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value = Convert.ToString(newbyte), TheType = Convert.ToString(arrayIndex) });
								} else {
									TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value = "None", TheType = Convert.ToString(arrayIndex), Hidden = reader.ReadBytes(11) });
								}
								break;
							case "DoubleProperty":
								length = reader.ReadInt64();
								reader.ReadByte();
								double newvalue = reader.ReadDouble();
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value = newvalue.ToString("R") });
								break;
							case "FloatProperty":
								length = reader.ReadInt32();
								int floatArrayIndex = reader.ReadInt32();
								reader.ReadByte();
								float newfloat = reader.ReadSingle();
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value = newfloat.ToString("R"), TheType = Convert.ToString(floatArrayIndex) });
								break;
							case "IntProperty":
								length = reader.ReadInt64();
								reader.ReadByte();
								int newint = reader.ReadInt32();
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value = Convert.ToString(newint) });
								break;
							case "MapProperty":
								length = reader.ReadInt64();
								// A length of 8 is treated as an empty map: 9 bytes are skipped
								// and no MapItem is built.
								if (length == 8) {
									TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type });
									reader.ReadBytes(9);
								} else {
									TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type });
									// This marks the start just past the byte that MapItem skips
									// first.
									long mapstart = reader.BaseStream.Position + 1;
									TheSubs.Add(new MapItem(num, reader, newprop));
									if (newprop == "BuildEscrowSaves" || newprop == "ActorSceneVariantsHeard") {
										// For these two maps the reader returns to the start and
										// copies length raw bytes into the placeholder's Hidden.
										// That copy, not MapItem's own reading, decides where
										// parsing continues.
										reader.BaseStream.Position = mapstart;
										TheStats[TheStats.Count - 1].Hidden = reader.ReadBytes((int)length);
									}
								}
								break;
							case "NameProperty":
								length = reader.ReadInt64();
								reader.ReadByte();
								string newname = reader.ReadLengthPrefixedString();
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value = newname });
								break;
							case "SetProperty":
								length = reader.ReadInt64();
								reader.ReadByte();
								// The value read into needzero is discarded. addcount sets how
								// many elements the ArrayItem reads, using the SetProperty element
								// rules.
								int needzero = reader.ReadInt32();
								int addcount = reader.ReadInt32();
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type });
								TheSubs.Add(new ArrayItem(num, reader, length - 4, newprop, type, addcount));
								break;
							case "StrProperty":
								length = reader.ReadInt64();
								reader.ReadSByte();
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, Value = reader.ReadLengthPrefixedString() });
								break;
							case "StructProperty":
								length = reader.ReadInt64();
								string structName = reader.ReadLengthPrefixedString();
								reader.ReadChars(17);
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type, TheType = structName });
								TheSubs.Add(new StructItem(num, reader, length, newprop, structName));
								break;
							case "TextProperty":
								length = reader.ReadInt64();
								reader.ReadByte();
								TheStats.Add(new SaveObject { Index = num, PropertyName = newprop, PropertyType = type });
								// A count of 1 makes ArrayItem read exactly one value through its
								// TextProperty case.
								TheSubs.Add(new ArrayItem(num, reader, length - 4, newprop, type, 1));
								break;
							default:
								Debug.Bug("Unknown struct " + reader.BaseStream.Position.ToString() + " - " + newprop + " - " + SubStruct + " - " + type);
								break;
						}
						// num advances for every property, including unknown types, so Index
						// values stay paired between TheStats and TheSubs.
						num++;
						break;
				}
			}
		}
	}

	public class MapItem : CoreItem
	{
		/// <summary>
		/// Skips 5 bytes, reads the entry count, then picks an entry parser by map name. An unknown
		/// name reads no entries, so the reader is left just after the count.
		/// </summary>
		public MapItem(int i, BinaryReader reader, string arrayname):base(i,arrayname) { 
			reader.ReadBytes(5);
			int count = reader.ReadInt32();

			if (arrayname == "EnclaveRelationships") {
				for (int k = 0; k < count; k++) {
					TheStats.Add(new SaveObject { Index = k, PropertyName = "EnclaveRelationships", PropertyType = "MapProperty" });
					TheSubs.Add(new EncRel(k, reader, "EnclaveRelationships"));
				}
			} else if (arrayname == "BuildEscrowSaves") {
				for (int k = 0; k < count; k++) {
					TheStats.Add(new SaveObject { Index = k, PropertyName = "BuildEscrowSaves", PropertyType = "MapProperty" });
					TheSubs.Add(new BuildEscrowSave(k, reader, "BuildEscrowSaves"));
				}
			} else if (arrayname == "ActorSceneVariantsHeard") {
				for (int k = 0; k < count; k++) {
					TheStats.Add(new SaveObject { Index = k, PropertyName = "ActorSceneVariantsHeard", PropertyType = "MapProperty" });
					TheSubs.Add(new ActorScene(k, reader, "ActorSceneVariantsHeard"));
				}
			} else if (arrayname == "Items") {
				// Only this map marks its SubStruct, with "Filled".
				SubStruct = "Filled";
				for (int k = 0; k < count; k++) { 
					TheStats.Add(new SaveObject { Index = k, PropertyName = "EscrowItem", PropertyType = "MapProperty" });
					TheSubs.Add(new EscrowItem(k, reader, "EscrowItem"));
                }
			} else {
				Debug.Bug("Unknown Map Type " + reader.BaseStream.Position.ToString() + " " + arrayname);
			}
		}
	}

	public class EscrowItem : CoreItem
	{
		public EscrowItem(int i, BinaryReader reader, string arrayname):base(i,arrayname)
		{
			// Each entry is a path string followed by an int32, stored as one SaveObject with
			// Index 0.
			string thepath = reader.ReadLengthPrefixedString();
			int count = reader.ReadInt32();

			TheStats.Add(new SaveObject { Index = 0, PropertyName = arrayname, PropertyType = "Item", Value = thepath, Value2 = Convert.ToString(count) });
		}
	}

	public class ActorScene : CoreItem
	{
		public ActorScene(int i, BinaryReader reader, string arrayname):base(i,arrayname)
		{
			// The first string, the map key, replaces the name passed in. Most of the following
			// header fields are read only to move past them.
			PropertyName = reader.ReadLengthPrefixedString();
			reader.ReadLengthPrefixedString();
			reader.ReadLengthPrefixedString();
			reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadLengthPrefixedString();
			reader.ReadByte();

			int count = reader.ReadInt32();
			reader.ReadLengthPrefixedString();
			reader.ReadLengthPrefixedString();
			reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadLengthPrefixedString();
			reader.ReadBytes(17);
			// Each scene stores its name in Value, followed by amount variant entries that share
			// the scene's Index r.
			for (int r = 0; r < count; r++) {
				reader.ReadLengthPrefixedString();
				reader.ReadLengthPrefixedString();
				reader.ReadBytes(9);

				TheStats.Add(new SaveObject { Index = r, PropertyName = arrayname, PropertyType = "Scene", Value = reader.ReadLengthPrefixedString() });

				reader.ReadLengthPrefixedString();
				reader.ReadLengthPrefixedString();
				reader.ReadBytes(8);
				reader.ReadLengthPrefixedString();

				reader.ReadByte();

				int amount = reader.ReadInt32();
				for (int k = 0; k < amount; k++) {
					// Value is initialized before Value2, so the int32 is read before the int16.
					TheStats.Add(new SaveObject { Index = r, PropertyName = arrayname, PropertyType = "Variant", Value = Convert.ToString(reader.ReadInt32()), Value2 = Convert.ToString(reader.ReadInt16()) });
				}
				reader.ReadLengthPrefixedString();
			}
			reader.ReadLengthPrefixedString();
		}
	}

	public class BuildEscrowSave : CoreItem
	{
		public BuildEscrowSave(int i, BinaryReader reader, string arrayname):base(i,arrayname)
		{
			int place = 0;

			// The key string replaces the name given to the base constructor.
			PropertyName = reader.ReadLengthPrefixedString();
			// Exactly eight resource entries are read. place is not advanced here, so all eight
			// carry Index 0, the same as the first item.
			for (int k = 0; k < 8; k++) {
				reader.ReadLengthPrefixedString();
				reader.ReadLengthPrefixedString();
				reader.ReadInt32();
				int arrayIndex = reader.ReadInt32();
				reader.ReadByte();
				TheStats.Add(new SaveObject { Index = place, PropertyName = arrayname, PropertyType = "Resource", Value = Convert.ToString(arrayIndex), Value2 = reader.ReadSingle().ToString("R") });
			}
			reader.ReadBytes(39);

			int itemCount = reader.ReadInt32();
			// Each item is a string and an int32, and items take Index 0, 1, 2 and so on through
			// place.
			for (int k = 0; k < itemCount; k++) {
				TheStats.Add(new SaveObject { Index = place, PropertyName = arrayname, PropertyType = "Item", Value = reader.ReadLengthPrefixedString(), Value2 = Convert.ToString(reader.ReadInt32()) });
				place++;
			}
			reader.ReadBytes(9);
		}
	}

	public class EncRel : CoreItem
	{
		public EncRel(int i, BinaryReader reader, string arrayname):base(i,arrayname)
		{
			int place = 0;

			// This overwrites the arrayname the base constructor stored. The int32 key goes into
			// SubStruct instead.
			PropertyName = "Entries";
			SubStruct = Convert.ToString(reader.ReadInt32());
			reader.ReadBytes(41);
			int count = reader.ReadInt32();
			for (int k = 0; k < count; k++) {
				// Value is read before Value2, so each entry is an int32 followed by a string.
				TheStats.Add(new SaveObject { Index = place, PropertyName = arrayname, PropertyType = "MapProperty", Value = Convert.ToString(reader.ReadInt32()), Value2 = reader.ReadLengthPrefixedString() });
				place++;
			}
			reader.ReadBytes(9);
		}
	}
}
