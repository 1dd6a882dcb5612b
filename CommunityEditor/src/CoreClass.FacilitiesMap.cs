/*
 * Backs the facility, map and vehicle parts of the editor's view model. It reads lists out of the
 * parsed save trees (CommData, CoreData, MapData) into bindable properties and writes edits back
 * into the same SaveObject and CoreItem nodes. The Init methods pick up those lists, and InitMap
 * also sets the per-map offsets and divisors that BuildMap uses to turn save coordinates into
 * canvas positions. Selecting a facility through FacObj drives the computed FacChangeclass,
 * FacModInd, FacPassInd and IsOutpost properties, whose setters edit the facility node or the
 * homesite slot list. The filter and size setters persist or store their value and call BuildMap,
 * which clears and refills the marker collections.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using SaveParser;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        /// <summary>
        /// Returns, as a string, the list position of classString in the per-type class list chosen
        /// by GetItemType, and appends a new AssetObjectProperty entry when the string is not there
        /// yet. A new entry's Index is one more than the highest Index in the list, or 0 when the
        /// list is empty, so Index values stay unique even with gaps. The value returned for a new
        /// entry is the Count before the add. Example: a list holding Indexes 0, 1 and 5 gets a new
        /// entry with Index 6, and the method returns "3".
        /// </summary>
        private string ClassIndex(string classString)
        {
            var ItemString = GetItemType(classString);
            var thelist = ItemClassList.TryGetValue(ItemString, out var IL) ? ItemClassList[ItemString] : null;
            // Entries are matched on Value, so a class path already in the list is reused rather
            // than added a second time.
            var existing = ItemClassList[ItemString].FirstOrDefault(x => x.Value == classString);
            if (existing == null)
            {
                thelist.Add(new SaveObject
                {
                    Index = thelist.Count > 0
                        ? thelist.Max(x => x.Index) + 1
                        : 0,
                    PropertyName = ItemString + "ItemClasses",
                    PropertyType = "AssetObjectProperty",
                    Value = classString
                });
                return Convert.ToString(thelist.Count - 1);
            }

            return Convert.ToString(thelist.IndexOf(existing));
        }

        /// <summary>
        /// Takes the path segment that starts at character 12 and runs up to the next '/' found
        /// from character 13 on. It maps that segment through UILists.ClassChange to the key used
        /// for ItemClassList. Example: if the characters from index 12 read "Abc/Def", the segment
        /// is "Abc". The string needs such a '/'; otherwise IndexOf gives -1 and Substring receives
        /// a negative length.
        /// </summary>
        private string GetItemType(string classString)
        {
            return UILists.ClassChange[classString.Substring(12, classString.IndexOf('/', 13) - 12)];
        }


        #region FoundFacilities

        /// <summary>
        /// Loads the facility list from CommData.TheSubs[2] and must run before the facility
        /// properties are used, because FacilityList, BoonList and FacModIndex are set here. When
        /// that node has no children, BoonList and FacilityList keep whatever they held before.
        /// </summary>
        private void InitFacilities()
        {
            if (CommData.TheSubs[2].TheSubs.Count > 0)
            {
                // BoonList holds the facilities whose slot id in TheStats[0] contains
                // "LegacyBoon". ToList makes it a separate snapshot, so nodes added to
                // FacilityList later do not appear in it.
                BoonList = CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheSubs
                    .Where(x => x.TheStats[0].Value.Contains("LegacyBoon")).ToList();
                FacilityList = CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheSubs;
            }

            // The add-boons control shows only when facility data exists and the number of boon
            // slots found is not exactly two; finding zero or one boon gives Visible.
            TwoBoons = BoonList.Count == 2 || CommData.TheSubs[2].TheSubs.Count == 0
                ? Visibility.Collapsed
                : Visibility.Visible;
            // The labels FacModInd picks from, row for row.
            FacModIndex = UILists.ArrayLists["FacilityModList"].Select(x => x[1]).ToArray();
        }

        /// <summary>
        /// The facility selected in the list. The computed facility properties all read through it,
        /// so the setter raises change notices for IsOutpost, FacChangeclass, FacModInd and
        /// FacPassInd as well as FacObj.
        /// </summary>
        public CoreItem FacObj
        {
            get => _facObj;
            set
            {
                if (Equals(_facObj, value))
                    return;

                _facObj = value;
                OnPropertyChanged("IsOutpost");
                OnPropertyChanged("FacChangeclass");
                OnPropertyChanged("FacModInd");
                OnPropertyChanged("FacPassInd");
                OnPropertyChanged("FacObj");
            }
        }

        public ObservableCollection<CoreItem> FacilityList
        {
            get => _facilityList;
            set
            {
                if (Equals(_facilityList, value))
                    return;

                _facilityList = value;
                OnPropertyChanged("FacilityList");
            }
        }

        public string[] FacCondition
        {
            get => _facCondition;
            set
            {
                if (Equals(_facCondition, value))
                    return;

                _facCondition = value;
                OnPropertyChanged("FacCondition");
            }
        }

        /// <summary>
        /// True only when a facility is selected and its slot id contains neither "Outpost" nor
        /// "Boon". It has no setter and is refreshed through the FacObj setter's notification.
        /// </summary>
        public bool IsOutpost
        {
            get => FacObj != null && !FacObj.TheStats[0].Value.Contains("Outpost") && !FacObj.TheStats[0].Value.Contains("Boon");
        }

        /// <summary>
        /// Reads and writes the selected facility's class path at TheStats[1]. The getter gives
        /// null when nothing is selected, and the setter expects a selection.
        /// </summary>
        public string FacChangeclass
        {
            get => FacObj?.TheStats[1].Value;
            set
            {
                if (string.Equals(FacChangeclass, value, StringComparison.Ordinal))
                    return;

                FacObj.TheStats[1].Value = value;
                // Keeps the selection across the FacilityList notice and assigns it back
                // afterwards. If a binding changes FacObj while the list refreshes, the facility
                // being edited is selected again; otherwise the assignment matches the current
                // value and returns early.
                var selectedFacility = FacObj;
                OnPropertyChanged("FacilityList");
                FacObj = selectedFacility;
                OnPropertyChanged("FacChangeclass");
            }
        }

        /// <summary>
        /// Row of the selected facility's mod in UILists.ArrayLists["FacilityModList"]. Each row
        /// holds the ModItems asset in column 0 and the Mods asset in column 2. Row 0 stands for no
        /// mod: the getter returns 0 when nothing is selected, when the ModItems list is empty, or
        /// when the stored asset matches no row.
        /// </summary>
        public int FacModInd
        {
            get
            {
                if (FacObj != null && FacObj.TheSubs[4].TheStats.Count != 0)
                {
                    var modIndex = UILists.ArrayLists["FacilityModList"]
                        .FindIndex(x => x[0] == FacObj.TheSubs[4].TheStats[0].Value);
                    return modIndex == -1 ? 0 : modIndex;
                }

                return 0;
            }
            set
            {
                // Because this compares against the computed getter, choosing the row already
                // stored does nothing. Choosing any row while nothing is selected only raises the
                // notice.
                if (FacModInd == value)
                    return;

                if (FacObj != null)
                {
                    // Row 0 empties both the ModItems list (TheSubs[4]) and the Mods list
                    // (TheSubs[5]), so the two stay in step.
                    if (value == 0)
                    {
                        FacObj.TheSubs[4].TheStats.Clear();
                        FacObj.TheSubs[5].TheStats.Clear();
                    }
                    else if (FacObj.TheSubs[4].TheStats.Count == 0)
                    {
                        // With no mod stored yet, one entry at Index 0 is created in each list.
                        // Example: value 3 stores row 3 column 0 as ModItems and row 3 column 2 as
                        // Mods.
                        FacObj.TheSubs[4].TheStats.Add(new SaveObject
                        {
                            Index = 0, PropertyName = "ModItems", PropertyType = "AssetObjectProperty",
                            Value = UILists.ArrayLists["FacilityModList"][value][0]
                        });
                        FacObj.TheSubs[5].TheStats.Add(new SaveObject
                        {
                            Index = 0, PropertyName = "Mods", PropertyType = "AssetObjectProperty",
                            Value = UILists.ArrayLists["FacilityModList"][value][2]
                        });
                    }
                    else
                    {
                        // An existing mod is overwritten in place, which assumes TheSubs[5]
                        // already has an entry whenever TheSubs[4] does.
                        FacObj.TheSubs[4].TheStats[0].Value = UILists.ArrayLists["FacilityModList"][value][0];
                        FacObj.TheSubs[5].TheStats[0].Value = UILists.ArrayLists["FacilityModList"][value][2];
                    }
                }

                OnPropertyChanged("FacModInd");
            }
        }

        public string[] FacModIndex
        {
            get => _facModIndex;
            set
            {
                if (Equals(_facModIndex, value))
                    return;

                _facModIndex = value;
                OnPropertyChanged("FacModIndex");
            }
        }

        /// <summary>
        /// The SlotPassive value for the selected facility. It is kept in the homesite slot saves
        /// under CoreData[0].TheSubs[5].TheSubs[1] and matched by slot id, not stored on the
        /// facility node. The getter returns an empty string when nothing is selected, when no slot
        /// save matches, or when the slot's fourth stat is null.
        /// </summary>
        public string FacPassInd
        {
            get
            {
                if (FacObj != null)
                {
                    var slotID = FacObj.TheStats[0].Value;
                    // FindIndex takes the first slot save whose SlotId equals the facility's, so
                    // any later entry with the same id is neither read nor written.
                    var slotcounter = CoreData[0].TheSubs[5].TheSubs[1].TheSubs.FindIndex(x =>
                        x.TheStats[0].Value == slotID);
                    if (slotcounter != -1)
                        if (CoreData[0].TheSubs[5].TheSubs[1].TheSubs[slotcounter].TheStats[3].Value != null)
                            return CoreData[0].TheSubs[5].TheSubs[1].TheSubs[slotcounter].TheStats[3].Value;
                }

                return "";
            }
            set
            {
                // The getter yields "" for a facility with no slot save, so setting "" there
                // returns early and creates nothing.
                if (string.Equals(FacPassInd, value, StringComparison.Ordinal))
                    return;

                if (FacObj != null)
                {
                    var slotID = FacObj.TheStats[0].Value;
                    var facilityClass = FacObj.TheStats[1].Value;
                    var slotcounter = CoreData[0].TheSubs[5].TheSubs[1].TheSubs.FindIndex(x =>
                        x.TheStats[0].Value == slotID);
                    if (slotcounter == -1)
                    {
                        // The new slot save's Index is one above the highest existing Index, or 0
                        // for an empty list; Indexes 0, 1 and 4 give 5. The same number goes on
                        // the HomesiteSlots StructProperty entry added to the parent's TheStats,
                        // which keeps the parent's stat list and child list paired.
                        var idcounter = CoreData[0].TheSubs[5].TheSubs[1].TheSubs.Count > 0 ? CoreData[0].TheSubs[5].TheSubs[1].TheSubs.Max(x => x.Index) + 1 : 0;

                        CoreData[0].TheSubs[5].TheSubs[1].TheSubs.Add(new CoreItem
                            {Index = idcounter, PropertyName = "HomesiteSlotSave", SubStruct = "HomesiteSlotSave"});
                        CoreData[0].TheSubs[5].TheSubs[1].TheStats.Add(new SaveObject
                        {
                            Index = idcounter, PropertyName = "HomesiteSlots", PropertyType = "StructProperty",
                            TheType = "HomesiteSlotSave"
                        });
                        // Stats are added in the fixed order SlotId, facility, State, SlotPassive,
                        // because the getter and the update branch address the passive by position
                        // TheStats[3].
                        CoreData[0].TheSubs[5].TheSubs[1].TheSubs.Last().TheStats.Add(new SaveObject
                        {
                            Index = 0, PropertyName = "SlotId", PropertyType = "NameProperty",
                            Value = slotID
                        });
                        CoreData[0].TheSubs[5].TheSubs[1].TheSubs.Last().TheStats.Add(new SaveObject
                        {
                            Index = 1, PropertyName = "facility", PropertyType = "AssetObjectProperty",
                            Value = facilityClass
                        });
                        CoreData[0].TheSubs[5].TheSubs[1].TheSubs.Last().TheStats.Add(new SaveObject
                        {
                            Index = 2, PropertyName = "State", PropertyType = "ByteProperty",
                            Value = "EFacilityState::Completed", Value3 = "EFacilityState", TheType = "0"
                        });
                        CoreData[0].TheSubs[5].TheSubs[1].TheSubs.Last().TheStats.Add(new SaveObject
                        {
                            Index = 3, PropertyName = "SlotPassive", PropertyType = "AssetObjectProperty",
                            Value = value
                        });
                        Terminate(CoreData[0].TheSubs[5].TheSubs[1].TheSubs.Last().TheStats);
                    }
                    else
                    {
                        // For an existing slot only the passive changes; its SlotId, facility and
                        // State entries stay as they were, even if the facility class has been
                        // changed since.
                        CoreData[0].TheSubs[5].TheSubs[1].TheSubs[slotcounter].TheStats[3].Value = value;
                    }
                }

                OnPropertyChanged("FacPassInd");
            }
        }


        public Visibility TwoBoons
        {
            get => _twoBoons;
            set
            {
                if (_twoBoons == value)
                    return;

                _twoBoons = value;
                OnPropertyChanged("TwoBoons");
            }
        }

        /// <summary>
        /// Each read of this property creates a new RelayCommand that wraps AddBoons.
        /// </summary>
        public ICommand AddBoonSlots => new RelayCommand(AddBoons);

        /// <summary>
        /// Adds the boon slots LegacyBoon0 and LegacyBoon1 as copies of the first facility node,
        /// skipping slot i when the first entry of BoonList has an id ending in i. Trace: a
        /// BoonList holding only "LegacyBoon0" skips i = 0 and adds LegacyBoon1, and an empty
        /// BoonList adds both. BoonList is not refreshed here, so both checks see the list as it
        /// was at InitFacilities.
        /// </summary>
        private void AddBoons()
        {
            for (var i = 0; i < 2; i++)
                if (BoonList.Count == 0 || !BoonList[0].TheStats[0].Value.EndsWith(Convert.ToString(i)))
                {
                    var template = CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheSubs[0];
                    // The new node's Index is one above the highest Index in the parent's
                    // TheStats. A placeholder stat with that Index and empty names is added so the
                    // parent's stats and children stay paired, as they are for HomesiteSlots.
                    var newIndex = CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheStats.Max(y => y.Index) + 1;
                    CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheStats.Add(new SaveObject
                        {Index = newIndex, PropertyName = "", PropertyType = "", TheType = ""});
                    // The copy starts from what CoreItem's constructor builds from the template.
                    // It then gets the new Index, the boon slot id, the trader boon class path, a
                    // completed state and "0" at TheStats[8], so the template needs at least nine
                    // stats.
                    CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheSubs.Add(new CoreItem(template));
                    CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheSubs.Last().Index = newIndex;
                    CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheSubs.Last().TheStats[0].Value =
                        "LegacyBoon" + Convert.ToString(i);
                    CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheSubs.Last().TheStats[1].Value =
                        "/Game/GameSystems/Facility/FacilityTypes/LegacyBoons/Trader/LegacyBoonFacility_Trader.LegacyBoonFacility_Trader_C";
                    CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheSubs.Last().TheStats[2].Value =
                        "EFacilityState::Completed";
                    CommData.TheSubs[2].TheSubs[0].TheSubs[0].TheSubs.Last().TheStats[8].Value = "0";
                }

            // The button is collapsed after one run regardless of what was added. The new nodes
            // appear in FacilityList because, after InitFacilities, it refers to this same child
            // collection.
            TwoBoons = Visibility.Collapsed;
        }

        #endregion

        #region Maps

        /// <summary>
        /// Reads the map name from MapData.TheStats[1] and sets four per-map numbers for BuildMap.
        /// A save coordinate becomes a canvas position as (coordinate / divisor + offset) *
        /// MapScale - OffSet, using mapsx and mapx for Left and mapsy and mapy for Top. Any name
        /// other than the four listed gets the last value in each chain. Example for copper with
        /// MapSize 800 and IconSize 10: X 84000 gives 84000 / 420 = 200, 200 - 119 = 81, times 1 is
        /// 81, minus 5 is 76.
        /// </summary>
        private void InitMap()
        {
            MapName = MapData.TheStats[1].Value;
            mapx = MapName == "copper" ? -119
                : MapName == "basalt" ? -47
                : MapName == "amethyst" ? 432
                : MapName == "danburite" ? 470
                : 283;
            mapy = MapName == "copper" ? 906
                : MapName == "basalt" ? -115
                : MapName == "amethyst" ? 390
                : MapName == "danburite" ? 391
                : 169;
            mapsx = MapName == "copper" ? 420
                : MapName == "basalt" ? 426
                : MapName == "amethyst" ? 404
                : MapName == "danburite" ? 431
                : 333;
            mapsy = MapName == "copper" ? 413
                : MapName == "basalt" ? 428
                : MapName == "amethyst" ? 418
                : MapName == "danburite" ? 431
                : 333;
            // TheInfests, TheDrops and TheEncs point at lists inside MapData. BuildMap reads
            // TheInfests and TheDrops and the map numbers above, so InitMap must run before any
            // BuildMap call.
            TheInfests = MapData.TheSubs[7].TheSubs[0].TheSubs;
            TheDrops = MapData.TheSubs[1].TheSubs[1].TheSubs;
            TheEncs = MapData.TheSubs[4].TheSubs[1].TheSubs;
        }

        /// <summary>
        /// The markers drawn on the map. BuildMap clears and refills this collection rather than
        /// replacing it, so the setter's notices fire only when a whole new collection is assigned.
        /// </summary>
        public ObservableCollection<Marker> MapDots
        {
            get => _mapDots;
            set
            {
                if (Equals(_mapDots, value))
                    return;

                _mapDots = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("MapDots");
            }
        }

        // Filters

        public bool ShowCars
        {
            // Each Show flag is stored in the application settings, so its state survives
            // restarts. The setter saves at once and calls BuildMap, which checks the flags as it
            // adds markers.
            get => Properties.Settings.Default.ShowCars;
            set
            {
                if (ShowCars == value)
                    return;

                Properties.Settings.Default.ShowCars = value;
                Properties.Settings.Default.Save();
                BuildMap();
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("ShowCars");
            }
        }

        public bool ShowHearts
        {
            get => Properties.Settings.Default.ShowHearts;
            set
            {
                if (ShowHearts == value)
                    return;

                Properties.Settings.Default.ShowHearts = value;
                Properties.Settings.Default.Save();
                BuildMap();
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("ShowHearts");
            }
        }

        public bool ShowInfest
        {
            get => Properties.Settings.Default.ShowInfest;
            set
            {
                if (ShowInfest == value)
                    return;

                Properties.Settings.Default.ShowInfest = value;
                Properties.Settings.Default.Save();
                BuildMap();
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("ShowInfest");
            }
        }

        public ObservableCollection<CoreItem> TheInfests
        {
            get => _theInfests;
            set
            {
                if (Equals(_theInfests, value))
                    return;

                _theInfests = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("TheInfests");
            }
        }

        public bool ShowDrops
        {
            get => Properties.Settings.Default.ShowDrops;
            set
            {
                if (ShowDrops == value)
                    return;

                Properties.Settings.Default.ShowDrops = value;
                Properties.Settings.Default.Save();
                BuildMap();
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("ShowDrops");
            }
        }

        public ObservableCollection<CoreItem> TheDrops
        {
            get => _theDrops;
            set
            {
                if (Equals(_theDrops, value))
                    return;

                _theDrops = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("TheDrops");
            }
        }

        public bool ShowDead
        {
            get => Properties.Settings.Default.ShowDead;
            set
            {
                if (ShowDead == value)
                    return;

                Properties.Settings.Default.ShowDead = value;
                Properties.Settings.Default.Save();
                BuildMap();
                OnPropertyChanged("ShowDead");
            }
        }

        public ObservableCollection<CoreItem> TheDead
        {
            get => _theDead;
            set
            {
                if (Equals(_theDead, value))
                    return;

                _theDead = value;
                OnPropertyChanged("TheDead");
            }
        }

        public bool ShowEncs
        {
            get => Properties.Settings.Default.ShowEncs;
            set
            {
                if (ShowEncs == value)
                    return;

                Properties.Settings.Default.ShowEncs = value;
                Properties.Settings.Default.Save();
                BuildMap();
                OnPropertyChanged("ShowEncs");
            }
        }

        public ObservableCollection<CoreItem> TheEncs
        {
            get => _theEncs;
            set
            {
                if (Equals(_theEncs, value))
                    return;

                _theEncs = value;
                OnPropertyChanged("TheEncs");
            }
        }

        /// <summary>
        /// Marker diameter. BuildMap halves it with integer division to get OffSet, which centres
        /// each marker on its point; an odd size such as 15 gives an offset of 7.
        /// </summary>
        public int IconSize
        {
            get => iconsize;
            set
            {
                if (iconsize == value)
                    return;

                iconsize = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("IconSize");
                BuildMap();
            }
        }

        public string MapName
        {
            get => _mapName;
            set
            {
                if (string.Equals(_mapName, value, StringComparison.Ordinal))
                    return;

                _mapName = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("MapName");
            }
        }

        /// <summary>
        /// Displayed map size. BuildMap scales every position by MapSize / 800, so 800 draws at
        /// scale 1 and 400 at scale 0.5.
        /// </summary>
        public int MapSize
        {
            get => mapsize;
            set
            {
                if (mapsize == value)
                    return;

                mapsize = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("MapSize");
                BuildMap();
            }
        }

        /// <summary>
        /// Each read builds a new BitmapImage from the relative resource path
        /// Resources/Images/Maps/&lt;map name&gt;.png, using the same TheStats[1] value that
        /// InitMap reads into MapName.
        /// </summary>
        public BitmapImage MapBack =>
            new BitmapImage(new Uri("/Resources/Images/Maps/" + MapData.TheStats[1].Value + ".png", UriKind.Relative));

        /// <summary>
        /// Rebuilds the marker collections from the current data. CarDots, HeartDots, WallDots and
        /// InfestDots get one marker per item on every run, while MapDots gets cars, hearts,
        /// infests and drops only for the Show flags that are on. Each marker's Index is its
        /// position in the source list. Cars are recreated Gray, so the White highlight of a
        /// selected car is gone after a rebuild until CarObj changes.
        /// </summary>
        private void BuildMap()
        {
            // Convert.ToSingle keeps the division in floating point; with integer division any
            // MapSize under 800 would give 0.
            MapScale = Convert.ToSingle(MapSize) / 800;
            OffSet = IconSize / 2;
            MapDots.Clear();
            CarDots.Clear();
            // All Cars

            for (var i = 0; i < TheCars.Count; i++)
            {
                // Car positions come from TheSubs[0].TheSubs[1].TheStats[0], with Value as X for
                // Left and Value2 as Y for Top.
                CarDots.Add(new CircleVM
                {
                    Top = (Convert.ToDouble(TheCars[i].TheSubs[0].TheSubs[1].TheStats[0].Value2) / mapsy + mapy) * MapScale - OffSet,
                    Left = (Convert.ToDouble(TheCars[i].TheSubs[0].TheSubs[1].TheStats[0].Value) / mapsx + mapx) * MapScale - OffSet,
                    EllipseHeight = IconSize,
                    EllipseWidth = IconSize,
                    TheFill = "Gray",
                    TheStroke = "Black",
                    Index = i
                });
                // The same marker is built twice, once for CarDots and once for MapDots, so the
                // two collections never share a marker instance.
                if (ShowCars)
                    MapDots.Add(new CircleVM
                    {
                        Top = (Convert.ToDouble(TheCars[i].TheSubs[0].TheSubs[1].TheStats[0].Value2) / mapsy + mapy) *
                            MapScale - OffSet,
                        Left = (Convert.ToDouble(TheCars[i].TheSubs[0].TheSubs[1].TheStats[0].Value) / mapsx + mapx) *
                            MapScale - OffSet,
                        EllipseHeight = IconSize,
                        EllipseWidth = IconSize,
                        TheFill = "Gray",
                        TheStroke = "Black",
                        Index = i
                    });
            }

            //Hearts
            HeartDots.Clear();
            // Hearts read their position from TheSubs[0].TheStats[0], one level shallower than
            // cars.
            for (var h = 0; h < TheHearts.Count; h++)
            {
                HeartDots.Add(new CircleVM
                {
                    Top = (Convert.ToDouble(TheHearts[h].TheSubs[0].TheStats[0].Value2) / mapsy + mapy) * MapScale -
                          OffSet,
                    Left = (Convert.ToDouble(TheHearts[h].TheSubs[0].TheStats[0].Value) / mapsx + mapx) * MapScale -
                           OffSet,
                    EllipseHeight = IconSize,
                    EllipseWidth = IconSize,
                    TheFill = "Red",
                    TheStroke = "Black",
                    Index = h
                });
                if (ShowHearts)
                    MapDots.Add(new CircleVM
                    {
                        Top = (Convert.ToDouble(TheHearts[h].TheSubs[0].TheStats[0].Value2) / mapsy + mapy) *
                            MapScale - OffSet,
                        Left = (Convert.ToDouble(TheHearts[h].TheSubs[0].TheStats[0].Value) / mapsx + mapx) * MapScale -
                               OffSet,
                        EllipseHeight = IconSize,
                        EllipseWidth = IconSize,
                        TheFill = "Red",
                        TheStroke = "Black",
                        Index = h
                    });
            }

            //Walls

            WallDots.Clear();
            // Walls go only into WallDots; no Show flag adds them to MapDots.
            for (var w = 0; w < TheWalls.Count; w++)
            {
                WallDots.Add(new CircleVM
                {
                    Top = (Convert.ToDouble(TheWalls[w].TheSubs[0].TheStats[0].Value2) / mapsy + mapy) * MapScale -
                          OffSet,
                    Left = (Convert.ToDouble(TheWalls[w].TheSubs[0].TheStats[0].Value) / mapsx + mapx) * MapScale -
                           OffSet,
                    EllipseHeight = IconSize,
                    EllipseWidth = IconSize,
                    TheFill = "Red",
                    TheStroke = "Black",
                    Index = w
                });
            }

            // Infests
            InfestDots.Clear();
            // Infest positions come from TheSubs[2].TheStats[0].
            for (var w = 0; w < TheInfests.Count; w++)
            {
                InfestDots.Add(new CircleVM
                {
                    Top = (Convert.ToDouble(TheInfests[w].TheSubs[2].TheStats[0].Value2) / mapsy + mapy) * MapScale -
                          OffSet,
                    Left = (Convert.ToDouble(TheInfests[w].TheSubs[2].TheStats[0].Value) / mapsx + mapx) * MapScale -
                           OffSet,
                    EllipseHeight = IconSize,
                    EllipseWidth = IconSize,
                    TheFill = "Green",
                    TheStroke = "Black",
                    Index = w
                });
                if (ShowInfest)
                    MapDots.Add(new CircleVM
                    {
                        Top = (Convert.ToDouble(TheInfests[w].TheSubs[2].TheStats[0].Value2) / mapsy + mapy) * MapScale - OffSet,
                        Left = (Convert.ToDouble(TheInfests[w].TheSubs[2].TheStats[0].Value) / mapsx + mapx) * MapScale - OffSet,
                        EllipseHeight = IconSize,
                        EllipseWidth = IconSize,
                        TheFill = "Green",
                        TheStroke = "Black",
                        Index = w
                    });
            }

            // Drops have no dot collection of their own. They are built only when ShowDrops is on,
            // reading their position from TheSubs[1].TheSubs[1].TheStats[0].
            if (ShowDrops)
                for (var d = 0; d < TheDrops.Count; d++)
                    MapDots.Add(new CircleVM
                    {
                        Top = (Convert.ToDouble(TheDrops[d].TheSubs[1].TheSubs[1].TheStats[0].Value2) / mapsy + mapy) *
                            MapScale - OffSet,
                        Left = (Convert.ToDouble(TheDrops[d].TheSubs[1].TheSubs[1].TheStats[0].Value) / mapsx + mapx) *
                            MapScale - OffSet,
                        EllipseHeight = IconSize,
                        EllipseWidth = IconSize,
                        TheFill = "Blue",
                        TheStroke = "Black",
                        Index = d
                    });
        }

        #endregion

        #region Cars

        /// <summary>
        /// CarClass takes the stat list of MapData.TheSubs[2].TheSubs[0], and TheCars takes the
        /// child list of TheSubs[2].TheSubs[2]. BuildMap iterates TheCars, so this must run before
        /// it.
        /// </summary>
        private void InitVehicles()
        {
            CarClass = MapData.TheSubs[2].TheSubs[0].TheStats;
            TheCars = MapData.TheSubs[2].TheSubs[2].TheSubs;
        }

        public ObservableCollection<CoreItem> TheCars
        {
            get => _theCars;
            set
            {
                if (Equals(_theCars, value))
                    return;

                _theCars = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("TheCars");
            }
        }

        /// <summary>
        /// Holds one marker per car whatever ShowCars is set to, so selection highlighting works
        /// even when cars are hidden from MapDots.
        /// </summary>
        public ObservableCollection<Marker> CarDots
        {
            get => _carDots;
            set
            {
                if (Equals(_carDots, value))
                    return;

                _carDots = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("CarDots");
            }
        }

        /// <summary>
        /// Selecting a car repaints its marker: the previous car's dot goes back to Gray and the
        /// new one's turns White. Each dot is found by matching the car's Index against the dot's
        /// Index, which BuildMap sets to the car's position in TheCars. Setting null only removes
        /// the highlight. The setter also notifies ClassInd, DelCar and RepCar, which depend on the
        /// selection.
        /// </summary>
        public CoreItem CarObj
        {
            get => carobj;
            set
            {
                if (Equals(carobj, value))
                    return;

                if (carobj != null)
                    CarDots.Where(x => x.Index == carobj.Index).FirstOrDefault()?.TheFill = "Gray";
                carobj = value;
                OnPropertyChanged("ClassInd");
                OnPropertyChanged("DelCar");
                OnPropertyChanged("RepCar");
                OnPropertyChanged("CarObj");
                CarDots.Where(x => x.Index == value?.Index).FirstOrDefault()?.TheFill = "White";
                OnPropertyChanged("CarDots");
            }
        }

        #endregion
    }
}
