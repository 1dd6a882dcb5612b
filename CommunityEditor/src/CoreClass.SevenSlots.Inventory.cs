/*
 * Backs the inventory editor view. Selecting an item fills the bound amount, durability, class and
 * gun-mod properties from that item's save tree, and edits to those properties are written
 * straight back into the tree. New items go through AddItem, which relies on CheckExists to insert
 * any missing class and instance arrays into the chosen inventory in a fixed order, then appends
 * the item, its index stat and an ItemOrder entry. AddToBase then links the newest ItemOrder entry
 * into a base slot, so it must follow AddItem. Export writes visible items as comma-separated
 * lines, and import replays those lines through the same AddItem path.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SaveParser;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        /// <summary>
        /// Selecting an item drives the whole detail panel. Only items whose Item.PropertyType is
        /// StructProperty are accepted; anything else, including null, clears the selection and
        /// hides the amount and durability controls.
        /// </summary>
        public ItemClass SelectedInvItem
        {
            get { return selectedinvitem; }
            set
            {
                if (Equals(selectedinvitem, value)) return;

                if (value != null && value.Item.PropertyType == "StructProperty")
                {
                    selectedinvitem = value;

                    // The command and AmmoCount properties are raised again so the view re-reads
                    // them for the new selection; each command getter builds a new command on
                    // every read.
                    OnPropertyChanged("ItemDelete");
                    OnPropertyChanged("DeleteCommand");
                    OnPropertyChanged("DupeItem");
                    OnPropertyChanged("AddMod");
                    OnPropertyChanged("DelMod");
                    OnPropertyChanged("AmmoCount");
                    OnPropertyChanged("SelectedInvItem");

                    // Dropping the last 13 characters of PropertyName gives the type key used by
                    // ItemClassList and UILists.ClassLists. For example, RangedWeaponItemInstances
                    // gives RangedWeapon. Names shorter than 13 characters make Remove throw.
                    string itemType = selectedinvitem.Item.PropertyName.Remove(selectedinvitem.Item.PropertyName.Length - 13);


                    if (itemType == "RangedWeapon")
                    {
                        // For guns, the mod list is the second sub's stats collection itself, so
                        // edits made through GunModList land directly in the save tree.
                        GunModList = selectedinvitem.Item.TheSubs[1].TheStats;
                        AmountText = "Ammo:";
                        AmountVis = Visibility.Visible;

                        // The gun's first sub holds a value whose position in AmmoOrder selects
                        // the matching entry in the first inventory list. That entry's first sub
                        // is shown as the ammo amount, so the value must be present in AmmoOrder.
                        int order = Convert.ToInt32(selectedinvitem.Item.TheSubs[0].TheStats[0].Value);

                        ItemAmount = InventoryList[0].Item.TheSubs[AmmoOrder.IndexOf(order)].TheSubs[0];

                    }
                    else
                    {
                        GunModList = null;

                        AmountText = "Amount:";
                        // Other items show their StackInfo sub as the amount when they have one;
                        // without it, the amount field is hidden.
                        ItemAmount = selectedinvitem.Item.TheSubs.FirstOrDefault(x => x.PropertyName == "StackInfo");

                        if (ItemAmount != null)
                        {
                            AmountVis = Visibility.Visible;
                        }
                        else
                        {
                            AmountVis = Visibility.Hidden;
                        }
                    }


                    // The durability fields are bound to the stat objects themselves, so the view
                    // edits them in place. Items without a Durability stat hide the field.
                    MaxItemDura = selectedinvitem.Item.TheStats.FirstOrDefault(x => x.PropertyName == "PreviousMaxDurability");
                    ItemDura = selectedinvitem.Item.TheStats.FirstOrDefault(x => x.PropertyName == "Durability");

                    if (ItemDura != null)
                    {
                        DuraVis = Visibility.Visible;
                    }
                    else
                    {
                        DuraVis = Visibility.Hidden;
                    }

                    // The class choices come from the type's UILists entry. The current class name
                    // is written to the backing field rather than through SwitchItemClass, because
                    // that setter would write ClassIndex back and, for guns, rewrite the ammo
                    // class. The change is then raised by hand.
                    ItemClassChange = UILists.ClassLists[itemType];
                    switchitemclass = ItemClassList[itemType][Convert.ToInt32(selectedinvitem.Item.TheStats.First(x => x.PropertyName == "ClassIndex").Value)].Value;


                    OnPropertyChanged("SwitchItemClass");
                }
                else
                {
                    selectedinvitem = null;
                    OnPropertyChanged("ItemDelete");
                    OnPropertyChanged("DeleteCommand");
                    OnPropertyChanged("DupeItem");
                    OnPropertyChanged("AddMod");
                    OnPropertyChanged("DelMod");
                    OnPropertyChanged("AmmoCount");
                    OnPropertyChanged("SelectedInvItem");

                    DuraVis = Visibility.Hidden;
                    AmountVis = Visibility.Hidden;
                    ItemClassChange = null;
                }

            }
        }
        #region Gun Mod Lists
        /// <summary>
        /// Replacing the mod list also raises AmmoCount, because the magazine total is summed over
        /// these mods.
        /// </summary>
        public ObservableCollection<SaveObject> GunModList
        {
            get { return _gunModList; }
            set
            {
                if (Equals(GunModList, value)) return;
                _gunModList = value;
                OnPropertyChanged("AmmoCount");
                OnPropertyChanged("GunModList");
            }
        }
        #endregion
        #region Actual Inventory List
        /// <summary>
        /// Replacing the inventory raises the load, import, export and account command properties,
        /// so their bindings pick up freshly built commands.
        /// </summary>
        public ObservableCollection<ItemClass> InventoryList
        {
            get { return _inventoryList; }
            set
            {
                if (Equals(InventoryList, value)) return;

                _inventoryList = value;
                OnPropertyChanged("ExportSurv");
                OnPropertyChanged("ImportSurv");
                OnPropertyChanged("DupeItem");
                OnPropertyChanged("AddMod");
                OnPropertyChanged("ExportItemList");
                OnPropertyChanged("ImportItemList");
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("InventoryList");
            }
        }
        #endregion
        #region Item Class Lists
        public Dictionary<string, string> ItemClassChange
        {
            get { return _itemClassChange; }
            set
            {
                if (Equals(ItemClassChange, value)) return;
                _itemClassChange = value;
                OnPropertyChanged("ItemClassChange");
            }
        }

        /// <summary>
        /// Picking a new class writes its index into the item's ClassIndex stat and refreshes the
        /// display name. The early ordinal comparison keeps a re-bind of the same name from
        /// touching the save.
        /// </summary>
        public string SwitchItemClass
        {
            get { return switchitemclass; }
            set
            {
                if (string.Equals(switchitemclass, value, StringComparison.Ordinal)) return;
                switchitemclass = value;
                if (value != null)
                {
                    string itemType = SelectedInvItem.Item.PropertyName.Remove(SelectedInvItem.Item.PropertyName.Length - 13);

                    SelectedInvItem.Item.TheStats.First(x => x.PropertyName == "ClassIndex").Value = ClassIndex(value);

                    // ClassName is the short name found for the class path in the type's UILists
                    // entry, or ITEM NOT IN LIST. AmmoCount is raised next because it looks up
                    // magazine data by this name.
                    SelectedInvItem.ClassName = UILists.ClassLists[itemType].TryGetValue(value, out string shortName) ? shortName : "ITEM NOT IN LIST";
                    OnPropertyChanged("AmmoCount");

                    if (itemType == "RangedWeapon")
                    {
                        // Guns also get their linked ammo entry updated. FixAmmo reads the gun's
                        // stats only after the ClassIndex write above.
                        FixAmmo(SelectedInvItem.Item);
                    }
                }
                
                OnPropertyChanged("SwitchItemClass");
            }
        }

        /// <summary>
        /// Finds the gun's ammo entry by its AmmoOrder position, inside the sub at position
        /// TypeIndex.Count of the chosen inventory. It reads the gun class from the stat at
        /// position 6 and sets the ammo entry's second stat to the index of the ammo class that
        /// UILists.GunAmmo pairs with that gun class.
        /// </summary>
        private void FixAmmo(CoreItem theGun)
        {
            int ind = AmmoOrder.IndexOf(Convert.ToInt32(theGun.TheSubs[0].TheStats[0].Value));

            CoreItem theNewAmmo = InvenList[InventChoice].TheSubs[TypeIndex.Count].TheSubs[ind];
            string gunClass = ItemClassList["RangedWeapon"][Convert.ToInt32(theGun.TheStats[6].Value)].Value;
            theNewAmmo.TheStats[1].Value = ClassIndex(UILists.GunAmmo[gunClass]);
        }
        #endregion
        #region Item Count
        public string AmountText
        {
            get { return _amountText; }
            set
            {
                if (string.Equals(_amountText, value, StringComparison.Ordinal)) return;
                _amountText = value;
                OnPropertyChanged("AmountText");
            }
        }
        /// <summary>
        /// Holds the CoreItem whose stats the amount field edits: either a gun's ammo entry sub or
        /// an item's StackInfo.
        /// </summary>
        public CoreItem ItemAmount
        {
            get { return _itemAmount; }
            set
            {
                if (Equals(_itemAmount, value)) return;
                _itemAmount = value;
                OnPropertyChanged("ItemAmount");
            }
        }
        public Visibility AmountVis
        {
            get { return _amountVis; }
            set
            {
                if (_amountVis == value) return;
                _amountVis = value;
                OnPropertyChanged("AmountVis");
            }
        }
        #endregion
        #region Item Dura
        public SaveObject ItemDura
        {
            get { return _itemDura; }
            set
            {
                if (Equals(_itemDura, value)) return;
                _itemDura = value;
                OnPropertyChanged("ItemDura");
            }
        }
        public SaveObject MaxItemDura
        {
            get { return _maxItemDura; }
            set
            {
                if (Equals(_maxItemDura, value)) return;
                _maxItemDura = value;
                OnPropertyChanged("MaxItemDura");
            }
        }

        public Visibility DuraVis
        {
            get { return _duraVis; }
            set
            {
                if (_duraVis == value) return;
                _duraVis = value;
                OnPropertyChanged("DuraVis");
            }
        }
        #endregion
        #region Item Manipulations
        /// <summary>
        /// A new command is built on each read and can always run; DeleteItem itself decides
        /// whether anything happens.
        /// </summary>
        public ICommand ItemDelete
        {
            get
            {
                return new RelayCommand(() => DeleteItem(), () => true);
            }
        }


        /// <summary>
        /// Deletion only marks the item. When the selection has no child Items, its ClassName is
        /// replaced and its ClassIndex stat is set to 255, while the item stays in every list and
        /// in the save tree.
        /// </summary>
        private void DeleteItem()
        {
            if (SelectedInvItem != null)
            {
                if (SelectedInvItem.Items.Count == 0)
                {
                    SelectedInvItem.ClassName = "MARKED FOR DELETION";
                    SelectedInvItem.Item.TheStats.First(x => x.PropertyName == "ClassIndex").Value = Convert.ToString(255);
                }
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<string>(Collection => PressDelete(Collection), None => true);
            }
        }

        /// <summary>
        /// Only a parameter of Inventory triggers deletion; any other collection name is ignored.
        /// </summary>
        private void PressDelete(string Collection)
        {
            if (Collection == "Inventory")
            {
                DeleteItem();
            }
        }

        public ICommand DupeItem
        {
            get
            {
                return new RelayCommand<CoreItem>(Duping => AddItem(Duping), item => true);
            }
        }

        /// <summary>
        /// Duplicates the item with the CoreItem copy constructor, but takes the type and
        /// ClassIndex from the current selection rather than from the passed item, so
        /// SelectedInvItem must be set. The copy then gets a base slot through AddToBase.
        /// </summary>
        private void AddItem(CoreItem Duping)
        {
            if (Duping != null)
            {
                CoreItem theCopy = new CoreItem(Duping);

                string newType = SelectedInvItem.Item.PropertyName.Remove(SelectedInvItem.Item.PropertyName.Length - 13);
                AddItem(newType, theCopy, SelectedInvItem.Item.TheStats.First(x => x.PropertyName == "ClassIndex").Value);
                AddToBase();
            }
        }

        /// <summary>
        /// Builds a new item from a class name. The type comes from GetItemType, CheckExists makes
        /// sure the type's arrays are in the inventory first, and an ItemTemplate carries the count
        /// and durability strings.
        /// </summary>
        private void AddItem(string newClass, string count = "1", string dura = "300")
        {
            string newType = GetItemType(newClass);

            CheckExists(newType);

            string ClassInd = ClassIndex(newClass);

            ItemTemplate create = new ItemTemplate(newType, ClassInd, count, dura);

            AddItem(newType, create, ClassInd);
        }

        /// <summary>
        /// Appends an item to the inventory list found through TypeIndex, whose second element is
        /// that list's position in InventoryList.
        /// </summary>
        private void AddItem(string theType, CoreItem theItem, string ClassIndex)
        {
            ItemClass theList = null;
            if (TypeIndex.TryGetValue(theType, out int[] TheIndex))
            {
                theList = InventoryList[TheIndex[1]];
            }

            if (theList != null)
            {
                // The item is added only when its class path has a short name in UILists;
                // otherwise it is reported through Debug.Bug and skipped.
                if (UILists.ClassLists[theType].TryGetValue(ItemClassList[theType][Convert.ToInt32(ClassIndex)].Value, out string nm))
                {
                    CoreItem theInv = theList.Item;

                    // New indexes continue after the highest existing one, not after the count:
                    // indexes 0, 1 and 4 give 5, and an empty list starts at 0. The item and its
                    // instance stat share this index.
                    int NextIndex = theInv.TheSubs.Count > 0 ? theInv.TheSubs.Max(x => x.Index) + 1 : 0;

                    theInv.TheSubs.Add(theItem);
                    theInv.TheSubs.Last().Index = NextIndex;
                    theInv.TheStats.Add(new SaveObject { Index = NextIndex, PropertyName = theType + "ItemInstances", PropertyType = "StructProperty", TheType = theType + "ItemInstanceSave" });

                    theList.Items.Add(new ItemClass { Item = theInv.TheSubs.Last(), ClassName = nm, ItemType = theType });
                }
                else
                {
                    Debug.Bug("Can't find item: " + ItemClassList[theType][Convert.ToInt32(ClassIndex)].Value);
                }
            }

            // An ItemOrder entry is appended even when the type has no list or its class was not
            // found. AddToBase and the ammo link in InsertInventory both treat the last ItemOrder
            // entry as the one just added.
            int NextItemOrder = ItemOrder.TheStats.Count > 0 ? ItemOrder.TheStats.Max(x => x.Index) + 1 : 0;
            ItemOrder.TheStats.Add(new SaveObject { Index = NextItemOrder, PropertyName = "ItemOrder", PropertyType = "ByteProperty", Value = "EItemTypeIndex::" + theType });
        }

        /// <summary>
        /// Makes sure the chosen inventory has the arrays a type needs. TheSubs and TheStats are
        /// treated as ItemClassList.Count class arrays followed by instance arrays in InventoryList
        /// order. A TypeIndex miss adds both arrays; a second element of -1 adds only the instance
        /// array.
        /// </summary>
        private void CheckExists(string newType)
        {
            TypeIndex.TryGetValue(newType, out int[] theIndex);
            if (theIndex == null || theIndex[1] == -1)
            {
                // The new array's rank in UILists.InsertInstances decides where it goes among the
                // existing instance arrays.
                int InstanceTypeIndex = Array.IndexOf(UILists.InsertInstances, newType + "ItemInstances");

                CoreItem theinventory = InvenList[InventChoice];
                for (int i = 0; i < InventoryList.Count; i++)
                {
                    int found = Array.IndexOf(UILists.InsertInstances, InventoryList[i].Item.PropertyName);

                    // Inserts before the first existing instance array that ranks after the new
                    // type. If none does, the loop stops on the last entry and, when that entry
                    // ranks lower, moves one past it so the array is appended. An empty
                    // InventoryList inserts nothing.
                    if (found > InstanceTypeIndex || i == InventoryList.Count - 1)
                    {
                        if (found < InstanceTypeIndex && i == InventoryList.Count - 1)
                        {
                            i++;
                        }

                        // The instance block runs before the class block, so its
                        // ItemClassList.Count offset still matches the unshifted class arrays. The
                        // sub and the stat both take the highest stat index plus one, computed
                        // before the stat goes in, so they share one index.
                        theinventory.TheSubs.Insert(ItemClassList.Count + i, new CoreItem { Index = theinventory.TheStats.Max(y => y.Index) + 1, PropertyName = newType + "ItemInstances", SubStruct = newType + "ItemInstanceSave", ArrayType = "StructProperty" });
                        theinventory.TheStats.Insert(ItemClassList.Count + i, new SaveObject { Index = theinventory.TheStats.Max(y => y.Index) + 1, PropertyName = newType + "ItemInstances", PropertyType = "ArrayProperty", TheType = "StructProperty" });

                        break;
                    }
                }
            }

            if (theIndex == null)
            {
                // Class arrays are ordered by their rank in UILists.InsertClasses and sit within
                // the first ItemClassList.Count positions.
                int ClassTypeIndex = Array.IndexOf(UILists.InsertClasses, newType + "ItemClasses");

                CoreItem theinventory = InvenList[InventChoice];

                for (int i = 0; i < ItemClassList.Count; i++)
                {
                    int found = Array.IndexOf(UILists.InsertClasses, theinventory.TheSubs[i].PropertyName);

                    // Uses the same placement rule as the instance block: before the first
                    // higher-ranked class array, or after the last one when every existing array
                    // ranks lower.
                    if (found > ClassTypeIndex || i == ItemClassList.Count - 1)
                    {
                        if (found < ClassTypeIndex && i == ItemClassList.Count - 1)
                        {
                            i++;
                        }

                        theinventory.TheSubs.Insert(i, new CoreItem { Index = theinventory.TheStats.Max(y => y.Index) + 1, PropertyName = newType + "ItemClasses", ArrayType = "AssetObjectProperty" });
                        theinventory.TheStats.Insert(i, new SaveObject { Index = theinventory.TheStats.Max(y => y.Index) + 1, PropertyName = newType + "ItemClasses", PropertyType = "ArrayProperty", TheType = "AssetObjectProperty" });

                        break;
                    }
                }
            }

            // InitItems runs only when one of the blocks above may have inserted an array.
            if (theIndex == null || theIndex[1] == -1)
            {
                InitItems();
            }
        }

        /// <summary>
        /// Adds a slot to the base inventory, which is the first sub of the Inventory entry under
        /// CommData's fourth sub. The slot points at the last ItemOrder entry, so this must run
        /// right after the AddItem call whose entry it should reference. For example, with 8
        /// ItemOrder stats the slot's Index is 7.
        /// </summary>
        private void AddToBase()
        {
            CoreItem thebase = CommData.TheSubs[3].TheSubs.First(x => x.PropertyName == "Inventory").TheSubs[0];

            int newIndex = thebase.TheStats.Count > 0 ? thebase.TheStats.Max(x => x.Index) + 1 : 0;
            thebase.TheSubs.Add(new CoreItem { Index = newIndex, PropertyName = "ItemInstanceSave", SubStruct = "ItemInstanceSave" });

            // Both indexes are read from TheStats before the Slots stat is added, so the new sub
            // and its Slots stat share one index.
            int newIndex2 = thebase.TheStats.Count > 0 ? thebase.TheStats.Max(x => x.Index) + 1 : 0;
            thebase.TheStats.Add(new SaveObject { Index = newIndex2, PropertyName = "Slots", PropertyType = "StructProperty", TheType = "ItemInstanceSave" });
            thebase.TheSubs.Last().TheStats.Add(new SaveObject { Index = 0, PropertyName = "Index", PropertyType = "IntProperty", Value = Convert.ToString(ItemOrder.TheStats.Count() - 1) });
            Terminate(thebase.TheSubs.Last().TheStats);
        }
        #endregion
        #region Ammo Order / Mod Stuff
        /// <summary>
        /// This is the selected entry in GunModList; changing it also refreshes the class name
        /// shown for it and the DelMod command.
        /// </summary>
        public SaveObject ModObj
        {
            get { return _modObj; }
            set
            {
                if (Equals(_modObj, value)) return;
                _modObj = value;
                OnPropertyChanged("ModChange");
                OnPropertyChanged("DelMod");
                OnPropertyChanged("ModObj");
            }
        }

        public string ModChange
        {
            get
            {
                // Maps the mod's stored index into the RangedWeaponMod class list; with no
                // selection, it shows an empty string.
                return ModObj == null ? "" : ItemClassList["RangedWeaponMod"][Convert.ToInt32(ModObj.Value)].Value;
            }
            set
            {
                if (string.Equals(ModChange, value, StringComparison.Ordinal)) return;

                if (ModObj != null)
                {
                    ModObj.Value = ClassIndex(value);

                    // GunModList is raised so the list shows the new class. The selected entry is
                    // kept in a local and assigned again in case that refresh changes ModObj.
                    SaveObject tempModObj = ModObj;

                    OnPropertyChanged("GunModList");
                    ModObj = tempModObj;
                }

                OnPropertyChanged("ModChange");
            }
        }

        public int ModAddCount
        {
            get { return _modAddCount; }
            set
            {
                if (_modAddCount == value) return;
                _modAddCount = value;
                OnPropertyChanged("AddMod");
                OnPropertyChanged("ModAddCount");
            }
        }

        public string ModAddClass
        {
            get { return _modAddClass; }
            set
            {
                if (string.Equals(_modAddClass, value, StringComparison.Ordinal)) return;
                _modAddClass = value;
                OnPropertyChanged("AddMod");
                OnPropertyChanged("ModAddClass");
            }
        }

        public ICommand AddMod
        {
            get { return new RelayCommand(AddMods); }
        }

        private void AddMods()
        {
            AddMods(-1);
        }

        /// <summary>
        /// Adds ModAddCount copies of the ModAddClass mod to the selected gun. CheckExists runs
        /// before any check, so the mod arrays exist even when nothing ends up added. A count of
        /// zero or less adds nothing.
        /// </summary>
        private void AddMods(int place = -1)
        {
            CheckExists("RangedWeaponMod");

            if (SelectedInvItem != null && !string.IsNullOrWhiteSpace(ModAddClass) && SelectedInvItem.ItemType == "RangedWeapon")
            {
                string replaceWith = ClassIndex(ModAddClass);
                int Count = ModAddCount > 0 ? ModAddCount : 0;

                // Indexes continue from the highest existing mod index: mods 0 and 1 with
                // ModAddCount 3 get 2, 3 and 4.
                int NextIndex = SelectedInvItem.Item.TheSubs[1].TheStats.Count > 0 ? SelectedInvItem.Item.TheSubs[1].TheStats.Max(x => x.Index) + 1 : 0;

                for (int i = 0; i < Count; i++)
                {
                    // With place -1 the copies are appended; otherwise each is inserted at place,
                    // so later copies end up ahead of earlier ones.
                    if (place == -1)
                    {
                        SelectedInvItem.Item.TheSubs[1].TheStats.Add(new SaveObject { Index = NextIndex, PropertyName = "ModClassIndices", PropertyType = "IntProperty", Value = replaceWith });
                    }
                    else
                    {
                        SelectedInvItem.Item.TheSubs[1].TheStats.Insert(place == -1 ? 0 : place, new SaveObject { Index = NextIndex, PropertyName = "ModClassIndices", PropertyType = "IntProperty", Value = replaceWith });

                    }
                    NextIndex++;
                }


                OnPropertyChanged("AmmoCount");
            }
        }

        public ICommand DelMod
        {
            get { return new RelayCommand(DelMods); }
        }

        /// <summary>
        /// Removes the selected entry from the gun's mod collection, which is the same collection
        /// GunModList exposes, so the view updates without GunModList being reassigned.
        /// </summary>
        private void DelMods()
        {
            if (ModObj != null && SelectedInvItem != null)
            {
                SelectedInvItem.Item.TheSubs[1].TheStats.Remove(ModObj);
                OnPropertyChanged("AmmoCount");
            }
        }

        /// <summary>
        /// Derives the magazine size from UILists.AmmoCount. The entry for the gun's ClassName
        /// gives the base in its second element, where an empty string counts as 0. Each mod adds
        /// the value of the entry for the text after the last dot in its class path. A mod entry
        /// marked Rep returns its value at once, replacing the total. For example, a base of 30
        /// with mods of +10 and +5 gives 45, but if the second mod were Rep 20 the result would be
        /// 20.
        /// </summary>
        public int AmmoCount
        {
            get
            {

                if (GunModList != null && SelectedInvItem != null)
                {
                    UILists.AmmoCount.TryGetValue(SelectedInvItem.ClassName, out string[] ammo);
                    if (ammo == null) { return 0; }
                    int Magazine = ammo[1] == "" ? 0 : Convert.ToInt32(ammo[1]);

                    for (int j = 0; j < GunModList.Count; j++)
                    {
                        int modmag = 0;

                        string Modclass = ItemClassList["RangedWeaponMod"][Convert.ToInt32(GunModList[j].Value)].Value;

                        // LastIndexOf gives -1 when the path has no dot, so start becomes 0 and
                        // the whole path is used.
                        int start = Modclass.LastIndexOf('.') + 1;

                        if (UILists.AmmoCount.TryGetValue(Modclass.Substring(start, Modclass.Length - start), out string[] modEntry))
                        {
                            if (modEntry[0] == "Rep")
                            {
                                return Convert.ToInt32(modEntry[1]);
                            }
                            modmag = Convert.ToInt32(modEntry[1]);
                        }
                        Magazine += modmag;

                    }

                    return Magazine;
                }
                return 0;
            }
        }
        #endregion
        #region Item List
        public ICommand ExportItemList
        {
            get { return new RelayCommand(ItemListExport); }
        }


        /// <summary>
        /// Writes every visible item of every list to ItemExport.txt in the working directory,
        /// replacing any earlier file, using the lines ItemToString builds.
        /// </summary>
        private void ItemListExport()
        {
            List<string> exports = new List<string>();

            for (int i = 0; i < InventoryList.Count; i++)
            {
                for (int j = 0; j < InventoryList[i].Items.Count; j++)
                {
                    if (InventoryList[i].Items[j].Item.IsVisible)
                    {
                        exports.AddRange(ItemToString(InventoryList[i].Items[j].Item));
                    }
                }
            }

            File.WriteAllLines("ItemExport.txt", exports);
            MessageBox.Show("Items Exported!");
        }

        /// <summary>
        /// Produces name,amount,durability, with null for a missing StackInfo or Durability. A gun
        /// adds its mod count to that line, takes its amount from the linked ammo entry, and is
        /// followed by one line for the ammo class and one line per mod class. This is the layout
        /// InsertInventory reads back.
        /// </summary>
        private List<string> ItemToString(CoreItem TheItem)
        {
            List<string> theModList = new List<string>();
            string ammoclass = null;

            List<string> returner = new List<string>();

            int classIndex = Convert.ToInt32(TheItem.TheStats.First(z => z.PropertyName == "ClassIndex").Value);
            string theType = TheItem.PropertyName.Remove(TheItem.PropertyName.Length - 13);
            string itemName = ItemClassList[theType][classIndex].Value;

            CoreItem theAmount = TheItem.TheSubs.FirstOrDefault(z => z.PropertyName == "StackInfo");
            string itemamount = "null";
            if (theAmount != null)
            {
                itemamount = theAmount.TheStats[0].Value;
            }

            string theDurability = "null";
            SaveObject durability = TheItem.TheStats.FirstOrDefault(z => z.PropertyName == "Durability");
            if (durability != null)
            {
                // Durability is cut at the first comma and then at the first dot, so 287.5 becomes
                // 287. The cut is written into the stat itself, so exporting also changes the
                // value held in the save tree.
                durability.Value = durability.Value.Contains(',') ? durability.Value.Split(',')[0] : durability.Value;
                durability.Value = durability.Value.Contains('.') ? durability.Value.Split('.')[0] : durability.Value;
                theDurability = durability.Value;
            }

            if (theType == "RangedWeapon")
            {
                int ammoindices = Convert.ToInt32(TheItem.TheSubs[0].TheStats[0].Value);
                CoreItem ammo = InventoryList[0].Item.TheSubs[AmmoOrder.IndexOf(ammoindices)];
                itemamount = ammo.TheSubs[0].TheStats[0].Value;
                ammoclass = ItemClassList["Ammo"][Convert.ToInt32(ammo.TheStats[1].Value)].Value;
                for (int j = 0; j < TheItem.TheSubs[1].TheStats.Count; j++)
                {
                    theModList.Add(ItemClassList["RangedWeaponMod"][Convert.ToInt32(TheItem.TheSubs[1].TheStats[j].Value)].Value);
                }
            }

            string mainLine = itemName + "," + itemamount + "," + theDurability;
            if (theType == "RangedWeapon")
            {
                mainLine += "," + theModList.Count.ToString();
            }
            returner.Add(mainLine);

            if (theType == "RangedWeapon")
            {
                returner.Add(ammoclass);
                returner.AddRange(theModList);
            }


            return returner;
        }

        public ICommand ImportItemList
        {
            get { return new RelayCommand(ItemListImport); }
        }



        /// <summary>
        /// Cancelling the dialog leaves FileName empty, so nothing is imported. InitItems runs
        /// before the lines are inserted, and InventChoice is passed as ToBase, so base slots are
        /// added only when InventChoice is 0.
        /// </summary>
        private void ItemListImport()
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                InitialDirectory = Directory.GetCurrentDirectory()
            };
            dlg.ShowDialog();
            if (dlg.FileName != "")
            {

                InitItems();
                InsertInventory(File.ReadAllLines(dlg.FileName).ToList(), InventChoice);


                MessageBox.Show("Items Imported!");
            }
        }

        /// <summary>
        /// Replays exported lines through AddItem and skips blank ones. A line with three fields is
        /// a plain item. Any other line is a gun: its next line is the ammo class, and the
        /// following mod-count lines are mod classes, so i is advanced past all of them.
        /// </summary>
        private void InsertInventory(List<string> theImports, int ToBase = 0)
        {
            for (int i = 0; i < theImports.Count; i++)
            {
                if (theImports[i] != "")
                {
                    string[] LineSplit = theImports[i].Split(',').Select(y => y.Trim()).ToArray();

                    if (LineSplit.Length == 3)
                    {
                        // A durability of null becomes an empty string; otherwise it is parsed
                        // with NumberStyles.Float under the current culture and formatted back to
                        // a string.
                        AddItem(LineSplit[0], LineSplit[1], LineSplit[2] == "null" ? "" : Convert.ToString(Double.Parse(LineSplit[2], NumberStyles.Float)));
                        if (ToBase == 0)
                            AddToBase();
                    }
                    else
                    {
                        // The gun is created with an empty count, because its amount goes to the
                        // ammo line read below.
                        AddItem(LineSplit[0], "", LineSplit[2] == "null" ? "" : Convert.ToString(Double.Parse(LineSplit[2], NumberStyles.Float)));
                        if (ToBase == 0)
                            AddToBase();

                        int modCount = Convert.ToInt32(LineSplit[3]);
                        i++;

                        // The ammo is added with the gun's amount and gets no base slot. The gun
                        // is the last entry of the ranged-weapon list, and its ammo link is set to
                        // the last ItemOrder position, which is the entry AddItem just appended
                        // for this ammo.
                        AddItem(theImports[i], LineSplit[1], "");
                        CoreItem TheGun = InventoryList[TypeIndex["RangedWeapon"][1]].Items.Last().Item;
                        TheGun.TheSubs[0].TheStats[0].Value = Convert.ToString(ItemOrder.TheStats.Count() - 1);

                        int nextModIndex = TheGun.TheSubs[1].TheStats.Count > 0 ? TheGun.TheSubs[1].TheStats.Max(y => y.Index) + 1 : 0;
                        // The mod arrays are ensured only when the gun has at least one mod.
                        if (modCount > 0)
                            CheckExists("RangedWeaponMod");
                        for (int j = 0; j < modCount; j++)
                        {
                            string modClassIndex = ClassIndex(theImports[i + j + 1]);
                            TheGun.TheSubs[1].TheStats.Add(new SaveObject { Index = nextModIndex, PropertyName = "ModClassIndices", PropertyType = "IntProperty", Value = modClassIndex });
                            nextModIndex++;
                        }
                        i += modCount;
                    }
                }
            }
        }
        #endregion
    }
}
