using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Community_Editor.Properties;
using System.Collections.ObjectModel;
using SaveParser;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        public CoreItem CarObj
        {
            get => carobj;
            set
            {
                if (Equals(carobj, value)) return;
                // A null value, or an empty CarDots, leaves the selection unchanged and raises no
                // notifications.
                if (CarDots.Count > 0 && value != null)
                {
                    // Each car is expected to have a dot with the same Index. The previous car's
                    // dot goes back to gray before the new car's dot is marked white.
                    if (carobj != null) CarDots.Where(x => x.Index == carobj.Index).FirstOrDefault()?.TheFill = "Gray";
                    carobj = value;
                    OnPropertyChanged("ClassInd");
                    OnPropertyChanged("DelCar");
                    OnPropertyChanged("RepCar");
                    OnPropertyChanged();
                    CarDots.Where(x => x.Index == value.Index).FirstOrDefault()?.TheFill = "White";
                    OnPropertyChanged("CarDots");
                }
            }
        }
        public string ClassInd
        {
            get
            {
                if (CarObj == null)
                    return "";
                // TheStats[0] is read as a list position into CarClass. A value outside 0 to
                // Count-1 throws.
                return CarClass[Convert.ToInt32(CarObj.TheStats[0].Value)].Value;
            }
            set
            {
                if (string.Equals(ClassInd, value, StringComparison.Ordinal)) return;
                SaveObject item = CarClass.FirstOrDefault(x => x.Value == value);
                if (item == null)
                {
                    // The stat holds a position in CarClass, not an entry's Index. Count is read
                    // before Add, so it equals the position the new entry will take. With 5
                    // entries the stat becomes "5" and the new entry is appended at position 5.
                    CarObj.TheStats[0].Value = Convert.ToString(CarClass.Count);
                    // The new entry's Index is one above the largest existing Index. If Index
                    // values have gaps, this can differ from its list position.
                    CarClass.Add(new SaveObject() { Index = CarClass.Max(x => x.Index) + 1, PropertyName = "VehicleClasses", PropertyType = "AssetObjectProperty", Value = value });
                }
                else CarObj.TheStats[0].Value = Convert.ToString(CarClass.IndexOf(item));
                OnPropertyChanged("TheCars");
                OnPropertyChanged("ClassInd");
            }
        }
        public static ObservableCollection<SaveObject> CarClass { get; set; }
        public ICommand DelCar => new RelayCommand(DeleteCar, false);
        /// <summary>
        /// The car is not removed from the save. Its class is pointed at a class entry whose value
        /// is "Null", and that entry is appended the first time it is needed.
        /// </summary>
        private void DeleteCar()
        {
            SaveObject item = CarClass.Where(x => x.Value == "Null").FirstOrDefault();
            if (item == null)
            {
                // Count is read before the "Null" entry is added, so the stat matches that entry's
                // position.
                CarObj.TheStats[0].Value = Convert.ToString(CarClass.Count);
                CarClass.Add(new SaveObject() { Index = CarClass.Max(x => x.Index) + 1, PropertyName = "VehicleClasses", PropertyType = "AssetObjectProperty", Value = "Null" });
            }
            else CarObj.TheStats[0].Value = Convert.ToString(CarClass.IndexOf(item));
            OnPropertyChanged("TheCars");
        }
        public ICommand RepCar => new RelayCommand(RepairCar, false);
        private void RepairCar()
        {
            // Stat positions are fixed. The car needs at least six stats and two subs, and every
            // stat of the second sub is set to "1" as well.
            CarObj.TheStats[3].Value = "1";
            CarObj.TheStats[4].Value = "1";
            CarObj.TheStats[5].Value = "1";
            for (int i = 0; i < CarObj.TheSubs[1].TheStats.Count; i++)
            CarObj.TheSubs[1].TheStats[i].Value = "1";
            MessageBox.Show("Car Repaired!");
        }
        private void InitEnclaves()
        {
            // Position 0 of EnclaveList is the community's own entry. Map enclaves follow from
            // position 1, in map order.
            EnclaveList.Add(new EnclaveClass() { Item = CommData.TheSubs[3] });
            commname = CommData.TheSubs[3].TheSubs[0].TheStats[0];
            var Enclaves = MapData.TheSubs[4].TheSubs[1];
            for (int i = 0; i < Enclaves.TheSubs.Count(); i++)
            {
                EnclaveList.Add(new EnclaveClass() { Item = Enclaves.TheSubs[i] });
            }
            // Selection starts on the community entry at position 0.
            EncObj = EnclaveList[0].Item;
            // EncBonus is null when no "EnclaveBenefits" entry exists.
            EncBonus = CommData.TheSubs.FirstOrDefault(x => x.PropertyName == "EnclaveBenefits");
        }
        public string EnclaveName
        {
            get
            {
                // The getter returns an empty string for position 0.
                if (EncInd != 0) return EnclaveList[EncInd].ClassName;
                else return "";
            }
            set
            {
                if (String.Equals(EnclaveName, value, StringComparison.Ordinal)) return;
                EnclaveList[EncInd].ClassName = value;
                OnPropertyChanged();
            }
        }
        public CoreItem EncObj
        {
            get => _encObj;
            set
            {
                if (Equals(_encObj, value)) return;
                _encObj = value;
                OnPropertyChanged("DelSurv");
                OnPropertyChanged("Return");
                OnPropertyChanged("ExportSurv");
                OnPropertyChanged("ImportSurv");
                OnPropertyChanged();
            }
        }
        public CoreItem EncBonus
        {
            get => _encBonus;
            set
            {
                if (Equals(_encBonus, value)) return;
                _encBonus = value;
                OnPropertyChanged();
            }
        }
        public int EncInd
        {
            get => _encInd;
            set
            {
                // Dependent properties such as SurvivorList and EnclaveName are raised so the
                // views re-read them for the new position.
                if (_encInd == value) return;
                _encInd = value;
                OnPropertyChanged("DelSurv");
                OnPropertyChanged("SurvivorList");
                OnPropertyChanged("Return");
                OnPropertyChanged("EnclaveName");
                OnPropertyChanged("FirstEnclave");
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// True for every position except 0, despite the name.
        /// </summary>
        public bool FirstEnclave => EncInd != 0;
        /// <summary>
        /// The text names the mode the user would switch to, not the current one.
        /// </summary>
        public string CurMode { get { if (Settings.Default.Mode == "Advanced") return "Switch to Basic"; else return "Switch to Advanced"; } }
        public string CEVersion { get => _ceVersion; set { if (string.Equals(_ceVersion, value, StringComparison.Ordinal)) return; _ceVersion = value; OnPropertyChanged("ProfileCommand"); OnPropertyChanged("CheckEpiAccounts"); OnPropertyChanged("CheckSteAccounts"); OnPropertyChanged("CheckWinAccounts"); OnPropertyChanged("SwitchStore"); OnPropertyChanged("LoadSave"); OnPropertyChanged(); } }
        public string CETitle { get => _ceTitle; set { if (string.Equals(_ceTitle, value, StringComparison.Ordinal)) return; _ceTitle = value; OnPropertyChanged(); } }
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // The prompt appears only when save data is loaded, backup is unset, and IsLocked is
            // collapsed. The close is never cancelled.
            if (CoreData != null)
                if (!backup && IsLocked == Visibility.Collapsed)
                {
                    if (MessageBox.Show("Do you want to save before exiting?", "Save", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                        SaveFile();
                    // Cleared whether or not the user chose to save.
                    LocalAppEnv = "";
                }
        }
        public ObservableCollection<Visibility> ButtonShow { get => _buttonShow; set { if (Equals(ButtonShow, value)) return; _buttonShow = value; OnPropertyChanged("ProfileCommand"); OnPropertyChanged("CheckEpiAccounts"); OnPropertyChanged("CheckSteAccounts"); OnPropertyChanged("CheckWinAccounts"); OnPropertyChanged("SwitchStore"); OnPropertyChanged(); } }
        public Visibility AcntSel { get => _acntSel; set { if (_acntSel == value) return; _acntSel = value; OnPropertyChanged(); } }
        public Visibility SaveSel { get => _saveSel; set { if (_saveSel == value) return; _saveSel = value; OnPropertyChanged(nameof(ZipAble)); OnPropertyChanged(); } }
        public Visibility ModSec { get => _modSec; set { if (_modSec == value) return; _modSec = value; OnPropertyChanged(); } }
        public Visibility VerSel { get => _verSel; set { if (_verSel == value) return; _verSel = value; OnPropertyChanged(); } }
        public Visibility MultiStore { get => _multiStore; set { if (_multiStore == value) return; _multiStore = value; OnPropertyChanged(); } }
        private string WindowsDirectory => $"{LocalAppEnv}\\Packages\\Microsoft.Dayton_8wekyb3d8bbwe\\SystemAppData\\wgs\\";
        private string SteamDirectory => $"{LocalAppEnv}\\StateOfDecay2\\Saved\\Steam\\";
        private string EpicDirectory => $"{LocalAppEnv}\\StateOfDecay2\\Saved\\Epic\\";
        /// <summary>
        /// Each of these checks the disk again on every read.
        /// </summary>
        public bool win => Directory.Exists(WindowsDirectory);
        public bool steam => Directory.Exists(SteamDirectory);
        public bool epic => Directory.Exists(EpicDirectory);
        public string[] Accounts { get => _accounts; set { if (Equals(Accounts, value)) return; _accounts = value; OnPropertyChanged("ProfileCommand"); OnPropertyChanged("CheckEpiAccounts"); OnPropertyChanged("CheckSteAccounts"); OnPropertyChanged("CheckWinAccounts"); OnPropertyChanged("SwitchStore"); OnPropertyChanged(); } }
        public byte[] SaveContainer { get => _saveContainer; set { if (Equals(SaveContainer, value)) return; _saveContainer = value; OnPropertyChanged("ProfileCommand"); OnPropertyChanged("CheckWinAccounts"); OnPropertyChanged("SwitchStore"); OnPropertyChanged(); } }

        public void CheckVersions()
        {
            VerSel = Visibility.Visible;
            ModSec = Visibility.Collapsed;
            SaveSel = Visibility.Collapsed;
            AcntSel = Visibility.Collapsed;
            // None of the three store folders exists, so nothing can be listed.
            if (!Directory.Exists(WindowsDirectory) && !Directory.Exists(SteamDirectory) && !Directory.Exists(EpicDirectory))
            {
                Pirate("1");
                return;
            }
            if (new[] { win, steam, epic }.Count(x => x) > 1) MultiStore = Visibility.Visible;
            // && binds tighter than ||. A store is taken directly when it is the only one
            // installed, or when it matches the saved Store and SaveChoice is set. Windows is
            // tried first, then Steam, then Epic.
            if (win && !steam && !epic || (win && Settings.Default.Store == "Windows" && Settings.Default.SaveChoice))
            {
                CheckWindowsAccounts();
                return;
            }
            if (!win && steam && !epic || (steam && Settings.Default.Store == "Steam" && Settings.Default.SaveChoice))
            {
                CheckSteamAccounts();
                return;
            }
            if (!win && !steam && epic || (epic && Settings.Default.Store == "Epic" && Settings.Default.SaveChoice))
            {
                CheckEpicAccounts();
                return;
            }
            // Several stores with no saved choice fall through to the version picker.
            SelectAccounts();
        }
        private void SelectAccounts()
        {
            VerSel = Visibility.Visible;
        }
        /// <summary>
        /// Each read builds a new RelayCommand. Setters that raise this name make bindings fetch a
        /// fresh instance.
        /// </summary>
        public ICommand ProfileCommand => new RelayCommand<string>(ProfileLoad, false);
        private void ProfileLoad(string AccName)
        {
            // Any GameVersion other than "Windows" or "Steam", including null, goes to the Epic
            // loader.
            if (GameVersion == "Windows") WindowsLoad(AccName);
            else if (GameVersion == "Steam") SteamLoad(AccName);
            else EpicLoad(AccName);
        }
        public ICommand CheckEpiAccounts => new RelayCommand(CheckEpicAccounts, false);
        private void CheckEpicAccounts()
        {
            VerSel = Visibility.Collapsed;
            GameVersion = "Epic";
            Accounts = Directory.GetDirectories(EpicDirectory);
            if (Accounts.Count() == 0)
            {
                Pirate("33");
                return;
            }
            if (Accounts.Count() > 1)
            {
                // Each top-level folder is replaced by its first subfolder if it has one, so the
                // picker gets profile paths. Folders without subfolders keep their own path.
                for (int i = 0; i < Accounts.Length; i++)
                {
                    string[] checkprof = Directory.GetDirectories(Accounts[i]);
                    if (checkprof.Length > 0) Accounts[i] = checkprof[0];
                }
                AcntSel = Visibility.Visible;
            }
            else
            {
                // With one top-level folder, its subfolders become the account list, and exactly
                // one is loaded straight away.
                Accounts = Directory.GetDirectories(Accounts[0]);
                if (Accounts.Length > 1)
                    AcntSel = Visibility.Visible;
                else if (Accounts.Length == 1)
                    EpicLoad(Accounts[0]);
                else
                    Pirate("3");
            }
        }
        private void EpicLoad(string AccName)
        {
            // The store choice is saved before the empty-name check, so it is recorded even when
            // no account gets loaded.
            Settings.Default.Store = "Epic";
            Settings.Default.Save();

            VerSel = Visibility.Hidden;

            if (string.IsNullOrEmpty(AccName)) return;

            AcntSel = Visibility.Hidden;
            SaveSel = Visibility.Visible;

            string path = AccName + "\\Release\\V2\\";
            int index = -1;
            if (File.Exists(path + "SaveGame_Vanilla_0.sav"))
            {
                try
                {
                    ButtonData[0] = new ReadFile(path + "SaveGame_Vanilla_0.sav");
                    ButtonShow[0] = Visibility.Visible;
                    theFiles[0] = path + "SaveGame_Vanilla_0.sav";
                    index = 0;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 1"); }
            }
            if (File.Exists(path + "SaveGame_Vanilla_1.sav"))
            {
                try
                {
                    ButtonData[1] = new ReadFile(path + "SaveGame_Vanilla_1.sav");
                    ButtonShow[1] = Visibility.Visible;
                    theFiles[1] = path + "SaveGame_Vanilla_1.sav";
                    index = 1;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 2"); }
            }
            if (File.Exists(path + "SaveGame_Vanilla_2.sav"))
            {
                try
                {
                    ButtonData[2] = new ReadFile(path + "SaveGame_Vanilla_2.sav");
                    ButtonShow[2] = Visibility.Visible;
                    theFiles[2] = path + "SaveGame_Vanilla_2.sav";
                    index = 2;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 3"); }
            }
            if (File.Exists(path + "SaveGame_Vanilla_3.sav"))
            {
                try
                {
                    ButtonData[3] = new ReadFile(path + "SaveGame_Vanilla_3.sav");
                    ButtonShow[3] = Visibility.Visible;
                    theFiles[3] = path + "SaveGame_Vanilla_3.sav";
                    index = 3;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 4"); }
            }
            if (File.Exists(path + "SaveGame_Vanilla_4.sav"))
            {
                try
                {
                    ButtonData[4] = new ReadFile(path + "SaveGame_Vanilla_4.sav");
                    ButtonShow[4] = Visibility.Visible;
                    theFiles[4] = path + "SaveGame_Vanilla_4.sav";
                    index = 4;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 5"); }
            }
            if (File.Exists(path + "SaveGame_Heartland_0.sav"))
            {
                try
                {
                    ButtonData[5] = new ReadFile(path + "SaveGame_Heartland_0.sav");
                    ButtonShow[5] = Visibility.Visible;
                    theFiles[5] = path + "SaveGame_Heartland_0.sav";
                    index = 5;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading heartland save"); }
            }
            if (File.Exists(path + "SaveUser.sav"))
            {
                try
                {
                    ButtonData[6] = new ReadFile(path + "SaveUser.sav");
                    theFiles[6] = path + "SaveUser.sav";
                }
                catch
                {
                    System.Windows.MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :)");
                    // A failed account file discards every slot read so far, so the count check
                    // below opens nothing.
                    ButtonData = new ReadFile[7];
                    ButtonShow = new ObservableCollection<Visibility>() { Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed };
                }
            }
            else
            {
                System.Windows.MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :(");
                ButtonData = new ReadFile[7];
                ButtonShow = new ObservableCollection<Visibility>() { Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed };
            }

            // Exactly two loaded entries means one save slot plus the account file, so that slot
            // opens directly. If only Vanilla_2 and SaveUser were read, index is 2 and
            // LoadFile("2") runs. index holds the last slot that read without error.
            if (ButtonData.Count(s => s != null) == 2) LoadFile(Convert.ToString(index));

            OnPropertyChanged("ButtonData");
        }
        public ICommand CheckSteAccounts => new RelayCommand(CheckSteamAccounts, false);
        private void CheckSteamAccounts()
        {
            VerSel = Visibility.Collapsed;
            GameVersion = "Steam";
            if (!Directory.Exists(SteamDirectory))
            {
                Pirate("5");
                return;
            }
            Accounts = Directory.GetDirectories(SteamDirectory);
            if (Accounts.Count() == 0)
            {
                Pirate("6");
                return;
            }
            if (Accounts.Count() > 1)
            {
                for (int i = 0; i < Accounts.Length; i++)
                {
                    string[] checkprof = Directory.GetDirectories(Accounts[i]);
                    if (checkprof.Length > 0) Accounts[i] = checkprof[0];
                }
                AcntSel = Visibility.Visible;
            }
            else
            {
                // A single account folder is descended into once. An empty result stops here, and
                // several open the picker.
                Accounts = Directory.GetDirectories(Accounts[0]);
                if (Accounts.Count() == 0)
                {
                    Pirate("7");
                    return;
                }
                if (Accounts.Count() > 1)
                {
                    AcntSel = Visibility.Visible;
                    return;
                }
                if (Accounts.Count() == 1)
                    SteamLoad(Accounts[0]);
            }
        }
        private void SteamLoad(string AccName)
        {
            Settings.Default.Store = "Steam";
            Settings.Default.Save();

            VerSel = Visibility.Hidden;

            if (string.IsNullOrEmpty(AccName)) return;

            // Walks down one folder at a time. If the first subfolder does not end in "V2" and
            // there are several, the account picker opens. A single such subfolder is entered by
            // recursion. Once the first subfolder ends in "V2", or there are none, saves are read
            // from AccName itself.
            Accounts = Directory.GetDirectories(AccName);
            if (Accounts.Length > 0)
                if (!Accounts[0].EndsWith("V2") && Accounts.Count() > 1)
                {
                    AcntSel = Visibility.Visible;
                    return;
                }
                else if (!Accounts[0].EndsWith("V2"))
                {
                    AccName = Accounts[0];
                    SteamLoad(AccName);
                    return;
                }

            AcntSel = Visibility.Hidden;
            SaveSel = Visibility.Visible;

            // Steam saves are read from the resolved folder directly, not from a Release\V2
            // subpath as with Epic.
            string path = AccName + "\\";
            int index = -1;
            if (File.Exists(path + "SaveGame_Vanilla_0.sav"))
            {
                try
                {
                    ButtonData[0] = new ReadFile(path + "SaveGame_Vanilla_0.sav");
                    ButtonShow[0] = Visibility.Visible;
                    theFiles[0] = path + "SaveGame_Vanilla_0.sav";
                    index = 0;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 1"); }
            }
            if (File.Exists(path + "SaveGame_Vanilla_1.sav"))
            {
                try
                {
                    ButtonData[1] = new ReadFile(path + "SaveGame_Vanilla_1.sav");
                    ButtonShow[1] = Visibility.Visible;
                    theFiles[1] = path + "SaveGame_Vanilla_1.sav";
                    index = 1;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 2"); }
            }
            if (File.Exists(path + "SaveGame_Vanilla_2.sav"))
            {
                try
                {
                    ButtonData[2] = new ReadFile(path + "SaveGame_Vanilla_2.sav");
                    ButtonShow[2] = Visibility.Visible;
                    theFiles[2] = path + "SaveGame_Vanilla_2.sav";
                    index = 2;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 3"); }
            }
            if (File.Exists(path + "SaveGame_Vanilla_3.sav"))
            {
                try
                {
                    ButtonData[3] = new ReadFile(path + "SaveGame_Vanilla_3.sav");
                    ButtonShow[3] = Visibility.Visible;
                    theFiles[3] = path + "SaveGame_Vanilla_3.sav";
                    index = 3;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 4"); }
            }
            if (File.Exists(path + "SaveGame_Vanilla_4.sav"))
            {
                try
                {
                    ButtonData[4] = new ReadFile(path + "SaveGame_Vanilla_4.sav");
                    ButtonShow[4] = Visibility.Visible;
                    theFiles[4] = path + "SaveGame_Vanilla_4.sav";
                    index = 4;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading save 5"); }
            }
            if (File.Exists(path + "SaveGame_Heartland_0.sav"))
            {
                try
                {
                    ButtonData[5] = new ReadFile(path + "SaveGame_Heartland_0.sav");
                    ButtonShow[5] = Visibility.Visible;
                    theFiles[5] = path + "SaveGame_Heartland_0.sav";
                    index = 5;
                }
                catch { System.Windows.MessageBox.Show("There was an error loading heartland save"); }
            }
            if (File.Exists(path + "SaveUser.sav"))
            {
                try
                {
                    ButtonData[6] = new ReadFile(path + "SaveUser.sav");
                    theFiles[6] = path + "SaveUser.sav";
                }
                catch
                {
                    System.Windows.MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :)");
                    ButtonData = new ReadFile[7];
                    ButtonShow = new ObservableCollection<Visibility>() { Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed };
                }
            }
            else
            {
                System.Windows.MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :(\n");
                ButtonData = new ReadFile[7];
                ButtonShow = new ObservableCollection<Visibility>() { Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed };
            }

            if (ButtonData.Count(s => s != null) == 2) LoadFile(Convert.ToString(index));

            OnPropertyChanged("ButtonData");
        }
        public ICommand CheckWinAccounts => new RelayCommand(CheckWindowsAccounts, false);
        private void CheckWindowsAccounts()
        {
            // GameVersion is set first because ProfileLoad dispatches on it.
            GameVersion = "Windows";
            VerSel = Visibility.Hidden;
            // Windows accounts are folder names with the base path stripped, while Steam and Epic
            // keep full paths. The folder named "t" is excluded.
            Accounts = Directory.GetDirectories(WindowsDirectory).Select(x => x.Remove(0, WindowsDirectory.Length)).Where(x => x != "t").ToArray();
            if (Accounts.Length > 1)
            {
                AcntSel = Visibility.Visible;
            }
            else
            {
                if (Accounts.Length == 1)
                    ProfileLoad(Accounts[0]);
                else
                    Pirate("9");
            }
        }
    }
}
