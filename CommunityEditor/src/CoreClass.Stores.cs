/*
 * Picks a game store, an account folder and save files, and holds view-model state for the car
 * class picker and enclave browsing. CheckVersions probes the three store folders under the saved
 * local app data path, then either goes straight to one store's account check or leaves the
 * version panel showing. Each account check narrows to one account or shows the account selector,
 * and the matching load method fills ButtonData slots 0–3 with saves and slot 4 with the account
 * file. When exactly one save loads alongside the account file, that save is opened through
 * LoadFile. Several setters re-raise command property names so bindings fetch fresh RelayCommand
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Community_Editor.Properties;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using SaveParser;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        /// <summary>
        /// Reads and writes the car's class by its text value. The first stat of CarObj holds a
        /// position in CarClass as text, and the getter parses it to index the list.
        /// </summary>
        public string ClassInd
        {
            get { return CarClass[Convert.ToInt32(CarObj.TheStats[0].Value)].Value; }
            set
            {
                if (string.Equals(ClassInd, value, StringComparison.Ordinal)) return;
                var item = CarClass.FirstOrDefault(x => x.Value == value);
                // With no entry of this value, the current count is exactly the position the
                // appended entry will take, so the stat is written before Add. Example: with three
                // entries the stat becomes "3", the new entry lands at position 3, and its Index
                // is one above the largest existing Index.
                if (item == null)
                {
                    CarObj.TheStats[0].Value = Convert.ToString(CarClass.Count());
                    CarClass.Add(new SaveObject
                    {
                        Index = CarClass.Max(x => x.Index) + 1,
                            PropertyName = "VehicleClasses",
                            PropertyType = "AssetObjectProperty",
                            Value = value
                    });
                }
                else
                {
                    // The stat stores the list position from IndexOf, not the entry's Index field.
                    CarObj.TheStats[0].Value = Convert.ToString(CarClass.IndexOf(item));
                }

                // Raised by name as well as ClassInd, so views of the car list refresh along with
                // the picker.
                OnPropertyChanged("TheCars");
                OnPropertyChanged(nameof(ClassInd));
            }
        }
        /// <summary>
        /// Static, so every CoreClass instance shares one class list.
        /// </summary>
        public static ObservableCollection<SaveObject> CarClass { get; set; }
        public ICommand DelCar
        {
            get { return new RelayCommand(DeleteCar, false); }
        }
        /// <summary>
        /// Points the car's class at an entry whose value is "Null", appending that entry the first
        /// time, with the same position rule as the ClassInd setter. Only "TheCars" is raised here,
        /// not ClassInd.
        /// </summary>
        private void DeleteCar()
        {
            var item = CarClass.Where(x => x.Value == "Null").FirstOrDefault();
            if (item == null)
            {
                CarObj.TheStats[0].Value = Convert.ToString(CarClass.Count());
                CarClass.Add(new SaveObject
                {
                    Index = CarClass.Max(x => x.Index) + 1,
                        PropertyName = "VehicleClasses",
                        PropertyType = "AssetObjectProperty",
                        Value = "Null"
                });
            }
            else
            {
                CarObj.TheStats[0].Value = Convert.ToString(CarClass.IndexOf(item));
            }
            OnPropertyChanged("TheCars");
        }
        public ICommand RepCar
        {
            get { return new RelayCommand(RepairCar, false); }
        }
        /// <summary>
        /// Writes "1" into stats 3 to 5 of CarObj and into every stat of its sub-item at index 1,
        /// then confirms with a message box. No value is checked first.
        /// </summary>
        private void RepairCar()
        {
            CarObj.TheStats[3].Value = "1";
            CarObj.TheStats[4].Value = "1";
            CarObj.TheStats[5].Value = "1";
            for (int i = 0; i < CarObj.TheSubs[1].TheStats.Count; i++)
            {
                CarObj.TheSubs[1].TheStats[i].Value = "1";
            }
            MessageBox.Show("Car Repaired!");
        }

        /// <summary>
        /// Builds EnclaveList with CommData.TheSubs[1] at position 0, followed by each sub-item
        /// under MapData.TheSubs[4].TheSubs[1]. EnclaveName and FirstEnclave treat position 0
        /// specially. The first entry is then selected, and the "EnclaveBenefits" item is looked
        /// up, which leaves EncBonus null when no sub-item has that name.
        /// </summary>
        private void InitEnclaves()
        {
            EnclaveList.Add(new EnclaveClass { Item = CommData.TheSubs[1] });
            commname = CommData.TheSubs[1].TheSubs[0].TheStats[0];
            var enc = MapData.TheSubs[4].TheSubs[1];
            for (int i = 0; i < enc.TheSubs.Count(); i++)
            {
                EnclaveList.Add(new EnclaveClass   {Item = enc.TheSubs[i]});
            }
            EncObj = EnclaveList[0].Item;
            EncBonus = CommData.TheSubs.FirstOrDefault(x => x.PropertyName == "EnclaveBenefits");
        }

        public string EnclaveName
        {
            // Position 0, the CommData entry, reads as an empty string.
            get { return EncInd != 0 ? EnclaveList[EncInd].ClassName : ""; }
            set
            {
                if (string.Equals(EnclaveName, value, StringComparison.Ordinal)) return;
                // Writes to whichever entry EncInd selects.
                EnclaveList[EncInd].ClassName = value;
                OnPropertyChanged(nameof(EnclaveName));
            }
        }

        /// <summary>
        /// A new item re-raises DelSurv, Return, ExportSurv and ImportSurv so bindings reread them
        /// for it.
        /// </summary>
        public CoreItem EncObj
        {
            get => _encObj;
            set
            {
                if (Equals(_encObj, value)) return;
                _encObj = value;
                OnPropertyChanged(nameof(DelSurv));
                OnPropertyChanged(nameof(Return));
                OnPropertyChanged(nameof(ExportSurv));
                OnPropertyChanged(nameof(ImportSurv));
                OnPropertyChanged(nameof(EncObj));
            }
        }

        public CoreItem EncBonus
        {
            get => _encBonus;
            set
            {
                if (Equals(_encBonus, value)) return;
                _encBonus = value;
                OnPropertyChanged(nameof(EncBonus));
            }
        }

        /// <summary>
        /// Index into EnclaveList. Each change re-raises the properties that are read against this
        /// index.
        /// </summary>
        public int EncInd
        {
            get { return _encInd; }
            set
            {
                if (_encInd == value) return;
                _encInd = value;
                OnPropertyChanged(nameof(DelSurv));
                OnPropertyChanged(nameof(SurvivorList));
                OnPropertyChanged(nameof(Return));
                OnPropertyChanged(nameof(EnclaveName));
                OnPropertyChanged(nameof(FirstEnclave));
                OnPropertyChanged(nameof(EncInd));
            }
        }

        /// <summary>
        /// True for every position except 0, the CommData entry.
        /// </summary>
        public bool FirstEnclave
        {
            get { return EncInd != 0; }
        }
        #region Variables

        /// <summary>
        /// Caption naming the mode the user would switch to, based on the saved Mode setting.
        /// </summary>
        public string CurMode => Settings.Default.Mode == "Advanced" ? "Switch to Basic" : "Switch to Advanced";

        /// <summary>
        /// Raising the command property names makes bindings call their getters again, and each
        /// getter builds a new RelayCommand.
        /// </summary>
        public string CEVersion
        {
            get { return _ceVersion; }
            set
            {
                if (string.Equals(_ceVersion, value, StringComparison.Ordinal)) return;
                _ceVersion = value;
                OnPropertyChanged(nameof(ProfileCommand));
                OnPropertyChanged(nameof(CheckEpiAccounts));
                OnPropertyChanged(nameof(CheckSteAccounts));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(LoadSave));
                OnPropertyChanged(nameof(CEVersion));
            }
        }
        public string CETitle
        {
            get { return _ceTitle; }
            set
            {
                if (string.Equals(_ceTitle, value, StringComparison.Ordinal)) return;
                _ceTitle = value;
                OnPropertyChanged(nameof(CETitle));
            }
        }

        /// <summary>
        /// Returns without asking, and keeps the saved path, when no save is loaded, backup is set,
        /// or IsLocked is anything but Collapsed. The closing event is never cancelled here.
        /// </summary>
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            //Prompt to save
            if (CoreData == null || backup || IsLocked != Visibility.Collapsed) return;
            // Yes saves before the window closes. With either answer the LocaAppData setting is
            // then cleared and the settings are persisted.
            if (MessageBox.Show("Do you want to save before exiting?", "Save", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) SaveFile();
            Settings.Default.LocaAppData = "";
            Settings.Default.Save();
        }


        /// <summary>
        /// One entry per save slot 0–3; the account file in ButtonData[4] has no button. The reset
        /// paths replace the collection with four Hidden entries through this setter.
        /// </summary>
        public ObservableCollection<Visibility> ButtonShow
        {
            get { return _buttonShow; }
            set
            {
                if (Equals(_buttonShow, value)) return;
                _buttonShow = value;
                OnPropertyChanged(nameof(ProfileCommand));
                OnPropertyChanged(nameof(CheckEpiAccounts));
                OnPropertyChanged(nameof(CheckSteAccounts));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(ButtonShow));
            }
        }

        /// <summary>
        /// Shows the account selector.
        /// </summary>
        public Visibility AcntSel
        {
            get { return _acntSel; }
            set
            {
                if (_acntSel == value) return;
                _acntSel = value;
                OnPropertyChanged(nameof(AcntSel));
            }
        }

        /// <summary>
        /// Shows the save-slot panel; ZipAble is re-raised with it.
        /// </summary>
        public Visibility SaveSel
        {
            get { return _saveSel; }
            set
            {
                if (_saveSel == value) return;
                _saveSel = value;
                OnPropertyChanged(nameof(ZipAble));
                OnPropertyChanged(nameof(SaveSel));
            }
        }

        public Visibility ModSec
        {
            get { return _modSec; }
            set
            {
                if (_modSec == value) return;
                _modSec = value;
                OnPropertyChanged(nameof(ModSec));
            }
        }

        public Visibility VerSel
        {
            get { return _verSel; }
            set
            {
                if (_verSel == value) return;
                _verSel = value;
                OnPropertyChanged(nameof(VerSel));
            }
        }

        /// <summary>
        /// Set Visible when more than one store folder exists. Nothing in this file sets it back.
        /// </summary>
        public Visibility MultiStore
        {
            get { return _multiStore; }
            set
            {
                if (_multiStore == value) return;
                _multiStore = value;
                OnPropertyChanged(nameof(MultiStore));
            }
        }

        /// <summary>
        /// The store paths are rebuilt from the LocaAppData setting on each read, so they follow
        /// changes to it. win, steam and epic test whether their folders exist each time they are
        /// read.
        /// </summary>
        private string WindowsDirectory => Settings.Default.LocaAppData + @"\Packages\Microsoft.Dayton_8wekyb3d8bbwe\SystemAppData\wgs\";

        private string SteamDirectory => Settings.Default.LocaAppData + @"\StateOfDecay2\Saved\Steam\";

        private string EpicDirectory => Settings.Default.LocaAppData + @"\StateOfDecay2\Saved\Epic\";

        public bool win => Directory.Exists(WindowsDirectory);

        public bool steam => Directory.Exists(SteamDirectory);

        public bool epic => Directory.Exists(EpicDirectory);

        /// <summary>
        /// Holds full folder paths for the Steam and Epic stores, but bare folder names for the
        /// Windows store. The setter compares by reference, so each new array from a directory
        /// listing raises the notifications, while writes to single elements do not.
        /// </summary>
        public string[] Accounts
        {
            get { return _accounts; }
            set
            {
                if (Equals(_accounts, value)) return;
                _accounts = value;
                OnPropertyChanged(nameof(CheckEpiAccounts));
                OnPropertyChanged(nameof(CheckSteAccounts));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(Accounts));
            }
        }

        /// <summary>
        /// Holds the raw bytes of the index file, and then those of the chosen container file,
        /// during WindowsLoad.
        /// </summary>
        public byte[] SaveContainer
        {
            get { return _saveContainer; }
            set
            {
                if (Equals(_saveContainer, value)) return;
                _saveContainer = value;
                OnPropertyChanged(nameof(ProfileCommand));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(SaveContainer));
            }
        }
        #endregion

        /// <summary>
        /// Example: with Windows and Steam folders present, Store "Steam" and SaveChoice true, the
        /// Windows test fails because Steam also exists and Store isn't "Windows", the Steam test
        /// passes, and CheckSteamAccounts runs.
        /// </summary>
        public void CheckVersions()
        {
            VerSel = Visibility.Visible;
            ModSec = SaveSel = AcntSel = Visibility.Collapsed;
            // Stops with code "1" when none of the three store folders exists.
            if (!win && !steam && !epic)
            {
                Pirate("1");
                return;
            }
            if (new[] { win, steam, epic }.Count(x => x == true) > 1)
                MultiStore = Visibility.Visible;
            // && binds tighter than ||, so each test means "only this store exists" or "this store
            // exists, is the saved store, and SaveChoice is on". Windows is tested first, then
            // Steam, then Epic.
            if (win && !steam && !epic || (win && Settings.Default.Store == "Windows" && Settings.Default.SaveChoice))
            {
                CheckWindowsAccounts();
            }
            else if (!win && steam && !epic || (steam && Settings.Default.Store == "Steam" && Settings.Default.SaveChoice))
            {
                CheckSteamAccounts();
            }
            else if (!win && !steam && epic || (epic && Settings.Default.Store == "Epic" && Settings.Default.SaveChoice))
            {
                CheckEpicAccounts();
            }
            else
            {
                // No rule picked a store, so the version panel stays up for the user to choose.
                SelectAccounts();
            }
        }

        private void SelectAccounts()
        {
            VerSel = Visibility.Visible;
        }

        public ICommand ProfileCommand
        {
            get { return new RelayCommand<string>(ProfileLoad, false); }
        }

        /// <summary>
        /// GameVersion is set by the account checks. Any value other than "Windows" or "Steam" goes
        /// to the Epic loader.
        /// </summary>
        private void ProfileLoad(string AccName)
        {
            if (GameVersion == "Windows")
            {
                WindowsLoad(AccName);
            }
            else if (GameVersion == "Steam")
            {
                SteamLoad(AccName);
            }
            else
            {
                EpicLoad(AccName);
            }
        }

        public ICommand CheckEpiAccounts
        {
            get { return new RelayCommand(CheckEpicAccounts, false); }
        }

        /// <summary>
        /// Epic account folders sit two levels below EpicDirectory. Code "33" means the store
        /// folder has no subfolders at all.
        /// </summary>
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

            // With several top-level folders, each entry is replaced in place by its first
            // subfolder, where it has one, and the selector lists those paths. A folder without
            // subfolders keeps its own path.
            if (Accounts.Length > 1)
            {
                for (var i = 0; i < Accounts.Length; i++)
                {
                    var accnames = Directory.GetDirectories(Accounts[i]);
                    if (accnames.Length != 0)
                    {
                        Accounts[i] = accnames[0];
                    }
                }
                AcntSel = Visibility.Visible;
                return;
            }
            // A single top-level folder: its subfolders become the account list.
            Accounts = Directory.GetDirectories(Accounts[0]);
            if (Accounts.Length > 1)
            {
                AcntSel = Visibility.Visible;
                return;
            }
            if (Accounts.Length == 1)
            {
                EpicLoad(Accounts[0]);
                return;
            }
            // Reached only when the single top-level folder has no subfolders.
            Pirate("3");
        }

        /// <summary>
        /// Records "Epic" as the store and hides the version panel. With a name, it loads
        /// SaveGame0–3.sav from the account's Release\V2 folder into slots 0–3 and SaveUser.sav
        /// into slot 4.
        /// </summary>
        private void EpicLoad(string AccName)
        {
            Settings.Default.Store = "Epic";
            Settings.Default.Save();
            VerSel = Visibility.Hidden;
            // A null or empty name loads nothing, after the store has already been saved.
            if (string.IsNullOrEmpty(AccName)) return;

            AcntSel = Visibility.Hidden;
            SaveSel = Visibility.Visible;


            var accPath = AccName + @"\Release\V2\";


            // Ends as the highest slot that loaded, or -1 if none did.
            var mostrecent = -1;

            if (File.Exists(accPath + "SaveGame0.sav"))
            {
                try
                {
                    // Writing an element doesn't run the ButtonData setter, which is why
                    // "ButtonData" is raised explicitly at the end.
                    ButtonData[0] = new ReadFile(accPath + "SaveGame0.sav");
                    ButtonShow[0] = Visibility.Visible;
                    theFiles[0] = accPath + "SaveGame0.sav";
                    mostrecent = 0;
                }
                catch
                {
                    // A failed slot keeps its earlier ButtonData entry and leaves mostrecent at
                    // the last slot that loaded.
                    MessageBox.Show("There was an error loading save 1");
                }
            }

            if (File.Exists(accPath + "SaveGame1.sav"))
            {
                try
                {
                    ButtonData[1] = new ReadFile(accPath + "SaveGame1.sav");
                    ButtonShow[1] = Visibility.Visible;
                    theFiles[1] = accPath + "SaveGame1.sav";
                    mostrecent = 1;
                }
                catch
                {
                    MessageBox.Show("There was an error loading save 2");
                }
            }

            if (File.Exists(accPath + "SaveGame2.sav"))
            {
                try
                {
                    ButtonData[2] = new ReadFile(accPath + "SaveGame2.sav");
                    ButtonShow[2] = Visibility.Visible;
                    theFiles[2] = accPath + "SaveGame2.sav";
                    mostrecent = 2;
                }
                catch
                {
                    MessageBox.Show("There was an error loading save 3");
                }
            }

            if (File.Exists(accPath + "SaveGame3.sav"))
            {
                try
                {
                    ButtonData[3] = new ReadFile(accPath + "SaveGame3.sav");
                    ButtonShow[3] = Visibility.Visible;
                    theFiles[3] = accPath + "SaveGame3.sav";
                    mostrecent = 3;
                }
                catch
                {
                    MessageBox.Show("There was an error loading save 4");
                }
            }

            if (File.Exists(accPath + "SaveUser.sav"))
            {
                try
                {
                    // Slot 4 is the account file. It gets a path but no button.
                    ButtonData[4] = new ReadFile(accPath + "SaveUser.sav");
                    theFiles[4] = accPath + "SaveUser.sav";
                }
                catch
                {
                    MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :)");
                    // The reset goes through both setters, so their notifications fire. With every
                    // entry null, the count check below then opens nothing.
                    ButtonData = new ReadFile[5];
                    ButtonShow = new ObservableCollection<Visibility>
                    {
                        Visibility.Hidden,
                        Visibility.Hidden,
                        Visibility.Hidden,
                        Visibility.Hidden
                    };
                }
            }
            else
            {
                MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :(");
                ButtonData = new ReadFile[5];
                ButtonShow = new ObservableCollection<Visibility>
                {
                    Visibility.Hidden,
                    Visibility.Hidden,
                    Visibility.Hidden,
                    Visibility.Hidden
                };
            }
            // Example: only SaveGame2.sav and SaveUser.sav load, so two entries are non-null,
            // mostrecent is 2, and LoadFile("2") opens that save.
            if (ButtonData.Count(s => s != null) == 2)
            {
                LoadFile(Convert.ToString(mostrecent));
            }
            // Needed because the slot writes above changed elements, not the array reference.
            OnPropertyChanged("ButtonData");
        }

        public ICommand CheckSteAccounts
        {
            get { return new RelayCommand(CheckSteamAccounts, false); }
        }

        /// <summary>
        /// Follows the Epic check, but first requires SteamDirectory to exist (code "5") and stops
        /// with code "7" when the single top-level folder has no subfolders.
        /// </summary>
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
            // Each entry is rewritten to its first subfolder where one exists, as in the Epic
            // check.
            if (Accounts.Length > 1)
            {
                for (var i = 0; i < Accounts.Length; i++)
                {
                    var accnames = Directory.GetDirectories(Accounts[i]);
                    if (accnames.Length != 0)
                    {
                        Accounts[i] = accnames[0];
                    }
                }
                AcntSel = Visibility.Visible;
                return;
            }
            Accounts = Directory.GetDirectories(Accounts[0]);
            if (Accounts.Length == 0)
            {
                Pirate("7");
                return;
            }
            if (Accounts.Length > 1)
            {
                AcntSel = Visibility.Visible;
                return;
            }
            if (Accounts.Length == 1)
            {
                SteamLoad(Accounts[0]);
            }
        }

        /// <summary>
        /// Same slot layout and failure handling as EpicLoad, but records "Steam" as the store.
        /// </summary>
        private void SteamLoad(string AccName)
        {
            Settings.Default.Store = "Steam";
            Settings.Default.Save();
            VerSel = Visibility.Hidden;
            if (string.IsNullOrEmpty(AccName)) return;

            AcntSel = Visibility.Hidden;
            SaveSel = Visibility.Visible;


            var accPath = AccName + @"\Release\V2\";

            var mostrecent = -1;

            if (File.Exists(accPath + "SaveGame0.sav"))
            {
                try
                {
                    ButtonData[0] = new ReadFile(accPath + "SaveGame0.sav");
                    ButtonShow[0] = Visibility.Visible;
                    theFiles[0] = accPath + "SaveGame0.sav";
                    mostrecent = 0;
                }
                catch
                {
                    MessageBox.Show("There was an error loading save 1");
                }
            }
            if (File.Exists(accPath + "SaveGame1.sav"))
            {
                try
                {
                    ButtonData[1] = new ReadFile(accPath + "SaveGame1.sav");
                    ButtonShow[1] = Visibility.Visible;
                    theFiles[1] = accPath + "SaveGame1.sav";
                    mostrecent = 1;
                }
                catch
                {
                    MessageBox.Show("There was an error loading save 2");
                }
            }

            if (File.Exists(accPath + "SaveGame2.sav"))
            {
                try
                {
                    ButtonData[2] = new ReadFile(accPath + "SaveGame2.sav");
                    ButtonShow[2] = Visibility.Visible;
                    theFiles[2] = accPath + "SaveGame2.sav";
                    mostrecent = 2;
                }
                catch
                {
                    MessageBox.Show("There was an error loading save 3");
                }
            }

            if (File.Exists(accPath + "SaveGame3.sav"))
            {
                try
                {
                    ButtonData[3] = new ReadFile(accPath + "SaveGame3.sav");
                    ButtonShow[3] = Visibility.Visible;
                    theFiles[3] = accPath + "SaveGame3.sav";
                    mostrecent = 3;
                }
                catch
                {
                    MessageBox.Show("There was an error loading save 4");
                }
            }

            if (File.Exists(accPath + "SaveUser.sav"))
            {
                try
                {
                    ButtonData[4] = new ReadFile(accPath + "SaveUser.sav");
                    theFiles[4] = accPath + "SaveUser.sav";
                }
                catch
                {
                    MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :)");
                    ButtonData = new ReadFile[5];
                    ButtonShow = new ObservableCollection<Visibility>
                    {
                        Visibility.Hidden,
                        Visibility.Hidden,
                        Visibility.Hidden,
                        Visibility.Hidden
                    };
                }
            }
            else
            {
                MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :(");
                ButtonData = new ReadFile[5];
                ButtonShow = new ObservableCollection<Visibility>
                {
                    Visibility.Hidden,
                    Visibility.Hidden,
                    Visibility.Hidden,
                    Visibility.Hidden
                };
            }
            // Opens the one loaded save directly when it is the only one next to the account file.
            if (ButtonData.Count(s => s != null) == 2)
            {
                LoadFile(Convert.ToString(mostrecent));
            }
            OnPropertyChanged("ButtonData");
        }

        public ICommand CheckWinAccounts
        {
            get { return new RelayCommand(CheckWindowsAccounts, false); }
        }

        /// <summary>
        /// Hides the version panel before listing accounts, and sets GameVersion so ProfileLoad
        /// later routes to WindowsLoad.
        /// </summary>
        void CheckWindowsAccounts()
        {
            GameVersion = "Windows";
            VerSel = Visibility.Hidden;
            // Strips the WindowsDirectory prefix to leave bare folder names, and drops a folder
            // named "t".
            Accounts = Directory.GetDirectories(WindowsDirectory).Select(x => x.Remove(0, WindowsDirectory.Length)).Where(x => x != "t").ToArray();
            if (Accounts.Length > 1)
            {
                AcntSel = Visibility.Visible;
                return;
            }

            if (Accounts.Length == 1)
            {
                // Goes through ProfileLoad, which reaches WindowsLoad because GameVersion was just
                // set to "Windows".
                ProfileLoad(Accounts[0]);
                return;
            }
            Pirate("9");
        }

        /// <summary>
        /// Reads containers.index, takes a GUID from it to find the container folder, then parses
        /// the last container file's 160-byte records to map save slots and the account file to
        /// GUID-named files.
        /// </summary>
        void WindowsLoad(string AccName)
        {
            Settings.Default.Store = "Windows";
            Settings.Default.Save();
            VerSel = Visibility.Hidden;
            if (string.IsNullOrEmpty(AccName)) return;

            AcntSel = Visibility.Hidden;
            SaveSel = Visibility.Visible;

            var path = WindowsDirectory + AccName;
            if (!File.Exists(path + @"\containers.index"))
            {
                Pirate("10");
                return;
            }
            SaveContainer = File.ReadAllBytes(path + @"\containers.index");
            var newid = new byte[16];
            // The 16 bytes starting 40 bytes before the end of the index file form the GUID that
            // names the container folder.
            Buffer.BlockCopy(SaveContainer, SaveContainer.Length - 40, newid, 0, 16);
            var thePath = path + @"\" + Utils.GetGuid(newid) + @"\";
            if (!Directory.Exists(thePath)) 
            {
                Pirate("11");
                return;
            }
            var theContainers = Directory.GetFiles(thePath, "container*");
            if (theContainers.Count() == 0 )
            {
                Pirate("12");
                return;
            }

            // Uses the last path in the order GetFiles returned.
            SaveContainer = File.ReadAllBytes(theContainers.Last());

            int startad = 8;
            // The count sits at offset 4 and records start at offset 8. All but the last record
            // are scanned as saves. The count minus one must be at least 1, or code "13" stops the
            // load.
            int saveLength = BitConverter.ToInt32(SaveContainer, 4) - 1;
            if (saveLength < 1)
            {
                Pirate("13");
                return;
            }

            for (int i = 0; i < saveLength; i++)
            {
                // Byte 38 of a record is read as an ASCII digit giving the slot, so 0x32 gives
                // slot 2. A zero byte gives -48 and the record is skipped.
                var tempchar = SaveContainer[startad + 38] - 48;
                if (tempchar != -48)
                {
                    Buffer.BlockCopy(SaveContainer, startad + 144, newid, 0, 16);
                    // The 16 bytes at record offset 144 name the save file. A file of 10000 bytes
                    // or less is not recorded.
                    if (new FileInfo(thePath + Utils.GetGuid(newid)).Length > 10000)
                    {
                        theFiles[tempchar] = thePath + Utils.GetGuid(newid);
                    }
                }
                // Advances to the next 160-byte record.
                startad = startad + 160;
            }
            if (theFiles.Count(s => s != null) < 1)
            {
                Pirate("14");
                return;
            }
            // After the loop, startad points at the last record, whose GUID names the account
            // file. Example: a count of 3 gives saveLength 2, records at 8 and 168 are scanned,
            // and the account GUID is read at 328 + 144 = 472.
            Buffer.BlockCopy(SaveContainer, startad + 144, newid, 0, 16);
            theFiles[4] = thePath + Utils.GetGuid(newid);
            if (!File.Exists(theFiles[4]))
            {
                Pirate("15");
                return;
            }
            // Defaults to 0 here, unlike -1 in the Steam and Epic loaders.
            var mostrecent = 0;
            for (var i = 0; i < 4; i++)
            {
                if (theFiles[i] != null)
                {
                    try
                    {
                        ButtonData[i] = new ReadFile(theFiles[i]);
                        ButtonShow[i] = Visibility.Visible;
                        mostrecent = i;
                    }
                    catch
                    {
                        MessageBox.Show("There was an error loading save " + i);
                        // A save that fails to parse is dropped from theFiles, as well as being
                        // left without a button.
                        theFiles[i] = null;
                    }
                }
            }

            try
            {
                ButtonData[4] = new ReadFile(theFiles[4]);
            }
            catch
            {
                MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :)");
                ButtonData = new ReadFile[5];
                ButtonShow = new ObservableCollection<Visibility>
                {
                    Visibility.Hidden,
                    Visibility.Hidden,
                    Visibility.Hidden,
                    Visibility.Hidden
                };
            }

            // Exactly two loaded entries means one save plus the account file. That single save is
            // opened directly, and mostrecent is its slot. A failed account file resets ButtonData
            // to all null, so nothing opens then.
            if (ButtonData.Count(s => s != null) == 2)
            {

                LoadFile(Convert.ToString(mostrecent));
            }
            OnPropertyChanged("ButtonData");
        }

        /// <summary>
        /// Five entries: slots 0–3 for saves, slot 4 for the account file. The setter compares by
        /// reference, so only a new array raises these notifications.
        /// </summary>
        public ReadFile[] ButtonData
        {
            get { return _buttonData; }
            set
            {
                if (Equals(_buttonData, value)) return;
                _buttonData = value;
                OnPropertyChanged(nameof(ProfileCommand));
                OnPropertyChanged(nameof(CheckEpiAccounts));
                OnPropertyChanged(nameof(CheckSteAccounts));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(MenuSave));
                OnPropertyChanged(nameof(LoadSave));
                OnPropertyChanged("ButtonData");
            }
        }
    }
}
