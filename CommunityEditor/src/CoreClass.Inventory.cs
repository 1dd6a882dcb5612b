using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

using GalaSoft.MvvmLight.Command;

using SaveParser;

namespace Community_Editor
{
    /// <summary>
    /// Core class of the entire program. Contains all of the definitions pertaining to the items, as well as information technical to how the save is operated upon int a useful way. This 
    /// WPF Binding compatible class is the template for the data-context of all WPF controls.
    /// </summary>
    public partial class CoreClass : UpdateClass
    {
        /// <summary>
        /// The selected item. This item allows to view its derived class type, the amount in a ItemInstance object or ammo for guns, the durability, gun mods and the option to duplicate, as well as add and remove objects that correspond to it, such as mods.
        /// </summary>
        public ItemClass SelectedInvItem
        {
            get { return selectedinvitem; }
            set
            {
                if (Equals(selectedinvitem, value))
                    return;
                if (value != null && value.Item.PropertyType == "StructProperty")
                {
                    selectedinvitem = value;
                    // Send all changes
                    OnPropertyChanged("ItemDelete");
                    OnPropertyChanged("DeleteCommand");
                    OnPropertyChanged("DupeItem");
                    OnPropertyChanged("AddMod");
                    OnPropertyChanged("DelMod");
                    OnPropertyChanged("AmmoCount");
                    OnPropertyChanged("SelectedInvItem");
                    // Start the process of updating the display ListBox objects
                    string itemType = selectedinvitem.Item.PropertyName.Remove(selectedinvitem.Item.PropertyName.Length - 13);
                    // Only ranged weapons have the mods and ammo to view
                    if (itemType == "RangedWeapon")
                    {
                        GunModList = selectedinvitem.Item.TheSubs[1].TheStats; // Gun Mod List
                        AmountText = "Ammo:";
                        AmountVis = Visibility.Visible;
                        // A gun stores no amount of its own. Its first sub's first stat holds a
                        // stack index, and AmmoOrder turns that index into a position in the ammo
                        // list. The amount shown is that ammo entry's stack, so editing "Ammo:"
                        // writes to the ammo entry, not to the gun.
                        int itemIndex = Convert.ToInt32(selectedinvitem.Item.TheSubs[0].TheStats[0].Value); // Get stack index
                        ItemAmount = InventoryList[0].Item.TheSubs[AmmoOrder.IndexOf(itemIndex)].TheSubs[0]; // Using the index of the stack, retrieve ammo values from a separate list and combine the two internally
                    }
                    else // Not a gun, standard item amount. Rebind to subitem of selectedinv item.
                    {
                        GunModList = null;
                        AmountText = "Amount:";
                        ItemAmount = selectedinvitem.Item.TheSubs.FirstOrDefault(x => x.PropertyName == "StackInfo");
                        if (ItemAmount != null)
                            AmountVis = Visibility.Visible;
                        else
                            AmountVis = Visibility.Hidden;
                    }
                    // This is the main reason the UI uses more resources to load.
                    MaxItemDura = selectedinvitem.Item.TheStats.FirstOrDefault(x => x.PropertyName == "PreviousMaxDurability");
                    ItemDura = selectedinvitem.Item.TheStats.FirstOrDefault(x => x.PropertyName == "Durability");
                    if (ItemDura != null)
                        DuraVis = Visibility.Visible;
                    else
                        DuraVis = Visibility.Hidden;
                    ItemClassChange = UILists.ClassLists[itemType];
                    // Writes the backing field rather than SwitchItemClass, so showing the current
                    // class does not run the setter, which would write ClassIndex back and, for
                    // guns, call FixAmmo. The stored ClassIndex is used as a position in
                    // ItemClassList for this type.
                    switchitemclass = ItemClassList[itemType][Convert.ToInt32(selectedinvitem.Item.TheStats.First(x => x.PropertyName == "ClassIndex").Value)].Value;
                    OnPropertyChanged("SwitchItemClass");
                }
                else // Quickly deactivate all buttons when nothing is selected
                {
                    selectedinvitem = null;
                    // Send all changes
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

        /// <summary>
        /// The list of mods in the ListBox corresponding to the SelectedInvItem
        /// </summary>
        public ObservableCollection<SaveObject> GunModList
        {
            get { return _gunModList; }
            set
            {
                if (Equals(_gunModList, value))
                    return;
                _gunModList = value;
                // AmmoCount is computed from this list, so it must be re-raised whenever the list
                // is replaced.
                OnPropertyChanged("AmmoCount");
                OnPropertyChanged("GunModList");
            }
        }

        /// <summary>
        /// The master list of items for the ListView. Note that it is structured as a list of lists. Each stack is a list of items
        /// </summary>
        public ObservableCollection<ItemClass> InventoryList
        {
            get { return _inventoryList; }
            set
            {
                if (Equals(_inventoryList, value))
                    return;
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

        // item class

        /// <summary>
        /// One of the core lists of this program. All possible values to switch an item between in the upper right hand drop-down
        /// </summary>
        public Dictionary<string, string> ItemClassChange
        {
            get { return _itemClassChange; }
            set
            {
                if (Equals(_itemClassChange, value))
                    return;
                _itemClassChange = value;
                OnPropertyChanged("ItemClassChange");
            }
        }

        /// <summary>
        /// When a different item is selected, handle only the change. Asides from the combobox, the item has no other use than to temporarily store its value.
        /// </summary>
        public string SwitchItemClass
        {
            get { return switchitemclass; }
            set
            {
                if (string.Equals(switchitemclass, value, StringComparison.Ordinal))
                    return;
                switchitemclass = value;
                if (value != null)
                {
                    string type = SelectedInvItem.Item.PropertyName.Remove(SelectedInvItem.Item.PropertyName.Length - 13);
                    // The new class index goes into the save before ClassName is looked up. If the
                    // short-name lookup fails, the display shows "ITEM NOT IN LIST", but the save
                    // still holds the new index.
                    SelectedInvItem.Item.TheStats.First(x => x.PropertyName == "ClassIndex").Value = ClassIndex(value);
                    String shortname;
                    SelectedInvItem.ClassName = UILists.ClassLists[type].TryGetValue(value, out shortname) ? shortname : "ITEM NOT IN LIST";
                    OnPropertyChanged("AmmoCount");
                    // ClassIndex has already been rewritten above, so FixAmmo sees the new gun
                    // class. A gun switched to another class gets the matching ammo type.
                    if (type == "RangedWeapon")
                        FixAmmo(SelectedInvItem.Item);
                }
                OnPropertyChanged("SwitchItemClass");
            }
        }

        /// <summary>
        /// Fix Ammo by searching for the current stack count, and corresponding values in the list of calculated ammos
        /// </summary>
        /// <param name="theGun"></param>
        private void FixAmmo(CoreItem theGun)
        {
            // Looks up the ammo entry linked to the gun the same way the selection does: the stack
            // index goes through AmmoOrder. That entry's class is then set to the ammo type
            // UILists.GunAmmo gives for the gun's new class. The gun's class is read from
            // TheStats[6], so this relies on ClassIndex being the seventh stat.
            int AmmoIndex = AmmoOrder.IndexOf(Convert.ToInt32(theGun.TheSubs[0].TheStats[0].Value));
            CoreItem theAmmo = InvenList[InventChoice].TheSubs[TypeIndex.Count].TheSubs[AmmoIndex];
            string gunClass = ItemClassList["RangedWeapon"][Convert.ToInt32(theGun.TheStats[6].Value)].Value;
            theAmmo.TheStats[1].Value = ClassIndex(UILists.GunAmmo[gunClass]);
        }

        /// <summary>
        /// Descriptive text bound to the ammo vs amount UI element seen in the lower right hand corner, above the two integer values
        /// </summary>
        public string AmountText
        {
            get { return _amountText; }
            set
            {
                if (string.Equals(_amountText, value, StringComparison.Ordinal))
                    return;
                _amountText = value;
                OnPropertyChanged("AmountText");
            }
        }

        /// <summary>
        /// This is the ItemInstanceStack from the SelectedInvItem. It can be accessed from either the LIsTBox selection or the combobox lookup from UIClass.
        /// </summary>
        public CoreItem ItemAmount
        {
            get { return _itemAmount; }
            set
            {
                if (Equals(_itemAmount, value))
                    return;
                _itemAmount = value;
                OnPropertyChanged("ItemAmount");
            }
        }

        /// <summary>
        /// Some items do not have a ItemInstanceStack, and this visibility will determine if it will be invisible to the UI
        /// </summary>
        public Visibility AmountVis
        {
            get { return _amountVis; }
            set
            {
                if (_amountVis == value)
                    return;
                _amountVis = value;
                OnPropertyChanged("AmountVis");
            }
        }

        /// <summary>
        /// The current durability of the selected object, taken from its SaveObject of SaveParser
        /// </summary>
        public SaveObject ItemDura
        {
            get { return _itemDura; }
            set
            {
                if (Equals(_itemDura, value))
                    return;
                _itemDura = value;
                OnPropertyChanged("ItemDura");
            }
        }

        /// <summary>
        /// The maximum durability of the selected object, taken from its SaveObject of SaveParser
        /// </summary>
        public SaveObject MaxItemDura
        {
            get { return _maxItemDura; }
            set
            {
                if (Equals(_maxItemDura, value))
                    return;
                _maxItemDura = value;
                OnPropertyChanged("MaxItemDura");
            }
        }

        /// <summary>
        /// Some items do not have a durability, and this visibility will determine if it will be invisible to the UI
        /// </summary>
        public Visibility DuraVis
        {
            get { return _duraVis; }
            set
            {
                if (_duraVis == value)
                    return;
                _duraVis = value;
                OnPropertyChanged("DuraVis");
            }
        }

        // Inventory
        /// <summary>
        /// When the delete item button is pressed rename the shortname string "MARKED FOR DELETION", and delete its ClassIndex (255) so it is not considered
        /// </summary>
        public ICommand ItemDelete
        {
            get
            {
                // A new command is built on every read. The OnPropertyChanged calls that use
                // command names make bindings read a fresh one. The false is MVVM Light's
                // keepTargetAlive flag.
                return new RelayCommand(DeleteItem, false);
            }
        }

        private void DeleteItem()
        {
            // Only entries with no child items are marked, so a type's stack row is never deleted.
            // The item stays in the save but gets class index 255 and a marker name.
            if (SelectedInvItem != null && SelectedInvItem.Items.Count == 0)
            {
                SelectedInvItem.ClassName = "MARKED FOR DELETION";
                SelectedInvItem.Item.TheStats.First(x => x.PropertyName == "ClassIndex").Value = Convert.ToString(255);
            }
        }

        /// <summary>
        /// Press Delete key to delete the selected option in the ListBox. Requires the collection from the control to use it to determine if it should start at the Inventory Stack,
        /// or the Vault Container Crate beginning index, which are effectively two seperate ListBox.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<string>(PressDelete, false);
            }
        }

        private void PressDelete(string Collection)
        {
            // Only the "Inventory" list reacts to the Delete key. Any other collection name does
            // nothing.
            if (Collection == "Inventory")
            {
                DeleteItem();
            }
        }

        /// <summary>
        /// Duplicates the current selected item
        /// </summary>
        public ICommand DupeItem
        {
            get
            {
                return new RelayCommand<CoreItem>(AddItem, false);
            }
        }

        private void AddItem(CoreItem Duping)
        {
            if (Duping != null)
            {
                // The duplicate is built with CoreItem's copy constructor and then added and
                // linked like a newly created item.
                CoreItem theCopy = new CoreItem(Duping);
                // The type and class index come from SelectedInvItem, not from Duping, so both
                // must refer to the same item. A null selection throws here.
                string itemType = SelectedInvItem.Item.PropertyName.Remove(SelectedInvItem.Item.PropertyName.Length - 13);
                AddItem(itemType, theCopy, SelectedInvItem.Item.TheStats.First(x => x.PropertyName == "ClassIndex").Value);
                AddToBase();
            }
        }

        /// <summary>
        /// Add behind the scenes, no need to duplicate value
        /// </summary>
        /// <param name="newClass">Desired start</param>
        /// <param name="count">Starting stack count</param>
        /// <param name="dura">Starting Dura</param>
        private void AddItem(string newClass, string count = "1", string dura = "300")
        {
            string itemType = GetItemType(newClass);
            CheckExists(itemType);
            string classIndex = ClassIndex(newClass);
            ItemTemplate newItem = new ItemTemplate(itemType, classIndex, count, dura);
            AddItem(itemType, newItem, classIndex);
        }

        /// <summary>
        /// A behind the scenes way to add an item, when the type index and class index are already known
        /// </summary>
        /// <param name="theType"></param>
        /// <param name="theItem">Corresponding item type</param>
        /// <param name="ClassIndex">Key index of the item type, i.e. where it is found in the item class list</param>
        private void AddItem(string theType, CoreItem theItem, string ClassIndex)
        {
            ItemClass theList;
            // TryGetValue leaves theIndex null when the type has no entry.
            TypeIndex.TryGetValue(theType, out int[] theIndex); // Could be null if added from Import, hence it will be null before being affected by the rest of this method
            if (theIndex != null)
                theList = InventoryList[theIndex[1]]; // Corresponding list of items, based on the class
            else
                theList = null;
            if (theList != null) // Either way, add to Inventory
            {
                if (UILists.ClassLists[theType].TryGetValue(ItemClassList[theType][Convert.ToInt32(ClassIndex)].Value, out string theShortName))
                {
                    CoreItem theInv = theList.Item;
                    // A new Index is one past the highest in use, not the count, so gaps never
                    // cause a clash. For example, indices 0, 1 and 4 give 5, and an empty list
                    // gives 0.
                    int nextIndex = theInv.TheSubs.Count > 0 ? theInv.TheSubs.Max(x => x.Index) + 1 : 0;
                    theInv.TheSubs.Add(theItem); // Add to the item list
                    theInv.TheSubs.Last().Index = nextIndex;
                    theInv.TheStats.Add(new SaveObject()
                    {
                        Index = nextIndex,
                        PropertyName = theType + "ItemInstances",
                        PropertyType = "StructProperty",
                        TheType = theType + "ItemInstanceSave"
                    });
                    theList.Items.Add(new ItemClass()
                    { // Add item to the list of a particular item type
                        Item = theInv.TheSubs.Last(),
                        ClassName = theShortName,
                        ItemType = theType
                    });
                }
                else
                {
                    Debug.Bug("Can't find item: " + ItemClassList[theType][Convert.ToInt32(ClassIndex)].Value);
                }
            }
            // An ItemOrder entry is appended on every call, whether or not the item reached a list
            // above. AddToBase and the gun link in InsertInventory rely on Count - 1 being the
            // entry just added.
            int nextOrderIndex = ItemOrder.TheStats.Count > 0 ? ItemOrder.TheStats.Max(x => x.Index) + 1 : 0;
            ItemOrder.TheStats.Add(new SaveObject()
            {
                Index = nextOrderIndex,
                PropertyName = "ItemOrder",
                PropertyType = "ByteProperty",
                Value = "EItemTypeIndex::" + theType // Item type to add to the ItemOrders that are stored in the real save
            });
        }

        /// <summary>
        /// Check if an item exists. All of this is to check if the item exists in the save at the get-go before doing anything, or in the CoreItem representation of save.
        /// </summary>
        /// <param name="newType">The fully derived CoreItem names</param>
        private void CheckExists(string newType)
        {
            TypeIndex.TryGetValue(newType, out int[] theIndex);
            // Entire segment checked at once, if both class and ItemInstances are not set, Ammo and Gun types must be added to the save, to start off. First check for -1
            if (theIndex == null || (theIndex != null && theIndex[1] == -1)) // Only check Items if and only if it contains -1. Or is not there at all.
            {
                // Array.IndexOf gives each name its rank in UILists.InsertInstances, and a name
                // not in that list ranks -1. The new array goes in before the first existing one
                // of higher rank, so the order of arrays in the save follows InsertInstances.
                int n = Array.IndexOf(UILists.InsertInstances, newType + "ItemInstances"); // Check if the ItemInstances need to be inserted in the save
                CoreItem inventory = InvenList[InventChoice];
                for (int i = 0; i < InventoryList.Count; i++)
                {
                    int v = Array.IndexOf(UILists.InsertInstances, InventoryList[i].Item.PropertyName);
                    if (v > n)
                    {
                        // Instance arrays come after the ItemClassList.Count class arrays in
                        // TheSubs and TheStats, hence the offset. The sub is inserted before the
                        // stat, so both take the same Index: the stat list's max plus one at that
                        // moment.
                        inventory.TheSubs.Insert(ItemClassList.Count + i, new CoreItem()
                        { // Add the CoreItem representation of Item Instances
                            Index = inventory.TheStats.Max(y => y.Index) + 1,
                            PropertyName = newType + "ItemInstances",
                            SubStruct = newType + "ItemInstanceSave",
                            ArrayType = "StructProperty"
                        });
                        inventory.TheStats.Insert(ItemClassList.Count + i, new SaveObject()
                        { // Add the Save Parser representation of Item Instances
                            Index = inventory.TheStats.Max(y => y.Index) + 1,
                            PropertyName = newType + "ItemInstances",
                            PropertyType = "ArrayProperty",
                            TheType = "StructProperty"
                        });
                        break;
                    }
                    else if (i == InventoryList.Count - 1)
                    {
                        if (v < n)
                            i++;
                        inventory.TheSubs.Insert(ItemClassList.Count + i, new CoreItem()
                        { // Add the CoreItem representation of Item Instances
                            Index = inventory.TheStats.Max(y => y.Index) + 1,
                            PropertyName = newType + "ItemInstances",
                            SubStruct = newType + "ItemInstanceSave",
                            ArrayType = "StructProperty"
                        });
                        inventory.TheStats.Insert(ItemClassList.Count + i, new SaveObject()
                        { // Add the Save Parser representation of Item Instances
                            Index = inventory.TheStats.Max(y => y.Index) + 1,
                            PropertyName = newType + "ItemInstances",
                            PropertyType = "ArrayProperty",
                            TheType = "StructProperty"
                        });
                        break;
                    }
                }
            }
            // Class arrays are only added when the type is missing entirely. A -1 entry already
            // has its ItemClasses array and only lacked instances.
            if (theIndex == null) // Class attributes and array should be seperate. But the Items need to be rewritten always.
            {
                int n = Array.IndexOf(UILists.InsertClasses, newType + "ItemClasses"); // Check if the ItemClasses need to be inserted in the save
                CoreItem inventory = InvenList[InventChoice];
                for (int i = 0; i < ItemClassList.Count; i++)
                {
                    // Only the first ItemClassList.Count subs are compared, because those are the
                    // class arrays. Ranks come from UILists.InsertClasses.
                    int v = Array.IndexOf(UILists.InsertClasses, inventory.TheSubs[i].PropertyName);
                    if (v > n)
                    {
                        inventory.TheSubs.Insert(i, new CoreItem() { Index = inventory.TheStats.Max(y => y.Index) + 1, PropertyName = newType + "ItemClasses", ArrayType = "AssetObjectProperty" }); // Add the CoreItem representation of Item Classes
                        inventory.TheStats.Insert(i, new SaveObject() { Index = inventory.TheStats.Max(y => y.Index) + 1, PropertyName = newType + "ItemClasses", PropertyType = "ArrayProperty", TheType = "AssetObjectProperty" }); // Add the Save Parser representation of Item Classes
                        break;
                    }
                    else if (i == ItemClassList.Count - 1)
                    {
                        if (v < n)
                            i++;
                        inventory.TheSubs.Insert(i, new CoreItem()
                        {
                            Index = inventory.TheStats.Max(y => y.Index) + 1,
                            PropertyName = newType + "ItemClasses",
                            ArrayType = "AssetObjectProperty"
                        }); // Consequently Add the CoreItem representation of Item Classes
                        inventory.TheStats.Insert(i, new SaveObject()
                        {
                            Index = inventory.TheStats.Max(y => y.Index) + 1,
                            PropertyName = newType + "ItemClasses",
                            PropertyType = "ArrayProperty",
                            TheType = "AssetObjectProperty"
                        }); // Finally add the Save Parser representation of Item Classes
                        break;
                    }
                }
            }
            // Rebuilds TypeIndex, InventoryList and the class lists so later steps see the arrays
            // added above. Without this, AddItem would still find no list for the type.
            if (theIndex == null || (theIndex != null && theIndex[1] == -1))
                InitItems(); // In case the Inventory or Vault did not exist, rerun initialization
        }

        /// <summary>
        /// After adding the item into the save one way the other, also connect the array of items in BaseData.Inventory.StoredItems
        /// </summary>
        private void AddToBase()
        {
            // The slots live under the "Inventory" entry of CommData's second sub. That entry must
            // exist, or First throws.
            CoreItem invObj = CommData.TheSubs[1].TheSubs.First(x => x.PropertyName == "Inventory").TheSubs[0];

            // Both the sub and the stat take their Index from TheStats' max plus one. TheStats has
            // not changed between the two reads, so the pair shares one Index.
            int lindex = invObj.TheStats.Count > 0 ? invObj.TheStats.Max(x => x.Index) + 1 : 0;
            invObj.TheSubs.Add(new CoreItem()
            {
                Index = lindex,
                PropertyName = "ItemInstanceSave",
                SubStruct = "ItemInstanceSave"
            });

            lindex = invObj.TheStats.Count > 0 ? invObj.TheStats.Max(x => x.Index) + 1 : 0;
            invObj.TheStats.Add(new SaveObject()
            {
                Index = lindex,
                PropertyName = "Slots",
                PropertyType = "StructProperty",
                TheType = "ItemInstanceSave"
            });

            // The slot points at the newest ItemOrder entry, so this must run right after the
            // AddItem that appended it.
            invObj.TheSubs.Last().TheStats.Add(new SaveObject()
            {
                Index = 0,
                PropertyName = "Index",
                PropertyType = "IntProperty",
                Value = Convert.ToString(ItemOrder.TheStats.Count() - 1)
            });
            Terminate(invObj.TheSubs.Last().TheStats);
        }

        /// <summary>
        /// The gun mod
        /// </summary>
        public SaveObject ModObj
        {
            get { return _modObj; }
            set
            {
                if (Equals(_modObj, value))
                    return;
                _modObj = value;
                OnPropertyChanged("ModChange");
                OnPropertyChanged("DelMod");
                OnPropertyChanged("ModObj");
            }
        }

        /// <summary>
        /// Method to get and set the mod, as well as refresh the list
        /// </summary>
        public string ModChange
        {
            get
            {
                // ModObj.Value holds a position in the RangedWeaponMod class list. With no mod
                // selected, the text is empty.
                if (ModObj != null)
                    return ItemClassList["RangedWeaponMod"][Convert.ToInt32(ModObj.Value)].Value;
                return "";
            }
            set
            {
                if (string.Equals(ModChange, value, StringComparison.Ordinal))
                    return;
                if (ModObj != null)
                {
                    ModObj.Value = ClassIndex(value);
                    // ModObj is kept in a local so the same mod can be set back after the
                    // GunModList notification.
                    SaveObject tempObject = ModObj;
                    OnPropertyChanged("GunModList");
                    ModObj = tempObject; // Refresh the list
                }
                OnPropertyChanged("ModChange");
            }
        }

        /// <summary>
        /// The amount of mods to add
        /// </summary>
        public int ModAddCount
        {
            get { return _modAddCount; }
            set
            {
                if (_modAddCount == value)
                    return;
                _modAddCount = value;
                OnPropertyChanged("AddMod");
                OnPropertyChanged("ModAddCount");
            }
        }

        /// <summary>
        /// The mod to add to the list of the selected gun
        /// </summary>
        public string ModAddClass
        {
            get { return _modAddClass; }
            set
            {
                if (string.Equals(_modAddClass, value, StringComparison.Ordinal))
                    return;
                _modAddClass = value;
                OnPropertyChanged("AddMod");
                OnPropertyChanged("ModAddClass");
            }
        }

        /// <summary>
        /// Supplies the ICommand for adding mods
        /// </summary>
        public ICommand AddMod
        {
            get
            {
                return new RelayCommand(AddMods, false);
            }
        }

        /// <summary>
        /// Converts to ICommand as an Action, removing the need for the out-of-scope place variable and code duplication
        /// </summary>
        private void AddMods()
        {
            AddMods(-1);
        }

        /// <summary>
        /// Add the mod to the list in the most simplistic manner, can only be referenced from the GunModList that has the mod
        /// </summary>
        /// <param name="place">The place to add the remaining mods, defaults to where the mod is already if nowhere specified</param>
        private void AddMods(int place = -1)
        {
            if (SelectedInvItem != null && !string.IsNullOrWhiteSpace(ModAddClass))
            {
                // Mods only apply to guns. CheckExists then makes sure the RangedWeaponMod arrays
                // exist before a class index is resolved.
                if (SelectedInvItem.ItemType != "RangedWeapon")
                    return;
                CheckExists("RangedWeaponMod"); // Doesn't take much to check if the mod exists
                string modIndex = ClassIndex(ModAddClass);
                // Zero or negative counts add nothing.
                int amount = ModAddCount > 0 ? ModAddCount : 0; // Only allow for positive numbers of mods
                // Index carries on from the gun's highest mod Index and goes up by one per mod
                // added.
                int index = SelectedInvItem.Item.TheSubs[1].TheStats.Count > 0 ?  SelectedInvItem.Item.TheSubs[1].TheStats.Max(x => x.Index) + 1 : 0;
                for (int i = 0; i < amount; i++)
                {
                    if (place == -1)
                        SelectedInvItem.Item.TheSubs[1].TheStats.Add(new SaveObject()
                        {
                            Index = index,
                            PropertyName  = "ModClassIndices",
                            PropertyType = "IntProperty",
                            Value = modIndex
                        });
                    else // Insert it at a point where it cannot be on top of Ammo, even if it is on top of a non-index 0 ammo, meaning on top of another mod
                        SelectedInvItem.Item.TheSubs[1].TheStats.Insert(place == -1 ? 0 : place, new SaveObject()
                        {
                            Index = index,
                            PropertyName = "ModClassIndices",
                            PropertyType = "IntProperty",
                            Value = modIndex
                        });
                    index++; // Already set here for the next loop around
                }
                OnPropertyChanged("AmmoCount");
            }
        }

        /// <summary>
        /// Delete an individual mod from the class
        /// </summary>
        public ICommand DelMod
        {
            get
            {
                return new RelayCommand(DelMods, false);
            }
        }

        // Remove individual mods from a class
        private void DelMods()
        {
            if (ModObj != null && SelectedInvItem != null)
            {
                // Removal is by reference, so any mod in the list can go, not just the first.
                SelectedInvItem.Item.TheSubs[1].TheStats.Remove(ModObj); // Even if it is non-index zero
                OnPropertyChanged("AmmoCount");
            }
        }

        /// <summary>
        /// Calculate the amount of ammo the gun currently has. Must search for the first ammo index that is to be replenished, and count the rest.
        /// </summary>
        public int AmmoCount
        {
            get
            {
                if (GunModList != null)
                {
                    string[] ammoEntry;
                    // The base capacity comes from the gun's short name. An empty value counts as
                    // 0.
                    UILists.AmmoCount.TryGetValue(SelectedInvItem.ClassName, out ammoEntry); // Gun's ammo
                    int ammoCount = ammoEntry[1] == "" ? 0 : Convert.ToInt32(ammoEntry[1]); // Gun ammo originally 0
                    for (int i = 0; i < GunModList.Count; i++)
                    { // Loop through to add ammo counts from the mod
                        int modCount = 0;
                        string modItem = ItemClassList["RangedWeaponMod"][Convert.ToInt32(GunModList[i].Value)].Value;
                        // Mod entries are keyed by the text after the last '.', e.g. "A.B.ModName"
                        // looks up "ModName".
                        int endIndex = modItem.LastIndexOf('.') + 1; // End of leading and beginning of class name
                        if (UILists.AmmoCount.TryGetValue(modItem.Substring(endIndex, modItem.Length - endIndex), out ammoEntry))
                        {
                            // A "Rep" mod replaces the whole total with its own value and ends the
                            // loop, so later mods do not count. For example, a base of 30 with
                            // mods +10 and +5 gives 45, but a Rep mod of 20 gives 20.
                            if (ammoEntry[0] == "Rep") // The first index is zero, but then comes a rep
                                return Convert.ToInt32(ammoEntry[1]);
                            else
                                modCount = Convert.ToInt32(ammoEntry[1]);
                        }
                        ammoCount += modCount;
                    }
                    return ammoCount;
                }
                return 0; // Non-gun
            }
        }

        /// <summary>
        /// Sometimes if the equipment editor is not enough, make a text file to inspect all of the details of some equipment at once
        /// </summary>
        // Export the item list as a readable object list. Make Item list.
        public ICommand ExportItemList
        {
            get
            {
                return new RelayCommand(ItemListExport, false);
            }
        }

        private void ItemListExport()
        {
            List<string> toExport = new List<string>();
            for (int i = 0; i < InventoryList.Count; i++)
            {
                for (int j = 0; j < InventoryList[i].Items.Count; j++)
                {
                    // Only visible items are written.
                    if (InventoryList[i].Items[j].Item.IsVisible)
                    {
                        toExport.AddRange(ItemToString(InventoryList[i].Items[j].Item));
                    }
                }
            }
            // The relative path writes into the current working directory and replaces any earlier
            // export.
            File.WriteAllLines("ItemExport.txt", toExport);
            MessageBox.Show("Items Exported!");
        }

        /// <summary>
        /// Properly export the item to a string ready to be written to a text file
        /// </summary>
        /// <param name="TheItem"></param>
        /// <returns></returns>
        private List<string> ItemToString(CoreItem TheItem)
        {
            List<string> Mods = new List<string>();
            string AmmoType = null;
            List<string> Items = new List<string>();
            int itemIndex = Convert.ToInt32(TheItem.TheStats.First(z => z.PropertyName == "ClassIndex").Value);
            string itemType = TheItem.PropertyName.Remove(TheItem.PropertyName.Length - 13);
            string itemName = ItemClassList[itemType][itemIndex].Value;
            CoreItem InstanceDetails = TheItem.TheSubs.FirstOrDefault(z => z.PropertyName == "StackInfo");
            string AmountStack = "null";
            if (InstanceDetails != null)
                AmountStack = InstanceDetails.TheStats[0].Value;
            string DuraStack = "null";
            // Durability is cut at the first ',' or '.' on the save object itself, so the loaded
            // value changes too. For example, "287.5" is exported and kept as "287".
            SaveObject AmountDura = TheItem.TheStats.FirstOrDefault(z => z.PropertyName == "Durability"); // Special order important for export formatting
            if (AmountDura != null) // Little trick to make it not export chars.
            {
                AmountDura.Value = AmountDura.Value.Contains(',') ? AmountDura.Value.Split(',')[0] : AmountDura.Value; // Fix it for the UI
                AmountDura.Value = AmountDura.Value.Contains('.') ? AmountDura.Value.Split('.')[0] : AmountDura.Value;
                DuraStack= AmountDura.Value;
            }
            if (itemType == "RangedWeapon")
            { // Determine ammo type from ammo amount
                int indexOrder = Convert.ToInt32(TheItem.TheSubs[0].TheStats[0].Value);
                // A gun's amount line holds its ammo entry's stack, found through AmmoOrder as in
                // the selection. The ammo class is exported on its own line.
                CoreItem linkedAmmo = InventoryList[0].Item.TheSubs[AmmoOrder.IndexOf(indexOrder)];
                AmountStack = linkedAmmo.TheSubs[0].TheStats[0].Value;
                AmmoType = ItemClassList["Ammo"][Convert.ToInt32(linkedAmmo.TheStats[1].Value)].Value;
                for (int i = 0; i < TheItem.TheSubs[1].TheStats.Count; i++)
                {
                    Mods.Add(ItemClassList["RangedWeaponMod"][Convert.ToInt32(TheItem.TheSubs[1].TheStats[i].Value)].Value);
                }
            }
            // Line format is "name,amount,durability", with "null" for a missing part. Guns add
            // the mod count, then one line for the ammo class and one line per mod.
            // InsertInventory reads this same layout back.
            string ItemMain = itemName + "," + AmountStack + "," + DuraStack;
            if (itemType == "RangedWeapon")
                ItemMain += "," + Mods.Count.ToString();
            Items.Add(ItemMain);
            if (itemType == "RangedWeapon")
            {
                Items.Add(AmmoType);
                Items.AddRange(Mods);
            }
            return Items;
        }

        /// <summary>
        /// Item list import. Decide whether to overwrite the entire thing, insert it, or add it to the currently existing.
        /// </summary>
        // Import the item list as a readable object list. Make Item list from readable object list. List of strings. Item then amount.
        public ICommand ImportItemList
        {
            get
            {
                return new RelayCommand(ItemListImport, false);
            }
        }

        private void ItemListImport()
        {
            OpenFileDialog dlg = new OpenFileDialog()
            {
                InitialDirectory = Directory.GetCurrentDirectory()
            };
            dlg.ShowDialog();
            // FileName stays empty when the dialog is cancelled.
            if (dlg.FileName != "")
            {
                // Rebuilds the lists first, so imports are added to the current state of the save.
                InitItems();
                InsertInventory(File.ReadAllLines(dlg.FileName).ToList(), InventChoice);
                // And again after, so the imported guns' ammo links reach AmmoOrder.
                InitItems();
                MessageBox.Show("Items Imported!");
            }
        }

        /// <summary>
        /// Inserting inventory into the list from last location from each import, using the List of InventoryList.Count
        /// </summary>
        /// <param name="theImports"></param>
        /// <param name="ToBase"></param>
        private void InsertInventory(List<string> theImports, int ToBase = 0)
        {
            for (int i = 0; i < theImports.Count; i++)
            {
                if (theImports[i] != "")
                { // Filters length requirements from the string
                    string[] Attributes = theImports[i].Split(',').Select(y => y.Trim()).ToArray();
                    // Three fields mean a plain item. Anything else is read as a gun line and
                    // needs a fourth field for the mod count, followed by an ammo line and that
                    // many mod lines.
                    if (Attributes.Length == 3)
                    {
                        // A "null" durability becomes an empty string. Otherwise the value goes
                        // through double.Parse, which uses the current culture.
                        AddItem(Attributes[0], Attributes[1], Attributes[2] == "null" ? "" : Convert.ToString(double.Parse(
                            Attributes[2], System.Globalization.NumberStyles.Float)));
                        // Slots are only linked when ToBase is 0. The caller passes InventChoice,
                        // so imports into another choice get no slots.
                        if (ToBase == 0)
                            AddToBase();
                    }
                    else
                    {
                        // The gun gets an empty count, because its amount belongs to the ammo
                        // entry added next from the following line.
                        AddItem(Attributes[0], "", Attributes[2] == "null" ? "" : Convert.ToString(double.Parse(
                            Attributes[2], System.Globalization.NumberStyles.Float)));
                        if (ToBase == 0)
                            AddToBase();
                        int modCount = Convert.ToInt32(Attributes[3]);
                        i++;
                        AddItem(theImports[i], Attributes[1], "");
                        // The newest item in the RangedWeapon list is the gun added above, because
                        // the ammo line goes to a different list.
                        CoreItem gun = InventoryList[TypeIndex["RangedWeapon"][1]].Items.Last().Item;
                        // Link the gun to the ammo entry just added
                        gun.TheSubs[0].TheStats[0].Value = Convert.ToString(ItemOrder.TheStats.Count() - 1);
                        int nextModIndex = gun.TheSubs[1].TheStats.Count > 0 ? gun.TheSubs[1].TheStats.Max(y => y.Index) + 1 : 0;
                        if (modCount > 0)
                        {
                            CheckExists("RangedWeaponMod");
                            for (int j = 0; j < modCount; j++)
                            {
                                string modClassIndex = ClassIndex(theImports[i + j + 1]);
                                gun.TheSubs[1].TheStats.Add(new SaveObject()
                                {
                                    Index = nextModIndex, PropertyName = "ModClassIndices", PropertyType = "IntProperty", Value = modClassIndex
                                });
                                nextModIndex += 1;
                            }
                        }
                        // Skips the mod lines just consumed. Together with the i++ above, the next
                        // pass starts after the gun's block.
                        i += modCount;
                    }
                }
            }
        }
    }
}
