/*
 * Edits a parsed save tree in which each CoreItem node holds child nodes in TheSubs and SaveObject
 * values in TheStats. A selected section can be written depth-first to a semicolon-delimited text
 * file and read back. The read-back node is inserted at positions the user picks in an
 * ImportWindow. Bindable string properties read and write save values by looking up stats by name,
 * or by fixed positions in CoreData, CommData and MapData. Commands rewrite map scouting levels
 * and radio entries, and add map flags. The static FileExport list carries lines between the
 * export, the file read in SubImp and the parse in SubImport, so SubImp must run before SubImport.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Community_Editor;
using SaveParser;

namespace Community_Editor
{
    /// <summary>
    /// This is a GIANT class
    /// It's shit
    /// It has two jobs:
    ///		Load the save file
    ///		Contain the save file data
    /// </summary>
    public partial class CoreClass : UpdateClass
    {
        #region Core Properties

        /// <summary>
        /// CommName reads this object and, on set, writes both it and
        /// CoreData[0].TheSubs[1].TheStats[0], which keeps the two in step.
        /// </summary>
        public SaveObject commname;
        private CoreItem survobj;
        private CoreItem survivorItem;
        private bool traitstrings;
        private CollectionViewSource traitViewSource;
        private CollectionViewSource survivorViewSource;
        private string filter;
        private int inventchoice;
        private ItemClass selectedinvitem;
        private ObservableCollection<SaveObject> inventoryStats;
        private CoreItem ItemOrder;
        private Dictionary<string, string> itemLookup;
        public string switchitemclass;
        private string itemClassName;
        private CoreItem itemObject;
        private SaveObject firstItemStat;
        private SaveObject secondItemStat;
        private SaveObject thirdItemStat;
        private string sectionText;
        private CoreItem sectionObject;
        private ObservableCollection<CoreItem> sectionItems;
        private string[] sectionNames;
        private Visibility sectionVisibility;
        private int mapx;
        private int mapy;
        private int mapsx;
        private int mapsy;
        private float MapScale;
        private int OffSet;
        private string mapText;
        private CoreItem carobj;
        private CoreItem vehicleSection;
        private CoreItem vehicleItem;
        private int vehicleIndex;
        private string saveText;
        private bool backup;
        private string[] saveLines;
        private byte[] saveBytes;
        private string GameVersion;
        private int SaveIndex;
        private int ButtonIndex;
        private ObservableCollection<CoreItem> firstItemList;
        private ObservableCollection<CoreItem> secondItemList;
        private CoreItem firstEntry;
        private CoreItem secondEntry;
        private CoreItem thirdEntry;
        private Visibility entryVisibility;
        private ObservableCollection<string> optionList;
        private string selectedOption;

        /// <summary>
        /// A new RelayCommand is built on every read of this property; the same holds for the other
        /// command properties here.
        /// </summary>
        public ICommand ExportSub {
            get {
                return new RelayCommand(ExpoSub);
            }
        }

        /// <summary>
        /// Resets FileExport and fills it through the recursive SubToString, then writes it out
        /// with one line per entry.
        /// </summary>
        public void ExpoSub() {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.ShowDialog();
            // FileName stays empty when the dialog is cancelled; then, or with no section selected,
            // nothing is written.
            if (saveFileDialog.FileName != "" && SelectedSection != null)
            {
                FileExport = new List<string>();
                SubToString(SelectedSection);
                System.IO.File.WriteAllLines(saveFileDialog.FileName, FileExport);
            }
        }

        /// <summary>
        /// Static, so every CoreClass instance shares it. Export uses it as the output buffer, and
        /// import uses it as the lines read from disk. Running an export between SubImp and
        /// SubImport replaces the lines the import will parse.
        /// </summary>
        static List<string> FileExport;
        /// <summary>
        /// Writes pre-order: a header line for the node, one line per stat, then each child the
        /// same way. Example: a node with 2 stats and one child holding 1 stat and no children
        /// gives header (…;1;2), two stat lines, child header (…;0;1) and one stat line, 5 lines in
        /// all.
        /// </summary>
        private void SubToString(CoreItem thisExport)
        {
            var stats = thisExport.TheStats;
            // Field 5 is the child count and field 6 is the stat count. AddTheSub reads them back
            // in exactly these positions.
            FileExport.Add(string.Join(";", thisExport.Index, thisExport.PropertyName, thisExport.PropertyType, thisExport.SubStruct, thisExport.ArrayType, thisExport.TheSubs.Count(), thisExport.TheStats.Count()));
            for (var i = 0; i < stats.Count; i++) {
                // A null TheType or Hidden is written as an empty field. On import TheType comes back
                // as "" rather than null, so lookups that match TheType == null will not find
                // imported stats. Hidden is written as hex with the dashes removed.
                FileExport.Add(string.Join(";", stats[i].Index, stats[i].PropertyName, stats[i].PropertyType, stats[i].Value, stats[i].Value2, stats[i].Value3, stats[i].Value4, stats[i].TheType == null ? "" : stats[i].TheType, stats[i].Hidden == null ? "" : BitConverter.ToString(stats[i].Hidden).Replace("-", "")));
            }
            // Children come after all of this node's stats, which is the order AddTheSub consumes
            // them in.
            for(var i = 0;i < thisExport.TheSubs.Count; i++) {
                SubToString(thisExport.TheSubs[i]);
            }
        }

        #region impsub
        /// <summary>
        /// Created empty in SubImp and filled by AddTheSub when SubImport runs.
        /// </summary>
        static CoreItem CoreImport;
        int import0;
        /// <summary>
        /// Import0 is the insert position in SelectedSection.TheSubs, Import1 the position in
        /// TheStats, and Import2 the Index given to both the new node and its stat. Each setter
        /// also raises "ImportSub", so bindings re-read the command.
        /// </summary>
        public int Import0 {
            get { return import0; }
            set {
                if (import0 == value) return;
                import0 = value;
                OnPropertyChanged("ImportSub");
                OnPropertyChanged("Import0");
            }
        }

        private int import1;
        public int Import1 {
            get { return import1; }
            set {
                if (import1 == value) return;
                import1 = value;
                OnPropertyChanged("ImportSub");
                OnPropertyChanged("Import1");
            }
        }

        private int import2;
        public int Import2 {
            get { return import2; }
            set {
                if (import2 == value) return;
                import2 = value;
                OnPropertyChanged("ImportSub");
                OnPropertyChanged("Import2");
            }
        }

        public ICommand ImpSub {
            get {
                return new RelayCommand(SubImp);
            }
        }

        /// <summary>
        /// Only loads the file and opens ImportWindow without blocking, with this object as
        /// DataContext. The tree is built later, when the window invokes ImportSub. A cancelled
        /// dialog leaves FileName empty and does nothing.
        /// </summary>
        void SubImp() {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.ShowDialog();
            if(openFileDialog.FileName != "") {
                FileExport = System.IO.File.ReadAllLines(openFileDialog.FileName).ToList();
                CoreImport = new CoreItem();
                var import = new ImportWindow {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                import.Show();
            }
        }

        public ICommand ImportSub {
            get {
                return new RelayCommand(SubImport);
            }
        }

        /// <summary>
        /// Expects an ImportWindow to be open, because First() throws when the sequence is empty.
        /// </summary>
        void SubImport() {
            if (SelectedSection != null && SelectedSection != null)
            {
                Application.Current.Windows.OfType<ImportWindow>().First().Close();
                // The fields of the first line, which is the header of the imported root node;
                // they describe the companion stat inserted below.
                var topHeader = FileExport[0].Split(';');
                int nextLine = AddTheSub(CoreImport, 0);
                // The user-chosen Import2 replaces the Index read from the file.
                CoreImport.Index = Import2;
                // Out-of-range positions are clamped to the end. For example, with 3 subs and
                // Import0 = 10, Import0 becomes 3 and the node is appended. Setting the property
                // also raises its change notifications.
                if(Import0 >= SelectedSection.TheSubs.Count) {
                    Import0 = SelectedSection.TheSubs.Count;
                }
                SelectedSection.TheSubs.Insert(Import0, CoreImport);
                if(Import1 >= SelectedSection.TheStats.Count) {
                    Import1 = SelectedSection.TheStats.Count;
                }
                // Adds the stat that describes the new node, using the same Index. TheType comes
                // from field 4 (ArrayType) when it is non-empty, otherwise from field 3
                // (SubStruct). So a header "…;;X;…" gives "X", and an array header with field 4
                // "Y" gives "Y".
                SelectedSection.TheStats.Insert(Import1, new SaveObject {Index = Import2, PropertyName = topHeader[1], PropertyType = topHeader[2], TheType = topHeader[4]=="" ? topHeader[3] : topHeader[4]});
                // Success means AddTheSub consumed exactly every line. Extra or missing lines give
                // the second message, but the node and stat have already been inserted by then.
                MessageBox.Show(nextLine == FileExport.Count ? "Import Succesful" : "Bad things happened");
            }
            
        }
        /// <summary>
        /// Recursive mirror of SubToString that threads fileLine through each call. An empty line
        /// leaves newSub untouched and returns fileLine without advancing. Stat lines must have at
        /// least 9 fields, with field 8 holding Hidden as hex.
        /// </summary>
        private int AddTheSub(CoreItem newSub, int fileLine) {
            if(FileExport[fileLine] != "") {
                var header = FileExport[fileLine].Split(';');
                fileLine++;
                newSub.Index = Convert.ToInt32(header[0]);
                newSub.PropertyName = header[1];
                newSub.PropertyType = header[2];
                newSub.SubStruct = header[3];
                newSub.ArrayType = header[4];
                // The stat count from header field 6 is parsed again on every pass of the loop;
                // each pass consumes one line.
                for (var i = 0; i < Convert.ToInt32(header[6]); i++) {
                    var sp = FileExport[fileLine].Split(';');
                    var newStat = new SaveObject {
                        Index = Convert.ToInt32(sp[0]),
                        PropertyName = sp[1],
                        PropertyType = sp[2],
                        Value = sp[3],
                        Value2 = sp[4],
                        Value3 = sp[5],
                        Value4 = sp[6],
                        TheType = sp[7],
                        Hidden = Utils.StringToByteArray(sp[8])
                    };
                    newSub.TheStats.Add(newStat);
                    fileLine++;
                }
                // Children follow the stats. Each recursive call returns where the next child
                // begins, so sibling subtrees are read one after another.
                for (int i = 0; i < Convert.ToInt32(header[5]); i++) {
                    var child = new CoreItem();
                    fileLine = AddTheSub(child, fileLine);
                    newSub.TheSubs.Add(child);
                }
            }
            return fileLine;
        }
        #endregion impsub

        /// <summary>
        /// The Init* steps run before BuildMap. The two filtered views are set up afterwards:
        /// TraitView gets TraitList as its source, SurvView gets no source here, and both share
        /// ApplyFilter.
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
            TraitView = new CollectionViewSource {
                Source = TraitList
            };
            TraitView.Filter += ApplyFilter;
            SurvView = new CollectionViewSource();
            SurvView.Filter += ApplyFilter;
        }

        /// <summary>
        /// Equals on these collections compares references unless overridden, so only assigning a
        /// different instance raises the notifications. The setter raises a fixed set of command
        /// and property names before its own name.
        /// </summary>
        private ObservableCollection<CoreItem> TheWalls {
            get { return _theWalls; }
            set {
                if (Equals(_theWalls, value)) {
                    return;
                }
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
        /// Same guarded notify pattern as TheWalls, exposed publicly for binding.
        /// </summary>
        public ObservableCollection<Marker> WallDots {
            get { return _wallDots; }
            set {
                if (Equals(_wallDots, value)) {
                    return;
                }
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
        /// Same guarded notify pattern as TheWalls.
        /// </summary>
        private ObservableCollection<CoreItem> TheHearts {
            get { return _theHearts; }
            set {
                if (Equals(_theHearts, value)) {
                    return;
                }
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
        /// Same guarded notify pattern as TheWalls.
        /// </summary>
        public ObservableCollection<Marker> HeartDots {
            get { return _heartDots; }
            set {
                if (Equals(_heartDots, value)) {
                    return;
                }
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
        /// Same guarded notify pattern as TheWalls.
        /// </summary>
        public ObservableCollection<Marker> InfestDots {
            get { return _infestDots; }
            set {
                if (Equals(_infestDots, value)) {
                    return;
                }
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


        List<int> AmmoOrder;

        /// <summary>
        /// Appends the closing "None" entry with Index equal to the count before the add. For
        /// example, three stats give the terminator Index 3 at position 3, so call it after the
        /// other stats are in place.
        /// </summary>
        public static void Terminate(ObservableCollection<SaveObject> terminal)
        {
            terminal.Add(new SaveObject {
                Index = terminal.Count,
                PropertyName = "None",
                PropertyType = "Terminator",
                Value = "NONE!"
            });
        }

        /// <summary>
        /// Sends the node's four header fields to Debug.Bug, one call per field.
        /// </summary>
        private void PrintStruct(CoreItem item)
        {
            Debug.Bug(item.PropertyName);
            Debug.Bug(item.PropertyType);
            Debug.Bug(item.SubStruct);
            Debug.Bug(item.ArrayType);
        }

        #endregion Core Properties

        #region Save Properties

        /// <summary>
        /// The getter returns "0" when the stat is missing. The setter compares against that
        /// getter, then updates the stat or inserts it after "TimeOnMap". The lookup uses a null
        /// TheType.
        /// </summary>
        public string DaysSurv {
            get {
                return GetResources(CommData, "DaysSurvived");
            }
            set {
                if (string.Equals(DaysSurv, value, StringComparison.Ordinal))
                    return;
                SetResource(CommData, "DaysSurvived", "IntProperty", null, value, "TimeOnMap");
                OnPropertyChanged("DaysSurv");
            }
        }

        /// <summary>
        /// Unlike SetResource, this lookup ignores TheType and refuses to insert without
        /// "DaysSurvived". In that case it shows a message and adds nothing, but the change
        /// notification is still raised. A new stat goes right after DaysSurvived with Index equal
        /// to the count before insertion.
        /// </summary>
        public string NDaysSurv {
            get {
                return GetResources(CommData, "DaysSurvivedOnHardOrNightmare");
            }
            set {
                if (string.Equals(NDaysSurv, value, StringComparison.Ordinal))
                    return;
                var ndcheck = CommData.TheStats.FirstOrDefault(x => x.PropertyName == "DaysSurvivedOnHardOrNightmare");
                if (ndcheck == null)
                {
                    int i = CommData.TheStats.FindIndex(x => x.PropertyName == "DaysSurvived");
                    if (i == -1) {
                        MessageBox.Show("This value cannot be set without Days Survived");
                    } else {
                    CommData.TheStats.Insert(i+1, new SaveObject {
                        Index = CommData.TheStats.Count,
                        PropertyName = "DaysSurvivedOnHardOrNightmare",
                        PropertyType = "IntProperty",
                        Value = value
                    });
                    }
                }
                else
                {
                    ndcheck.Value = value;
                }
                OnPropertyChanged("NDaysSurv");
            }
        }


        /// <summary>
        /// Reads and writes the second child of CommData. A new stat is inserted after "BaseGuid".
        /// </summary>
        public string Graves {
            get {
                return GetResources(CommData.TheSubs[1],"NumMemberDeaths");
            }
            set {
                if (string.Equals(Graves, value, StringComparison.Ordinal))
                    return;
                SetResource(CommData.TheSubs[1], "NumMemberDeaths", "IntProperty", null, value, "BaseGuid");
                OnPropertyChanged("Graves");
            }
        }

        /// <summary>
        /// Has no equality check, so every set writes both copies and notifies.
        /// </summary>
        public string CommName {
            get {
                return commname.Value;
            }
            set {
                commname.Value = value;
                CoreData[0].TheSubs[1].TheStats[0].Value = value;
                OnPropertyChanged("CommName");
            }
        }

        /// <summary>
        /// The six resources share the "CommunityResources" name and differ only by the index
        /// string in TheType: ammo "0", food "1", fuel "2", influence "3", materials "4", medicine
        /// "5". A missing entry goes right after the first "ItemLibrary" stat. So setting food and
        /// then fuel, when neither exists, leaves the order ItemLibrary, fuel, food.
        /// </summary>
        public string FoodRes {
            get {
                return GetResources(CommData, "CommunityResources", "1");
            }
            set {
                if (string.Equals(FoodRes, value, StringComparison.Ordinal))
                    return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "1", value, "ItemLibrary");
                OnPropertyChanged("FoodRes");
            }
        }

        public string FuelRes {
            get {
                return GetResources(CommData, "CommunityResources", "2");
            }
            set {
                if (string.Equals(FuelRes, value, StringComparison.Ordinal))
                    return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "2", value, "ItemLibrary");
                OnPropertyChanged("FuelRes");
            }
        }

        public string MedsRes {
            get {
                return GetResources(CommData, "CommunityResources", "5");
            }
            set {
                if (string.Equals(MedsRes, value, StringComparison.Ordinal))
                    return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "5", value, "ItemLibrary");
                OnPropertyChanged("MedsRes");
            }
        }

        public string MatsRes {
            get {
                return GetResources(CommData, "CommunityResources", "4");
            }
            set {
                if (string.Equals(MatsRes, value, StringComparison.Ordinal))
                    return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "4", value, "ItemLibrary");
                OnPropertyChanged("MatsRes");
            }
        }

        public string AmmoRes {
            get {
                return GetResources(CommData, "CommunityResources", "0");
            }
            set {
                if (string.Equals(AmmoRes, value, StringComparison.Ordinal))
                    return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "0", value, "ItemLibrary");
                OnPropertyChanged("AmmoRes");
            }
        }

        public string InfluenceRes {
            get {
                return GetResources(CommData, "CommunityResources", "3");
            }
            set {
                if (string.Equals(InfluenceRes, value, StringComparison.Ordinal))
                    return;
                SetResource(CommData, "CommunityResources", "FloatProperty", "3", value, "ItemLibrary");
                OnPropertyChanged("InfluenceRes");
            }
        }

        /// <summary>
        /// Matches both name and TheType. A null type matches only stats whose TheType is null, not
        /// "". When nothing matches, "0" is returned instead of null.
        /// </summary>
        private string GetResources(CoreItem obj, string stat, string type = null)
        {
            var existing = obj.TheStats.FirstOrDefault(x => x.PropertyName == stat && x.TheType == type);
            return existing != null ? existing.Value : "0";
        }
        /// <summary>
        /// Updates the matching stat, or inserts a new one after the stat named afterStat. If afterStat
        /// is also missing, FindIndex gives -1 and the stat goes to the front. The new Index is the
        /// count before insertion, e.g. 5 stats give Index 5.
        /// </summary>
        private void SetResource(CoreItem obj, string stat, string prop, string type, string value, string afterStat)
        {
            var existing = obj.TheStats.FirstOrDefault(x => x.PropertyName == stat && x.TheType == type);
            if (existing == null)
            {
                int i = obj.TheStats.FindIndex(x => x.PropertyName == afterStat);
                obj.TheStats.Insert(i + 1, new SaveObject {
                    Index = obj.TheStats.Count(),
                    PropertyName = stat,
                    PropertyType = prop,
                    TheType = type,
                    Value = value
                });
            }
            else
            {
                existing.Value = value;
            }
        }

        public ICommand MapButton {
            get {
                return new RelayCommand(RevealMap);
            }
        }

        /// <summary>
        /// Relies on the fixed layout of MapData, with nothing checked by name. Stat 1 of each
        /// child under TheSubs[6].TheSubs[0], and stat 8 of each child under TheSubs[2].TheSubs[2],
        /// are overwritten with the advanced scouted level.
        /// </summary>
        private void RevealMap()
        {
            for(var i = 0; i < MapData.TheSubs[6].TheSubs[0].TheSubs.Count; i++) {
                MapData.TheSubs[6].TheSubs[0].TheSubs[i].TheStats[1].Value = @"EScoutedLevel::Advanced";
            }
            for(var i = 0; i < MapData.TheSubs[2].TheSubs[2].TheSubs.Count; i++) {
                MapData.TheSubs[2].TheSubs[2].TheSubs[i].TheStats[8].Value = @"EScoutedLevel::Advanced";
            }
            MessageBox.Show("All Map Icons Unlocked!");
        }

        public ICommand RadioCooldownButton {
            get {
                return new RelayCommand(RemoveCooldowns);
            }
        }

        /// <summary>
        /// Walks the same list as RadioUnlock, under CoreData[0].TheSubs[6].TheSubs[0], and sets
        /// stat 2 of each entry to "0".
        /// </summary>
        private void RemoveCooldowns()
        {
            for (int i = 0; i < CoreData[0].TheSubs[6].TheSubs[0].TheSubs.Count; i++) {
                CoreData[0].TheSubs[6].TheSubs[0].TheSubs[i].TheStats[2].Value = "0";
            }
            MessageBox.Show("All Radio Cooldowns Removed!");
        }

        public ICommand RadioButton {
            get {
                return new RelayCommand<string>(RadioUnlock);
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, an entry is skipped when its stat 0 contains
        /// both "Retailer" and "Weapon", or contains "UltimateEdition_BrandedWeapon", unless type
        /// is "All". Every other entry gets stat 1 set to "255". A value containing both words is
        /// therefore changed only when "All" is passed.
        /// </summary>
        private void RadioUnlock(string type)
        {

            for (int i = 0; i < CoreData[0].TheSubs[6].TheSubs[0].TheSubs.Count; i++) {
                if ((!CoreData[0].TheSubs[6].TheSubs[0].TheSubs[i].TheStats[0].Value.Contains("Retailer") ||
                     !CoreData[0].TheSubs[6].TheSubs[0].TheSubs[i].TheStats[0].Value.Contains("Weapon")) &&
                    !CoreData[0].TheSubs[6].TheSubs[0].TheSubs[i].TheStats[0].Value
                 .Contains("UltimateEdition_BrandedWeapon") || type == "All")
                {
                    CoreData[0].TheSubs[6].TheSubs[0].TheSubs[i].TheStats[1].Value = "255";
                }
            }
            MessageBox.Show("All Radio Commands Enabled!");
        }

        /// <summary>
        /// Reads and writes the first stat of CoreData[0].TheSubs[8] by position.
        /// </summary>
        public string TheTime {
            get { return CoreData[0].TheSubs[8].TheStats[0].Value; }
            set {
                if (string.Equals(TheTime, value, StringComparison.Ordinal))
                    return;
                CoreData[0].TheSubs[8].TheStats[0].Value = value;
                OnPropertyChanged("TheTime");
            }
        }

        public ICommand HarvestEnable {
            get {
                return new RelayCommand(HarvestBloaters);
            }
        }

        /// <summary>
        /// For each of two named flags that is missing, adds three things: a "SaveProperties" stat
        /// and a matching MapSaveProperty child with the same Index on MapData.TheSubs[16], and the
        /// flag name to MapData.TheSubs[10].TheSubs[1]. Presence is judged by the first stat value
        /// of each existing child.
        /// </summary>
        private void HarvestBloaters()
        {
            // One past the highest existing Index, or 0 when there are no stats. It is computed
            // once, so the second flag uses nextIndex+1 and the two never share an Index.
            int nextIndex = MapData.TheSubs[16].TheStats.Count > 0 ? MapData.TheSubs[16].TheStats.Max(x => x.Index) + 1 : 0;
            // Trace: with existing indexes 0 to 11, nextIndex is 12, so the harvest flag gets 12
            // and the tutorial flag 13. If only the tutorial flag is missing, it still takes 13
            // and 12 stays unused.
            if (MapData.TheSubs[16].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == "GLOBAL_EnableBloaterHarvest") == null)
            {
                MapData.TheSubs[16].TheStats.Add(new SaveObject {
                    Index = nextIndex,
                    PropertyName = "SaveProperties",
                    PropertyType = "StructProperty",
                    TheType = "MapSaveProperty"
                });
                MapData.TheSubs[16].TheSubs.Add(new CoreItem {
                    Index = nextIndex,
                    PropertyName = "MapSaveProperty",
                    SubStruct = "MapSaveProperty"
                });
                // The child just added above, which is filled in place.
                var harvestFlag = MapData.TheSubs[16].TheSubs.Last();
                harvestFlag.TheStats.Add(new SaveObject {
                    Index = 0,
                    PropertyName = "Name",
                    PropertyType = "NameProperty",
                    Value = "GLOBAL_EnableBloaterHarvest"
                });
                // The Value of 1 is what switches the named flag on.
                harvestFlag.TheStats.Add(new SaveObject {
                    Index = 1,
                    PropertyName = "Value",
                    PropertyType = "IntProperty",
                    Value = "1"
                });
                harvestFlag.TheStats.Add(new SaveObject {
                    Index = 2,
                    PropertyName = "PropertyDebugHistory",
                    PropertyType = "ArrayProperty",
                    TheType = "StrProperty"
                });
                // After the three stats, the terminator gets Index 3.
                Terminate(harvestFlag.TheStats);
                // The empty array child uses Index 2 to pair with the PropertyDebugHistory stat of
                // the same Index, the same stat and child pairing SubImport makes with Import2.
                harvestFlag.TheSubs.Add(new CoreItem {
                    Index = 2,
                    PropertyName = "PropertyDebugHistory",
                    ArrayType = "StrProperty"
                });
                // This list's Index is computed on its own from its current maximum plus one, or 0
                // when it is empty, independent of nextIndex.
                MapData.TheSubs[10].TheSubs[1].TheStats.Add(new SaveObject {
                    Index = MapData.TheSubs[10].TheSubs[1].TheStats.Count > 0 ? MapData.TheSubs[10].TheSubs[1].TheStats.Max(x => x.Index) + 1 : 0,
                    PropertyName = "StoryMapPropertyNames",
                    PropertyType = "NameProperty",
                    Value = "GLOBAL_EnableBloaterHarvest"
                });
            }
            if (MapData.TheSubs[16].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == "GLOBAL_PostWallTutorialMission") == null) {

                MapData.TheSubs[16].TheStats.Add(new SaveObject {
                    Index = nextIndex+1,
                    PropertyName = "SaveProperties",
                    PropertyType = "StructProperty",
                    TheType = "MapSaveProperty"
                });
                MapData.TheSubs[16].TheSubs.Add(new CoreItem {
                    Index = nextIndex+1,
                    PropertyName = "MapSaveProperty",
                    SubStruct = "MapSaveProperty"
                });
                // The tutorial flag is built the same way as the harvest flag above.
                var tutorialFlag = MapData.TheSubs[16].TheSubs.Last();
                tutorialFlag.TheStats.Add(new SaveObject {
                    Index = 0,
                    PropertyName = "Name",
                    PropertyType = "NameProperty",
                    Value = "GLOBAL_PostWallTutorialMission"
                });
                tutorialFlag.TheStats.Add(new SaveObject {
                    Index = 1,
                    PropertyName = "Value",
                    PropertyType = "IntProperty",
                    Value = "1"
                });
                tutorialFlag.TheStats.Add(new SaveObject {
                    Index = 2,
                    PropertyName = "PropertyDebugHistory",
                    PropertyType = "ArrayProperty",
                    TheType = "StrProperty"
                });
                Terminate(tutorialFlag.TheStats);
                tutorialFlag.TheSubs.Add(new CoreItem {
                    Index = 2,
                    PropertyName = "PropertyDebugHistory",
                    ArrayType = "StrProperty"
                });
                // The Index is recomputed here, so it follows the name added for the harvest flag
                // when both were missing.
                MapData.TheSubs[10].TheSubs[1].TheStats.Add(new SaveObject {
                    Index = MapData.TheSubs[10].TheSubs[1].TheStats.Count > 0 ? MapData.TheSubs[10].TheSubs[1].TheStats.Max(x => x.Index) + 1 : 0,
                    PropertyName = "StoryMapPropertyNames",
                    PropertyType = "NameProperty",
                    Value = "GLOBAL_PostWallTutorialMission"
                });
            }
        }

        /// <summary>
        /// A new RelayCommand for BountyUnlock is created on each read.
        /// </summary>
        public ICommand UnlockBounties {
            get {
                return new RelayCommand(BountyUnlock);
            }
        }

        #endregion Save Properties
    }
}
