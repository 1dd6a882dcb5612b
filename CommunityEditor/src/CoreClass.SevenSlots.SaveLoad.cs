/*
 * Part of the CoreClass view model that finds the Windows-store save container for an account,
 * loads up to six character saves plus an account file into ButtonData, and opens one through
 * LoadFile. LoadFile checks the save's build stamp and points CoreData, AcntData, MapData and
 * CommData at the chosen save. SaveFile raises survivor skills, stamps times, copies the save
 * folder into a time-stamped Backups entry, and writes the save and account files back to the
 * paths held in theFiles. The restore methods stage a backup in a temporary folder, swap it in,
 * and restart the application. Setters re-raise change notifications for the commands and derived
 * values that read them, and failed checks go through Pirate, which clears loaded data and records
 * a code.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SaveParser;
using Community_Editor.Properties;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Threading;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        /// <summary>
        /// Parses the account's containers.index and container file to fill theFiles: slots 0 to 5
        /// hold character saves and slot 6 holds the account file. It then reads each into
        /// ButtonData. Each failed check calls Pirate with its own code, "10" to "15", and stops.
        /// theFiles is not cleared here, so entries left from an earlier load stay unless they are
        /// overwritten.
        /// </summary>
        private void WindowsLoad(string AccName)
        {
            Console.WriteLine(2);

            // The store choice is saved before the account name is checked, so it persists even
            // when no account is given.
            Settings.Default.Store = "Windows";
            Settings.Default.Save();
            VerSel = Visibility.Hidden;


            if(String.IsNullOrEmpty(AccName))
            {
                return;
            }
            AcntSel = Visibility.Hidden;
            SaveSel = Visibility.Visible;
            // WindowsDirectory is concatenated directly with the account name, so it must already
            // end with a path separator.
            var WinAppEnv = WindowsDirectory + AccName;
            if (!File.Exists((WinAppEnv + @"\containers.index")))
            {
                this.Pirate("10");
                return;
            }
            SaveContainer = File.ReadAllBytes(WinAppEnv + @"\containers.index");
            var guidBytes = new byte[16];
            // The container folder's GUID is the 16 bytes that start 40 bytes before the end of
            // the index file. For a 200-byte index file, that is bytes 160 to 175.
            Buffer.BlockCopy(SaveContainer, SaveContainer.Length - 40, guidBytes, 0, 16);
            string containerDirectory = WinAppEnv + @"\" + Utils.GetGuid(guidBytes) + @"\";
            if (!Directory.Exists(containerDirectory))
            {
                this.Pirate("11");
                return;
            }
            string[] containerFiles = Directory.GetFiles(containerDirectory, "container*");
            if (containerFiles.Count() == 0)
            {
                this.Pirate("12");
                return;
            }
            // Only the last path returned by GetFiles is read. Any other "container*" files in the
            // folder are ignored.
            SaveContainer = File.ReadAllBytes(containerFiles.Last());
            // Records start at byte 8 and are 160 bytes each. The Int32 at offset 4 is a record
            // count, and one is subtracted because the final record is handled after the loop as
            // the account file.
            int i = 8;
            int totalSaves = BitConverter.ToInt32(SaveContainer, 4) - 1;
            if (totalSaves < 1)
            {
                this.Pirate("13");
                return;
            }
            Console.WriteLine(1);
            Console.WriteLine(totalSaves);
            Console.WriteLine(i + 38);

            for (int j = 0; j < totalSaves; j++)
            {
                // Subtracting 48 turns an ASCII digit byte into its value. A result of -48 means
                // the byte was zero.
                int CharPos = SaveContainer[i + 60] - 48;
                // A nonzero byte at record offset 60 forces slot 5. Otherwise the digit at offset
                // 56 chooses the slot. For example, a zero at 60 and byte 51 at 56 give slot 3. If
                // both bytes are zero, the record is skipped.
                if (CharPos != -48)
                {
                    CharPos = 5;
                }
                if (CharPos == -48)
                {
                    CharPos = SaveContainer[i + 56] - 48;
                }
                if (CharPos != -48)
                {
                    // Copy the GUID and keep the file if it is larger than 10000 bytes
                    Buffer.BlockCopy(SaveContainer, i + 144, guidBytes, 0, 16);
                    // Only files larger than 10000 bytes are kept as character saves. When two
                    // records map to the same slot, the later one wins.
                    if (new FileInfo(containerDirectory + Utils.GetGuid(guidBytes)).Length > 10000)
                    {
                        theFiles[CharPos] = containerDirectory + Utils.GetGuid(guidBytes);
                    }
                }
                i += 160;
            }
            if (theFiles.Count(s => s != null) < 1)
            {
                this.Pirate("14");
                return;
            }
            // After the loop, i points at the record just past the counted saves. That record's
            // GUID at offset 144 names the account file stored in slot 6.
            Buffer.BlockCopy(SaveContainer, i + 144, guidBytes, 0, 16);
            theFiles[6] = containerDirectory + Utils.GetGuid(guidBytes);

            if (!File.Exists(theFiles[6]))
            {
                this.Pirate("15");
                return;
            }

            // Tracks the highest slot that loaded successfully. It is used below to open that
            // character automatically.
            var LastCharLoaded = 0;
            for (int i2 = 0; i2 < 6; i2++)
            {
                if (theFiles[i2] != null)
                {
                    try
                    {
                        ButtonData[i2] = new ReadFile(theFiles[i2]);
                        ButtonShow[i2] = Visibility.Visible;
                        LastCharLoaded = i2;
                    }
                    catch
                    {
                        // A save that fails to parse is reported and dropped from theFiles, so
                        // SaveFile cannot later write to that slot's path.
                        var ScrewedSaveButton = MessageBox.Show("There was an error loading save " + i2);
                        theFiles[i2] = null;
                    }
                }
            }
            try { ButtonData[6] = new ReadFile(theFiles[6]); }
            catch
            {
                var BrokenAccountButton = MessageBox.Show("There was an error loading your account file.\nYou can load a backup to continue, a bug report on Discord would also be appreciated :)");
                // Replacing ButtonData with a fresh seven-entry array clears every loaded
                // character as well. ButtonShow is reset to six hidden buttons.
                ButtonData = new ReadFile[7];
                ButtonShow = new ObservableCollection<Visibility>() { Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden };
            }

            // Exactly two loaded slots means one character plus the account file, so that
            // character opens straight away without a choice. A failed account file resets
            // ButtonData to all null, so nothing opens then.
            if(ButtonData.Count(s => s != null) == 2)
            {
                // LoadFile takes the slot as a string because the same method serves the LoadSave
                // command parameter.
                LoadFile(Convert.ToString(LastCharLoaded));
            }
            OnPropertyChanged(nameof(ButtonData));
        }

        // Simple peekers
        public ReadFile[] ButtonData
        {
            // The setter raises notifications for the command properties as well. Those properties
            // build a new RelayCommand on each read, so bindings fetch fresh command objects.
            get { return _buttonData; }
            set
            {
                if (Equals(ButtonData, value)) { return; }
                _buttonData = value;
                OnPropertyChanged(nameof(ProfileCommand));
                OnPropertyChanged(nameof(CheckEpiAccounts));
                OnPropertyChanged(nameof(CheckSteAccounts));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(MenuSave));
                OnPropertyChanged(nameof(LoadSave));
                OnPropertyChanged(nameof(ButtonData));
            }
        }
        /// <summary>
        /// Account-side data. Replacing it refreshes the unlock and prestige bindings that read
        /// from it.
        /// </summary>
        public ObservableCollection<CoreItem> AcntData
        {
            get { return _acntData; }
            set
            {
                if (Equals(AcntData, value)) { return; }
                _acntData = value;
                OnPropertyChanged(nameof(UnlockBounties));
                OnPropertyChanged(nameof(UnlockOutfits));
                OnPropertyChanged(nameof(UnlockBoons));
                OnPropertyChanged(nameof(UnlockDaybreak));
                OnPropertyChanged(nameof(PrestigeAmount));
                OnPropertyChanged(nameof(ImportSurv));
                OnPropertyChanged(nameof(AcntData));
            }
        }
        /// <summary>
        /// The chosen save's top-level sections, taken from ButtonData by LoadFile. Setting it to
        /// null disables SaveAble and, unless the save selection is showing, ZipAble.
        /// </summary>
        public ObservableCollection<CoreItem> CoreData
        {
            get { return _coreData; }
            set
            {
                if (Equals(CoreData, value)) { return; }
                _coreData = value;
                OnPropertyChanged(nameof(RadioCooldownButton));
                OnPropertyChanged(nameof(RadioButton));
                OnPropertyChanged(nameof(TheTime));
                OnPropertyChanged(nameof(FacPassInd));
                OnPropertyChanged(nameof(ProfileCommand));
                OnPropertyChanged(nameof(CheckEpiAccounts));
                OnPropertyChanged(nameof(CheckSteAccounts));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SaveAble));
                OnPropertyChanged(nameof(ZipAble));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(LoadSave));
                OnPropertyChanged(nameof(CoreData));
            }
        }
        /// <summary>
        /// Changing the selection refreshes the export and import commands for the sub-section.
        /// </summary>
        public CoreItem SelectedSection
        {
            get { return _selectedSection; }
            set
            {
                if (Equals(_selectedSection, value)) { return; }
                _selectedSection = value;
                OnPropertyChanged(nameof(ExportSub));
                OnPropertyChanged(nameof(ImportSub));
                OnPropertyChanged(nameof(SelectedSection));
            }
        }
        /// <summary>
        /// Set by LoadFile to the last map entry of the save. It drives the map buttons and the
        /// harvest toggle.
        /// </summary>
        public CoreItem MapData
        {
            get { return _mapData; }
            set
            {
                if (Equals(_mapData, value)) { return; }
                _mapData = value;
                OnPropertyChanged(nameof(MapButton));
                OnPropertyChanged(nameof(HarvestEnable));
                OnPropertyChanged(nameof(MapBack));
                OnPropertyChanged(nameof(ProfileCommand));
                OnPropertyChanged(nameof(CheckEpiAccounts));
                OnPropertyChanged(nameof(CheckSteAccounts));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(LoadSave));
                OnPropertyChanged(nameof(MapData));
            }
        }
        /// <summary>
        /// The save's community section. Every resource, survivor and boon binding listed below
        /// derives from it and is refreshed when it changes.
        /// </summary>
        public CoreItem CommData
        {
            get { return _commData; }
            set
            {
                if (Equals(_commData, value)) { return; }
                _commData = value;
                OnPropertyChanged(nameof(DaysSurv));
                OnPropertyChanged(nameof(NDaysSurv));
                OnPropertyChanged(nameof(Graves));
                OnPropertyChanged(nameof(FoodRes));
                OnPropertyChanged(nameof(FuelRes));
                OnPropertyChanged(nameof(MedsRes));
                OnPropertyChanged(nameof(MatsRes));
                OnPropertyChanged(nameof(AmmoRes));
                OnPropertyChanged(nameof(InfluenceRes));
                OnPropertyChanged(nameof(TraitCount));
                OnPropertyChanged(nameof(ImportSurv));
                OnPropertyChanged(nameof(DupeItem));
                OnPropertyChanged(nameof(ImportItemList));
                OnPropertyChanged(nameof(LegBoon1));
                OnPropertyChanged(nameof(LegBoon2));
                OnPropertyChanged(nameof(ProfileCommand));
                OnPropertyChanged(nameof(CheckEpiAccounts));
                OnPropertyChanged(nameof(CheckSteAccounts));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(LoadSave));
                OnPropertyChanged(nameof(CommData));
            }
        }
        public bool SaveAble => CoreData != null;
        /// <summary>
        /// Zipping is allowed once a save is open, or while the save picker is visible before any
        /// save is chosen.
        /// </summary>
        public bool ZipAble => CoreData != null || SaveSel == Visibility.Visible;
        public Visibility AcntMode
        {
            get { return _acntMode; }
            set
            {
                if (_acntMode == value) { return; }
                _acntMode = value;
                OnPropertyChanged(nameof(AcntMode2));
                OnPropertyChanged(nameof(SwitchAcnt));
                OnPropertyChanged(nameof(AcntMode));
            }
        }
        /// <summary>
        /// Inverse of AcntMode. A Collapsed AcntMode counts as not visible, so AcntMode2 becomes
        /// Visible.
        /// </summary>
        public Visibility AcntMode2 => AcntMode != Visibility.Visible ? Visibility.Visible : Visibility.Hidden;
        public Visibility AdvMode
        {
            get { return _advMode; }
            set
            {
                if (_advMode == value) { return; }
                _advMode = value;
                OnPropertyChanged(nameof(BasicMode));
                OnPropertyChanged(nameof(AdvMode));
            }
        }
        /// <summary>
        /// Basic controls show only when AdvMode, PirateMode and BrokenMode are all Hidden. For
        /// example, AdvMode set to Collapsed still hides them, because only Hidden passes each
        /// test.
        /// </summary>
        public Visibility BasicMode => AdvMode != Visibility.Hidden ? Visibility.Hidden : PirateMode != Visibility.Hidden ? Visibility.Hidden : BrokenMode != Visibility.Hidden ? Visibility.Hidden : Visibility.Visible;
        public Visibility PirateMode
        {
            get { return _pirateMode; }
            set
            {
                if (_pirateMode == value) { return; }
                _pirateMode = value;
                OnPropertyChanged(nameof(BasicMode));
                OnPropertyChanged(nameof(PirateMode));
            }
        }
        public Visibility BrokenMode
        {
            get { return _brokenMode; }
            set
            {
                if (_brokenMode == value) { return; }
                _brokenMode = value;
                OnPropertyChanged(nameof(BasicMode));
                OnPropertyChanged(nameof(BrokenMode));
            }
        }
        public ICommand SwitchAcnt => new RelayCommand(AcntSwitch);
        private void AcntSwitch()
        {
            // Any value other than Hidden, including Collapsed, switches to Hidden.
            AcntMode = AcntMode == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
        }
        public ICommand MenuSettings => new RelayCommand(SettingsMenu);
        private void SettingsMenu()
        {
            // If the window does not exist, create it
            if (!Application.Current.Windows.OfType<SettingsWindow>().Any())
            {
                // The new window shares this instance as its DataContext, so its bindings edit the
                // same state.
                new SettingsWindow { DataContext = this }.Show();
            }
        }
        public ObservableCollection<string> Subdirs
        {
            get { return _subdirs; }
            set
            {
                if (Equals(Subdirs, value)) { return; }
                _subdirs = value;
                OnPropertyChanged(nameof(Subdirs));
            }
        }
        public ICommand MenuBackup => new RelayCommand(BackupMenu);
        private void BackupMenu()
        {
            // If the window does not exist, create it
            if (!Application.Current.Windows.OfType<BackupWindow>().Any())
            {
                new BackupWindow { DataContext = this }.Show();
            }
        }
        /// <summary>
        /// The command parameter is the backup folder name. Its last letter, as written by
        /// SaveFile, selects the store-specific restore.
        /// </summary>
        public ICommand BackupButton => new RelayCommand<string>(LoadBackup);
        private void LoadBackup(string foldername)
        {
            // Check what folder this is in the backup and copy this backup to your saves folder
            // Windows, Epic, Steam

            // Windows backup folders end with a 'W'
            if (!String.IsNullOrEmpty(foldername) && foldername.Last() == 'W')
            {
                WindowsBackup(foldername);
            }
            else if (!String.IsNullOrEmpty(foldername) && foldername.Last() == 'E')
            {
                EpicBackup(foldername);
            }
            else
            {
                SteamBackup(foldername);
            }
        }
        private void SteamBackup(string foldername)
        {
            // Backups is a relative path, so it resolves against the current working directory.
            var BackupDir = "Backups\\" + foldername + "\\Steam";
            // Path.Combine with "..\\" followed by GetFullPath yields the folder above
            // SteamDirectory, where the live "Steam" folder sits.
            var saveParentDir = Path.GetFullPath(Path.Combine(SteamDirectory, @"..\"));
            if (String.IsNullOrEmpty(foldername) || !Directory.Exists(BackupDir))
            {
                MessageBox.Show("That save folder doesn't exist!");
                return;
            }
            try
            {
                // Any leftover staging folder from an earlier attempt is removed so the copy
                // starts empty.
                if (Directory.Exists(saveParentDir + "saveTemp"))
                {
                    Directory.Delete(saveParentDir + "saveTemp", true);
                }

                // Dotnet doesnt really have a good MV command so we have to do it this way
                // The true argument overwrites files that are already in the temp folder.
                new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(BackupDir, saveParentDir + "saveTemp", true);

                // The live folder is deleted only after the copy into saveTemp has succeeded. A
                // failed copy therefore leaves the current saves untouched. Directory.Move needs
                // the destination to be absent.
                if (Directory.Exists(saveParentDir + "Steam"))
                {
                    Directory.Delete(saveParentDir + "Steam", true);
                }

                Directory.Move(saveParentDir + "saveTemp", saveParentDir + @"Steam");
                MessageBox.Show("Backup Restored!");
                // Stop it from trying to reset db explorer on quit
                backup = true;
                // Reset it
                Reset();
            }
            catch (Exception e)
            {
                // Any failure in the copy, delete or move is reported here. A failure after the
                // delete can leave the live folder missing, with the copy still in saveTemp.
                Debug.Bug("There was an error trying to restore your backup\n" + e);
            }
        }
        private void WindowsBackup(string foldername)
        {
            // Windows backups keep their files under a "wgs" subfolder. The restore below rebuilds
            // the "wgs" folder that sits beside WindowsDirectory's parent path.
            var BackupDir = "Backups\\" + foldername + "\\wgs";
            var saveParentDir = Path.GetFullPath(Path.Combine(WindowsDirectory, @"..\"));
            if (String.IsNullOrEmpty(foldername) || !Directory.Exists(BackupDir))
            {
                MessageBox.Show("That wgs folder doesn't exist!");
                return;
            }
            try
            {
                // The same staging pattern as SteamBackup: copy into wgsTemp, delete the live wgs,
                // then rename the staged copy.
                if (Directory.Exists(saveParentDir + "wgsTemp"))
                {
                    Directory.Delete(saveParentDir + "wgsTemp", true);
                }

                new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(BackupDir, saveParentDir + "wgsTemp", true);

                if (Directory.Exists(saveParentDir + "wgs"))
                {
                    Directory.Delete(saveParentDir + "wgs", true);
                }

                Directory.Move(saveParentDir + "wgsTemp", saveParentDir + @"wgs");
                MessageBox.Show("Backup Restored!");
                // Stop it from trying to reset db explorer on quit
                backup = true;
                // Reset it
                Reset();
            }
            catch (Exception e)
            {
                Debug.Bug("There was an error trying to restore your backup\n" + e);
            }
        }
        private void EpicBackup(string foldername)
        {
            var BackupDir = "Backups\\" + foldername + "\\Epic";
            // The parent folder comes from SteamDirectory, and the staging name "saveTemp" is
            // shared with SteamBackup. The Epic folder is therefore rebuilt beside the Steam one.
            var saveParentDir = Path.GetFullPath(Path.Combine(SteamDirectory, @"..\"));
            if (String.IsNullOrEmpty(foldername) || !Directory.Exists(BackupDir))
            {
                MessageBox.Show("That save folder doesn't exist!");
                return;
            }
            try
            {
                if (Directory.Exists(saveParentDir + "saveTemp"))
                {
                    Directory.Delete(saveParentDir + "saveTemp", true);
                }

                // Dotnet doesnt really have a good MV command so we have to do it this way
                new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(BackupDir, saveParentDir + "saveTemp", true);

                if (Directory.Exists(saveParentDir + "Epic"))
                {
                    Directory.Delete(saveParentDir + "Epic", true);
                }

                Directory.Move(saveParentDir + "saveTemp", saveParentDir + @"Epic");
                MessageBox.Show("Backup Restored!");
                // Stop it from trying to reset db explorer on quit
                backup = true;
                // Reset it
                Reset();
            }
            catch (Exception e)
            {
                Debug.Bug("There was an error trying to restore your backup\n" + e);
            }
        }
        public ICommand SwitchStore => new RelayCommand(StoreMenu);
        private void StoreMenu()
        {
            // Clears the selected store, accounts and loaded files so CheckVersions can show the
            // store choice again. ButtonData gets a fresh seven-entry array rather than null.
            GameVersion = null;
            Accounts = null;
            ButtonData = new ReadFile[7];
            CoreData = null;
            AcntData = null;
            EnclaveList = new ObservableCollection<EnclaveClass>();
            Settings.Default.Store = "None";
            AdvMode = Visibility.Hidden;
            // An empty property name tells WPF bindings that every property on this object has
            // changed.
            OnPropertyChanged(string.Empty);
            CheckVersions();
        }
        public ICommand MenuReset => new RelayCommand(ResetMenu);
        private void ResetMenu()
        {
            // Nothing happens unless the user answers Yes. Unsaved edits are lost because Reset
            // restarts the process.
            if (MessageBox.Show("Do you wish to discard edits and return to the menu?", "Main Menu",
                 MessageBoxButton.YesNo) != MessageBoxResult.Yes) { return; }
            Reset();
        }
        private void Reset()
        {
            // Restart the application
            backup = true;
            // Starts a new instance from the entry assembly's path and then shuts this one down.
            // backup is set first, and the restore methods also set it before calling here.
            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }
        public ICommand MenuAbout => new RelayCommand(AboutMenu);
        public string AboutText
        {
            get { return _aboutText; }
            set
            {
                if (string.Equals(_aboutText, value, StringComparison.Ordinal)) { return; }
                _aboutText = value;
                OnPropertyChanged(nameof(AboutText));
            }
        }
        private void AboutMenu()
        {
            // If the window does not exist, create it
            if (!Application.Current.Windows.OfType<AboutWindow>().Any())
            {
                new AboutWindow { DataContext = this }.Show();
            }
        }
        public string PirateMsg
        {
            get { return _pirateMsg; }
            set
            {
                if (string.Equals(_pirateMsg, value, StringComparison.Ordinal)) { return; }
                _pirateMsg = value;
                OnPropertyChanged(nameof(ProfileCommand));
                OnPropertyChanged(nameof(CheckEpiAccounts));
                OnPropertyChanged(nameof(CheckSteAccounts));
                OnPropertyChanged(nameof(CheckWinAccounts));
                OnPropertyChanged(nameof(SwitchStore));
                OnPropertyChanged(nameof(PirateMsg));
            }
        }
        /// <summary>
        /// Clears the loaded data and shows the PirateMode view. PirateMsg is appended to, not
        /// replaced, so repeated calls leave a trail of ")" plus code, for example ")10)13".
        /// </summary>
        private void Pirate(string check = "")
        {
            LocalAppEnv = "";
            ButtonData = null;
            CoreData = null;
            AcntData = null;
            AdvMode = Visibility.Hidden;
            PirateMode = Visibility.Visible;
            PirateMsg += ")" + check;
        }
        public ICommand SwitchMode => new RelayCommand(ModeFlip);
        private void ModeFlip()
        {
            // Any stored mode other than "Advanced", including an unset value, becomes "Advanced".
            Settings.Default.Mode = Settings.Default.Mode == "Advanced" ? "Basic" : "Advanced";
            Settings.Default.Save();
            AdvMode = Settings.Default.Mode == "Advanced" ? Visibility.Visible : Visibility.Hidden;
            RefreshUI();
        }
        private void RefreshUI()
        {
            // An empty name refreshes every binding, so the mode-dependent Visibility properties
            // are all re-read.
            OnPropertyChanged("");
        }
        public ICommand ZipToFolder => new RelayCommand(FolderZip);
        private void FolderZip()
        {
            // ZipFile.CreateFromDirectory throws if the archive already exists, so an older
            // Saves.zip is deleted first. The path is relative to the working directory.
            if (File.Exists("Saves.zip"))
            {
                File.Delete("Saves.zip");
            }

            // The directory that is zipped follows GameVersion. A value outside the three store
            // names creates no archive.
            if (GameVersion == "Windows")
            {
                ZipFile.CreateFromDirectory(WindowsDirectory, "Saves.zip");
            }
            else if (GameVersion == "Steam")
            {
                ZipFile.CreateFromDirectory(SteamDirectory, "Saves.zip");
            }
            else if (GameVersion == "Epic")
            {
                ZipFile.CreateFromDirectory(EpicDirectory, "Saves.zip");
            }

            MessageBox.Show("Your save folder has been zipped in the folder containing the editor!");
        }
        public ICommand MenuSave => new RelayCommand(SaveFile);
        private void SaveFile()
        {
            // Increase the player skills to 7 in all sections when they save

            try
            {
                // Survivors are taken from the first enclave's second sub-section. SkillAdd works
                // on the shared SurvObj field, so SurvObj must be set before the four calls. A
                // failure is logged, and saving continues.
                for (int i = 0; i < EnclaveList[0].Item.TheSubs[1].TheSubs.Count; i++)
                {
                    SurvObj = EnclaveList[0].Item.TheSubs[1].TheSubs[i];
                    SkillAdd(new[] { "Cardio" }, "7", "0");
                    SkillAdd(new[] { "Wits" }, "7", "0");
                    SkillAdd(new[] { "Fighting" }, "7", "0");
                    SkillAdd(new[] { "Shooting" }, "7", "0");
                }
            }
            catch (Exception e)
            {
                Debug.Bug("Error adding skills: " + e);
            }

            string Backupfolder = "";
            // Stamp the current time into both the save and the account file
            ButtonData[ButtonIndex].TheSubs[0].TheSubs[2].TheStats[0].Value = Convert.ToString(DateTime.Now.Ticks);
            ButtonData[6].TheSubs[0].TheSubs[2].TheStats[0].Value = Convert.ToString(DateTime.Now.Ticks);
            try
            {
                // For whatever reason the game stores account data differently on each platform so we also have to get the directory differences
                if (GameVersion == "Epic" || GameVersion == "Steam")
                {
                    // One extra ".." climbs one level higher for the Steam and Epic layouts. Each
                    // ".." beyond the first leaves one more folder above the save file. If this
                    // throws, Backupfolder stays empty and the backup step below fails on its own.
                    Backupfolder = Path.GetFullPath(Path.Combine(theFiles[SaveIndex], @"..\..\..\..\..\"));
                }
                else
                {
                    Backupfolder = Path.GetFullPath(Path.Combine(theFiles[SaveIndex], @"..\..\..\..\"));
                }
            }
            catch (Exception e)
            {
                Debug.Bug("Error finding paths: " + e);
            }
            try
            {
                // Work out where the save is stored and copy it to a backup
                // The name ends in a store letter, S, W or E, that LoadBackup reads back. Steam
                // and Epic backups also get a store subfolder, matching the Backups\name\Steam and
                // \Epic paths the restore methods expect.
                new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(Backupfolder, @"Backups/" + DateTime.Now.ToString("MM-dd-yyyy @ HH-mm-ss") + " " + (Backupfolder.Contains("Steam\\") ? "S/Steam" : (Backupfolder.EndsWith(@"AppData\") ? "W" : "E/Epic"))); // Backup folder
                MessageBox.Show("Save folder backed up");
                // Update our list of folders
                OnPropertyChanged(nameof(Subdirs));

            }
            catch (Exception e)
            {
                Debug.Bug("Error backing up: " + e);
            }
            try
            {
                // Save the account and save files
                ButtonData[ButtonIndex].BuildFile(theFiles[SaveIndex]);
                ButtonData[6].BuildFile(theFiles[6]);
                MessageBox.Show("Game Saved");

                // Lists backups by last letter and creation time, then reverses the list. The
                // result is W entries first, then S, then E (by letter code 87, 83, 69), newest
                // first within each.
                Subdirs = new ObservableCollection<string>(
    new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + "\\Backups")
        .EnumerateDirectories()
        .OrderBy(d => d.Name.Last())
        .ThenBy(d => d.CreationTime)
        .Reverse()
        .Select(d => d.Name)
        .ToList()
);
            }
            catch (Exception e)
            {
                Debug.Bug("Error saving up: " + e);
            }
        }
        public ICommand LoadSave => new RelayCommand<string>(LoadFile);
        private void LoadFile(string fileCheck)
        {

            // The character slot is stored twice. ButtonIndex picks the parsed data and SaveIndex
            // picks the path in theFiles; SaveFile reads both.
            SaveIndex = Convert.ToInt32(fileCheck);
            ButtonIndex = Convert.ToInt32(fileCheck);
            // The supported save build range
            var CurrentBuild = 473711;
            var OldBuild = 473711;
            var MaybeBuild = 0;
            // A save flagged with err skips the lookup and keeps MaybeBuild at 0, which selects
            // the "not readable" message.
            if (!ButtonData[SaveIndex].err)
            {
                MaybeBuild = Convert.ToInt32(ButtonData[SaveIndex].TheSubs[0].TheStats.FirstOrDefault(x => x.PropertyName == "BuildIdLastSaved").Value);
            }
            // If its not equal to the required amount
            if (MaybeBuild < OldBuild || MaybeBuild > CurrentBuild)
            {
                // The build check only blocks loading when IsLocked is Collapsed. With any other
                // IsLocked value, out-of-range saves still open.
                if (this.IsLocked == Visibility.Collapsed)
                {
                    Debug.Bug(MaybeBuild == 0 ? "That is not a readable save file" : MaybeBuild < OldBuild ? "This save version is not in the most recent format and will not work with this version of the editor.\nPlease update your game and play this save on the PC before trying to edit." : "This version of the editor is out of date. Please update it at the State of Decay 2 Modding Discord");
                    return;
                }
            }
            CoreData = ButtonData[SaveIndex].TheSubs;
            AcntData = ButtonData[6].TheSubs;
            // The map data is the last entry under the first child of MapSaveCollection. The code
            // assumes that section exists and is not empty.
            MapData = CoreData[0].TheSubs.FirstOrDefault(x => x.PropertyName == "MapSaveCollection").TheSubs[0].TheSubs.Last();
            CommData = CoreData[0].TheSubs.FirstOrDefault(x => x.PropertyName == "CommunitySave");
            CETitle = CEVersion + " - " + theFiles[SaveIndex];
            SaveSel = Visibility.Hidden;
            ModSec = Visibility.Visible;
            AdvMode = Settings.Default.Mode == "Advanced" ? Visibility.Visible : Visibility.Hidden;
            // Runs only after CoreData, AcntData, MapData and CommData are set, since it reads
            // from them.
            InitialiseData();
            OnPropertyChanged(string.Empty);
        }
        public ICommand PickType => new RelayCommand<string>(BackupDead);
        /// <summary>
        /// Same steps as FolderZip, but the store comes from the command parameter, which hides the
        /// GameVersion property inside this method. The result is reported through Debug.Bug
        /// instead of a message box.
        /// </summary>
        private void BackupDead(string GameVersion)
        {
            if (File.Exists("Saves.zip"))
            {
                File.Delete("Saves.zip");
            }

            if (GameVersion == "Windows")
            {
                ZipFile.CreateFromDirectory(WindowsDirectory, "Saves.zip");
            }
            else if (GameVersion == "Steam")
            {
                ZipFile.CreateFromDirectory(SteamDirectory, "Saves.zip");
            }
            else if (GameVersion == "Epic")
            {
                ZipFile.CreateFromDirectory(EpicDirectory, "Saves.zip");
            }
            Debug.Bug("Files Zipped!");
        }
    }
}
