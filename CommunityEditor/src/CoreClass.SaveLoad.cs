/*
 * Manages the editor session for a loaded game save: choosing a save slot, binding its parsed tree
 * to the UI, writing edits back, and restoring or zipping a store's save folder. LoadFile moves
 * parsed files from ButtonData (slot 4 holds the account file) into CoreData, AcntData, MapData
 * and CommData. Their setters raise change notifications for the view properties and commands that
 * depend on them, so bindings re-read them. SaveFile copies the live save folder into a
 * timestamped folder under Backups, then rebuilds the files at the paths in theFiles. The backup
 * buttons copy such a folder back over the live one and restart the process.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Community_Editor;
using Microsoft.Win32;
using System.Xml.Serialization;
using SaveParser;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using Debug = SaveParser.Debug;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        /// <summary>
        /// Holds the account file's top-level sections, which LoadFile takes from ButtonData[4].
        /// Assigning the same instance does nothing; any other value re-announces each
        /// account-dependent property so its bindings re-read it.
        /// </summary>
        public ObservableCollection<CoreItem> AcntData
        {
            get { return _acntData; }
            set
            {
                if (object.Equals(_acntData, value)) return;
                _acntData = value;
                OnPropertyChanged("UnlockBounties");
                OnPropertyChanged("UnlockOutfits");
                OnPropertyChanged("UnlockBoons");
                OnPropertyChanged("UnlockDaybreak");
                OnPropertyChanged("PrestigeAmount");
                OnPropertyChanged("ImportSurv");
                OnPropertyChanged("AcntData");
            }
        }

        /// <summary>
        /// Holds the loaded save's section list. SaveAble and ZipAble depend on whether it is null,
        /// and the listed command properties are re-raised so bound controls fetch a fresh command.
        /// </summary>
        public ObservableCollection<CoreItem> CoreData
        {
            get { return _coreData; }
            set
            {
                if (object.Equals(_coreData, value)) return;
                _coreData = value;
                OnPropertyChanged("RadioCooldownButton");
                OnPropertyChanged("RadioButton");
                OnPropertyChanged("TheTime");
                OnPropertyChanged("FacPassInd");
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SaveAble");
                OnPropertyChanged("ZipAble");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("CoreData");
            }
        }

        /// <summary>
        /// Changing the selected section re-announces the export and import commands that act on
        /// it.
        /// </summary>
        public CoreItem SelectedSection
        {
            get { return _selectedSection; }
            set
            {
                if (object.Equals(_selectedSection, value)) return;
                _selectedSection = value;
                OnPropertyChanged("ExportSub");
                OnPropertyChanged("ImportSub");
                OnPropertyChanged("SelectedSection");
            }
        }

        /// <summary>
        /// LoadFile sets this to the last node under CoreData[0].TheSubs[3].TheSubs[0].
        /// </summary>
        public CoreItem MapData
        {
            get { return _mapData; }
            set
            {
                if (object.Equals(_mapData, value)) return;
                _mapData = value;
                OnPropertyChanged("MapButton");
                OnPropertyChanged("HarvestEnable");
                OnPropertyChanged("MapBack");
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("MapData");
            }
        }

        /// <summary>
        /// LoadFile sets this to CoreData[0].TheSubs[4]. The resource, grave, trait and import
        /// properties listed below read from it, so each is re-announced when it changes.
        /// </summary>
        public CoreItem CommData
        {
            get { return _commData; }
            set
            {
                if (object.Equals(_commData, value)) return;
                _commData = value;
                OnPropertyChanged("DaysSurv");
                OnPropertyChanged("NDaysSurv");
                OnPropertyChanged("Graves");
                OnPropertyChanged("FoodRes");
                OnPropertyChanged("FuelRes");
                OnPropertyChanged("MedsRes");
                OnPropertyChanged("MatsRes");
                OnPropertyChanged("AmmoRes");
                OnPropertyChanged("InfluenceRes");
                OnPropertyChanged("TraitCount");
                OnPropertyChanged("ImportSurv");
                OnPropertyChanged("DupeItem");
                OnPropertyChanged("ImportItemList");
                OnPropertyChanged("AddBoonSlots");
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("LoadSave");
                OnPropertyChanged("CommData");
            }
        }
        public bool SaveAble { get { return CoreData != null; ; } }
        /// <summary>
        /// True once a save is loaded, or while the save selection view is visible.
        /// </summary>
        public bool ZipAble { get { return CoreData != null || SaveSel == Visibility.Visible; } }

        public Visibility AcntMode
        {
            get { return _acntMode; }
            set
            {
                if (_acntMode == value)
                    return;
                _acntMode = value;
                OnPropertyChanged("AcntMode2");
                OnPropertyChanged("SwitchAcnt");
                OnPropertyChanged("AcntMode");
            }
        }
        /// <summary>
        /// Any value other than Visible, Collapsed included, makes this return Visible.
        /// </summary>
        public Visibility AcntMode2 { get { return AcntMode == Visibility.Visible ? Visibility.Hidden : Visibility.Visible; } }
        public ICommand SwitchAcnt { get { return new RelayCommand(() => AcntSwitch()); } }
        private void AcntSwitch()
        {
            // Hidden becomes Visible; both Visible and Collapsed become Hidden.
            AcntMode = (AcntMode == Visibility.Hidden) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// BasicMode is derived from this value, so it is re-announced as well.
        /// </summary>
        public Visibility AdvMode
        {
            get { return _advMode; }
            set
            {
                if (_advMode == value)
                    return;
                _advMode = value;
                OnPropertyChanged("BasicMode");
                OnPropertyChanged("AdvMode");
            }
        }
        /// <summary>
        /// Visible only when all three modes are exactly Hidden. For example, AdvMode Hidden with
        /// PirateMode Collapsed still gives Hidden, because Collapsed is not Hidden.
        /// </summary>
        public Visibility BasicMode { get { return (AdvMode != Visibility.Hidden || PirateMode != Visibility.Hidden || BrokenMode != Visibility.Hidden) ? Visibility.Hidden : Visibility.Visible; } }

        public Visibility PirateMode
        {
            get { return _pirateMode; }
            set
            {
                if (_pirateMode == value)
                    return;
                _pirateMode = value;
                OnPropertyChanged("BasicMode");
                OnPropertyChanged("PirateMode");
            }
        }

        public Visibility BrokenMode
        {
            get { return _brokenMode; }
            set
            {
                if (_brokenMode == value)
                    return;
                _brokenMode = value;
                OnPropertyChanged("BasicMode");
                OnPropertyChanged("BrokenMode");
            }
        }
        public ICommand MenuSettings { get { return new RelayCommand(() => SettingsMenu()); } }
        void SettingsMenu()
        {
            //Checking if the window exists
            var isOpen = Application.Current.Windows.OfType<SettingsWindow>().Any();
            //If it don't exist
            if (!isOpen)
            {
                //Make new window for the settings and set context to the core class to gain access to modified viewmodels via xaml
                SettingsWindow SetWind = new SettingsWindow
                {
                    DataContext = this
                };
                //display window
                SetWind.Show();
            }
        }

        /// <summary>
        /// The backup folder names listed in the backup window; SaveFile rebuilds this list after a
        /// successful save.
        /// </summary>
        public ObservableCollection<string> Subdirs
        {
            get { return _subdirs; }
            set
            {
                if (object.Equals(_subdirs, value)) return;
                _subdirs = value;
                OnPropertyChanged("Subdirs");
            }
        }
        public ICommand MenuBackup { get { return new RelayCommand(() => BackupMenu()); } }
        void BackupMenu()
        {
            //Checking if the window exists
            var isOpen = Application.Current.Windows.OfType<BackupWindow>().Any();
            //If it don't exist
            if (!isOpen)
            {
                //Make new window for the backups and set context to the core class to gain access to modified viewmodels via xaml
                BackupWindow BackupWind = new BackupWindow
                {
                    DataContext = this
                };
                //display window
                BackupWind.Show();
            }
        }
        /// <summary>
        /// The command parameter is the name of a folder directly under Backups.
        /// </summary>
        public ICommand BackupButton { get { return new RelayCommand<string>((foldername) => LoadBackup(foldername)); } }
        void LoadBackup(string foldername)
        {
            //Validating version of backup folder;
            if (!string.IsNullOrEmpty(foldername) && foldername.Last() == 'W') { WindowsBackup(foldername); return; }
            if (!string.IsNullOrEmpty(foldername) && foldername.Last() == 'E') { EpicBackup(foldername); return; }
            SteamBackup(foldername);
        }
        void SteamBackup(string foldername)
        {
            // backupDir is relative, so it is resolved against the current working directory.
            string backupDir = "Backups\\" + foldername + "\\Steam";
            // saveParentDir is the parent of the save directory and ends in a separator. For example
            // C:\A\Steam gives C:\A\, so saveParentDir + "saveTemp" is a sibling of the save folder.
            string saveParentDir = Path.GetFullPath(Path.Combine(SteamDirectory, "..\\"));
            //Is the backup folder there
            if (string.IsNullOrEmpty(foldername) || (!Directory.Exists(backupDir)))
            {
                System.Windows.MessageBox.Show("That save folder doesn't exist!");
                return;
            }
            try
            {
                // A leftover temp folder is removed first, so the copy below starts from an empty
                // target.
                if (Directory.Exists(saveParentDir + "saveTemp"))
                {
                    Directory.Delete(saveParentDir + "saveTemp", true);
                }
                // The backup is copied into the temp folder before the live folder is deleted, so
                // a failed copy leaves the current saves in place.
                Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(backupDir, saveParentDir + "saveTemp", true);
                if (Directory.Exists(saveParentDir + "Steam"))
                { Directory.Delete(saveParentDir + "Steam", true); }
                // The live folder is gone at this point, so the move puts the restored copy under
                // the live name.
                Directory.Move(saveParentDir + "saveTemp", saveParentDir + "Steam");
                System.Windows.MessageBox.Show("Backup Restored!");
                backup = true;
                // Restarting makes the new process read the restored files from disk.
                Reset();
            }
            catch (Exception ex)
            {
                // Any IO error is logged here and no restart happens.
                Debug.Bug("There was an error trying to restore your backup\n" + ex);
            }

        }
        /// <summary>
        /// Follows the same copy, delete and move sequence as SteamBackup, using the wgs subfolder
        /// and a wgsTemp folder next to the parent of WindowsDirectory.
        /// </summary>
        void WindowsBackup(string foldername)
        {
            string backupDir = "Backups\\" + foldername + "\\wgs";
            string saveParentDir = Path.GetFullPath(Path.Combine(WindowsDirectory, "..\\"));
            //Is the backup folder there
            if (string.IsNullOrEmpty(foldername) || (!Directory.Exists(backupDir)))
            {
                System.Windows.MessageBox.Show("That wgs folder doesn't exist!");
                return;
            }
            try
            {
                if (Directory.Exists(saveParentDir + "wgsTemp"))
                {
                    Directory.Delete(saveParentDir + "wgsTemp", true);
                }
                Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(backupDir, saveParentDir + "wgsTemp", true);
                if (Directory.Exists(saveParentDir + "wgs"))
                { Directory.Delete(saveParentDir + "wgs", true); }
                Directory.Move(saveParentDir + "wgsTemp", saveParentDir + "wgs");
                System.Windows.MessageBox.Show("Backup Restored!");
                backup = true;
                Reset();
            }
            catch (Exception ex)
            {
                Debug.Bug("There was an error trying to restore your backup\n" + ex);
            }

        }
        /// <summary>
        /// Follows the same copy, delete and move sequence as SteamBackup, with the backup's Epic
        /// subfolder restored into a folder named Epic.
        /// </summary>
        void EpicBackup(string foldername)
        {
            string backupDir = "Backups\\" + foldername + "\\Epic";
            string saveParentDir = Path.GetFullPath(Path.Combine(SteamDirectory, "..\\"));
            //Is the backup folder there
            if (string.IsNullOrEmpty(foldername) || (!Directory.Exists(backupDir)))
            {
                System.Windows.MessageBox.Show("That save folder doesn't exist!");
                return;
            }
            try
            {
                if (Directory.Exists(saveParentDir + "saveTemp"))
                {
                    Directory.Delete(saveParentDir + "saveTemp", true);
                }
                Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(backupDir, saveParentDir + "saveTemp", true);
                if (Directory.Exists(saveParentDir + "Epic"))
                { Directory.Delete(saveParentDir + "Epic", true); }
                Directory.Move(saveParentDir + "saveTemp", saveParentDir + "Epic");
                System.Windows.MessageBox.Show("Backup Restored!");
                backup = true;
                Reset();
            }
            catch (Exception ex)
            {
                Debug.Bug("There was an error trying to restore your backup\n" + ex);
            }

        }
        public ICommand SwitchStore { get { return new RelayCommand(() => StoreMenu()); } }
        void StoreMenu()
        {
            // Clears everything tied to the chosen store so a different store can be picked.
            GameVersion = null;
            Accounts = null;
            // Five parsed-file slots, with index 4 kept for the account file as SaveFile and
            // LoadFile expect.
            ButtonData = new ReadFile[5];
            ButtonShow = new ObservableCollection<Visibility> { Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden };
            // Seven path slots, matching the indices SaveFile uses such as theFiles[4] for the
            // account file.
            theFiles = new string[7];
            CoreData = null;
            AcntData = null;
            EnclaveList = new ObservableCollection<EnclaveClass>();
            InvenList = new System.Collections.Generic.List<CoreItem>();
            // The store setting is changed but Save is not called here, so it is only persisted if
            // something saves settings later.
            Properties.Settings.Default.Store = "None";
            AdvMode = Visibility.Hidden;
            // Runs with GameVersion, Accounts and the data collections already cleared.
            CheckVersions();
        }
        public ICommand MenuReset { get { return new RelayCommand(() => ResetMenu()); } }
        void ResetMenu()
        {
            // Only an explicit Yes returns to the menu; any other answer keeps the session.
            if (System.Windows.MessageBox.Show("Do you wish to discard edits and return to the menu?", "Main Menu", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Reset();
            }
        }
        /// <summary>
        /// Leaves the menu by restarting the application. Unsaved edits are lost because the new
        /// process starts from the files on disk.
        /// </summary>
        void Reset()
        {
            backup = true;
            // Environment.ProcessPath is the running executable, so a fresh instance starts before
            // this one shuts down.
            Process.Start(Environment.ProcessPath);
            Application.Current.Shutdown();
        }
        public ICommand MenuAbout { get { return new RelayCommand(() => AboutMenu()); } }

        public string AboutText
        {
            get { return _aboutText; }
            set
            {
                // Ordinal comparison means a change in case alone still counts as a change and
                // raises the notification.
                if (string.Equals(_aboutText, value, StringComparison.Ordinal))
                    return;
                _aboutText = value;
                OnPropertyChanged("AboutText");
            }
        }
        void AboutMenu()
        {
            //Checking if the window exists
            var isOpen = Application.Current.Windows.OfType<AboutWindow>().Any();
            //If it don't exist
            if (!isOpen)
            {
                //Make new window for the about info and set context to the core class to gain access to modified viewmodels via xaml
                AboutWindow AboutWind = new AboutWindow
                {
                    DataContext = this
                };
                //display window
                AboutWind.Show();
            }
        }

        /// <summary>
        /// Setting this re-announces the store and account commands so their bound controls re-read
        /// them.
        /// </summary>
        public string PirateMsg
        {
            get { return _pirateMsg; }
            set
            {
                if (string.Equals(_pirateMsg, value, StringComparison.Ordinal))
                    return;
                _pirateMsg = value;
                OnPropertyChanged("ProfileCommand");
                OnPropertyChanged("CheckEpiAccounts");
                OnPropertyChanged("CheckSteAccounts");
                OnPropertyChanged("CheckWinAccounts");
                OnPropertyChanged("SwitchStore");
                OnPropertyChanged("PirateMsg");
            }
        }
        /// <summary>
        /// Drops the stored local app data path and persists the change, unloads all data, and
        /// shows the pirate view, which also hides BasicMode.
        /// </summary>
        void Pirate(string check = "")
        {
            Properties.Settings.Default.LocaAppData = "";
            Properties.Settings.Default.Save();
            ButtonData = null;
            CoreData = null;
            AcntData = null;
            AdvMode = Visibility.Hidden;
            PirateMode = Visibility.Visible;
            // Appends ")" followed by check. With the default empty check only ")" is added, and
            // each call appends again to the existing text.
            PirateMsg += ")" + check;
        }
        public ICommand SwitchMode { get { return new RelayCommand(() => ModeFlip()); } }
        void ModeFlip()
        {
            //Swaps mode setting
            Properties.Settings.Default.Mode = Properties.Settings.Default.Mode == "Advanced" ? "Basic" : "Advanced";
            Properties.Settings.Default.Save();
            //Show likely visible given setting update
            AdvMode = Properties.Settings.Default.Mode == "Advanced" ? Visibility.Visible : Visibility.Hidden;
            //Refreshes UI
            RefreshUI();
        }
        void RefreshUI()
        {
            // An empty property name tells WPF that every property changed, so all bindings on
            // this object re-read.
            OnPropertyChanged("");
        }
        public ICommand ZipToFolder { get { return new RelayCommand(() => FolderZip()); } }
        /// <summary>
        /// Zips the current store's save folder into Saves.zip in the working directory.
        /// </summary>
        void FolderZip() //Backs up save files for each game version into a zip file used for pc
        {
            //Checks to see if file is already exists and deletes if so to rebuild
            if (File.Exists("Saves.zip"))
            {
                // ZipFile.CreateFromDirectory throws when the archive already exists, so the old
                // archive is deleted first.
                File.Delete("Saves.zip");
            }
            //Build the zip
            if (GameVersion == "Windows")
            {
                ZipFile.CreateFromDirectory(this.WindowsDirectory, "Saves.zip");
            }
            else if (GameVersion == "Steam")
            {
                ZipFile.CreateFromDirectory(this.SteamDirectory, "Saves.zip");
            }
            else if (GameVersion == "Epic")
            {
                // If GameVersion matches none of the three values, no archive is made, though the
                // message below still shows.
                ZipFile.CreateFromDirectory(this.EpicDirectory, "Saves.zip");
            }
            //Lets them know theyre zip is done
            System.Windows.MessageBox.Show("Your save folder has been zipped in the folder containing the editor!");
        }
        public ICommand MenuSave { get { return new RelayCommand(() => SaveFile()); } }
        /// <summary>
        /// Calls SkillAdd for each entry of the first enclave, records a timestamp, backs up the
        /// save folder, then writes the save and account files and refreshes the backup list.
        /// </summary>
        void SaveFile()
        {
            //Finally creates a backup folder above the modified save before writing the file
            CoreItem shownSurv = SurvObj;
            try
            {
                // Each entry under EnclaveList[0].Item.TheSubs[1] becomes SurvObj in turn before
                // the four SkillAdd calls. An exception stops the loop partway, and entries
                // already handled keep their changes.
                for (int i = 0; i < EnclaveList[0].Item.TheSubs[1].TheSubs.Count; i++)
                {
                    this.SurvObj = EnclaveList[0].Item.TheSubs[1].TheSubs[i];
                    SkillAdd(new string[] { "Cardio" }, "7", "0");
                    SkillAdd(new string[] { "Wits" }, "7", "0");
                    SkillAdd(new string[] { "Fighting" }, "7", "0");
                    SkillAdd(new string[] { "Shooting" }, "7", "0");
                }
            }
            catch (Exception ex)
            {
                Debug.Bug("Error adding skills: " + ex);
            }
            // The loop moved SurvObj; the survivor the list shows is put back.
            SurvObj = shownSurv;
            string backupFolder = "";
            // The same stat in the save and in the account file (slot 4) gets the current DateTime
            // ticks, so both files carry one write time.
            ButtonData[ButtonIndex].TheSubs[0].TheSubs[2].TheStats[0].Value = Convert.ToString(DateTime.Now.Ticks);
            ButtonData[4].TheSubs[0].TheSubs[2].TheStats[0].Value = Convert.ToString(DateTime.Now.Ticks);
            //does excessively long filepath save folders get separate treatment
            try { 
            // Steam and Epic saves sit one directory deeper, so five parent steps from the save
            // file are used for them instead of four.
            if(GameVersion == "Epic"|| GameVersion == "Steam")
                {
                    backupFolder = Path.GetFullPath(Path.Combine(theFiles[SaveIndex], @"..\..\..\..\..\"));
                }else
                {
                    backupFolder = Path.GetFullPath(Path.Combine(theFiles[SaveIndex], @"..\..\..\..\"));
                }
            }
            catch (Exception ex) { Debug.Bug("Error finding paths: " + ex); }
            //Now back up your stuff
            try
            {
                // The target name is the current time in MM-dd-yyyy @ HH-mm-ss form plus a store
                // letter. A path containing "Steam\" gives " S" with a Steam subfolder, one ending
                // in "AppData\" gives " W", and anything else gives " E" with an Epic subfolder.
                // LoadBackup and the restore methods read these letters and subfolders.
                Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(backupFolder, "Backups/" + DateTime.Now.ToString("MM-dd-yyyy @ HH-mm-ss") + " " + (backupFolder.Contains("Steam\\") ? "S/Steam" : (backupFolder.EndsWith(@"AppData\") ? "W" : "E/Epic")));
                System.Windows.MessageBox.Show("Save folder backed up");
                OnPropertyChanged("Subdirs");  // New directory
            }
            catch (Exception ex)
            {
                // A failed backup is only logged; the write below still runs.
                Debug.Bug("Error backing up: " + ex);
            }

            //Finally build and save
            try
            {
                //Build for both save and account file into the actual directory which is significantly easier than trying to do it with my current code
                //Using the buttondata array because it correspond with subcore indexing, though may already be the case
                ButtonData[ButtonIndex].BuildFile(theFiles[SaveIndex]);
                ButtonData[4].BuildFile(theFiles[4]);
                // Subdirs is then rebuilt by grouping folders on their last letter (E, S, W in
                // order), sorting each group oldest first, and reversing the whole list. The
                // result is W folders newest first, then S, then E.
                System.Windows.MessageBox.Show("Game Saved");
                //Update Backups folder view
                Subdirs = new ObservableCollection<string>(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + @"\Backups")
    .EnumerateDirectories()
    .GroupBy(d => d.Name.Last()) // group by specific character (platform)
    .OrderBy(g => g.Key) // order by character
    .SelectMany(g => g.OrderBy(d => d.CreationTime)) // order by creation time within platform
    .Reverse()
    .Select(d => d.Name));
            }
            catch (Exception ex)
            {
                Debug.Bug("Error saving up: " + ex);
            }
        }
        public ICommand LoadSave { get { return new RelayCommand<string>((fileCheck) => LoadFile(fileCheck)); } }
        //Load the save file info into session here
        void LoadFile(string fileCheck)
        {
            // The slot number from the button is used both as the file index and as the
            // parsed-data index.
            SaveIndex = Convert.ToInt32(fileCheck);
            ButtonIndex = Convert.ToInt32(fileCheck);
            // The save's build value must equal one of these two exactly; any other value is
            // refused.
            int VersionThreshold = 390333;
            int FragmentThreshold = 389581;
            int ThresholdCheck = 0;
            // A file that failed to parse keeps ThresholdCheck at 0, which is reported as
            // unreadable.
            if(this.ButtonData[this.SaveIndex].err == false)
            {
                // The build stat is read from index 3 when that stat is named BuildIdLastSaved,
                // otherwise from index 4.
                ThresholdCheck = Convert.ToInt32(this.ButtonData[this.SaveIndex].TheSubs[0].TheStats[this.ButtonData[this.SaveIndex].TheSubs[0].TheStats[3].PropertyName == "BuildIdLastSaved" ? 3 : 4].Value);
            }
            if(ThresholdCheck != FragmentThreshold && ThresholdCheck != VersionThreshold)
            {
                // The refusal applies only when IsLocked is Collapsed; in every other state the
                // save loads whatever its build value.
                if (IsLocked == Visibility.Collapsed)
                {
                    // 0 gives the unreadable message, a value below VersionThreshold
                    // (FragmentThreshold excepted) gives the old-format message, and a larger
                    // value gives the outdated-editor message.
                    Debug.Bug(ThresholdCheck == 0 ? "That is not a readable save file" : ThresholdCheck < VersionThreshold ? "This save version is not in the most recent format and will not work with this version of the editor.\nPlease update your game and play this save on the PC before trying to edit." : "This version of the editor is out of date. Please update it at the State of Decay 2 Modding Discord");
                    
                    return;
                }
            };        
            //Hooks the parser data to the UI UwU
            CoreData = ButtonData[SaveIndex].TheSubs;
            AcntData = ButtonData[4].TheSubs;
            // MapData and CommData are read from CoreData, which was set just above, so CoreData
            // must be assigned before these lines.
            MapData = CoreData[0].TheSubs[3].TheSubs[0].TheSubs.Last();
            CommData = CoreData[0].TheSubs[4];
            // The window title shows the editor version and the loaded save's path.
            CETitle = CEVersion + " - " + theFiles[SaveIndex];
            SaveSel = Visibility.Hidden;
            ModSec = Visibility.Visible;
            AdvMode = Properties.Settings.Default.Mode == "Advanced" ? Visibility.Visible : Visibility.Hidden;
            // Runs only after all four data properties are set, so it sees the newly loaded trees.
            InitialiseData();
            //Slap it on the UI
            OnPropertyChanged("");
        }
        /// <summary>
        /// The command parameter names the store to zip, which lets the archive be built before any
        /// save is loaded.
        /// </summary>
        public ICommand PickType { get { return new RelayCommand<string>((GameVersion) => BackupDead(GameVersion)); } }
        /// <summary>
        /// The parameter shadows the GameVersion property, so the zip follows the button pressed
        /// and not the stored version.
        /// </summary>
        void BackupDead(string GameVersion) //Backs up save files for each game version into a zip file used for pc
        {
            {
                //Checks to see if file is already exists and deletes if so to rebuild
                if (File.Exists("Saves.zip"))
                {
                    File.Delete("Saves.zip");
                }
                //Build the zip
                if (GameVersion == "Windows")
                {
                    ZipFile.CreateFromDirectory(this.WindowsDirectory, "Saves.zip");
                }
                else if (GameVersion == "Steam")
                {
                    ZipFile.CreateFromDirectory(this.SteamDirectory, "Saves.zip");
                }
                else if (GameVersion == "Epic")
                {
                    ZipFile.CreateFromDirectory(this.EpicDirectory, "Saves.zip");
                }
                //Lets them know theyre zip is done
                Debug.Bug("Files Zipped!");
            };
        }
    }    
}
