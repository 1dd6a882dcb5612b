/*
 * Exposes the selected survivor's name parts, portrait, skills and traits to WPF bindings, reading
 * and writing them directly in the parsed save tree held by SurvObj at fixed child positions:
 * sub-nodes 2 and 3 for names, 6 for skills and 7 for traits. Skill edits go through a
 * skill-to-trait map, so swapping, adding or deleting a skill also removes or adds its linked
 * trait through DeleteTrait and TraitAdd. Each skill or trait entry exists twice, as a SaveObject
 * header in TheStats and a CoreItem body in TheSubs, and the add and remove methods change both
 * lists together. Traits are shown through two CollectionViewSource views filtered by Filter,
 * while TraitStrings switches sorting and filtering between raw IDs and display text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using NAudio.Wave;
using SaveParser;
using MessageBox = System.Windows.MessageBox;

namespace Community_Editor
{
    public partial class CoreClass : UpdateClass
    {
        /// <summary>
        /// Reads the first stat of the survivor's sub-node 2 and returns null while no survivor is
        /// selected; the setter skips equal values and also notifies SurvivorList so list rows
        /// showing the name refresh.
        /// </summary>
        public string LastName
        {
            get
            {
                if (SurvObj != null)
                {
                    return SurvObj.TheSubs[2].TheStats[0].Value;
                }

                return null;
            }

            set
            {
                if (string.Equals(LastName, value, StringComparison.Ordinal))
                {
                    return;
                }

                SurvObj.TheSubs[2].TheStats[0].Value = value;
                OnPropertyChanged(nameof(SurvivorList));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern as LastName but on sub-node 3, whose second stat holds the gender letter
        /// that SurvPort writes.
        /// </summary>
        public string NickName
        {
            get
            {
                if (SurvObj != null)
                {
                    return SurvObj.TheSubs[3].TheStats[0].Value;
                }

                return null;
            }

            set
            {
                if (string.Equals(NickName, value, StringComparison.Ordinal))
                {
                    return;
                }

                SurvObj.TheSubs[3].TheStats[0].Value = value;
                OnPropertyChanged(nameof(SurvivorList));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Portrait identifier stored in stat 8 of the survivor; setting it also rewrites the
        /// gender-related fields derived from it.
        /// </summary>
        public string SurvPort
        {
            get
            {
                if (SurvObj != null)
                {
                    return SurvObj.TheStats[8].Value;
                }

                return null;
            }

            set
            {
                if (string.Equals(SurvPort, value, StringComparison.Ordinal))
                {
                    return;
                }

                SurvObj.TheStats[8].Value = value;

                // The sixth character of the portrait value selects the gender: 'M' writes "m",
                // "EPronoun::He" and "1" into the three linked fields, and any other character
                // writes "f", "EPronoun::She" and "0". A value shorter than six characters throws
                // here after stat 8 has already been written.
                if (value[5] == 'M')
                {
                    SurvObj.TheSubs[3].TheStats[1].Value = "m";
                    SurvObj.TheStats[19].Value = "EPronoun::He";
                    SurvObj.TheStats[15].Value = "1";
                }
                else
                {
                    SurvObj.TheSubs[3].TheStats[1].Value = "f";
                    SurvObj.TheStats[19].Value = "EPronoun::She";
                    SurvObj.TheStats[15].Value = "0";
                }

                // The portrait image binding depends on this value, so it is told to re-read.
                OnPropertyChanged(nameof(SurvImg));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand whose string parameter is passed to
        /// VoiceSound.
        /// </summary>
        public ICommand PlayVoice => new RelayCommand<string>(VoiceSound);

        /// <summary>
        /// The first three characters of the parameter, lowercased, name an embedded mp3 under
        /// Community_Editor.Resources.Audio; the mp3 is decoded to PCM and written as a WAV image
        /// into memory because SoundPlayer plays WAV data. An empty or null parameter plays
        /// nothing, and one shorter than three characters makes Substring throw.
        /// </summary>
        private void VoiceSound(string file)
        {
            if (!string.IsNullOrEmpty(file))
            {
                var assembly = Assembly.GetExecutingAssembly();
                using (var stream = assembly.GetManifestResourceStream("Community_Editor.Resources.Audio." + file.Substring(0, 3).ToLower() + ".mp3"))
                using (var memStream = new MemoryStream())
                using (var mp3File = new Mp3FileReader(stream))
                using (var reader = WaveFormatConversionStream.CreatePcmStream(mp3File))
                {
                    WaveFileWriter.WriteWavFileToStream(memStream, reader);
                    // The writer leaves the position at the end of the WAV data, so the stream is
                    // rewound before SoundPlayer reads it.
                    memStream.Seek(0, SeekOrigin.Begin);

                    var soundPlayer = new SoundPlayer(memStream);
                    soundPlayer.Load();
                    soundPlayer.Play();
                }
            }
        }

        /// <summary>
        /// Returns the live child collection of skill node 6, so edits through it change the save
        /// data directly.
        /// </summary>
        public ObservableCollection<CoreItem> SkillList
        {
            get
            {
                if (SurvObj != null)
                {
                    return SurvObj.TheSubs[6].TheSubs;
                }

                return null;
            }

            set
            {
                if (Equals(SkillList, value))
                {
                    return;
                }

                SurvObj.TheSubs[6].TheSubs = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The currently selected skill entry; changing it notifies the level, name and delete
        /// bindings so they follow the selection.
        /// </summary>
        public CoreItem SkillObj
        {
            get => _skillObj;
            set
            {
                if (Equals(_skillObj, value))
                {
                    return;
                }

                _skillObj = value;
                OnPropertyChanged(nameof(SkillLevel));
                OnPropertyChanged(nameof(SkillString));
                OnPropertyChanged(nameof(DeleteSkill));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The level is stored as text in stat 1 of the selected skill and parsed with
        /// Convert.ToInt32; with no selection it reads as 0.
        /// </summary>
        public int SkillLevel
        {
            get
            {
                if (SkillObj != null)
                {
                    return Convert.ToInt32(SkillObj.TheStats[1].Value);
                }

                return 0;
            }

            set
            {
                if (SkillLevel == value)
                {
                    return;
                }

                // Written back as a string because every save value is held as text, then
                // SkillList is notified so list rows show the new level.
                SkillObj.TheStats[1].Value = Convert.ToString(value);
                OnPropertyChanged(nameof(SkillList));
                OnPropertyChanged();
            }
        }

        public string SkillString
        {
            get
            {
                if (SkillObj == null)
                {
                    return "";
                }

                // Reading the name rewrites a lowercase "utilities" ID to "Utilities" in the save
                // data itself, so merely displaying the skill changes that stored value.
                if (SkillObj.TheStats[0].Value == "utilities")
                {
                    SkillObj.TheStats[0].Value = "Utilities";
                }

                return SkillObj.TheStats[0].Value;
            }

            // Replacing a skill ID also swaps the trait tied to it: the old skill's trait is
            // removed before the ID changes and the new skill's trait is added after.
            set
            {
                if (string.Equals(SkillString, value, StringComparison.Ordinal))
                {
                    return;
                }

                {
                    var fixedName = SkillObj.TheStats[0].Value;
                    // Each row of the Skills list holds the skill ID at position 0 and the key
                    // into SkillTrait at position 1; SkillTrait yields trait display text, which
                    // the Traits dictionary is then searched for to recover the trait ID. An ID
                    // missing from the Skills list makes First throw.
                    UILists.SkillTrait.TryGetValue(UILists.ArrayLists["Skills"].First(y => y[0] == fixedName)[1], out var oldTrait);

                    if (!string.IsNullOrEmpty(oldTrait))
                    {
                        DeleteTrait(UILists.ClassLists["Traits"].First(x => x.Value == oldTrait).Key);
                    }

                    // The new ID is written between the two lookups so the second lookup finds the
                    // row for the new skill, not the old one.
                    SkillObj.TheStats[0].Value = value;

                    UILists.SkillTrait.TryGetValue(
                        UILists.ArrayLists["Skills"].First(y => y[0] == SkillObj.TheStats[0].Value)[1],
                        out var newTrait);

                    if (!string.IsNullOrEmpty(newTrait))
                    {
                        TraitAdd(UILists.ClassLists["Traits"].First(x => x.Value == newTrait).Key);
                    }
                }

                OnPropertyChanged(nameof(SkillList));
                OnPropertyChanged();
            }
        }

        public ICommand DeleteSkill => new RelayCommand(SkillDelete);

        /// <summary>
        /// Deleting a skill first removes its linked trait, then removes the entry at the same
        /// position from both TheSubs and TheStats, which depends on the two lists staying
        /// parallel.
        /// </summary>
        private void SkillDelete()
        {
            if (SurvObj != null && SkillObj != null)
            {
                if (SurvObj.TheSubs[6].TheSubs.Count > 0)
                {
                    var skillGrant = SurvObj.TheSubs[6];
                    var fixedName = SkillObj.TheStats[0].Value;

                    UILists.SkillTrait.TryGetValue(UILists.ArrayLists["Skills"].First(y => y[0] == fixedName)[1], out var oldTrait);

                    if (!string.IsNullOrEmpty(oldTrait))
                    {
                        DeleteTrait(UILists.ClassLists["Traits"].First(x => x.Value == oldTrait).Key);
                    }

                    // The position is taken from the body list and reused for the header list; for
                    // example, the third skill's body at position 2 pairs with header 2.
                    var remInd = skillGrant.TheSubs.IndexOf(SkillObj);

                    skillGrant.TheSubs.RemoveAt(remInd);
                    skillGrant.TheStats.RemoveAt(remInd);
                }
            }
        }

        /// <summary>
        /// Bound to a skill row from the UI; the one-argument overload adds it at level 0.
        /// </summary>
        public ICommand AddSkill => new RelayCommand<string[]>(SkillAdd);

        private void SkillAdd(string[] adding)
        {
            SkillAdd(adding, "0");
        }

        /// <summary>
        /// Accepts either a full Skills row [ID, key] or a one-element array holding just a name,
        /// which is resolved to its row by a case-insensitive match and throws if none exists. A
        /// skill whose ID is already present is ignored, and exp defaults to "0".
        /// </summary>
        private void SkillAdd(string[] adding, string level, string exp = "0")
        {
            if (SurvObj != null)
            {
                if (adding != null)
                {
                    var skillGrant = SurvObj.TheSubs[6];
                    if (adding.Length == 1)
                    {
                        adding = UILists.ArrayLists["Skills"].First(x => x[0].ToLower() == adding[0].ToLower());
                    }

                    if (skillGrant.TheSubs.FirstOrDefault(x => x.TheStats[0].Value == adding[0]) == null)
                    {
                        // Adding a skill also adds the trait the skill grants, if the map names
                        // one.
                        UILists.SkillTrait.TryGetValue(adding[1], out var newTrait);

                        if (!string.IsNullOrEmpty(newTrait))
                        {
                            TraitAdd(UILists.ClassLists["Traits"].First(x => x.Value == newTrait).Key);
                        }

                        // Only the whole-number part of the experience text is kept, so "125.75"
                        // is stored as "125".
                        if (exp != null && exp.Contains('.'))
                        {
                            exp = exp.Split('.')[0];
                        }

                        // The header's Index is the count before it is added, so for three
                        // existing skills it becomes 3, and the body added next gets count minus
                        // one, the same 3.
                        skillGrant.TheStats.Add(new SaveObject()
                        {
                            Index = skillGrant.TheStats.Count,
                            PropertyName = "Skills", PropertyType = "StructProperty", TheType = "SurvivorSkillSave"
                        });
                        skillGrant.TheSubs.Add(new CoreItem()
                        {
                            Index = skillGrant.TheStats.Count - 1, PropertyName = "SurvivorSkillSave", SubStruct = "SurvivorSkillSave"
                        });
                        // The body's five stats are written in a fixed order: skill ID, level,
                        // experience, granting trait ID and a terminator entry that closes the
                        // struct.
                        skillGrant.TheSubs.Last().TheStats.Add(new SaveObject()
                        {
                            Index = 0,
                            PropertyName = "SkillResourceID",
                            PropertyType = "NameProperty",
                            Value = adding[0]
                        });
                        skillGrant.TheSubs.Last().TheStats.Add(new SaveObject()
                        {
                            Index = 1,
                            PropertyName = "CurrentLevel",
                            PropertyType = "IntProperty",
                            Value = level
                        });
                        skillGrant.TheSubs.Last().TheStats.Add(new SaveObject()
                        {
                            Index = 2,
                            PropertyName = "CurrentXP",
                            PropertyType = "FloatProperty",
                            Value = exp,
                            TheType = "0"
                        });
                        skillGrant.TheSubs.Last().TheStats.Add(new SaveObject()
                        {
                            Index = 3,
                            PropertyName = "GrantingTraitID",
                            PropertyType = "NameProperty",
                            Value = "Default"
                        });
                        skillGrant.TheSubs.Last().TheStats.Add(new SaveObject()
                        {
                            Index = 4,
                            PropertyName = "None",
                            PropertyType = "Terminator",
                            Value = "NONE!"
                        });

                        // Selecting the new entry lets the level and name editors show it at once.
                        SkillObj = skillGrant.TheSubs.Last();
                    }
                }
            }
        }

        /// <summary>
        /// Each read builds a new sorted copy of the trait catalogue, ordered by raw ID when
        /// TraitStrings is true and otherwise by display text from the Traits dictionary, so an ID
        /// missing from that dictionary throws while sorting.
        /// </summary>
        public ObservableCollection<CoreItem> TraitList
        {
            get
            {
                return new ObservableCollection<CoreItem>(
                    traitlist.OrderBy(x =>
                        TraitStrings ? x.TheStats[0].Value : UILists.ClassLists["Traits"][x.TheStats[0].Value]).ToList());
            }

            set
            {
                if (Equals(TraitList, value))
                {
                    return;
                }

                traitlist = value;
                OnPropertyChanged();
            }
        }

        public bool TraitStrings
        {
            get { return traitstrings; }
            set
            {
                if (traitstrings == value)
                {
                    return;
                }

                traitstrings = value;
                OnPropertyChanged(nameof(TraitList));
                OnPropertyChanged();
                // The view's source is replaced with a freshly sorted list because the sort key
                // changed; AllTraits is then notified so bound controls pick up the new view.
                TraitView.Source = TraitList;
                OnPropertyChanged(nameof(AllTraits));
            }
        }

        /// <summary>
        /// Counts traits over every survivor in the loaded data, not just the selected one, by
        /// summing the child count of node 7 in each; survivors with 3 and 5 traits give 8. It
        /// returns 0 while no data is loaded.
        /// </summary>
        public int TraitCount
        {
            get
            {
                var traitCount = 0;
                if (CommData != null)
                {
                    var survivors = CommData.TheSubs[3].TheSubs[1].TheSubs;
                    for (var i = 0; i < survivors.Count; i++)
                    {
                        traitCount += survivors[i].TheSubs[7].TheSubs.Count;
                    }
                }

                return traitCount;
            }
        }


        /// <summary>
        /// Filter handler for the trait views: an empty or whitespace filter accepts every item,
        /// otherwise the item is kept when its raw ID or its display text, depending on
        /// TraitStrings, contains the filter text ignoring case.
        /// </summary>
        private void ApplyFilter(object sender, FilterEventArgs e)
        {
            var item = (CoreItem)e.Item;

            if (string.IsNullOrWhiteSpace(Filter) || Filter.Length == 0)
            {
                e.Accepted = true;
            }
            else
            {
                if (TraitStrings)
                {
                    e.Accepted = item.TheStats[0].Value.ToLower().Contains(Filter.ToLower());
                }
                else
                {
                    if (UILists.ClassLists["Traits"].TryGetValue(item.TheStats[0].Value, out var text))
                    {
                        e.Accepted = text.ToLower().Contains(Filter.ToLower());
                    }
                    else
                    {
                        // When an ID has no display text, Accepted is left as the view supplied it
                        // and the ID is reported through Debug.Bug.
                        Debug.Bug("Filter Error with " + item.TheStats[0].Value);
                    }
                }
            }
        }

        /// <summary>
        /// Setting a new view source also notifies AllTraits, which exposes this source's view.
        /// </summary>
        internal CollectionViewSource TraitView
        {
            get { return _traitView; }
            set
            {
                if (Equals(_traitView, value))
                {
                    return;
                }

                _traitView = value;
                OnPropertyChanged(nameof(AllTraits));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting a new view source also notifies SurvTraits, which exposes this source's view.
        /// </summary>
        internal CollectionViewSource SurvView
        {
            get { return _survView; }
            set
            {
                if (Equals(_survView, value))
                {
                    return;
                }

                _survView = value;
                OnPropertyChanged(nameof(SurvTraits));
                OnPropertyChanged();
            }
        }

        public string Filter
        {
            get { return filter; }
            set
            {
                if (string.Equals(filter, value, StringComparison.Ordinal))
                {
                    return;
                }

                filter = value;
                OnPropertyChanged();
                // Refreshing the views after a change makes ApplyFilter run again for each item.
                OnFilterChanged();
            }
        }

        private void OnFilterChanged()
        {
            // The refresh runs only once SurvView has produced a view, and then both views are
            // refreshed together.
            if (SurvView.View != null)
            {
                TraitView.View.Refresh();
                SurvView.View.Refresh();
            }
        }

        public ICollectionView AllTraits
        {
            get
            {
                if (TraitView != null)
                {
                    return TraitView.View;
                }

                return null;
            }
        }

        public ICollectionView SurvTraits
        {
            get
            {
                if (SurvView != null)
                {
                    return SurvView.View;
                }

                return null;
            }
        }

        public ICommand TraitImport => new RelayCommand(ImportTrait);

        /// <summary>
        /// Reads a text file with one trait ID per line, the format ExportTrait writes, and adds
        /// each ID the survivor does not already have. A cancelled dialog leaves FileName empty and
        /// nothing is read.
        /// </summary>
        private void ImportTrait()
        {
            var ofd = new OpenFileDialog { InitialDirectory = Directory.GetCurrentDirectory() }; // set file properties
            ofd.ShowDialog(); // shows this on the form

            if (ofd.FileName != "")
            {
                var theTraits = File.ReadAllLines(ofd.FileName);

                if (ofd.FileName != "" && SurvObj != null && theTraits.Length != 0)
                {
                    var curInd = -1;
                    for (var i = 0; i < theTraits.Length; i++)
                    {
                        var traitRef = SurvObj.TheSubs[7];
                        if (traitRef.TheSubs.FirstOrDefault(y => y.TheStats[0].Value == theTraits[i]) == null)
                        {
                            // The first new trait gets one past the highest existing Index, or 0
                            // for an empty list, and each later one counts on from there; with
                            // indices 0 to 4 present, imports receive 5, 6 and onward.
                            curInd = curInd == -1
                                ? (traitRef.TheSubs.Count > 0 ? traitRef.TheSubs.Max(y => y.Index) + 1 : 0)
                                : curInd + 1;

                            traitRef.TheStats.Add(new SaveObject()
                            {
                                Index = curInd,
                                PropertyName = "Traits",
                                PropertyType = "StructProperty",
                                TheType = "SurvivorTraitSave"
                            });

                            // The body is a new CoreItem built from the catalogue entry with the
                            // same ID, and First throws for an ID missing from the catalogue.
                            traitRef.TheSubs.Add(
                                new CoreItem(TraitList.First(y => y.TheStats[0].Value == theTraits[i])));

                            traitRef.TheSubs.Last().Index = curInd;
                        }
                    }
                }

                // The trait total is notified once, after the whole file has been processed.
                OnPropertyChanged(nameof(TraitCount));
            }
        }

        public ICommand TraitExport => new RelayCommand(ExportTrait);

        /// <summary>
        /// Writes the selected survivor's trait IDs, one per line, to TraitExport.txt in the
        /// current working directory, replacing any earlier export.
        /// </summary>
        private void ExportTrait()
        {
            if (SurvObj != null)
            {
                var writeList = new List<string>();

                for (var i = 0; i < SurvObj.TheSubs[7].TheSubs.Count; i++)
                {
                    writeList.Add(SurvObj.TheSubs[7].TheSubs[i].TheStats[0].Value);
                }

                File.WriteAllLines("TraitExport.txt", writeList);
                MessageBox.Show("Traits Exported!");
            }
        }

        /// <summary>
        /// The button command adds every checked catalogue trait through the parameterless
        /// overload.
        /// </summary>
        public ICommand AddTraits => new RelayCommand(TraitAdd);

        /// <summary>
        /// Adds one trait by ID, as the skill methods do when a skill grants a trait; an ID already
        /// held is skipped, and the new header and body share the next free Index.
        /// </summary>
        private void TraitAdd(string traitName)
        {
            var curInd = SurvObj.TheSubs[7].TheSubs.Count > 0 ? SurvObj.TheSubs[7].TheSubs.Max(y => y.Index) + 1 : 0;

            if (SurvObj.TheSubs[7].TheSubs.FirstOrDefault(y => y.TheStats[0].Value == traitName) == null)
            {
                SurvObj.TheSubs[7].TheStats.Add(new SaveObject()
                {
                    Index = curInd,
                    PropertyName = "Traits",
                    PropertyType = "StructProperty",
                    TheType = "SurvivorTraitSave"
                });
                SurvObj.TheSubs[7].TheSubs.Add(new CoreItem(TraitList.First(x => x.TheStats[0].Value == traitName)));
                SurvObj.TheSubs[7].TheSubs.Last().Index = curInd;
            }

            OnPropertyChanged(nameof(TraitList));
            OnPropertyChanged(nameof(TraitCount));
        }

        private void TraitAdd()
        {
            // Selection is read from the catalogue items, which the sorted copies share, so the
            // checked state set in the UI is visible here.
            var addList = TraitList.Where(b => b.IsSelected).ToList();
            if (SurvObj != null)
            {
                if (addList.Count > 0)
                {
                    var curInd = SurvObj.TheSubs[7].TheSubs.Count > 0 ? SurvObj.TheSubs[7].TheSubs.Max(y => y.Index) + 1 : 0;

                    for (var i = 0; i < addList.Count; i++)
                    {
                        // Every checked item is unchecked, even one skipped as a duplicate, so the
                        // next add starts with a clear selection.
                        addList[i].IsSelected = false;
                        if (SurvObj.TheSubs[7].TheSubs.FirstOrDefault(y => y.TheStats[0].Value == addList[i].TheStats[0].Value) == null)
                        {
                            SurvObj.TheSubs[7].TheStats.Add(new SaveObject()
                            {
                                Index = curInd,
                                PropertyName = "Traits",
                                PropertyType = "StructProperty",
                                TheType = "SurvivorTraitSave"
                            });
                            SurvObj.TheSubs[7].TheSubs.Add(new CoreItem(addList[i]));
                            SurvObj.TheSubs[7].TheSubs.Last().Index = curInd;
                            // The index advances only when a trait is actually added, keeping new
                            // indices contiguous.
                            curInd++;
                        }
                    }
                }
            }

            OnPropertyChanged(nameof(TraitList));
            OnPropertyChanged(nameof(TraitCount));
        }

        /// <summary>
        /// The button command removes every checked trait through the parameterless overload.
        /// </summary>
        public ICommand RemoveTrait => new RelayCommand(DeleteTrait);

        // Choose to remove any trait present.
        private void DeleteTrait(string traitName)
        {
            // Removes one trait by ID; its header is found by matching Index rather than by
            // position, since trait headers and bodies are tied through Index, and an unknown ID
            // changes nothing.
            var trait = SurvObj.TheSubs[7].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == traitName);

            if (trait != null)
            {
                SurvObj.TheSubs[7].TheStats.Remove(SurvObj.TheSubs[7].TheStats.FirstOrDefault(y => y.Index == trait.Index));
                SurvObj.TheSubs[7].TheSubs.Remove(trait);

                OnPropertyChanged(nameof(TraitCount));
            }
        }

        // Should allow removing multiple traits at once from the selected list
        private void DeleteTrait()
        {
            // Removes every checked trait of the selected survivor; the checked items are copied
            // to a list first so the collection can be changed inside the loop.
            if (SurvObj != null)
            {
                var deleteList = SurvObj.TheSubs[7].TheSubs.Where(x => x.IsSelected).ToList();

                if (deleteList.Count > 0)
                {
                    if (SurvObj != null)
                    {
                        for (var i = 0; i < deleteList.Count; i++)
                        {
                            // The Index is read before the body is removed and is used to find the
                            // matching header.
                            var tInd = deleteList[i].Index;

                            SurvObj.TheSubs[7].TheStats.Remove(
                                SurvObj.TheSubs[7].TheStats.FirstOrDefault(y => y.Index == tInd));
                            SurvObj.TheSubs[7].TheSubs.Remove(deleteList[i]);
                        }
                    }
                }

                OnPropertyChanged(nameof(TraitCount));
            }
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand that runs ExSurvObj.
        /// </summary>
        public ICommand ExportSurv => new RelayCommand(ExSurvObj);
    }
}
