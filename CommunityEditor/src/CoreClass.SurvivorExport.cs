/*
 * Moves a survivor between the loaded save and a plain text file, and keeps up the item tables
 * that both directions depend on. Export walks the selected survivor's stats, skills, traits,
 * equipment and backpack and writes one line per entry. Import reads the same line layout into a
 * new survivor, inserts each item into the inventory again and points the survivor's slots at the
 * new ItemOrder entries. Both pick the inventory through InventChoice, and a change to it rebuilds
 * ItemClassList, ItemOrder, AmmoOrder, InventoryList and TypeIndex through InitItems and
 * BuildIndex. Checkbox properties toggle a stat value or a trait on SurvObj.
 */
using SaveParser;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        /// <summary>
        /// Writes SurvObj to a file and does nothing when no survivor is selected. Lines go in this
        /// order: top stats, the stats of subs 0 to 2, sub 4 stats, the skill count and skills, the
        /// trait count and traits, five equipment slots, then the backpack count and slots.
        /// AddTheSurvivor reads exactly this order, so the two must change together.
        /// </summary>
        private void ExSurvObj()
        {
            if (SurvObj != null)
            {
                // The inventory is chosen first because a changed InventChoice reruns InitItems,
                // so the ItemOrder and TypeIndex used by ExportItemType belong to this enclave. 0
                // and 3 match the order InitInventory fills InvenList.
                if (EncObj == EnclaveList[0].Item)
                {
                    InventChoice = 0;
                }
                else
                {
                    InventChoice = 3;
                }
                List<string> ExportObj = new List<string>();
                for (int i = 0; i < SurvObj.TheStats.Count; i++)
                {
                    string statValue = SurvObj.TheStats[i].Value;
                    if (statValue != null && statValue.Contains(","))
                    {
                        // Values are cut at the first comma so the line still splits into six
                        // fields. They are also cut at the first dot, so "12.75" is written as
                        // "12". Only the exported line is cut; the survivor keeps its values.
                        statValue = statValue.Split(',')[0];
                    }
                    if (statValue != null && statValue.Contains("."))
                    {
                        statValue = statValue.Split('.')[0];
                    }
                    // Six fields: index, name, property type, the cut value, Value3 and type.
                    // Value2 is not written for top-level stats.
                    ExportObj.Add(SurvObj.TheStats[i].Index + "," + SurvObj.TheStats[i].PropertyName + "," + SurvObj.TheStats[i].PropertyType + "," + statValue + "," + SurvObj.TheStats[i].Value3 + "," + SurvObj.TheStats[i].TheType);
                }
                // Only subs 0, 1 and 2 are written here, each stat with eight fields. The last
                // field is Hidden as hex pairs joined by hyphens, e.g. bytes 0x0A,0xFF give
                // "0A-FF", or an empty field when there are none, since a null concatenates as
                // empty.
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < SurvObj.TheSubs[i].TheStats.Count; j++)
                    {
                        ExportObj.Add(SurvObj.TheSubs[i].TheStats[j].Index + "," + SurvObj.TheSubs[i].TheStats[j].PropertyName + "," + SurvObj.TheSubs[i].TheStats[j].PropertyType + "," + SurvObj.TheSubs[i].TheStats[j].Value + "," + SurvObj.TheSubs[i].TheStats[j].Value2 + "," + SurvObj.TheSubs[i].TheStats[j].Value3 + "," + SurvObj.TheSubs[i].TheStats[j].TheType + "," + (SurvObj.TheSubs[i].TheStats[j].Hidden == null || SurvObj.TheSubs[i].TheStats[j].Hidden.Length == 0 ? null : BitConverter.ToString(SurvObj.TheSubs[i].TheStats[j].Hidden)));
                    }
                }
                // Sub 4 stats get four fields only; sub 3 is not exported.
                for (int i = 0; i < SurvObj.TheSubs[4].TheStats.Count; i++)
                {
                    ExportObj.Add(SurvObj.TheSubs[4].TheStats[i].Index + "," + SurvObj.TheSubs[4].TheStats[i].PropertyName + "," + SurvObj.TheSubs[4].TheStats[i].PropertyType + "," + SurvObj.TheSubs[4].TheStats[i].Value);
                }
                CoreItem skills = SurvObj.TheSubs[5];
                // The count comes first so the importer knows how many skill lines follow. Each
                // skill line holds its first two stats and the third cut at the first dot, then
                // the first comma, so "3.5" becomes "3".
                ExportObj.Add(Convert.ToString(skills.TheSubs.Count));
                for (int i = 0; i < skills.TheSubs.Count; i++)
                {
                    string value = skills.TheSubs[i].TheStats[2].Value;
                    if (value != null && value.Contains("."))
                    {
                        value = value.Split('.')[0];
                    }
                    if (value != null && value.Contains(","))
                    {
                        value = value.Split(',')[0];
                    }
                    ExportObj.Add(skills.TheSubs[i].TheStats[0].Value + "," + skills.TheSubs[i].TheStats[1].Value + "," + value);
                }
                CoreItem traits = SurvObj.TheSubs[6];
                // Trait count, then one line per trait holding only its first stat, which the
                // importer matches against TraitList.
                ExportObj.Add(Convert.ToString(SurvObj.TheSubs[6].TheSubs.Count));
                for (int i = 0; i < traits.TheSubs.Count; i++)
                {
                    ExportObj.Add(traits.TheSubs[i].TheStats[0].Value);
                }

                // Each of the five equipment slots in sub 7 holds an ItemOrder position in its
                // first stat; ExportItemType expands it into the item's lines, or "-1" for an
                // empty slot.
                ExportObj.AddRange(ExportItemType(Convert.ToInt32(SurvObj.TheSubs[7].TheSubs[0].TheStats[0].Value)));
                ExportObj.AddRange(ExportItemType(Convert.ToInt32(SurvObj.TheSubs[7].TheSubs[1].TheStats[0].Value)));
                ExportObj.AddRange(ExportItemType(Convert.ToInt32(SurvObj.TheSubs[7].TheSubs[2].TheStats[0].Value)));
                ExportObj.AddRange(ExportItemType(Convert.ToInt32(SurvObj.TheSubs[7].TheSubs[3].TheStats[0].Value)));
                ExportObj.AddRange(ExportItemType(Convert.ToInt32(SurvObj.TheSubs[7].TheSubs[4].TheStats[0].Value)));
                // Backpack slot count, then each slot's item lines. There is no separator between
                // slots, so the importer works out how many lines a gun takes from the count in
                // its first line.
                ExportObj.Add(Convert.ToString(SurvObj.TheSubs[8].TheSubs[0].TheSubs.Count));
                for (int i = 0; i < SurvObj.TheSubs[8].TheSubs[0].TheSubs.Count; i++)
                {
                    ExportObj.AddRange(ExportItemType(Convert.ToInt32(SurvObj.TheSubs[8].TheSubs[0].TheSubs[i].TheStats[0].Value)));
                }
                // The file has no extension and a relative path, so it lands in the current
                // directory, where the import dialog opens. File.WriteAllLines replaces a file of
                // the same name.
                File.WriteAllLines(SanitizeFileName(SurvObj.TheSubs[0].TheStats[0].Value) + " " + SanitizeFileName(SurvObj.TheSubs[1].TheStats[0].Value) + " (" + SanitizeFileName(SurvObj.TheSubs[2].TheStats[0].Value) + ")", ExportObj);
                _ = MessageBox.Show("Survivor Exported to file: " + SanitizeFileName(SurvObj.TheSubs[0].TheStats[0].Value) + " " + SanitizeFileName(SurvObj.TheSubs[1].TheStats[0].Value) + " (" + SanitizeFileName(SurvObj.TheSubs[2].TheStats[0].Value) + ")");
            }
        }

        /// <summary>
        /// Swaps each character listed by Path.GetInvalidFileNameChars for replacementChar and
        /// keeps the length, so "A:B" becomes "A_B". A null name throws at ToCharArray.
        /// </summary>
        public static string SanitizeFileName(string fileName, char replacementChar = '_')
        {
            HashSet<char> invalidChars = new HashSet<char>(Path.GetInvalidFileNameChars());
            char[] chars = fileName.ToCharArray();
            for (int i = 0, n = chars.Length; i < n; ++i)
            {
                if (invalidChars.Contains(chars[i]))
                {
                    chars[i] = replacementChar;
                }
            }
            return new string(chars);
        }
        /// <summary>
        /// Turns an ItemOrder position into the item's export lines, or the single line "-1" for an
        /// empty slot. Substring(16) drops the "EItemTypeIndex::" prefix to get the type name. ind
        /// is the item's rank among ItemOrder entries of the same type, which is its position in
        /// that type's instances list: for ItemOrder [Ammo, Melee, Ammo] and ObjInd 2, typeName is
        /// Ammo and ind is 1. The instances list sits at TypeIndex.Count plus the type's instance
        /// ordinal, since the classes lists come first.
        /// </summary>
        private List<string> ExportItemType(int ObjInd)
        {
            List<string> s = new List<string>();
            if (ObjInd == -1)
            {
                s.Add("-1");
                return s;
            }
            SaveObject ItemType = ItemOrder.TheStats[ObjInd];
            string typeName = ItemType.Value.Substring(16);
            int ind = ItemOrder.TheStats.Where(x => x.Value == ItemType.Value).ToList().IndexOf(ItemType);
            CoreItem item = InvenList[InventChoice].TheSubs[TypeIndex.Count + TypeIndex[typeName][1]].TheSubs[ind];
            s.AddRange(ItemToString(item));
            return s;
        }

        public System.Windows.Input.ICommand ImportSurv
        {
            get
            {
                // A new RelayCommand is built on each read, bound to ImSurvObj.
                return new GalaSoft.MvvmLight.Command.RelayCommand(ImSurvObj);
            }
        }
        /// <summary>
        /// When IsLocked is not Visible, several files may be picked and each is imported in turn;
        /// otherwise only one. A cancelled dialog leaves FileNames empty and FileName as "", so
        /// nothing is imported; the ShowDialog result itself is ignored.
        /// </summary>
        private void ImSurvObj()
        {
            Microsoft.Win32.OpenFileDialog ImportFile = new Microsoft.Win32.OpenFileDialog()
            {
                InitialDirectory = Directory.GetCurrentDirectory()
            };
            if (IsLocked != Visibility.Visible)
            {
                ImportFile.Multiselect = true;
            }

            _ = ImportFile.ShowDialog();
            if (IsLocked != Visibility.Visible)
            {
                foreach (string s in ImportFile.FileNames)
                {
                    AddTheSurvivor(s);
                }
            }
            else if (ImportFile.FileName != "")
            {
                AddTheSurvivor(ImportFile.FileName);
            }
        }
        /// <summary>
        /// Builds a new survivor from an exported file and appends it to the enclave. Positions 0
        /// to 53 are top stats, 54 to 58 sub stats, 59 to 62 sub 4 and 63 the skill count;
        /// everything after shifts with the skill and trait counts. EncSub is the enclave sub that
        /// holds survivors: 1 for the first enclave, 2 otherwise.
        /// </summary>
        private void AddTheSurvivor(string FileName)
        {
            var rand = new Random();
            int EncSub = 1;
            if (EncObj == EnclaveList[0].Item)
            {
                InventChoice = 0;
            }
            else
            {
                InventChoice = 3;
                EncSub = 2;
            }
            List<string> ImportObj = File.ReadAllLines(FileName).ToList();
            // A file whose first line fails this test on its first two characters is rejected with
            // a message and nothing is changed.
            if (ImportObj[0][0] == '0' || ImportObj[0][1] == ';')
            {
                CoreItem NewSurv = new SurvivorTemplate();
                // Exactly 54 top-stat lines are read whatever the export wrote; Value2 stays
                // unset.
                for (int i = 0; i < 54; i++)
                {
                    string[] temp = ImportObj[i].Split(',');
                    NewSurv.TheStats.Add(new SaveObject() { Index = Convert.ToInt32(temp[0]), PropertyName = temp[1], PropertyType = temp[2], Value = temp[3], Value3 = temp[4], TheType = temp[5] });
                }
                for (int i = 0; i < 5; i++)
                {
                    string[] temp = ImportObj[i + 54].Split(',');
                    // A non-empty Value3 is split on dots and its fifth part replaced by a random
                    // number from 1 to 254, since Random.Next excludes the upper bound. Fewer than
                    // five parts throws.
                    if (temp[5] != "")
                    {
                        string[] tempValues = temp[5].Split('.');
                        tempValues[4] = Convert.ToString(rand.Next(1, 255));
                        temp[5] = string.Join(".", tempValues);
                    }
                    NewSurv.TheSubs[i < 3 ? i : 2].TheStats.Add(new SaveObject() { Index = Convert.ToInt32(temp[0]), PropertyName = temp[1], PropertyType = temp[2], Value = temp[3], Value2 = temp[4], Value3 = temp[5], TheType = temp[6], Hidden = temp[7] == "" ? null : temp[7].Split('-').Select(b => Convert.ToByte(b, 16)).ToArray() });
                }
                for (int i = 0; i < 4; i++)
                {
                    string[] temp = ImportObj[i + 59].Split(',');
                    NewSurv.TheSubs[4].TheStats.Add(new SaveObject() { Index = Convert.ToInt32(temp[0]), PropertyName = temp[1], PropertyType = temp[2], Value = temp[3] });
                }
                // Skill line i is at 64 + i; its group, name and value go to SkillAdd.
                int SkillMax = Convert.ToInt32(ImportObj[63]);
                // SurvObj is replaced before the skills so that AddToSurv and the backpack steps
                // below write into the new survivor. It joins the enclave only near the end.
                SurvObj = NewSurv;
                for (int i = 0; i < SkillMax; i++)
                {
                    string[] temp = ImportObj[i + 64].Split(',');
                    if (temp[0] == "Utilities")
                    {
                        temp[0] = "utilities";
                    }
                    SkillAdd(new string[] { temp[0] }, temp[1], temp[2]);
                }
                // With 3 skills, the skill lines are 64 to 66, the trait count is at 67 and traits
                // start at 68.
                int TraitStart = 65 + SkillMax;
                int TraitMax = Convert.ToInt32(ImportObj[64 + SkillMax]);
                for (int i = 0; i < TraitMax; i++)
                {
                    // Traits are matched by their first stat. Each trait is selected, added with
                    // TraitAdd, then deselected, so the next pass adds only its own trait. A trait
                    // missing from the list is reported and skipped.
                    if (TraitList.FirstOrDefault(y => y.TheStats[0].Value == ImportObj[i + TraitStart]) == null)
                    {
                        Debug.Bug(ImportObj[i + TraitStart]);
                        continue;
                    }
                    TraitList.First(y => y.TheStats[0].Value == ImportObj[i + TraitStart]).IsSelected = true;
                    TraitAdd();
                    TraitList.First(y => y.TheStats[0].Value == ImportObj[i + TraitStart]).IsSelected = false;
                }
                // Equipment follows the traits in export order: three one-line slots, a slot whose
                // item may span several lines, then one more one-line slot.
                int EquipStart = TraitStart + TraitMax;
                if (ImportObj[EquipStart] != "-1")
                {
                    // InsertInventory appends the item, so AddToSurv with offset 1 points the slot
                    // at the last ItemOrder entry.
                    InsertInventory(new List<string>() { ImportObj[EquipStart]});
                    AddToSurv(1, 7, 0);
                }
                EquipStart++;
                if (ImportObj[EquipStart] != "-1")
                {
                    InsertInventory(new List<string>() { ImportObj[EquipStart] });
                    AddToSurv(1, 7, 1);
                }
                EquipStart++;
                if (ImportObj[EquipStart] != "-1")
                {
                    InsertInventory(new List<string>() { ImportObj[EquipStart] });
                    AddToSurv(1, 7, 2);
                }
                EquipStart++;
                if (ImportObj[EquipStart] != "-1")
                {
                    // Field 3 of the first line carries a count, and count + 2 lines are taken as
                    // one item. Offset 2 points the slot two entries from the end of ItemOrder.
                    // With count 1, three lines are used: EquipStart moves by count + 1 here and
                    // by one more below.
                    int count = Convert.ToInt32(ImportObj[EquipStart].Split(',')[3]);
                    List<string> items = new List<string>();
                    for (int i = EquipStart; i < EquipStart + count + 2; i++)
                    {
                        items.Add(ImportObj[i]);
                    }
                    InsertInventory(items);
                    AddToSurv(2, 7, 3);
                    EquipStart = EquipStart + count + 1;
                }
                EquipStart++;
                if (ImportObj[EquipStart] != "-1")
                {
                    InsertInventory(new List<string>() { ImportObj[EquipStart] });
                    AddToSurv(1, 7, 4);
                }
                EquipStart++;
                // The backpack count line, then one or more lines per slot.
                int BackpackCount = Convert.ToInt32(ImportObj[EquipStart]);
                EquipStart++;
                for (int i = 0; i < BackpackCount; i++)
                {
                    // Each slot gets a CoreItem and a matching "Slots" stat with the same index,
                    // whether it holds an item or not.
                    SurvObj.TheSubs[8].TheSubs[0].TheSubs.Add(new CoreItem() { Index = i, PropertyName = "ItemInstanceSave", PropertyType = "ItemInstanceSave" });
                    SurvObj.TheSubs[8].TheSubs[0].TheStats.Add(new SaveObject() { Index = i, PropertyName = "Slots", PropertyType = "StructProperty", TheType = "ItemInstanceSave" });
                    if (ImportObj[EquipStart] != "-1")
                    {
                        // GetItemType decides the span: a non-gun takes one line and the last
                        // ItemOrder entry; a gun takes count + 2 lines, as in slot 3, and the
                        // second-to-last entry.
                        if (GetItemType(ImportObj[EquipStart]) != "RangedWeapon")
                        {
                            InsertInventory(new List<string>() { ImportObj[EquipStart] });
                            SurvObj.TheSubs[8].TheSubs[0].TheSubs[i].TheStats.Add(new SaveObject() { Index = 0, PropertyName = "Index", PropertyType = "IntProperty", Value = Convert.ToString(ItemOrder.TheStats.Count() - 1) });
                            Terminate(SurvObj.TheSubs[8].TheSubs[0].TheSubs[i].TheStats);
                        }
                        else
                        {
                            int count = Convert.ToInt32(ImportObj[EquipStart].Split(',')[3]);
                            List<string> items = new List<string>();
                            for (int j = EquipStart; j < EquipStart + count + 2; j++)
                            {
                                items.Add(ImportObj[j]);
                            }
                            InsertInventory(items);
                            SurvObj.TheSubs[8].TheSubs[0].TheSubs[i].TheStats.Add(new SaveObject() { Index = 0, PropertyName = "Index", PropertyType = "IntProperty", Value = Convert.ToString(ItemOrder.TheStats.Count() - 2) });
                            Terminate(SurvObj.TheSubs[8].TheSubs[0].TheSubs[i].TheStats);
                            EquipStart = EquipStart + count + 1;
                        }
                    }
                    else
                    {
                        // An empty slot is stored as Index "-1".
                        SurvObj.TheSubs[8].TheSubs[0].TheSubs[i].TheStats.Add(new SaveObject() { Index = 0, PropertyName = "Index", PropertyType = "IntProperty", Value = "-1" });
                        Terminate(SurvObj.TheSubs[8].TheSubs[0].TheSubs[i].TheStats);
                    }

                    EquipStart++;
                }
                // The new index is one above the highest existing stat index, or 0 for an empty
                // list: indexes 0, 1, 4 give 5. The list entry and the survivor share it.
                EncObj.TheSubs[EncSub].TheSubs.Add(SurvObj);
                int index = EncObj.TheSubs[EncSub].TheStats.Count > 0 ? EncObj.TheSubs[EncSub].TheStats.Max(x => x.Index) + 1 : 0;

                EncObj.TheSubs[EncSub].TheStats.Add(new SaveObject() { Index = index, PropertyName = "SurvivorSaves", PropertyType = "StructProperty", TheType = "SurvivorSave" });
                EncObj.TheSubs[EncSub].TheSubs.Last().Index = index;
                // The survivor's first stat takes the account counter, which is then incremented:
                // "12" gives the survivor 12 and leaves the counter at 13.
                EncObj.TheSubs[EncSub].TheSubs.Last().TheStats[0].Value = AcntData[0].TheStats[0].Value;
                AcntData[0].TheStats[0].Value = Convert.ToString(Convert.ToInt32(AcntData[0].TheStats[0].Value) + 1);
                // The item lists are rebuilt so the imported guns' ammo links reach AmmoOrder.
                InitItems();
                OnPropertyChanged("SurvivorList");
            }
            else
            {
                Debug.Bug("Survivors must be later than Version 4.0.26");
            }
        }
        /// <summary>
        /// Replaces the slot's stats with one Index stat pointing offSet entries from the end of
        /// ItemOrder, then calls Terminate. It must run straight after the InsertInventory it
        /// refers to, before anything else appends to ItemOrder.
        /// </summary>
        private void AddToSurv(int offSet, int sub, int slot)
        {
            SurvObj.TheSubs[sub].TheSubs[slot].TheStats.Clear();
            SurvObj.TheSubs[sub].TheSubs[slot].TheStats.Add(new SaveObject() { Index = 0, PropertyName = "Index", PropertyType = "IntProperty", Value = Convert.ToString(ItemOrder.TheStats.Count() - offSet) });
            Terminate(SurvObj.TheSubs[sub].TheSubs[slot].TheStats);
        }

        /// <summary>
        /// True only when top stat 49 is "17". The setter writes "17" or "0" only when the state
        /// changes, so another value stays until the box is set true.
        /// </summary>
        public bool BoxUnkillable
        {
            get
            {
                return SurvObj.TheStats[49].Value == "17";
            }
            set
            {
                if (BoxUnkillable != value)
                {
                    SurvObj.TheStats[49].Value = value ? "17" : "0";
                    OnPropertyChanged("BoxUnkillable");
                }
            }
        }
        /// <summary>
        /// Reflects whether this trait is in sub 6. The setter adds or deletes it only on a change,
        /// so setting the box twice never adds a duplicate.
        /// </summary>
        public bool BoxFatige
        {
            get
            {
                return SurvObj.TheSubs[6].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == "AllLeaders_Legacy_NoFatigue") != null;
            }
            set
            {
                if (BoxFatige != value)
                {
                    if (value)
                    {
                        TraitAdd("AllLeaders_Legacy_NoFatigue");
                    }
                    else
                    {
                        DeleteTrait("AllLeaders_Legacy_NoFatigue");
                    }

                    OnPropertyChanged("BoxFatige");
                }
            }
        }
        /// <summary>
        /// Same pattern as BoxFatige, for its own trait.
        /// </summary>
        public bool BoxPlague
        {
            get
            {
                return SurvObj.TheSubs[6].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == "Sickness_After_BloodPlague") != null;
            }
            set
            {
                if (BoxPlague != value)
                {
                    if (value)
                    {
                        TraitAdd("Sickness_After_BloodPlague");
                    }
                    else
                    {
                        DeleteTrait("Sickness_After_BloodPlague");
                    }

                    OnPropertyChanged("BoxPlague");
                }
            }
        }
        /// <summary>
        /// Same pattern as BoxFatige, for its own trait.
        /// </summary>
        public bool BoxScent
        {
            get
            {
                return SurvObj.TheSubs[6].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == "DLC4_ZedPheromone") != null;
            }
            set
            {
                if (BoxScent != value)
                {
                    if (value)
                    {
                        TraitAdd("DLC4_ZedPheromone");
                    }
                    else
                    {
                        DeleteTrait("DLC4_ZedPheromone");
                    }

                    OnPropertyChanged("BoxScent");
                }
            }
        }

        /// <summary>
        /// The order here fixes the meaning of InventChoice: 0 is CommData.TheSubs[3] and 3 is
        /// MapData.TheSubs[4].TheSubs[3]; export and import use only those two.
        /// </summary>
        private void InitInventory()
        {
            InvenList.Add(CommData.TheSubs[3]);
            InvenList.Add(MapData.TheSubs[2].TheSubs[3]);
            InvenList.Add(MapData.TheSubs[1].TheSubs[0]);
            InvenList.Add(MapData.TheSubs[4].TheSubs[3]);
            InitItems();
        }

        /// <summary>
        /// On a change, it notifies the bound commands, sets StoreInv true unless IsInternal is
        /// Visible and the choice is non-zero, then rebuilds the item tables. Setting the same
        /// value again does nothing, so no rebuild happens.
        /// </summary>
        public int InventChoice
        {
            get
            {
                return inventchoice;
            }
            set
            {
                if (inventchoice != value)
                {
                    inventchoice = value;
                    OnPropertyChanged("ExportSurv");
                    OnPropertyChanged("ImportSurv");
                    OnPropertyChanged("AddMod");
                    OnPropertyChanged("ImportItemList");
                    OnPropertyChanged("ProfileCommand");
                    OnPropertyChanged("CheckEpiAccounts");
                    OnPropertyChanged("CheckSteAccounts");
                    OnPropertyChanged("CheckWinAccounts");
                    OnPropertyChanged("SwitchStore");

                    OnPropertyChanged("LoadSave");
                    OnPropertyChanged("InventChoice");
                    StoreInv = IsInternal != Visibility.Visible || value == 0;
                    InitItems();
                }
            }
        }
        public bool StoreInv
        {
            get
            {
                return _storeInv;
            }
            set
            {
                if (_storeInv != value)
                {
                    _storeInv = value;
                    OnPropertyChanged("StoreInv");
                }
            }
        }

        /// <summary>
        /// The setter compares by reference, so changing the list in place raises no notification.
        /// </summary>
        public List<CoreItem> InvenList
        {
            get
            {
                return _invenList;
            }
            set
            {
                if (!object.Equals(_invenList, value))
                {
                    _invenList = value;
                    OnPropertyChanged("ExportSurv");
                    OnPropertyChanged("ImportSurv");
                    OnPropertyChanged("AddMod");
                    OnPropertyChanged("ImportItemList");
                    OnPropertyChanged("ProfileCommand");
                    OnPropertyChanged("CheckEpiAccounts");
                    OnPropertyChanged("CheckSteAccounts");
                    OnPropertyChanged("CheckWinAccounts");
                    OnPropertyChanged("SwitchStore");

                    OnPropertyChanged("LoadSave");
                    OnPropertyChanged("InvenList");
                }

            }
        }

        /// <summary>
        /// The inventory's subs are classes lists, then instances lists, then ItemOrder last. 7
        /// subs give classes 0 to 2, instances 3 to 5 and order 6; 8 subs give classes 0 to 3,
        /// instances 4 to 6 and order 7.
        /// </summary>
        private void InitItems()
        {
            CoreItem inventory = InvenList[InventChoice];

            int skipCount = (inventory.TheSubs.Count - 1) / 2;
            int skip = inventory.TheSubs.Count % 2 != 0 ? 0 : 1;
            ItemClassList.Clear();

            for (int i = 0; i < skipCount + skip; i++)
            {
                // Dropping the last 11 characters keys a name ending in ItemClasses by its type,
                // e.g. "AmmoItemClasses" becomes "Ammo".
                ItemClassList[inventory.TheSubs[i].PropertyName.Remove(inventory.TheSubs[i].PropertyName.Length - 11)] = inventory.TheSubs[i].TheStats;
            }
            ItemOrder = inventory.TheSubs.Last();
            // AmmoOrder keeps the Index values of ammo entries in ItemOrder order, so a position
            // in AmmoOrder is a position in the ammo instances list.
            AmmoOrder = ItemOrder.TheStats.Where(x => x.Value == "EItemTypeIndex::Ammo").Select(x => x.Index).ToList();
            InventoryList.Clear();
            for (int i = skipCount + skip; i < (skipCount * 2) + skip; i++)
            {
                CoreItem instances = inventory.TheSubs[i];

                var localItem = new System.Collections.ObjectModel.ObservableCollection<ItemClass>();
                // Dropping 13 characters removes "ItemInstances", the same suffix added back for
                // the ClassChange lookup below.
                string type = instances.PropertyName.Remove(instances.PropertyName.Length - 13);
                for (int j = 0; j < instances.TheSubs.Count; j++)
                {
                    int Index = Convert.ToInt32(instances.TheSubs[j].TheStats.First(z => z.PropertyName == "ClassIndex").Value);

                    // ClassIndex 255 gives an empty name; any name missing from ClassLists shows
                    // as "ITEM NOT IN LIST".
                    string ItemName = Index == 255 ? "" : ItemClassList[type][Index].Value;
                    string cname = UILists.ClassLists[type].TryGetValue(ItemName, out cname) ? cname : "ITEM NOT IN LIST";
                    localItem.Add(new ItemClass() { Item = instances.TheSubs[j], ItemType = type, ClassName = cname });
                }
                // Each group is labelled through ClassChange with its item count and lists its
                // items sorted by class name.
                InventoryList.Add(new ItemClass
                {
                    Item = instances,
                    ClassName = UILists.ClassChange[type + "ItemInstances"] + " (" + localItem.Count.ToString() + ")",
                    Items = new System.Collections.ObjectModel.ObservableCollection<ItemClass>(localItem.OrderBy(y => y.ClassName).ToList())
                });
            }
            // BuildIndex runs after InventoryList is filled, because TypeIndex's second value
            // indexes InventoryList.
            BuildIndex();
            // Each gun's first sub holds an ammo index in its first stat; AmmoOrder.IndexOf turns
            // it into a position in InventoryList[0], and that ammo is hidden so ammo loaded in a
            // gun is not listed on its own.
            ItemClass RangeType = TypeIndex.TryGetValue("RangedWeapon", out int[] RangeIndex) ? InventoryList[RangeIndex[1]] : null;
            if (RangeType != null && RangeType.Item != null && RangeType.Item.TheSubs.Count > 0)
            {
                for (int i = RangeType.Item.TheSubs.Count - 1; i >= 0; i--)
                {
                    int ind = Convert.ToInt32(RangeType.Item.TheSubs[i].TheSubs[0].TheStats[0].Value);
                    InventoryList[0].Item.TheSubs[AmmoOrder.IndexOf(ind)].IsVisible = false;
                }
            }
            // The ammo label counts visible items only: 10 items with 3 hidden give "Ammo (7)".
            if (InventoryList.Count() > 0 && InventoryList[0].ClassName.StartsWith("Ammo"))
            {
                InventoryList[0].ClassName = "Ammo (" + InventoryList[0].Items.Count(x => x.Item.IsVisible).ToString() + ")";
            }
        }
        /// <summary>
        /// Maps each type to its Classes sub's position and the ordinal of its Instances list among
        /// instance lists. [AmmoItemClasses, MeleeItemClasses, AmmoItemInstances,
        /// MeleeItemInstances, order] gives Ammo [0,0] and Melee [1,1]. An Instances list before
        /// its type's Classes throws, and a type with no instances list keeps -1.
        /// </summary>
        private void BuildIndex()
        {
            TypeIndex.Clear();
            CoreItem inventory = InvenList[InventChoice];

            int IndexCount = 0;
            for (int i = 0; i < inventory.TheSubs.Count; i++)
            {
                if (inventory.TheSubs[i].PropertyName.EndsWith("Classes"))
                {
                    TypeIndex.Add(inventory.TheSubs[i].PropertyName.Remove(inventory.TheSubs[i].PropertyName.Length - 11), new int[] { i, -1 });
                }
                else if (inventory.TheSubs[i].PropertyName.EndsWith("Instances"))
                {
                    TypeIndex[inventory.TheSubs[i].PropertyName.Remove(inventory.TheSubs[i].PropertyName.Length - 13)][1] = IndexCount;
                    IndexCount++;
                }
            }
        }
    }
}
