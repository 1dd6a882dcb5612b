using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SaveParser;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xaml;
using System.Xml.Serialization;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        private void BountyUnlock(string type)
        {
            int PropInd = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "Bounties");
            // Create the Bounties save if the file does not have one yet
            if (PropInd == -1)
            {
                // The new entry goes in just before the last element, so whatever Terminate placed
                // at the end stays last. PropInd is taken before the insert, so it points at the
                // inserted item.
                PropInd = AcntData[0].TheSubs.Count - 1;
                AcntData[0].TheSubs.Insert(AcntData[0].TheSubs.Count - 1, new CoreItem { Index = AcntData[0].TheStats.Count, PropertyName = "Bounties", SubStruct = "BountiesSave" });
                AcntData[0].TheStats.Insert(AcntData[0].TheStats.Count - 1, new SaveObject { Index = AcntData[0].TheStats.Count, PropertyName = "Bounties", PropertyType = "StructProperty", TheType = "BountiesSave" });
            }

            CoreItem BountySave = AcntData[0].TheSubs[PropInd];
            // Existing bounty progress is discarded and rebuilt from the listings.
            BountySave.TheSubs.Clear();
            BountySave.TheStats.Clear();
            BountySave.TheSubs.Add(new CoreItem { Index = 0, PropertyName = "Catalogs", SubStruct = "CatalogProgressSave", ArrayType = "StructProperty" });
            BountySave.TheStats.Add(new SaveObject { Index = 0, PropertyName = "Catalogs", PropertyType = "ArrayProperty", TheType = "StructProperty" });
            // Terminate closes the stat list before the array contents are added.
            Terminate(BountySave.TheStats);

            CoreItem Catalogs = BountySave.TheSubs[0];
            // CatalogIds[i] follows the dictionary's key order. Catalog i, its ID and its cycle
            // therefore all come from the same listing.
            string[] CatalogIds = UILists.BountyListings.Keys.ToArray();

            // One catalog per bounty listing with every item marked completed
            for (int i = 0; i < UILists.BountyListings.Count; i++)
            {
                Catalogs.TheSubs.Add(new CoreItem { Index = i, PropertyName = "Catalogs", SubStruct = "CatalogProgressSave" });
                Catalogs.TheStats.Add(new SaveObject { Index = i, PropertyName = "Catalogs", PropertyType = "StructProperty", TheType = "CatalogProgressSave" });

                CoreItem Catalog = Catalogs.TheSubs[i];
                // Index 3 ties this sub to the CompletedItems stat that also has index 3.
                Catalog.TheSubs.Add(new CoreItem { Index = 3, PropertyName = "CompletedItems", SubStruct = "", ArrayType = "AssetObjectProperty" });
                Catalog.TheStats.Add(new SaveObject { Index = 0, PropertyName = "CatalogID", PropertyType = "NameProperty", Value = CatalogIds[i] });
                Catalog.TheStats.Add(new SaveObject { Index = 1, PropertyName = "CatalogCycle", PropertyType = "IntProperty", Value = Convert.ToString(UILists.BountyListings[CatalogIds[i]].Run) });
                Catalog.TheStats.Add(new SaveObject { Index = 2, PropertyName = "LastSeenCatalogState", PropertyType = "ByteProperty", Value = "ECatalogState::Standard", Value3 = "ECatalogState", TheType = "0" });
                Catalog.TheStats.Add(new SaveObject { Index = 3, PropertyName = "CompletedItems", PropertyType = "ArrayProperty", TheType = "AssetObjectProperty" });
                Terminate(Catalog.TheStats);

                for (int a = 0; a < UILists.BountyListings[CatalogIds[i]].TheList.Count(); a++)
                {
                    // Outfit items are only unlocked when everything is requested
                    if (type == "All" || !UILists.BountyListings[CatalogIds[i]].TheList[a].Contains("OutfitItems"))
                    {
                        Catalog.TheSubs[0].TheStats.Add(new SaveObject { Index = a, PropertyName = "CompletedItems", PropertyType = "AssetObjectProperty", Value = UILists.BountyListings[CatalogIds[i]].TheList[a] });
                    }
                }
            }
            // The same message appears whichever type was requested.
            MessageBox.Show("All Bounties Unlocked!");
        }

        public ICommand UnlockOutfits => new RelayCommand(() => { OutfitUnlock(); });

        private void OutfitUnlock()
        {
            // UnlockedOutfits is where all the hats are stored it seems
            CoreItem OutfitObj = AcntData[0].TheSubs.FirstOrDefault(x => x.PropertyName == "Outfits");
            // Previously unlocked items are replaced by the full hat and body lists.
            OutfitObj.TheSubs[0].TheStats.Clear(); //Clear out previous hats

            // Write Hats
            int Count = UILists.HatListings.Count();
            for (int i = 0; i < Count; i++)
            {
                OutfitObj.TheSubs[0].TheStats.Add(new SaveObject { Index = i, PropertyName = "UnlockedOutfitItemIDs", PropertyType = "SetProperty", Value = UILists.HatListings[i] });
            }
            // Write Bodys
            for (int i = 0; i < UILists.BodyListings.Count(); i++)
            {
                // Bodies continue after hats, so with 40 hats the first body gets Index 40.
                OutfitObj.TheSubs[0].TheStats.Add(new SaveObject { Index = Count + i, PropertyName = "UnlockedOutfitItemIDs", PropertyType = "SetProperty", Value = UILists.BodyListings[i] });
            }
            MessageBox.Show("All Outfits Unlocked!");
        }

        public ICommand UnlockBoons => new RelayCommand(() => { BoonUnlock(); });

        private void BoonUnlock()
        {
            string[] Leaders = ["Builder", "Warlord", "Trader", "Sheriff"];
            string[] Diffs = ["DifficultyNormal", "DifficultyHard", "DifficultyNightmare", "DifficultyEasy", "DifficultyNightmare2"];

            int PropInd = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "LegacySave");
            //This is to creat a Legacy Save if there is not one already present in the save file
            //which will only casue errors down the line
            if (PropInd == -1)
            {
                // If FateUserSave is absent, FindIndex gives -1 and the + 1 puts LegacySave at
                // position 0.
                PropInd = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "FateUserSave") + 1;
                AcntData[0].TheSubs.Insert(PropInd, new CoreItem { Index = AcntData[0].TheStats.Count, PropertyName = "LegacySave", SubStruct = "LegacySave" });
                AcntData[0].TheStats.Insert(AcntData[0].TheStats.FindIndex(x => x.PropertyName == "FateUserSave") + 1, new SaveObject { Index = AcntData[0].TheStats.Count(), PropertyName = "LegacySave", PropertyType = "StructProperty", TheType = "LegacySave" });
                Terminate(AcntData[0].TheSubs[PropInd].TheStats);
            }
            if (AcntData[0].TheSubs[PropInd].TheSubs.FindIndex(x => x.PropertyName == "LegacyBoons") == -1)
            {
                // It is inserted at position 0 because the lines below reach the boons array as
                // TheSubs[0].
                AcntData[0].TheSubs[PropInd].TheSubs.Insert(0, new CoreItem { Index = AcntData[0].TheSubs[PropInd].TheStats.Count(), PropertyName = "LegacyBoons", SubStruct = "LegacyBoonSave", ArrayType = "StructProperty" });
                AcntData[0].TheSubs[PropInd].TheStats.Insert(0, new SaveObject { Index = AcntData[0].TheSubs[PropInd].TheStats.Count(), PropertyName = "LegacyBoons", PropertyType = "ArrayProperty", TheType = "StructProperty" });
            }
            AcntData[0].TheSubs[PropInd].TheSubs[0].TheSubs.Clear();
            AcntData[0].TheSubs[PropInd].TheSubs[0].TheStats.Clear();

            // Unlocks a single Legacy Boon for each difficulty per leader
            for (int i = 0; i < Diffs.Length; i++)
            {
                for (int a = 0; a < Leaders.Length; a++)
                {
                    // Index runs leader-first within each difficulty. Five difficulties times four
                    // leaders gives indices 0 to 19, and Trader on DifficultyHard gets 2 + 1 × 4 =
                    // 6.
                    CoreItem LeaderSub = new CoreItem { Index = a + (i * Leaders.Length), PropertyName = "LegacyBoonSave", SubStruct = "LegacyBoonSave" };
                    LeaderSub.TheStats.Add(new SaveObject { Index = 0, PropertyName = "LeaderTypeName", PropertyType = "NameProperty", Value = Leaders[a] });
                    LeaderSub.TheStats.Add(new SaveObject { Index = 1, PropertyName = "IsNew", PropertyType = "BoolProperty", Value = "0" });
                    LeaderSub.TheStats.Add(new SaveObject { Index = 2, PropertyName = "CompletionCount", PropertyType = "IntProperty", Value = "1" });
                    LeaderSub.TheStats.Add(new SaveObject { Index = 3, PropertyName = "EarnedScenarioID", PropertyType = "NameProperty", Value = Diffs[i] });

                    Terminate(LeaderSub.TheStats);

                    AcntData[0].TheSubs[PropInd].TheSubs[0].TheSubs.Add(LeaderSub);
                    AcntData[0].TheSubs[PropInd].TheSubs[0].TheStats.Add(new SaveObject { Index = a + (i * Leaders.Length), PropertyName = "LegacyBoons", PropertyType = "StructProperty", TheType = "LegacyBoonSave" });
                }
            }

            MessageBox.Show("Legacy Boons Unlocked!");
        }
        /// <summary>
        /// The command parameter goes straight to DaybreakUnlock, and no parameter means a full
        /// unlock.
        /// </summary>
        public ICommand UnlockDaybreak => new RelayCommand<string[]>(DaybreakUnlock);

        private void DaybreakUnlock(string[] DayUnlocks = null)
        {
            int PropInd = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "ContentUnlockSave");
            if (PropInd == -1)
            {
                // If CharacterVarietySave is absent, the + 1 on -1 puts ContentUnlockSave at
                // position 0.
                PropInd = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "CharacterVarietySave") + 1;
                AcntData[0].TheSubs.Insert(PropInd, new CoreItem { Index = AcntData[0].TheStats.Count(), PropertyName = "ContentUnlockSave", SubStruct = "ContentUnlockSave" });
                AcntData[0].TheStats.Insert(AcntData[0].TheStats.FindIndex(x => x.PropertyName == "CharacterVarietySave") + 1, new SaveObject { Index = AcntData[0].TheStats.Count(), PropertyName = "ContentUnlockSave", PropertyType = "StructProperty", TheType = "ContentUnlockSave" });
            }
            // Existing content unlock progress is discarded on every call.
            AcntData[0].TheSubs[PropInd].TheStats.Clear();
            AcntData[0].TheSubs[PropInd].TheSubs.Clear();
            AcntData[0].TheSubs[PropInd].TheStats.Add(new SaveObject { Index = 0, PropertyName = "ContentUnlockSetProgress", PropertyType = "ArrayProperty", TheType = "StructProperty" });
            Terminate(AcntData[0].TheSubs[PropInd].TheStats);
            AcntData[0].TheSubs[PropInd].TheSubs.Add(new CoreItem { Index = 0, PropertyName = "ContentUnlockSetProgress", SubStruct = "ContentUnlockSetSave", ArrayType = "StructProperty" });

            // A null parameter means a full unlock with the values below, and only this path shows
            // a message.
            if (DayUnlocks == null)
            {
                DayUnlocks = ["25", "17", "9"];
                MessageBox.Show("Unlocked all Daybreak items!");
            }

            // This always writes three tiers, so a DayUnlocks array passed in must hold at least
            // three values. DayUnlocks[0] becomes the progress of DaybreakTier1.
            for (int i = 0; i < 3; i++)
            {
                AcntData[0].TheSubs[PropInd].TheSubs[0].TheSubs.Add(new CoreItem { Index = i, PropertyName = "ContentUnlockSetSave", SubStruct = "ContentUnlockSetSave" });
                AcntData[0].TheSubs[PropInd].TheSubs[0].TheStats.Add(new SaveObject { Index = i, PropertyName = "ContentUnlockSetProgress", PropertyType = "StructProperty", TheType = "ContentUnlockSetSave" });
                AcntData[0].TheSubs[PropInd].TheSubs[0].TheSubs[i].TheStats.Add(new SaveObject { Index = 0, PropertyName = "SetId", PropertyType = "NameProperty", Value = "DaybreakTier" + (i + 1) });
                AcntData[0].TheSubs[PropInd].TheSubs[0].TheSubs[i].TheStats.Add(new SaveObject { Index = 1, PropertyName = "Progress", PropertyType = "IntProperty", Value = DayUnlocks[i] });
                AcntData[0].TheSubs[PropInd].TheSubs[0].TheSubs[i].TheStats.Add(new SaveObject { Index = 2, PropertyName = "UnseenContentUnlocks", PropertyType = "ArrayProperty", TheType = "UInt32Property" });
                Terminate(AcntData[0].TheSubs[PropInd].TheSubs[0].TheSubs[i].TheStats);
                // Index 2 ties this sub to the UnseenContentUnlocks stat, and it gets a single 0
                // entry.
                AcntData[0].TheSubs[PropInd].TheSubs[0].TheSubs[i].TheSubs.Add(new CoreItem { Index = 2, PropertyName = "UnseenContentUnlocks", ArrayType = "UInt32Property" });
                AcntData[0].TheSubs[PropInd].TheSubs[0].TheSubs[i].TheSubs[0].TheStats.Add(new SaveObject { Index = 0, PropertyName = "UnseenContentUnlocks", PropertyType = "UInt32Property", Value = "0" });
            }
        }
        public string PrestigeAmount
        {
            get
            {
                // With no account loaded, or no AccountResources struct, prestige reads as "0".
                // Otherwise it is the first stat of that struct.
                if (AcntData == null) { return "0"; }

                int PropInd = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "AccountResources");
                if (PropInd == -1)
                {
                    // in case the property does not exist

                    return "0";
                }
                else
                {
                    return AcntData[0].TheSubs[PropInd].TheStats[0].Value;
                }
            }
            set
            {
                // Writing and notification are skipped when the text is unchanged.
                if (string.Equals(PrestigeAmount, value, StringComparison.Ordinal)) return;

                int PropInd = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "AccountResources");
                //This is to creat a Privilege Save if there is not one already present in the save file
                if (PropInd == -1)
                {
                    // The sub goes after UserSettingsSave, while its stat goes after
                    // bCompletedTutorial. A missing anchor puts either one at position 0.
                    PropInd = AcntData[0].TheSubs.FindIndex(x => x.PropertyName == "UserSettingsSave") + 1;
                    AcntData[0].TheSubs.Insert(PropInd, new CoreItem { Index = AcntData[0].TheStats.Count(), PropertyName = "AccountResources", SubStruct = "AccountResourcesSave" });
                    AcntData[0].TheStats.Insert(AcntData[0].TheStats.FindIndex(x => x.PropertyName == "bCompletedTutorial") + 1, new SaveObject { Index = AcntData[0].TheStats.Count(), PropertyName = "AccountResources", PropertyType = "StructProperty", TheType = "AccountResourcesSave" });
                    // The value is stored as given, without parsing it as a number.
                    AcntData[0].TheSubs[PropInd].TheStats.Add(new SaveObject { Index = 0, PropertyName = "Prestige", PropertyType = "FloatProperty", TheType = "0", Value = value });
                    Terminate(AcntData[0].TheSubs[PropInd].TheStats);
                }
                else { AcntData[0].TheSubs[PropInd].TheStats[0].Value = value; }

                OnPropertyChanged(nameof(PrestigeAmount));
            }
        }
        private void InitSurvivors()
        {
            // For loading new Traits Save File for manipulation

            string[] Trts = UILists.ClassLists["Traits"].Keys.ToArray();
            ObservableCollection<CoreItem> Traits = new ObservableCollection<CoreItem>();
            for (int i = 0; i < Trts.Length; i++)
            {
                // One empty template is made per known trait ID. Each has an empty
                // CharacterBuffRecords array at Index 1, matching its stat.
                CoreItem Trait = new CoreItem { Index = 0, PropertyName = "Traits", SubStruct = "SurvivorTraitSave" };
                Trait.TheSubs.Add(new CoreItem { Index = 1, PropertyName = "CharacterBuffRecords", SubStruct = "TraitCharacterBuffSave", ArrayType = "StructProperty" });
                Trait.TheStats.Add(new SaveObject { Index = 0, PropertyName = "TraitResourceID", PropertyType = "NameProperty", Value = Trts[i] });
                Trait.TheStats.Add(new SaveObject { Index = 1, PropertyName = "CharacterBuffRecords", PropertyType = "ArrayProperty", TheType = "StructProperty" });
                Terminate(Trait.TheStats);
                Traits.Add(Trait);
            }
            TraitList = Traits;
        }

        /// <summary>
        /// Gets value of EnclaveList.
        /// </summary>
        public ObservableCollection<EnclaveClass> EnclaveList
        {
            get { return _enclaveList; }
            set
            {
                // Reassigning the same collection does nothing. A new one refreshes every property
                // derived from the enclave data.
                if (Equals(EnclaveList, value)) return;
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

        public ICommand DelSurv => new RelayCommand(() => { DeleteSurvivor(); });

        private void DeleteSurvivor()
        {
            if (SurvObj != null && MessageBox.Show("Are you sure you want to delete this survivor?", "Delete this survivor?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                CoreItem SurvivorSaves = EncObj.TheSubs.FirstOrDefault(x => x.PropertyName == "SurvivorSaves");

                // Stat 10 set to "1" marks a dead survivor and stat 11 a departed one. Either
                // sends the delete through the wrapper lists, where the last-survivor check below
                // does not apply.
                if (SurvObj.TheStats[10].Value == "1" || SurvObj.TheStats[11].Value == "1")
                {
                    // Below method for dealing with surivors in other lists is the same as "Return Survivor" except we delete them

                    string PropType = SurvObj.TheStats[10].Value == "1" ? "DeadSurvivors" : "DepartedSurvivors";
                    CoreItem OtherSurvSaves = EncObj.TheSubs.FirstOrDefault(x => x.PropertyName == PropType);

                    for (int i = 0; i < OtherSurvSaves.TheSubs.Count; i++)
                    {
                        // The wrapper's first sub is the survivor object itself, so comparing
                        // against SurvObj finds its entry.
                        if (OtherSurvSaves.TheSubs[i].TheSubs[0].Equals(SurvObj))
                        {
                            OtherSurvSaves.TheSubs.RemoveAt(i);
                            OtherSurvSaves.TheStats.RemoveAt(i);
                            break;
                        }
                    }

                    // Remove Prop if this was the only survivor in that category and currently in an enclave
                    if (OtherSurvSaves.TheSubs.Count == 0 && EncInd == 0)
                    {
                        EncObj.TheSubs.Remove(OtherSurvSaves);
                        SaveObject RemStat = EncObj.TheStats.FirstOrDefault(x => x.PropertyName == PropType);
                        EncObj.TheStats.Remove(RemStat);
                    }
                }
                else if (SurvivorSaves.TheSubs.Count < 2)
                {
                    MessageBox.Show("You Cannot delete your last survivor!");
                }
                else
                {
                    // No need to decode, model index is enough
                    int SurvIndex = SurvivorSaves.TheSubs.IndexOf(SurvObj);
                    // Sub and stat sit at the same position, so one index removes both.
                    SurvivorSaves.TheSubs.RemoveAt(SurvIndex);
                    SurvivorSaves.TheStats.RemoveAt(SurvIndex);
                }

                OnPropertyChanged(nameof(SurvivorList));
                OnPropertyChanged(nameof(TraitCount));
            }
        }

        // Make the Models for each survivor to handle in the list
        // Run this when changing a survivor on or off death mode or a survivor dying or leaving
        public ObservableCollection<CoreItem> SurvivorList
        {
            get
            {
                CoreItem Enclave = EnclaveList[EncInd].Item;
                // A new collection is built on every read, so raising SurvivorList is what
                // refreshes the shown list after a change.
                ObservableCollection<CoreItem> SurvList = new ObservableCollection<CoreItem>();

                CoreItem SurvObjs = Enclave.TheSubs.FirstOrDefault(x => x.PropertyName == "SurvivorSaves");
                CoreItem DeadObjs = Enclave.TheSubs.FirstOrDefault(x => x.PropertyName == "DeadSurvivors");
                CoreItem DepObjs = Enclave.TheSubs.FirstOrDefault(x => x.PropertyName == "DepartedSurvivors");

                if (SurvObjs != null)
                {
                    for (int i = 0; i < SurvObjs.TheSubs.Count; i++)
                    {
                        SurvList.Add(SurvObjs.TheSubs[i]);
                    }
                }

                if (DeadObjs != null)
                {
                    for (int i = 0; i < DeadObjs.TheSubs.Count; i++)
                    {
                        // Dead and departed entries wrap the survivor as their first sub. The list
                        // therefore holds the same CoreItem objects that DeleteSurvivor and
                        // ReturnSurv later find with Equals.
                        SurvList.Add(DeadObjs.TheSubs[i].TheSubs[0]);
                    }
                }

                if (DepObjs != null)
                {
                    for (int i = 0; i < DepObjs.TheSubs.Count; i++)
                    {
                        SurvList.Add(DepObjs.TheSubs[i].TheSubs[0]);
                    }
                }
                return SurvList;
            }
        }

        // Transfer Info both ways
        // Goes through an ObservableCollection
        public CoreItem SurvObj
        {
            get { return survobj; }
            set
            {
                if (Equals(survobj, value)) return;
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

                OnPropertyChanged(nameof(MenuSave));
                OnPropertyChanged(nameof(SurvObj));
                // TheSubs[7] holds the trait entries, and a null selection sets the view source to
                // null. SurvTraits is raised after the source changes so it reflects the new
                // survivor.
                SurvView.Source = survobj?.TheSubs[7].TheSubs;
                SurvView.View?.Refresh();
                OnPropertyChanged(nameof(SurvTraits));
            }
        }
        public BitmapImage SurvImg
        {
            get
            {
                if (SurvPort != null)
                {
                    string gender;
                    string port;
                    // Character 5 picks the gender. Female IDs drop 11 leading characters and all
                    // others drop 9, and the remainder completes the portrait file name. SurvPort
                    // must be at least six characters long.
                    if (SurvPort[5] == 'F')
                    {
                        gender = "female";
                        port = SurvPort.Substring(11);
                    }
                    else
                    {
                        gender = "male";
                        port = SurvPort.Substring(9);
                    }
                    return new BitmapImage(new Uri("/Resources/Images/Portraits/portrait_" + gender + "_" + port + ".jpeg", UriKind.Relative));
                }
                return null;
            }
        }
        public ICommand Return => new RelayCommand(() => { ReturnSurv(); });

        private void ReturnSurv()
        {
            // Move Survivors back out of the Dead/Departed lists and into the main one
            if (SurvObj != null)
            {
                CoreItem SurvivorSaves = EncObj.TheSubs.FirstOrDefault(x => x.PropertyName == "SurvivorSaves");
                // Anything not marked dead is looked for among the departed.
                string PropType = SurvObj.TheStats[10].Value == "1" ? "DeadSurvivors" : "DepartedSurvivors";
                CoreItem OtherSurvSaves = EncObj.TheSubs.FirstOrDefault(x => x.PropertyName == PropType);
                // Nothing is changed when that list is missing.
                if (OtherSurvSaves == null) { return; }

                for (int i = 0; i < OtherSurvSaves.TheSubs.Count; i++)
                {
                    if (OtherSurvSaves.TheSubs[i].TheSubs[0].Equals(SurvObj))
                    {
                        // Handle Survivor Index and make list permanent
                        int Index = SurvivorSaves.TheStats.Max(y => y.Index) + 1;
                        SurvivorSaves.TheSubs.Add(SurvObj);
                        SurvObj.Index = Index;
                        // The survivor object itself moves between lists and takes the living
                        // list's property name.
                        SurvObj.PropertyName = "SurvivorSave";

                        // If the dead man is returned
                        // I had to decode what was required for a survivor to function
                        // and set them accordingly
                        if (PropType == "DeadSurvivors")
                        {
                            SkillAdd(["Cardio"]);
                            SkillAdd(["Wits"]);
                            SkillAdd(["Fighting"]);
                            SkillAdd(["Shooting"]);
                        }
                        SurvObj.TheStats[10].Value = "0"; // Reset Kill Off
                        SurvObj.TheStats[11].Value = "0"; // Reset Departing
                        SurvObj.TheStats[12].Value = "0"; // Can't Remember what this does
                        SurvObj.TheStats[13].Value = "0"; // Lone Wolf
                        // Health
                        SurvObj.TheStats[26].Value = "300";
                        SurvObj.TheStats[27].Value = "300";
                        // Infection Status
                        SurvObj.TheStats[28].Value = "0";
                        // Insanity
                        SurvObj.TheStats[30].Value = "0";
                        // Starvation
                        SurvObj.TheStats[31].Value = "0";
                        // Fatigue
                        SurvObj.TheStats[34].Value = "0";

                        // Remove sickness conditions
                        string[] DelTraits = ["BloodPlague", "Sickness"];
                        // Remove the temp traits as well
                        CoreItem[] Removing = SurvObj.TheSubs[7].TheSubs.Where(y => DelTraits.Contains(y.TheStats[0].Value) || char.IsLower(y.TheStats[0].Value[0])).ToArray();

                        for (int i2 = 0; i2 < Removing.Length; i2++)
                        {
                            int RInd = Removing[i2].Index;
                            // The trait's stat is matched by Index, not by its position in the
                            // list.
                            SurvObj.TheSubs[7].TheStats.Remove(SurvObj.TheSubs[7].TheStats.FirstOrDefault(z => z.Index == RInd));
                            SurvObj.TheSubs[7].TheSubs.Remove(Removing[i2]);
                        }

                        // Add it to the new listing
                        SurvivorSaves.TheStats.Add(new SaveObject { Index = Index, PropertyName = "SurvivorSaves", PropertyType = "StructProperty", TheType = "SurvivorSave" });
                        // Sub and stat are removed at the same i to keep the parallel lists
                        // aligned. The break stops the loop from walking over shifted entries.
                        OtherSurvSaves.TheSubs.RemoveAt(i);
                        OtherSurvSaves.TheStats.RemoveAt(i);
                        break;
                    }
                }

                // Remove Prop if this was the only survivor in that category and currently in an enclave
                if (OtherSurvSaves.TheSubs.Count == 0 && EncInd == 0)
                {
                    EncObj.TheSubs.Remove(OtherSurvSaves);
                    SaveObject RemStat = EncObj.TheStats.FirstOrDefault(x => x.PropertyName == PropType);
                    EncObj.TheStats.Remove(RemStat);
                }

                OnPropertyChanged(nameof(SurvivorList));
                OnPropertyChanged(nameof(TraitCount));
            }
        }

        public string FirstName
        {
            get
            {
                if (SurvObj == null)
                    return null;
                else
                    return SurvObj.TheSubs[1].TheStats[0].Value;
            }
            set
            {
                if (string.Equals(FirstName, value, StringComparison.Ordinal)) return;

                SurvObj.TheSubs[1].TheStats[0].Value = value;
                // SurvivorList is raised so the list rebuilds with the new name.
                OnPropertyChanged(nameof(SurvivorList));

                OnPropertyChanged(nameof(FirstName));
            }
        }
    }
}
