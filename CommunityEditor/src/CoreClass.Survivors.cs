/*
 * Runs account-wide unlock actions and survivor editing on a parsed save tree. Each CoreItem node
 * keeps two lists side by side: TheSubs for nested structs and TheStats for the property records
 * that describe them, so inserts and removals here are made on both lists at matching positions.
 * The unlock methods work on AcntData[0]. Each one finds or creates a named struct, clears it,
 * rebuilds its content from UILists tables and then shows a message. The survivor members read the
 * enclave chosen by EncInd from EnclaveList and flatten its active, dead and departed survivors
 * into SurvivorList. They let the selected SurvObj be deleted, returned or renamed, and raise
 * property-change notifications so bound views read the data again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using SaveParser;

using GalaSoft.MvvmLight.Command;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        //Menu File Methods

        private void BountyUnlock()
        {
            // Looks up the Bounties struct among the account subs; -1 means the save has none yet.
            int i = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "Bounties");
            if (i == -1)
            {
                // A missing struct is inserted just before the current last sub, and i is set to
                // that position, which the insert makes the new item's index. For example, with 10
                // subs i becomes 9 and the old last sub moves to 10. The stat record goes before
                // the last stat in the same way.
                i = AcntData[0].TheSubs.Count - 1;
                AcntData[0].TheSubs.Insert(AcntData[0].TheSubs.Count - 1,
                    new CoreItem { Index = AcntData[0].TheStats.Count, PropertyName = "Bounties", SubStruct = "BountiesSave" });
                AcntData[0].TheStats.Insert(AcntData[0].TheStats.Count - 1,
                    new SaveObject { Index = AcntData[0].TheStats.Count, PropertyName = "Bounties", PropertyType = "StructProperty", TheType = "BountiesSave" });
            }
            // Clearing both lists means the unlock replaces any earlier bounty content instead of
            // adding to it, so running it twice gives the same structure.
            AcntData[0].TheSubs[i].TheSubs.Clear();
            AcntData[0].TheSubs[i].TheStats.Clear();
            // Bounties holds a single Catalogs array at position 0, and all later code reaches it
            // through TheSubs[0].
            AcntData[0].TheSubs[i].TheSubs.Add(
                new CoreItem { Index = 0, PropertyName = "Catalogs", SubStruct = "CatalogProgressSave", ArrayType = "StructProperty" });
            AcntData[0].TheSubs[i].TheStats.Add(
                new SaveObject { Index = 0, PropertyName = "Catalogs", PropertyType = "ArrayProperty", TheType = "StructProperty" });

            // Terminate runs on the Bounties stats after the Catalogs record is added and before
            // any catalog entries are filled in.
            Terminate(AcntData[0].TheSubs[i].TheStats);

            // The keys are copied to an array so that catalog j and keys[j] line up by position
            // through the loop.
            string[] keys = UILists.BountyListings.Keys.ToArray();
            for (int j = 0; j < UILists.BountyListings.Count; j++)
            {
                // One CatalogProgressSave is added per listing key, with both the sub and the stat
                // indexed j, so catalog j is TheSubs[j] in the lines below.
                AcntData[0].TheSubs[i].TheSubs[0].TheSubs.Add(
                    new CoreItem { Index = j, PropertyName = "CatalogProgressSave", SubStruct = "CatalogProgressSave" });
                AcntData[0].TheSubs[i].TheSubs[0].TheStats.Add(
                    new SaveObject { Index = j, PropertyName = "Catalogs", PropertyType = "StructProperty", TheType = "CatalogProgressSave" });

                // Each catalog gets a CatalogID name and a CompletedItems array. The array node is
                // the catalog's only sub, which the inner loop reaches as TheSubs[0].
                AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheSubs.Add(
                    new CoreItem { Index = 1, PropertyName = "CompletedItems", SubStruct = "", ArrayType = "AssetObjectProperty" });
                AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheStats.Add(
                    new SaveObject { Index = 0, PropertyName = "CatalogID", PropertyType = "NameProperty", Value = keys[j] });
                AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheStats.Add(
                    new SaveObject { Index = 1, PropertyName = "CompletedItems", PropertyType = "ArrayProperty", TheType = "AssetObjectProperty" });

                Terminate(AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheStats);
                // Every item in the listing's TheList is written as a completed entry, indexed
                // from 0 in list order.
                for (int k = 0; k < UILists.BountyListings[keys[j]].TheList.Count(); k++)
                {
                    AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheSubs[0].TheStats.Add(
                        new SaveObject { Index = k, PropertyName = "CompletedItems", PropertyType = "AssetObjectProperty", Value = UILists.BountyListings[keys[j]].TheList[k] });
                }
            }
            System.Windows.MessageBox.Show("All Bounties Unlocked!");
        }

        /// <summary>
        /// Each read returns a new RelayCommand bound to OutfitUnlock, with no CanExecute
        /// condition.
        /// </summary>
        public ICommand UnlockOutfits
        {
            get
            {
                return new RelayCommand(OutfitUnlock);
            }
        }

        private void OutfitUnlock()
        {
            // Outfit data is taken from the account's last sub. Its first child's stats are wiped,
            // so the set holds only the hat and body listings that follow.
            CoreItem item = AcntData[0].TheSubs[AcntData[0].TheSubs.Count - 1];
            item.TheSubs[0].TheStats.Clear();
            // Hat entries take indexes 0 to hatCount - 1 and body entries continue from hatCount, so the
            // set has no gaps. For example, 5 hats and 3 bodies give 0–4 and 5–7.
            int hatCount = UILists.HatListings.Count();
            for (int i = 0; i < hatCount; i++)
            {
                item.TheSubs[0].TheStats.Add(
                    new SaveObject { Index = i, PropertyName = "UnlockedOutfitItemIDs", PropertyType = "SetProperty", Value = UILists.HatListings[i] });
            }
            for (int i = 0; i < UILists.BodyListings.Count(); i++)
            {
                item.TheSubs[0].TheStats.Add(
                    new SaveObject { Index = hatCount + i, PropertyName = "UnlockedOutfitItemIDs", PropertyType = "SetProperty", Value = UILists.BodyListings[i] });
            }
            System.Windows.MessageBox.Show("All Outfits Unlocked!");
        }

        public ICommand UnlockBoons
        {
            get
            {
                return new RelayCommand(BoonUnlock);
            }
        }

        private void BoonUnlock()
        {
            // The two arrays form a 3 by 4 grid, one boon per difficulty and leader type, 12 in
            // total.
            string[] Types = { "Builder", "Warlord", "Trader", "Sheriff" };
            string[] levels = { "DifficultyNormal", "DifficultyHard", "DifficultyNightmare" };
            CoreItem temp;
            int i = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "LegacySave");
            if (i == -1) //Not Added, insert standard
            {
                // A missing LegacySave is placed right after FateUserSave in both lists. If
                // FateUserSave is absent, FindIndex gives -1 and the insert lands at position 0.
                i = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "FateUserSave") + 1;
                AcntData[0].TheSubs.Insert(i,
                        new CoreItem { Index = AcntData[0].TheStats.Count, PropertyName = "LegacySave", SubStruct = "LegacySave" });
                AcntData[0].TheStats.Insert(AcntData[0].TheStats.FindIndex(x => x.PropertyName == "FateUserSave") + 1,
                    new SaveObject { Index = AcntData[0].TheStats.Count(), PropertyName = "LegacySave", PropertyType = "StructProperty", TheType = "LegacySave" });
                Terminate(AcntData[0].TheSubs[i].TheStats);
            }
            // A missing LegacyBoons is inserted at position 0, which lets the code below address
            // it as TheSubs[0]. Its Index is the LegacySave stat count before the insert.
            if (AcntData[0].TheSubs[i].TheSubs.FindIndex(x => x.PropertyName == "LegacyBoons") == -1)
            {
                AcntData[0].TheSubs[i].TheSubs.Insert(0,
                    new CoreItem { Index = AcntData[0].TheSubs[i].TheStats.Count(), PropertyName = "LegacyBoons", SubStruct = "LegacyBoonSave", ArrayType = "StructProperty" });
                AcntData[0].TheSubs[i].TheStats.Insert(0,
                    new SaveObject { Index = AcntData[0].TheSubs[i].TheStats.Count(), PropertyName = "LegacyBoons", PropertyType = "ArrayProperty", TheType = "StructProperty" });
            }
            // The boon array is emptied and rebuilt in full on every run.
            AcntData[0].TheSubs[i].TheSubs[0].TheSubs.Clear();
            AcntData[0].TheSubs[i].TheSubs[0].TheStats.Clear();
            for (int j = 0; j < levels.Length; j++)
            {
                for (int k = 0; k < Types.Length; k++)
                {
                    // The flat index is k + j * 4. For example, DifficultyHard (j = 1) with
                    // Sheriff (k = 3) gives 7, so indexes run from 0 to 11 with no gaps.
                    temp = new CoreItem { Index = k + (j * Types.Length), PropertyName = "LegacyBoonSave", SubStruct = "LegacyBoonSave" };
                    // Each boon gets four fields: the leader type, IsNew cleared, a completion
                    // count of 1, and the scenario for its difficulty.
                    temp.TheStats.Add(
                        new SaveObject { Index = 0, PropertyName = "LeaderTypeName", PropertyType = "NameProperty", Value = Types[k] });
                    temp.TheStats.Add(
                        new SaveObject { Index = 1, PropertyName = "IsNew", PropertyType = "BoolProperty", Value = "0" });
                    temp.TheStats.Add(
                        new SaveObject { Index = 2, PropertyName = "CompletionCount", PropertyType = "IntProperty", Value = "1" });
                    temp.TheStats.Add(
                        new SaveObject { Index = 3, PropertyName = "EarnedScenarioID", PropertyType = "NameProperty", Value = levels[j] });
                    // Terminate runs on each boon's own stats before the boon is attached to the
                    // array.
                    Terminate(temp.TheStats);
                    AcntData[0].TheSubs[i].TheSubs[0].TheSubs.Add(temp);
                    AcntData[0].TheSubs[i].TheSubs[0].TheStats.Add(
                        new SaveObject { Index = k + (j * Types.Length), PropertyName = "LegacyBoons", PropertyType = "StructProperty", TheType = "LegacyBoonSave" });
                }
            }
            System.Windows.MessageBox.Show("Legacy Boons Unlocked!");

        }

        public ICommand UnlockDaybreak
        {
            get
            {
                // The generic command passes the binding's CommandParameter in as the string
                // array; a null parameter falls back to the defaults further down.
                return new RelayCommand<string[]>(DaybreakUnlock);
            }
        }

        private void DaybreakUnlock(string[] DayUnlocks = null)
        {
            int i = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "ContentUnlockSave");
            if (i == -1) //Not Added, insert standard
            {
                // A missing ContentUnlockSave goes right after CharacterVarietySave in both lists,
                // or at position 0 when that anchor is absent and FindIndex returns -1.
                i = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "CharacterVarietySave") + 1;
                AcntData[0].TheSubs.Insert(i,
                        new CoreItem { Index = AcntData[0].TheStats.Count(), PropertyName = "ContentUnlockSave", SubStruct = "ContentUnlockSave" });
                AcntData[0].TheStats.Insert(AcntData[0].TheStats.FindIndex(x => x.PropertyName == "CharacterVarietySave") + 1,
                    new SaveObject { Index = AcntData[0].TheStats.Count(), PropertyName = "ContentUnlockSave", PropertyType = "StructProperty", TheType = "ContentUnlockSave" });
            }
            // Existing content is cleared so the struct holds only the single
            // ContentUnlockSetProgress array rebuilt below.
            AcntData[0].TheSubs[i].TheStats.Clear();
            AcntData[0].TheSubs[i].TheSubs.Clear();
            AcntData[0].TheSubs[i].TheStats.Add(
                new SaveObject { Index = 0, PropertyName = "ContentUnlockSetProgress", PropertyType = "ArrayProperty", TheType = "StructProperty" });
            Terminate(AcntData[0].TheSubs[i].TheStats);
            AcntData[0].TheSubs[i].TheSubs.Add(
                new CoreItem { Index = 0, PropertyName = "ContentUnlockSetProgress", SubStruct = "ContentUnlockSetSave", ArrayType = "StructProperty" });

            // With no array given, default progress values are used and the confirmation message
            // is shown. A caller-supplied array skips the message.
            if (DayUnlocks == null)
            {
                DayUnlocks = new string[] { "25", "17", "9" };
                System.Windows.MessageBox.Show("Unlocked all Daybreak items!");
            }
            // Exactly three tiers are written, so DayUnlocks needs at least three entries. Tier j
            // gets SetId DaybreakTier(j + 1) and progress DayUnlocks[j]; for example, j = 0 gives
            // DaybreakTier1 with DayUnlocks[0].
            for (int j = 0; j < 3; j++)
            {
                AcntData[0].TheSubs[i].TheSubs[0].TheSubs.Add(
                    new CoreItem { Index = j, PropertyName = "ContentUnlockSetSave", SubStruct = "ContentUnlockSetSave" });
                AcntData[0].TheSubs[i].TheSubs[0].TheStats.Add(
                    new SaveObject { Index = j, PropertyName = "ContentUnlockSetProgress", PropertyType = "StructProperty", TheType = "ContentUnlockSetSave" });

                AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheStats.Add(
                    new SaveObject { Index = 0, PropertyName = "SetId", PropertyType = "NameProperty", Value = "DaybreakTier" + (j + 1).ToString() });
                AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheStats.Add(
                    new SaveObject { Index = 1, PropertyName = "Progress", PropertyType = "IntProperty", Value = DayUnlocks[j] });
                // Each tier carries an UnseenContentUnlocks array holding a single zero value, and
                // that array node is the tier's only sub.
                AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheStats.Add(
                    new SaveObject { Index = 2, PropertyName = "UnseenContentUnlocks", PropertyType = "ArrayProperty", TheType = "UInt32Property" });
                Terminate(AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheStats);
                AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheSubs.Add(
                    new CoreItem { Index = 2, PropertyName = "UnseenContentUnlocks", ArrayType = "UInt32Property" });
                AcntData[0].TheSubs[i].TheSubs[0].TheSubs[j].TheSubs[0].TheStats.Add(
                    new SaveObject { Index = 0, PropertyName = "UnseenContentUnlocks", PropertyType = "UInt32Property", Value = "0" });
            }
        }

        public string PrestigeAmount
        {
            get
            {
                // Returns "0" when the account has no AccountResources struct. Otherwise the first
                // stat of that struct is read as the prestige value.
                int i = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "AccountResources");
                if (i == -1)
                {
                    return "0";
                }
                return AcntData[0].TheSubs[i].TheStats[0].Value;
            }
            set
            {
                // Setting the value already shown does nothing, so no notification is raised.
                if (!string.Equals(PrestigeAmount, value, StringComparison.Ordinal))
                {
                    int i = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "AccountResources");
                    if (i == -1)
                    {
                        // A missing struct is created with Prestige as its only field. The sub
                        // goes after UserSettingsSave, while the stat record goes after
                        // bCompletedTutorial; if either lookup returns -1, that insert lands at
                        // position 0.
                        i = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "UserSettingsSave") + 1;
                        AcntData[0].TheSubs.Insert(i,
                            new CoreItem { Index = AcntData[0].TheStats.Count, PropertyName = "AccountResources", SubStruct = "AccountResourcesSave" });
                        AcntData[0].TheStats.Insert(AcntData[0].TheStats.FindIndex(x => x.PropertyName == "bCompletedTutorial") + 1,
                                new SaveObject { Index = AcntData[0].TheStats.Count(), PropertyName = "AccountResources", PropertyType = "StructProperty", TheType = "AccountResourcesSave" });
                        AcntData[0].TheSubs[i].TheStats.Add(
                            new SaveObject { Index = 0, PropertyName = "Prestige", PropertyType = "FloatProperty", TheType = "0", Value = value });
                        Terminate(AcntData[0].TheSubs[i].TheStats);
                    }
                    else
                    {
                        // An existing struct has its first stat overwritten in place; no other
                        // field is touched.
                        AcntData[0].TheSubs[i].TheStats[0].Value = value;
                    }
                    OnPropertyChanged(nameof(PrestigeAmount));
                }
            }
        }

        /// <summary>
        /// Builds one empty trait template per key of the Traits class list. Each template holds a
        /// TraitResourceID and an empty CharacterBuffRecords array, every template has Index 0, and
        /// the finished list replaces TraitList in a single assignment.
        /// </summary>
        private void InitSurvivors()
        {
            string[] keys = UILists.ClassLists["Traits"].Keys.ToArray();
            ObservableCollection<CoreItem> TempList = new ObservableCollection<CoreItem>();
            for (int j = 0; j < keys.Length; j++)
            {
                CoreItem tempItem = new CoreItem { Index = 0, PropertyName = "Traits", SubStruct = "SurvivorTraitSave" };
                tempItem.TheSubs.Add(
                    new CoreItem { Index = 1, PropertyName = "CharacterBuffRecords", SubStruct = "TraitCharacterBuffSave", ArrayType = "StructProperty" });
                tempItem.TheStats.Add(
                    new SaveObject { Index = 0, PropertyName = "TraitResourceID", PropertyType = "NameProperty", Value = keys[j] });
                tempItem.TheStats.Add(
                    new SaveObject { Index = 1, PropertyName = "CharacterBuffRecords", PropertyType = "ArrayProperty", TheType = "StructProperty" });
                Terminate(tempItem.TheStats);
                TempList.Add(tempItem);
            }
            TraitList = TempList;
        }

        public ObservableCollection<EnclaveClass> EnclaveList
        {
            get
            {
                return _enclaveList;
            }
            set
            {
                // A new enclave list changes what many bound members show, so each dependent
                // member is notified, with EnclaveList itself last.
                if (!Equals(_enclaveList, value))
                {
                    _enclaveList = value;
                    OnPropertyChanged(nameof(SurvivorList));
                    OnPropertyChanged(nameof(ExportSurv));
                    OnPropertyChanged(nameof(ImportSurv));
                    OnPropertyChanged(nameof(EnclaveName));
                    OnPropertyChanged(nameof(ProfileCommand));
                    OnPropertyChanged(nameof(CheckEpiAccounts));
                    OnPropertyChanged(nameof(CheckSteAccounts));
                    OnPropertyChanged(nameof(CheckWinAccounts));
                    OnPropertyChanged(nameof(SwitchStore));
                    OnPropertyChanged(nameof(MenuSave));
                    OnPropertyChanged(nameof(LoadSave));
                    OnPropertyChanged(nameof(EnclaveList));
                }
            }
        }

        public ICommand DelSurv
        {
            get
            {
                return new RelayCommand(DeleteSurvivor);
            }
        }

        private void DeleteSurvivor()
        {
            // Nothing happens when no survivor is selected or when the user declines the warning
            // dialog.
            if (SurvObj != null && System.Windows.MessageBox.Show("Are you sure you want to delete this survivor?", "Delete this survivor?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
            {
                CoreItem SurvivorSaves = EncObj.TheSubs.FirstOrDefault(x => x.PropertyName == "SurvivorSaves");
                // Stat 9 or stat 10 set to "1" means the survivor sits in a wrapper list. Stat 9
                // selects DeadSurvivors; otherwise DepartedSurvivors is used.
                if (SurvObj.TheStats[9].Value == "1" || SurvObj.TheStats[10].Value == "1") //Dead or Left
                {
                    string type = "DepartedSurvivors";
                    if (SurvObj.TheStats[9].Value == "1")
                    {
                        type = "DeadSurvivors";
                    }
                    CoreItem OtherSurvSaves = EncObj.TheSubs.FirstOrDefault(x => x.PropertyName == type);
                    // Wrapper entries hold the survivor as their first sub, so the match compares
                    // TheSubs[0]. The sub and the stat at the same position are then removed
                    // together.
                    for (int i = 0; i < OtherSurvSaves.TheSubs.Count; i++)
                    {
                        if (OtherSurvSaves.TheSubs[i].TheSubs[0].Equals(SurvObj))
                        {
                            OtherSurvSaves.TheSubs.RemoveAt(i);
                            OtherSurvSaves.TheStats.RemoveAt(i);
                            break;
                        }
                    }
                    // A wrapper list left empty is removed along with its stat record, but only in
                    // the first enclave (EncInd 0).
                    if (OtherSurvSaves.TheSubs.Count == 0 && EncInd == 0)
                    {
                        EncObj.TheSubs.Remove(OtherSurvSaves);
                        EncObj.TheStats.Remove(EncObj.TheStats.FirstOrDefault(x => x.PropertyName == type));
                    }
                }
                else
                {
                    // Active survivors can be removed only while at least two remain. With one
                    // left, the user is told and nothing changes.
                    if (SurvivorSaves.TheSubs.Count < 2)
                    {
                        System.Windows.MessageBox.Show("You Cannot delete your last survivor!");
                    }
                    else
                    {
                        // The survivor's position in TheSubs is also used to remove its stat
                        // record, which relies on the two lists staying aligned.
                        int SurvIndex = SurvivorSaves.TheSubs.IndexOf(SurvObj);
                        SurvivorSaves.TheSubs.RemoveAt(SurvIndex);
                        SurvivorSaves.TheStats.RemoveAt(SurvIndex);
                    }
                }
                // Both notifications make bound views rebuild the flattened list and read the
                // trait count again.
                OnPropertyChanged("SurvivorList");
                OnPropertyChanged("TraitCount");
            }
        }
        public ObservableCollection<CoreItem> SurvivorList
        {
            get
            {
                // Builds a new collection on each read: active survivors first, then dead, then
                // departed. Dead and departed entries are unwrapped to their first sub so every
                // item has the survivor layout, and a category that is missing is skipped. For
                // example, 3 active and 1 dead give 4 items, with the dead one last.
                CoreItem Enclave = EnclaveList[EncInd].Item;
                ObservableCollection<CoreItem> TempList = new ObservableCollection<CoreItem>();
                CoreItem SurvSavers = Enclave.TheSubs.FirstOrDefault(x => x.PropertyName == "SurvivorSaves");
                CoreItem DeadSavers = Enclave.TheSubs.FirstOrDefault(x => x.PropertyName == "DeadSurvivors");
                CoreItem AwaySavers = Enclave.TheSubs.FirstOrDefault(x => x.PropertyName == "DepartedSurvivors");
                if (SurvSavers != null)
                {
                    for (int i = 0; i < SurvSavers.TheSubs.Count; i++)
                    {
                        TempList.Add(SurvSavers.TheSubs[i]);
                    }
                }
                if (DeadSavers != null)
                {
                    for (int i = 0; i < DeadSavers.TheSubs.Count; i++)
                    {
                        TempList.Add(DeadSavers.TheSubs[i].TheSubs[0]);
                    }
                }
                if (AwaySavers != null)
                {
                    for (int i = 0; i < AwaySavers.TheSubs.Count; i++)
                    {
                        TempList.Add(AwaySavers.TheSubs[i].TheSubs[0]);
                    }
                }
                return TempList;
            }
        }
        public CoreItem SurvObj
        {
            get
            {
                return survobj;
            }
            set
            {
                // Selecting a survivor notifies every member that reads it, including the
                // commands, whose getters then return fresh instances.
                if (!Equals(survobj, value))
                {
                    survobj = value;
                    OnPropertyChanged(nameof(DelSurv));
                    OnPropertyChanged(nameof(Return));
                    OnPropertyChanged(nameof(FirstName));
                    OnPropertyChanged(nameof(LastName));
                    OnPropertyChanged(nameof(NickName));
                    OnPropertyChanged(nameof(SurvPort));
                    OnPropertyChanged(nameof(SurvImg));
                    OnPropertyChanged(nameof(SkillList));
                    OnPropertyChanged(nameof(DeleteSkill));
                    OnPropertyChanged(nameof(AddSkill));
                    OnPropertyChanged(nameof(TraitImport));
                    OnPropertyChanged(nameof(TraitExport));
                    OnPropertyChanged(nameof(AddTraits));
                    OnPropertyChanged(nameof(RemoveTrait));
                    OnPropertyChanged(nameof(ExportSurv));
                    OnPropertyChanged(nameof(ImportSurv));
                    OnPropertyChanged(nameof(BoxUnkillable));
                    OnPropertyChanged(nameof(BoxFatige));
                    OnPropertyChanged(nameof(BoxPlague));
                    OnPropertyChanged(nameof(BoxScent));
                    OnPropertyChanged(nameof(MenuSave));
                    OnPropertyChanged("SurvObj");
                    // The trait view is rebound to sub 6 of the survivor; null (no survivor shown)
                    // leaves it empty.
                    SurvView.Source = survobj?.TheSubs[6].TheSubs;
                    // View may be null, hence the null-conditional call. Refreshing after the
                    // source swap means SurvTraits is notified against the new trait list.
                    SurvView.View?.Refresh();
                    OnPropertyChanged(nameof(SurvTraits));
                }
            }
        }
        public BitmapImage SurvImg
        {
            get
            {
                // Returns null when there is no portrait string, which leaves a bound image empty.
                if (SurvPort != null)
                {
                    string gen, port;
                    string temp = SurvPort;
                    // An 'F' at position 5 selects the female set and drops the first 11
                    // characters; any other character selects the male set and drops the first 9.
                    // The rest becomes the file name, as in portrait_female_<rest>.jpeg. A string
                    // shorter than these offsets throws.
                    if (temp[5] == 'F')
                    {
                        gen = "female";
                        port = temp.Substring(11);
                    }
                    else
                    {
                        gen = "male";
                        port = temp.Substring(9);
                    }

                    // The relative URI resolves against the application's bundled resources.
                    return new BitmapImage(new Uri("/Resources/Images/Portraits/portrait_"+gen+"_"+port+".jpeg", UriKind.Relative));
                }
                return null;
            }
        }

        public ICommand Return
        {
            get
            {
                return new RelayCommand(ReturnSurv);
            }
        }

        private void ReturnSurv()
        {
            if (SurvObj != null)
            {
                CoreItem SurvivorSaves = EncObj.TheSubs.FirstOrDefault(x => x.PropertyName == "SurvivorSaves");
                string type = "DepartedSurvivors";
                // Unlike deletion, the category here is chosen by stat 9 alone: "1" means
                // DeadSurvivors and anything else means DepartedSurvivors. The method returns
                // without change if that wrapper list does not exist.
                if (SurvObj.TheStats[9].Value == "1")
                {
                    type = "DeadSurvivors";
                }
                CoreItem OtherSurvSaves = EncObj.TheSubs.FirstOrDefault(x => x.PropertyName == type);
                if (OtherSurvSaves == null) return;
                for (int i = 0; i < OtherSurvSaves.TheSubs.Count; i++)
                {
                    if (OtherSurvSaves.TheSubs[i].TheSubs[0].Equals(SurvObj))
                    {
                        // The new index is one past the highest stat index in SurvivorSaves, not
                        // its count, so gaps left by deletions cannot cause clashes. For example,
                        // indexes 0, 1 and 4 give 5.
                        int num = SurvivorSaves.TheStats.Max(y => y.Index) + 1;
                        // The survivor object itself is moved: it is added to SurvivorSaves and
                        // renamed from its wrapper entry name to SurvivorSave.
                        SurvivorSaves.TheSubs.Add(SurvObj);
                        SurvObj.Index = num;
                        SurvObj.PropertyName = "SurvivorSave";
                        // Only survivors coming back from the dead list get SkillAdd called for
                        // Cardio, Wits, Fighting and Shooting.
                        if (type == "DeadSurvivors")
                        {
                            SkillAdd(new string[] { "Cardio" });
                            SkillAdd(new string[] { "Wits" });
                            SkillAdd(new string[] { "Fighting" });
                            SkillAdd(new string[] { "Shooting" });
                        }
                        // Fixed stat positions are set to fixed values. This clears the flags at 9
                        // and 10, so the survivor no longer counts as dead or departed.
                        SurvObj.TheStats[9].Value = "0";
                        SurvObj.TheStats[10].Value = "0";
                        SurvObj.TheStats[11].Value = "0";
                        SurvObj.TheStats[12].Value = "0";
                        SurvObj.TheStats[24].Value = "300";
                        SurvObj.TheStats[25].Value = "300";
                        SurvObj.TheStats[26].Value = "0";
                        SurvObj.TheStats[28].Value = "0";
                        SurvObj.TheStats[29].Value = "0";
                        SurvObj.TheStats[31].Value = "0";
                        string[] DelTraits = { "BloodPlague", "Sickness" };
                        // Traits named BloodPlague or Sickness, and traits whose name starts with
                        // a lowercase letter, are first copied into an array. Removing them from
                        // TheSubs while a live LINQ query still enumerates it would throw.
                        CoreItem[] TempList = SurvObj.TheSubs[6].TheSubs.Where(y => DelTraits.Contains(y.TheStats[0].Value) || char.IsLower(y.TheStats[0].Value[0])).ToArray();
                        for (int k = 0; k < TempList.Length; k++)
                        {
                            int tInd = TempList[k].Index;
                            //Account for natural changes in index and type, and modified characters
                            SurvObj.TheSubs[6].TheStats.Remove(SurvObj.TheSubs[6].TheStats.FirstOrDefault(z => z.Index == tInd));
                            SurvObj.TheSubs[6].TheSubs.Remove(TempList[k]);
                        }
                        // The active stat record is added last. The wrapper at position i is then
                        // removed from both lists, and the loop stops at the first match.
                        SurvivorSaves.TheStats.Add(
                            new SaveObject { Index = num, PropertyName = "SurvivorSaves", PropertyType = "StructProperty", TheType = "SurvivorSave" });
                        OtherSurvSaves.TheSubs.RemoveAt(i);
                        OtherSurvSaves.TheStats.RemoveAt(i);
                        break;
                    }
                }
                // As in deletion, an emptied wrapper list and its stat record are dropped only in
                // the first enclave.
                if (OtherSurvSaves.TheSubs.Count == 0 && EncInd == 0)
                {
                    EncObj.TheSubs.Remove(OtherSurvSaves);
                    EncObj.TheStats.Remove(EncObj.TheStats.FirstOrDefault(x => x.PropertyName == type));
                }
                OnPropertyChanged(nameof(SurvivorList));
                OnPropertyChanged(nameof(TraitCount));
            }
        }

        public string FirstName
        {
            get
            {
                // The first name is the first stat of sub 0 of the selected survivor, so SurvObj
                // must not be null when this is read.
                return SurvObj.TheSubs[0].TheStats[0].Value;
            }

            set
            {
                if (!string.Equals(FirstName, value, StringComparison.Ordinal))
                {
                    SurvObj.TheSubs[0].TheStats[0].Value = value;
                    // SurvivorList is notified too, so list entries that show the name pick up the
                    // change.
                    OnPropertyChanged("SurvivorList");
                    OnPropertyChanged(nameof(FirstName));
                }
            }
        }

        public string LastName
        {
            get
            {
                // The last name is the first stat of sub 1; like FirstName, it needs a selected
                // survivor, and the setter also refreshes SurvivorList.
                return SurvObj.TheSubs[1].TheStats[0].Value;
            }

            set
            {
                if (!string.Equals(LastName, value, StringComparison.Ordinal))
                {
                    SurvObj.TheSubs[1].TheStats[0].Value = value;
                    OnPropertyChanged("SurvivorList");
                    OnPropertyChanged(nameof(LastName));
                }
            }
        }

        public string NickName
        {
            get
            {
                // The nickname is the first stat of sub 2; it follows the same rules as FirstName
                // and LastName.
                return SurvObj.TheSubs[2].TheStats[0].Value;
            }

            set
            {
                if (!string.Equals(NickName, value, StringComparison.Ordinal))
                {
                    SurvObj.TheSubs[2].TheStats[0].Value = value;
                    OnPropertyChanged("SurvivorList");
                    OnPropertyChanged(nameof(NickName));
                }
            }
        }
    }
}
