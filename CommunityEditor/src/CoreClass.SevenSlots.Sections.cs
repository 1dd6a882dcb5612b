/*
 * Edits a parsed save tree in which each CoreItem node holds a TheStats list of SaveObject values
 * and a TheSubs list of child nodes. Export turns SelectedSection into semicolon lines written
 * depth-first, and import reads such a file back, rebuilds the node and inserts it into
 * SelectedSection at the positions chosen in ImportWindow. The static FileExport list carries the
 * lines from SubImp to SubImport, so SubImp must run first. The string properties read and write
 * single stats through GetResources and SetResource, and the commands rewrite stats at fixed
 * positions in MapData and CoreData.
 */
using SaveParser;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Community_Editor.Properties;
using GalaSoft.MvvmLight.Command;


namespace Community_Editor
{
    #region Core Class
    public partial class CoreClass : UpdateClass
    {
        #region Subsection Editing
        /// <summary>
        /// Line buffer shared by export and import; static, so every instance sees the same list,
        /// and SubImport reads whatever SubImp last loaded.
        /// </summary>
        private static List<string> FileExport;
        /// <summary>
        /// Node that SubImp creates empty and SubImport fills from FileExport before inserting it.
        /// </summary>
        private static CoreItem CoreImport;
        /// <summary>
        /// Stat whose Value backs CommName; while it is null, CommName reads as an empty string.
        /// </summary>
        public SaveObject commname;
        private CoreItem survobj;
        private CoreItem survivorItem;
        private bool traitstrings;
        private CollectionViewSource itemViewSource;
        private CollectionViewSource skillViewSource;
        private string filter;
        private int inventchoice;
        private ItemClass selectedinvitem;
        private List<int> AmmoOrder;
        private ObservableCollection<SaveObject> ammoList;
        private CoreItem ItemOrder;
        private Dictionary<string, string> itemNames;
        public string switchitemclass;
        private string itemClass;
        private CoreItem selectedItem;
        private SaveObject firstStat;
        private SaveObject secondStat;
        private SaveObject thirdStat;
        private string selectedName;
        private CoreItem selectedEnclave;
        private ObservableCollection<CoreItem> enclaveList;
        private string[] boonList;
        private string legboon1;
        private string legboon2;
        private int mapx;
        private int mapy;
        private int mapsx;
        private int mapsy;
        private float MapScale;
        private int OffSet;
        private string vehicleName;
        private CoreItem carobj;
        private CoreItem vehicleItem;
        private CoreItem facilityItem;
        private int selectedIndex;
        public string LocalAppEnv;
        private string savePath;
        private bool backup;
        private string[] saveFiles;
        private byte[] saveBytes;
        private string GameVersion;
        private int SaveIndex;
        private int ButtonIndex;
        private ObservableCollection<CoreItem> saveList;
        private ObservableCollection<CoreItem> buttonList;
        private CoreItem firstItem;
        private CoreItem secondItem;
        private CoreItem thirdItem;
        private Visibility itemVisibility;
        private ObservableCollection<string> storeList;
        private string storeName;
        #region Subsection Export

        /// <summary>
        /// Each read of this property builds a new command bound to ExpoSub.
        /// </summary>
        public ICommand ExportSub => new RelayCommand(ExpoSub);

        public void ExpoSub()
        {
            Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog();
            saveDlg.ShowDialog();
            // FileName stays empty when the dialog is cancelled; then, or with no section selected,
            // nothing is written.
            if (saveDlg.FileName != "" && SelectedSection != null)
            {
                // A fresh list, so lines from an earlier export or import are not written again.
                FileExport = new List<string>();
                SubToString(SelectedSection);
                File.WriteAllLines(saveDlg.FileName, FileExport);
            }
        }

        /// <summary>
        /// Writes a node depth-first: a header line, one line per stat, then each child's block in
        /// turn. For a node with 2 stats and one child holding 1 stat, that gives 5 lines: header
        /// (…;1;2), stat, stat, child header (…;0;1), child stat. AddTheSub reads the lines back in
        /// this same order.
        /// </summary>
        private void SubToString(CoreItem thisExport)
        {
            // Header fields are Index, PropertyName, PropertyType, SubStruct, ArrayType, child
            // count, stat count. AddTheSub reads field 5 as the child count and field 6 as the
            // stat count, and it needs no field to contain a semicolon.
            string[] thisLine = {thisExport.Index.ToString(), thisExport.PropertyName, thisExport.PropertyType, thisExport.SubStruct, thisExport.ArrayType, thisExport.TheSubs.Count().ToString(), thisExport.TheStats.Count().ToString()};
            FileExport.Add(String.Join(";",thisLine));
            ObservableCollection<SaveObject> theStats = thisExport.TheStats;
            for (int i = 0; i < theStats.Count; i++)
            {
                // Nine fields per stat. A null TheType is written as empty, and Hidden is written
                // as hex without dashes: bytes 0x0A,0xFF become "0A-FF" and then "0AFF". A null
                // Hidden is written as empty.
                string[] statLine = { theStats[i].Index.ToString(), theStats[i].PropertyName, theStats[i].PropertyType, theStats[i].Value, theStats[i].Value2, theStats[i].Value3, theStats[i].Value4, theStats[i].TheType ?? "", theStats[i].Hidden == null ? "" : BitConverter.ToString(theStats[i].Hidden).Replace("-","") };
                FileExport.Add(String.Join(";", statLine));
            }

            // Children come after all of the node's stats, so the reader finishes the stats before
            // it recurses.
            for(int i = 0;i < thisExport.TheSubs.Count; i++)
            {
                SubToString(thisExport.TheSubs[i]);
            }
        }

        /// <summary>
        /// Backing fields for Import0 to Import2, which SubImport reads as insert positions and the
        /// new Index.
        /// </summary>
        private int import0;
        private int import1;
        private int import2;
        /// <summary>
        /// Position in SelectedSection.TheSubs at which the imported node is inserted; SubImport
        /// clamps it to the list length.
        /// </summary>
        public int Import0
        {
            get => import0;
            set
            {
                if (import0 == value) return;
                import0 = value;
                OnPropertyChanged("ImportSub");
                OnPropertyChanged("Import0");
            }
        }
        /// <summary>
        /// Position in SelectedSection.TheStats for the stat that is paired with the imported node;
        /// clamped the same way.
        /// </summary>
        public int Import1
        {
            get => import1;
            set
            {
                if (import1 == value) return;
                import1 = value;
                OnPropertyChanged("ImportSub");
                OnPropertyChanged("Import1");
            }
        }
        /// <summary>
        /// Index given both to the imported node and to its paired stat.
        /// </summary>
        public int Import2
        {
            get => import2;
            set
            {
                if (import2 == value) return;
                import2 = value;
                OnPropertyChanged("ImportSub");
                OnPropertyChanged("Import2");
            }
        }

        public ICommand ImpSub => new RelayCommand(SubImp);

        /// <summary>
        /// Only loads the file and opens the window; the tree is built and inserted later, when
        /// ImportSub runs.
        /// </summary>
        private void SubImp()
        {
            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
            openDlg.ShowDialog();
            if (openDlg.FileName != "")
            {
                FileExport = File.ReadAllLines(openDlg.FileName).ToList();
                CoreImport = new CoreItem();
                // Show returns at once, and the window binds to this instance, so its fields set
                // Import0 to Import2 directly.
                Window InfoWind = new ImportWindow(){Owner = Application.Current.MainWindow, DataContext = this};
                InfoWind.Show();
            }
        }

        public ICommand ImportSub => new RelayCommand(SubImport);

        private void SubImport()
        {
            if (SelectedSection != null)
            {
                if (SelectedSection != null)
                {
                    Application.Current.Windows.OfType<ImportWindow>().First().Close();
                    // Header fields of the top node, reused below to describe the paired stat.
                    string[] lineOne = FileExport[0].Split(';');
                    // Returns the index of the first unread line; it equals FileExport.Count once
                    // the whole file has been read.
                    int nextLine = AddTheSub(CoreImport, 0);
                    CoreImport.Index = Import2;
                    // Only the upper bound is clamped: with 3 children and Import0 = 10, the value
                    // becomes 3 and the node is appended. A negative value makes Insert throw.
                    if(Import0 >= SelectedSection.TheSubs.Count())
                        Import0 = SelectedSection.TheSubs.Count();
                    SelectedSection.TheSubs.Insert(Import0, CoreImport);
                    if (Import1 >= SelectedSection.TheStats.Count())
                        Import1 = SelectedSection.TheStats.Count();
                    // The stat takes ArrayType as its TheType when that is not empty, otherwise
                    // SubStruct; a header with ArrayType "StructProperty" gives TheType
                    // "StructProperty".
                    SelectedSection.TheStats.Insert(Import1,new SaveObject(){Index = Import2, PropertyName = lineOne[1], PropertyType = lineOne[2], TheType = lineOne[4] == ""? lineOne[3] : lineOne[4]});
                    // The success text shows only when every line was consumed; leftover lines
                    // give the other message, but the insert has already happened.
                    MessageBox.Show(nextLine == FileExport.Count ? "Import Succesful" : "Bad things happened");
                }
            }
        }
        /// <summary>
        /// Recursive reader that mirrors SubToString and returns the next line index. An empty line
        /// leaves the node unfilled and does not advance, so the caller gets the same index back.
        /// </summary>
        private int AddTheSub(CoreItem newSub, int fileLine)
        {
            if (FileExport[fileLine] != "")
            {
                string[] oneLine = FileExport[fileLine].Split(';');
                fileLine++;

                //Sub has 7 entries, can be subs and stats
                newSub.Index = Convert.ToInt32(oneLine[0]);
                newSub.PropertyName = oneLine[1];
                newSub.PropertyType = oneLine[2];
                newSub.SubStruct = oneLine[3];
                newSub.ArrayType = oneLine[4];
                //Add the stats of this sub, then its subs
                for (int j = 0; j < Convert.ToInt32(oneLine[6]); j++)
                {
                    string[] statFields = FileExport[fileLine].Split(';');
                    // TheType comes back as "" rather than null when it was exported as null, and
                    // Hidden is rebuilt from hex by Utils.StringToByteArray. A non-numeric Index
                    // makes Convert.ToInt32 throw.
                    SaveObject thisStat = new SaveObject(){ Index = Convert.ToInt32(statFields[0]), PropertyName = statFields[1], PropertyType = statFields[2], Value= statFields[3], Value2 = statFields[4], Value3 = statFields[5], Value4 = statFields[6], TheType = statFields[7], Hidden = Utils.StringToByteArray(statFields[8]) };
                    newSub.TheStats.Add(thisStat);
                    fileLine++;
                }
                // Each recursive call consumes one child's whole block and returns the line after
                // it, so siblings follow one another in the file.
                for (int j = 0; j < Convert.ToInt32(oneLine[5]); j++)
                {
                    CoreItem child = new CoreItem();
                    fileLine = this.AddTheSub(child, fileLine);
                    newSub.TheSubs.Add(child);
                }
            }

            return fileLine;
        }

        #endregion

        /// <summary>
        /// Runs the section initialisers and then BuildMap. It then sets up two filtered views that
        /// share ApplyFilter; only TraitView gets a source here.
        /// </summary>
        private void InitialiseData()
        {
            InitMap();
            InitVehicles();
            InitEnclaves();
            InitFacilities();
            InitInventory();
            InitSurvivors();
            BuildMap();
            TraitView = new CollectionViewSource();
            TraitView.Source = TraitList;
            TraitView.Filter += ApplyFilter;
            SurvView = new CollectionViewSource();
            SurvView.Filter += ApplyFilter;
        }

        /// <summary>
        /// The setter skips any value that object.Equals finds equal, which for these collections
        /// means the same reference. It then raises change notices for the listed command and check
        /// names as well as for itself; the four properties below follow the same pattern.
        /// </summary>
        private ObservableCollection<CoreItem> TheWalls
        {
            get => _theWalls;
            set
            {
                if (Equals(TheWalls, value)) return;
                _theWalls = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("TheWalls");
            }
        }
        /// <summary>
        /// Marker collection with the same notification pattern as TheWalls.
        /// </summary>
        public ObservableCollection<Marker> WallDots
        {
            get => _wallDots;
            set
            {
                if (Equals(WallDots, value)) return;
                _wallDots = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("WallDots");
            }
        }
        /// <summary>
        /// Same pattern as TheWalls, for heart nodes.
        /// </summary>
        private ObservableCollection<CoreItem> TheHearts
        {
            get => _theHearts;
            set
            {
                if (Equals(TheHearts, value)) return;
                _theHearts = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("TheHearts");
            }
        }
        /// <summary>
        /// Same pattern, for heart markers.
        /// </summary>
        public ObservableCollection<Marker> HeartDots
        {
            get => _heartDots;
            set
            {
                if (Equals(HeartDots, value)) return;
                _heartDots = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("HeartDots");
            }
        }
        /// <summary>
        /// Same pattern, for infestation markers.
        /// </summary>
        public ObservableCollection<Marker> InfestDots
        {
            get => _infestDots;
            set
            {
                if (Equals(InfestDots, value)) return;
                _infestDots = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("InfestDots");
            }
        }

        /// <summary>
        /// Appends the end marker stat with Index equal to the current count, so a list of 3 stats
        /// gets a marker with Index 3; callers add it after their real stats.
        /// </summary>
        public static void Terminate(ObservableCollection<SaveObject> terminal)
        {
            terminal.Add(new SaveObject() { Index = terminal.Count, PropertyName = "None", PropertyType = "Terminator", Value = "NONE!" });
        }

        /// <summary>
        /// Passes the four header fields of a node to Debug.Bug, one call each.
        /// </summary>
        private void PrintStruct(CoreItem item)
        {
            Debug.Bug(item.PropertyName);
            Debug.Bug(item.PropertyType);
            Debug.Bug(item.SubStruct);
            Debug.Bug(item.ArrayType);
        }
        #endregion
        /// <summary>
        /// Reads the DaysSurvived stat that has a null TheType; when it is missing, the setter
        /// creates it right after the first TimeOnMap stat.
        /// </summary>
        public string DaysSurv
        {
            get => GetResources(CommData, "DaysSurvived");
            set
            {
                // Comparing with the current value avoids a redundant write and change notice.
                if (string.Equals(DaysSurv, value, StringComparison.Ordinal)) return;
                SetResource(CommData, "DaysSurvived", "IntProperty", null, value, "TimeOnMap");
                OnPropertyChanged("DaysSurv");
            }
        }
        public string NDaysSurv
        {
            get => GetResources(CommData, "DaysSurvivedOnHardOrNightmare");
            set
            {
                if (string.Equals(NDaysSurv, value, StringComparison.Ordinal)) return;
                // Matches by name only, while the getter also requires a null TheType.
                SaveObject existing = CommData.TheStats.FirstOrDefault(x => x.PropertyName == "DaysSurvivedOnHardOrNightmare");
                if (existing == null)
                {
                    // The new stat goes directly after DaysSurvived. When that stat is absent,
                    // nothing is stored, but the change notice below is still raised.
                    int index = CommData.TheStats.FindIndex(x => x.PropertyName == "DaysSurvived");
                    if (index == -1) 
                        MessageBox.Show("This value cannot be set without Days Survived");
                    else
                        CommData.TheStats.Insert(index + 1, new SaveObject(){Index = CommData.TheStats.Count, PropertyName = "DaysSurvivedOnHardOrNightmare", PropertyType = "IntProperty", Value =value});
                }
                else
                    existing.Value = value;
                OnPropertyChanged("NDaysSurv");
            }
        }
        /// <summary>
        /// Reads the fourth child of CommData; the setter has no null check for CommData.
        /// </summary>
        public string Graves
        {
            get
            {
                if (CommData == null) return "0";
                return GetResources(CommData.TheSubs[3], "NumMemberDeaths");
            }
            set
            {
                if (string.Equals(Graves, value, StringComparison.Ordinal)) return;
                SetResource(CommData.TheSubs[3], "NumMemberDeaths", "IntProperty", null, value, "BaseGuid");
                OnPropertyChanged("Graves");
            }
        }
        /// <summary>
        /// Writes the name to commname and also to a fixed stat in CoreData, so the two copies stay
        /// the same.
        /// </summary>
        public string CommName
        {
            get
            {
                if (commname == null) return "";
                return commname.Value;
            }
            set
            {
                if (string.Equals(CommName, value, StringComparison.Ordinal)) return;
                commname.Value = value;
                CoreData[0].TheSubs[2].TheStats[0].Value = value;
                OnPropertyChanged("CommName");
            }
        }
        /// <summary>
        /// Each resource property maps to a CommunityResources stat keyed by its TheType string:
        /// Ammo "0", Food "1", Fuel "2", Influence "3", Mats "4", Meds "5". A missing one is
        /// created after ItemLibrary.
        /// </summary>
        public string FoodRes
        {
            get => GetResources(CommData, "CommunityResources", "1");
            set
            {
                if (string.Equals(FoodRes, value, StringComparison.Ordinal)) return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "1", value, "ItemLibrary");
                OnPropertyChanged("FoodRes");
            }
        }
        public string FuelRes
        {
            get => GetResources(CommData, "CommunityResources", "2");
            set
            {
                if (string.Equals(FuelRes, value, StringComparison.Ordinal)) return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "2", value, "ItemLibrary");
                OnPropertyChanged("FuelRes");
            }
        }
        public string MedsRes
        {
            get => GetResources(CommData, "CommunityResources", "5");
            set
            {
                if (string.Equals(MedsRes, value, StringComparison.Ordinal)) return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "5", value, "ItemLibrary");
                OnPropertyChanged("MedsRes");
            }
        }
        public string MatsRes
        {
            get => GetResources(CommData, "CommunityResources", "4");
            set
            {
                if (string.Equals(MatsRes, value, StringComparison.Ordinal)) return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "4", value, "ItemLibrary");
                OnPropertyChanged("MatsRes");
            }
        }
        public string AmmoRes
        {
            get => GetResources(CommData, "CommunityResources", "0");
            set
            {
                if (string.Equals(AmmoRes, value, StringComparison.Ordinal)) return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "0", value, "ItemLibrary");
                OnPropertyChanged("AmmoRes");
            }
        }
        public string InfluenceRes
        {
            get => GetResources(CommData, "CommunityResources", "3");
            set
            {
                if (string.Equals(InfluenceRes, value, StringComparison.Ordinal)) return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "3", value, "ItemLibrary");
                OnPropertyChanged("InfluenceRes");
            }
        }
        /// <summary>
        /// Returns "0" for a null node or when no stat matches both the name and TheType; FoodRes,
        /// for example, looks for CommunityResources with TheType "1".
        /// </summary>
        private string GetResources(CoreItem obj, string stat, string type = null)
        {
            if (obj == null) return "0";
            SaveObject existing = obj.TheStats.FirstOrDefault(x => (x.PropertyName == stat && x.TheType == type));
            if (existing != null)
                return existing.Value;
            return "0";
        }
        /// <summary>
        /// Updates the stat matched by name and TheType. When none exists, it inserts one right
        /// after the first stat named afterStat. If afterStat is not found, FindIndex gives -1 and the
        /// new stat goes first. Index is set to the list count, so it does not match the position.
        /// </summary>
        private void SetResource(CoreItem obj, string stat, string prop, string type, string value, string afterStat)
        {
            SaveObject existing = obj.TheStats.FirstOrDefault(x => (x.PropertyName == stat && x.TheType == type));
            if (existing == null)
            {
                int index = obj.TheStats.FindIndex(x => x.PropertyName == afterStat);
                obj.TheStats.Insert(index+1, new SaveObject(){Index = obj.TheStats.Count(), PropertyName = stat, PropertyType = prop, TheType = type, Value = value});
                return;
            }
            existing.Value = value;
        }
        public ICommand MapButton => new RelayCommand(RevealMap);

        /// <summary>
        /// Sets the scouted level on every child of two fixed paths in MapData, stat 1 in one and
        /// stat 8 in the other; the fixed indexes throw when the layout differs.
        /// </summary>
        private void RevealMap()
        {
            for(int i = 0; i < MapData.TheSubs[6].TheSubs[0].TheSubs.Count(); i++)
                MapData.TheSubs[6].TheSubs[0].TheSubs[i].TheStats[1].Value = "EScoutedLevel::Advanced";
            for (int i = 0; i < MapData.TheSubs[2].TheSubs[2].TheSubs.Count(); i++)
                MapData.TheSubs[2].TheSubs[2].TheSubs[i].TheStats[8].Value = "EScoutedLevel::Advanced";
            MessageBox.Show("All Map Icons Unlocked!");

        }
        public ICommand RadioCooldownButton => new RelayCommand(RemoveCooldowns);

        /// <summary>
        /// Sets stat 2 of every radio entry under the fixed CoreData path to "0".
        /// </summary>
        private void RemoveCooldowns()
        {
            for (int i = 0; i < CoreData[0].TheSubs[7].TheSubs[0].TheSubs.Count(); i++)
                CoreData[0].TheSubs[7].TheSubs[0].TheSubs[i].TheStats[2].Value = "0";
            MessageBox.Show("All Radio Cooldowns Removed!");
        }

        public ICommand RadioButton => new RelayCommand<string>(RadioUnlock);

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, an entry is set to "255" when type is "All",
        /// or when its stat 0 does not contain both "Retailer" and "Weapon" and does not contain
        /// "UltimateEdition_BrandedWeapon". So "Retailer_Weapon" is skipped unless type is "All",
        /// and so is "UltimateEdition_BrandedWeapon".
        /// </summary>
        private void RadioUnlock(string type)
        {
            for (int i = 0; i < CoreData[0].TheSubs[7].TheSubs[0].TheSubs.Count(); i++)
                if((!CoreData[0].TheSubs[7].TheSubs[0].TheSubs[i].TheStats[0].Value.Contains("Retailer") ||
                    !CoreData[0].TheSubs[7].TheSubs[0].TheSubs[i].TheStats[0].Value.Contains("Weapon")) && 
                   !CoreData[0].TheSubs[7].TheSubs[0].TheSubs[i].TheStats[0].Value.Contains("UltimateEdition_BrandedWeapon") ||
                   type == "All")
                    CoreData[0].TheSubs[7].TheSubs[0].TheSubs[i].TheStats[1].Value = "255";
            MessageBox.Show("All Radio Commands Enabled!");
        }
        /// <summary>
        /// First stat of CoreData[0].TheSubs[9]; null while no save is loaded.
        /// </summary>
        public string TheTime
        {
            get
            {
                if (CoreData == null) return null;
                return CoreData[0].TheSubs[9].TheStats[0].Value;
            }
            set
            {
                if (string.Equals(TheTime, value, StringComparison.Ordinal)) return;
                CoreData[0].TheSubs[9].TheStats[0].Value = value;
                OnPropertyChanged("TheTime");
            }
        }

        public ICommand HarvestEnable => new RelayCommand(HarvestBloaters);

        /// <summary>
        /// Adds two story flags when they are missing. Each flag is a StructProperty stat and a
        /// CoreItem with the same Index under MapData.TheSubs[16], with its name also added to
        /// TheSubs[10].TheSubs[1]. index is the highest stat Index plus one, so with Indexes 0 to 7
        /// the flags take 8 and 9.
        /// </summary>
        private void HarvestBloaters()
        {
            //Check if the bloater harvesting is already enabled
            int index = MapData.TheSubs[16].TheStats.Count > 0 ? MapData.TheSubs[16].TheStats.Max(x => x.Index) + 1 : 0;
            // A flag counts as present when any existing child's first stat holds its name.
            if (MapData.TheSubs[16].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == "GLOBAL_EnableBloaterHarvest") == null)
            {
                //If not add the save properties with terminator
                MapData.TheSubs[16].TheStats.Add(new SaveObject(){Index = index, PropertyName = "SaveProperties", PropertyType = "StructProperty", TheType = "MapSaveProperty"});
                MapData.TheSubs[16].TheSubs.Add(new CoreItem(){Index = index, PropertyName = "SaveProperties", SubStruct = "MapSaveProperty"});
                CoreItem newItem = MapData.TheSubs[16].TheSubs.Last();
                newItem.TheStats.Add(new SaveObject(){Index = 0, PropertyName = "Name", PropertyType = "NameProperty", Value = "GLOBAL_EnableBloaterHarvest"});
                newItem.TheStats.Add(new SaveObject(){Index = 1, PropertyName = "Value", PropertyType = "IntProperty", Value = "1"});
                newItem.TheStats.Add(new SaveObject(){Index = 2, PropertyName = "PropertyDebugHistory", PropertyType = "ArrayProperty", TheType = "StrProperty"});
                Terminate(newItem.TheStats);
                // Empty child that pairs with the ArrayProperty stat at Index 2, following the
                // stat and child pairing used elsewhere in the tree.
                newItem.TheSubs.Add(new CoreItem(){Index = 2, PropertyName = "PropertyDebugHistory", ArrayType = "StrProperty"});

                // The name list gets the next Index after its highest one, or 0 when it is empty.
                MapData.TheSubs[10].TheSubs[1].TheStats.Add(new SaveObject(){Index = MapData.TheSubs[10].TheSubs[1].TheStats.Count > 0 ? MapData.TheSubs[10].TheSubs[1].TheStats.Max(x => x.Index) + 1 : 0, PropertyName = "StoryMapPropertyNames", PropertyType = "NameProperty", Value = "GLOBAL_EnableBloaterHarvest"});
            }
            //If the tutorial story element has not been set
            if (MapData.TheSubs[16].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == "GLOBAL_PostWallTutorialMission") == null)
            {
                // index + 1 keeps this flag distinct from the first one, even when the first flag
                // was already present and index went unused.
                MapData.TheSubs[16].TheStats.Add(new SaveObject(){Index = index + 1, PropertyName = "SaveProperties", PropertyType = "StructProperty", TheType = "MapSaveProperty"});
                MapData.TheSubs[16].TheSubs.Add(new CoreItem(){Index = index + 1, PropertyName = "SaveProperties", SubStruct = "MapSaveProperty"});
                CoreItem newItem = MapData.TheSubs[16].TheSubs.Last();
                newItem.TheStats.Add(new SaveObject(){Index = 0, PropertyName = "Name", PropertyType = "NameProperty", Value = "GLOBAL_PostWallTutorialMission"});
                newItem.TheStats.Add(new SaveObject(){Index = 1, PropertyName = "Value", PropertyType = "IntProperty", Value = "1"});
                newItem.TheStats.Add(new SaveObject(){Index = 2, PropertyName = "PropertyDebugHistory", PropertyType = "ArrayProperty", TheType = "StrProperty"});
                Terminate(newItem.TheStats);
                newItem.TheSubs.Add(new CoreItem(){Index = 2, PropertyName = "PropertyDebugHistory", ArrayType = "StrProperty"});
                
                MapData.TheSubs[10].TheSubs[1].TheStats.Add(new SaveObject(){Index = MapData.TheSubs[10].TheSubs[1].TheStats.Count > 0 ? MapData.TheSubs[10].TheSubs[1].TheStats.Max(x => x.Index) + 1 : 0, PropertyName = "StoryMapPropertyNames", PropertyType = "NameProperty", Value = "GLOBAL_PostWallTutorialMission"});
            }
        }

        /// <summary>
        /// Passes the command's string parameter on to BountyUnlock.
        /// </summary>
        public ICommand UnlockBounties => new RelayCommand<string>(BountyUnlock);


    }
    #endregion
}
