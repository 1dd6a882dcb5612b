/*
 * Binds the selected survivor's portrait, skills and traits to the editor by reading and writing
 * fixed positions in the loaded save tree. Skills sit under SurvObj.TheSubs[5] and traits under
 * SurvObj.TheSubs[6]; each entry is a header SaveObject in TheStats plus a CoreItem in TheSubs,
 * and the two are linked by Index. Adding, renaming or deleting a skill also adds or removes the
 * trait that skill grants, found through UILists.SkillTrait. The trait catalogue is sorted by raw
 * ID or display name according to TraitStrings, and the views are narrowed by Filter.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using SaveParser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Clipboard = System.Windows.Clipboard;
using Debug = SaveParser.Debug;

namespace Community_Editor
{
	public partial class CoreClass : UpdateClass
	{
		#region Survivor

		/// <summary>
		/// The sixth character of the portrait value picks the gender fields: 'M' writes "m",
		/// EPronoun::He and "1", and anything else writes "f", EPronoun::She and "0". SurvImg is
		/// raised as well because the image follows this value.
		/// </summary>
		public string SurvPort
		{
			get { return SurvObj.TheStats[7].Value; }
			set
			{
				if (String.Equals(SurvPort, value, StringComparison.Ordinal)) return;
				SurvObj.TheStats[7].Value = value;
				// Stat 7 is written before this index is read, so a value shorter than six
				// characters throws after the portrait has already changed.
				if (value[5] == 'M')
				{
					SurvObj.TheSubs[2].TheStats[1].Value = "m";
					SurvObj.TheStats[17].Value = "EPronoun::He";
					SurvObj.TheStats[13].Value = "1";
				}
				else
				{
					SurvObj.TheSubs[2].TheStats[1].Value = "f";
					SurvObj.TheStats[17].Value = "EPronoun::She";
					SurvObj.TheStats[13].Value = "0";
				}
				OnPropertyChanged("SurvImg");
				OnPropertyChanged("SurvPort");
			}
		}

		public ICommand PlayVoice => new RelayCommand<string>(VoiceSound);

		/// <summary>
		/// The first three characters, lower-cased, name the clip: "Abcdef" plays
		/// Resources\Audio\abc.mp3. A name shorter than three characters throws from Substring.
		/// Each call creates its own MediaPlayer.
		/// </summary>
		private void VoiceSound(string file)
		{
			if (!string.IsNullOrEmpty(file))
			{
				string soundPath = "Resources\\Audio\\" + file.Substring(0, 3).ToLower() + ".mp3";
				MediaPlayer newSounds = new MediaPlayer();
				newSounds.Open(new Uri(soundPath, UriKind.Relative));
				newSounds.Play();
			}
		}

		#region Skills

		/// <summary>
		/// The setter swaps only the CoreItem list and leaves the header stats in
		/// TheSubs[5].TheStats untouched.
		/// </summary>
		public ObservableCollection<CoreItem> SkillList
		{
			get { return SurvObj.TheSubs[5].TheSubs; }
			set
			{
				if (Equals(SkillList, value)) return;
				SurvObj.TheSubs[5].TheSubs = value;

				OnPropertyChanged("SkillList");
			}
		}

		/// <summary>
		/// The selected skill. The dependent level and name properties are raised so bound editors
		/// reread them from the new selection.
		/// </summary>
		public CoreItem SkillObj
		{
			get { return _skillObj; }
			set
			{
				if (Equals(_skillObj, value)) return;
				_skillObj = value;
				OnPropertyChanged("SkillLevel");
				OnPropertyChanged("SkillString");
				OnPropertyChanged("DeleteSkill");
				OnPropertyChanged("SkillObj");
			}
		}

		public int SkillLevel
		{
			// The level is stored as text in stat 1. Text that is not numeric throws
			// FormatException.
			get { return Convert.ToInt32(SkillObj.TheStats[1].Value); }
			set
			{
				if (SkillLevel == value) return;
				SkillObj.TheStats[1].Value = Convert.ToString(value);

				OnPropertyChanged("SkillList");
				OnPropertyChanged("SkillLevel");
			}
		}

		public string SkillString
		{
			get
			{
				// This getter rewrites "Utilities" to "utilities" inside the save data before it
				// returns the value.
				if (SkillObj.TheStats[0].Value == "Utilities")
					SkillObj.TheStats[0].Value = "utilities";
				return SkillObj.TheStats[0].Value;
			}
			set
			{
				if (String.Equals(SkillString, value, StringComparison.Ordinal)) return;

				// Order matters: the old skill's trait is removed, then the ID is replaced, then
				// the new skill's trait is added. Column 0 of a Skills row is the ID, and column 1
				// is the key into SkillTrait. First throws if the ID has no row.
				string oldTrait;
				// The ID is captured before the change so the lambda matches the old skill.
				string FixedName = SkillObj.TheStats[0].Value;

				UILists.SkillTrait.TryGetValue(UILists.ArrayLists["Skills"].First(y => y[0] == FixedName)[1], out oldTrait);
				if (!string.IsNullOrEmpty(oldTrait))
					DeleteTrait(UILists.ClassLists["Traits"].First(x => x.Value == oldTrait).Key);

				SkillObj.TheStats[0].Value = value;

				string newTrait;
				UILists.SkillTrait.TryGetValue(UILists.ArrayLists["Skills"].First(y => y[0] == SkillObj.TheStats[0].Value)[1], out newTrait);
				if (!string.IsNullOrEmpty(newTrait))
					TraitAdd(UILists.ClassLists["Traits"].First(x => x.Value == newTrait).Key);

				OnPropertyChanged("SkillList");
				OnPropertyChanged("SkillString");
			}
		}

		public ICommand DeleteSkill => new RelayCommand(SkillDelete);

		private void SkillDelete()
		{
			if (SurvObj != null && SkillObj != null)
			{
				if (SurvObj.TheSubs[5].TheSubs.Count > 0)
				{
					string oldTrait;
					string FixedName = SkillObj.TheStats[0].Value;

					UILists.SkillTrait.TryGetValue(UILists.ArrayLists["Skills"].First(y => y[0] == FixedName)[1], out oldTrait);
					if (!string.IsNullOrEmpty(oldTrait))
						DeleteTrait(UILists.ClassLists["Traits"].First(x => x.Value == oldTrait).Key);

					// One position is removed from both lists, so TheSubs and TheStats must stay
					// parallel. A SkillObj missing from the list gives -1, and RemoveAt throws.
					var skillIndex = SurvObj.TheSubs[5].TheSubs.IndexOf(SkillObj);
					SurvObj.TheSubs[5].TheSubs.RemoveAt(skillIndex);
					SurvObj.TheSubs[5].TheStats.RemoveAt(skillIndex);
				}
			}
		}

		public ICommand AddSkill => new RelayCommand<string[]>(SkillAdd);

		/// <summary>
		/// The command form starts a new skill at level 0 with 0 XP.
		/// </summary>
		private void SkillAdd(string[] adding) { SkillAdd(adding, "0", "0"); }

		/// <summary>
		/// A one-element array holds only an ID, which is expanded to its full Skills row by a
		/// case-insensitive match. A skill whose ID is already present (matched case-sensitively)
		/// is skipped. Otherwise the skill's granted trait is added, a header and a five-stat
		/// CoreItem are appended, and the new entry becomes the selection.
		/// </summary>
		private void SkillAdd(string[] adding, string level, string exp = "0")
		{
			if (SurvObj != null)
			{
				if (adding != null)
				{
					if (adding.Length == 1)
					{
						adding = UILists.ArrayLists["Skills"].First(x => x[0].ToLower() == adding[0].ToLower());
					}
					var alreadyIn = SurvObj.TheSubs[5].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == adding[0]);
					if (alreadyIn == null)
					{
						string newTrait;
						UILists.SkillTrait.TryGetValue(adding[1], out newTrait);
						if (!string.IsNullOrEmpty(newTrait))
							TraitAdd(UILists.ClassLists["Traits"].First(x => x.Value == newTrait).Key);

						// XP is cut at the decimal point, so "125.75" is stored as "125".
						if (exp != null && exp.Contains('.'))
						{
							exp = exp.Split(new char[] { '.' })[0];
						}
						// The header takes the count before it is added, and the CoreItem below
						// takes count - 1 after the add. Both therefore carry the same Index.
						SurvObj.TheSubs[5].TheStats.Add(new SaveObject
						{
							Index = SurvObj.TheSubs[5].TheStats.Count,
							PropertyName = "Skills",
							PropertyType = "StructProperty",
							TheType = "SurvivorSkillSave"
						});
						SurvObj.TheSubs[5].TheSubs.Add(new CoreItem
						{
							Index = SurvObj.TheSubs[5].TheStats.Count - 1,
							PropertyName = "SurvivorSkillSave",
							SubStruct = "SurvivorSkillSave"
						});
						SurvObj.TheSubs[5].TheSubs.Last().TheStats.Add(new SaveObject
						{
							Index = 0,
							PropertyName = "SkillResourceID",
							PropertyType = "NameProperty",
							Value = adding[0]
						});
						SurvObj.TheSubs[5].TheSubs.Last().TheStats.Add(new SaveObject
						{
							Index = 1,
							PropertyName = "CurrentLevel",
							PropertyType = "IntProperty",
							Value = level
						});
						SurvObj.TheSubs[5].TheSubs.Last().TheStats.Add(new SaveObject
						{
							Index = 2,
							PropertyName = "CurrentXP",
							PropertyType = "FloatProperty",
							Value = exp,
							TheType = "0"
						});
						SurvObj.TheSubs[5].TheSubs.Last().TheStats.Add(new SaveObject
						{
							Index = 3,
							PropertyName = "GrantingTraitID",
							PropertyType = "NameProperty",
							Value = "Default"
						});
						// The Terminator stat is the last entry of every new skill struct.
						SurvObj.TheSubs[5].TheSubs.Last().TheStats.Add(new SaveObject
						{
							Index = 4,
							PropertyName = "None",
							PropertyType = "Terminator",
							Value = "NONE!"
						});
						SkillObj = (SurvObj.TheSubs[5].TheSubs.Last());
					}
				}
			}
		}
		#endregion Skills

		#region Traits

		public ObservableCollection<CoreItem> TraitList
		{
			// Each read builds a new sorted collection that holds the same CoreItem objects. It
			// sorts by ID when TraitStrings is set and otherwise by display name, which throws if
			// an ID has no entry in ClassLists["Traits"].
			get { return new ObservableCollection<CoreItem>(traitlist.OrderBy(x => TraitStrings ? x.TheStats[0].Value : UILists.ClassLists["Traits"][x.TheStats[0].Value]).ToList()); }
			set
			{
				if (Equals(traitlist, value)) return;
				traitlist = value;

				OnPropertyChanged("Return");
				OnPropertyChanged("AddSkill");
				OnPropertyChanged("TraitImport");
				OnPropertyChanged("AddTraits");
				OnPropertyChanged("ImportSurv");
				OnPropertyChanged("ProfileCommand");
				OnPropertyChanged("CheckEpiAccounts");
				OnPropertyChanged("CheckSteAccounts");
				OnPropertyChanged("CheckWinAccounts");
				OnPropertyChanged("SwitchStore");
				OnPropertyChanged("MenuSave");
				OnPropertyChanged("LoadSave");

				OnPropertyChanged("TraitList");
			}
		}

		/// <summary>
		/// Toggling this property re-sorts the catalogue. TraitView.Source is reassigned and
		/// AllTraits is raised so the bound list picks up the new order.
		/// </summary>
		public bool TraitStrings
		{
			get => traitstrings;
			set
			{
				if (traitstrings == value) return;
				traitstrings = value;

				OnPropertyChanged("TraitList");
				OnPropertyChanged("Return");
				OnPropertyChanged("AddSkill");
				OnPropertyChanged("TraitImport");
				OnPropertyChanged("AddTraits");
				OnPropertyChanged("ImportSurv");
				OnPropertyChanged("ProfileCommand");
				OnPropertyChanged("CheckEpiAccounts");
				OnPropertyChanged("CheckSteAccounts");
				OnPropertyChanged("CheckWinAccounts");
				OnPropertyChanged("SwitchStore");
				OnPropertyChanged("MenuSave");
				OnPropertyChanged("LoadSave");

				OnPropertyChanged("TraitStrings");

				TraitView.Source = TraitList;
				OnPropertyChanged("AllTraits");
			}
		}

		/// <summary>
		/// Counts traits across every survivor under CommData.TheSubs[1].TheSubs[1], not only the
		/// selected one. Survivors with 2, 0 and 5 traits give 7.
		/// </summary>
		public int TraitCount
		{
			get
			{
				var traitcnt = 0;
				var survivors = CommData.TheSubs[1].TheSubs[1].TheSubs;
				for (int i = 0; i < survivors.Count; i++)
				{
					traitcnt += survivors[i].TheSubs[6].TheSubs.Count;
				}
				return traitcnt;
			}
		}

		/// <summary>
		/// A blank filter accepts everything. In ID mode the filter is a case-insensitive substring
		/// test on the ID; otherwise the test runs on the display name. An ID with no name is
		/// logged and Accepted is left unset.
		/// </summary>
		private void ApplyFilter(object sender, FilterEventArgs e)
		{
			var item = (CoreItem)e.Item;

			if (string.IsNullOrWhiteSpace(Filter) || Filter.Length == 0)
			{
				e.Accepted = true;
				return;
			}

			if (TraitStrings)
			{
				e.Accepted = item.TheStats[0].Value.ToLower().Contains(Filter.ToLower());
				return;
			}

			string text;
			if (UILists.ClassLists["Traits"].TryGetValue(item.TheStats[0].Value, out text))
			{
				e.Accepted = text.ToLower().Contains(Filter.ToLower());
				return;
			}

			Debug.Bug($@"Filter Error with {item.TheStats[0].Value}");
		}

		internal CollectionViewSource TraitView
		{
			get => _traitView;
			set
			{
				if (Equals(_traitView, value)) return;
				_traitView = value;

				OnPropertyChanged("AllTraits");
				OnPropertyChanged("ProfileCommand");
				OnPropertyChanged("CheckEpiAccounts");
				OnPropertyChanged("CheckSteAccounts");
				OnPropertyChanged("CheckWinAccounts");
				OnPropertyChanged("SwitchStore");
				OnPropertyChanged("LoadSave");

				OnPropertyChanged("TraitView");
			}
		}

		internal CollectionViewSource SurvView
		{
			get => _survView;
			set
			{
				if (Equals(_survView, value)) return;
				_survView = value;

				OnPropertyChanged("SurvTraits");
				OnPropertyChanged("ProfileCommand");
				OnPropertyChanged("CheckEpiAccounts");
				OnPropertyChanged("CheckSteAccounts");
				OnPropertyChanged("CheckWinAccounts");
				OnPropertyChanged("SwitchStore");
				OnPropertyChanged("LoadSave");

				OnPropertyChanged("SurvView");
			}
		}

		public string Filter
		{
			get => filter;
			set
			{
				if (String.Equals(filter, value, StringComparison.Ordinal)) return;
				filter = value;

				OnPropertyChanged("ProfileCommand");
				OnPropertyChanged("CheckEpiAccounts");
				OnPropertyChanged("CheckSteAccounts");
				OnPropertyChanged("CheckWinAccounts");
				OnPropertyChanged("SwitchStore");
				OnPropertyChanged("LoadSave");

				OnPropertyChanged("Filter");

				OnFilterChanged();
			}
		}

		/// <summary>
		/// TraitView is refreshed unconditionally, while SurvView's view may be null and is only
		/// refreshed when present.
		/// </summary>
		private void OnFilterChanged()
		{
			TraitView.View.Refresh();
			SurvView.View?.Refresh();
		}

		public ICollectionView AllTraits => TraitView.View;

		public ICollectionView SurvTraits => SurvView.View;

		public ICommand TraitImport => new RelayCommand(ImportTrait);
		/// <summary>
		/// Reads one trait ID per line and skips IDs the survivor already has, including repeats
		/// within the file. New indices continue from the highest existing index: existing indices
		/// 0, 1 and 4 give 5, then 6. Every ID must exist in TraitList or First throws.
		/// </summary>
		private void ImportTrait()
		{
			var ofd = new OpenFileDialog
			{
				InitialDirectory = System.IO.Directory.GetCurrentDirectory()
			};
			// Cancelling the dialog leaves FileName empty, which ends the import.
			ofd.ShowDialog();

			if (ofd.FileName != "")
			{
				var theTraits = File.ReadAllLines(ofd.FileName);
				if (ofd.FileName != "" &&
					SurvObj != null &&
					theTraits.Length != 0)
				{
					var curInd = -1;
					for (int i = 0; i < theTraits.Length; i++)
					{
						if (SurvObj.TheSubs[6].TheSubs.FirstOrDefault(y => y.TheStats[0].Value == theTraits[i]) == null)
						{
							curInd = curInd == -1 ? (SurvObj.TheSubs[6].TheSubs.Count > 0 ? SurvObj.TheSubs[6].TheSubs.Max(y => y.Index) + 1 : 0) : curInd + 1;
							SurvObj.TheSubs[6].TheStats.Add(new SaveObject
							{
								Index = curInd,
								PropertyName = "Traits",
								PropertyType = "StructProperty",
								TheType = "SurvivorTraitSave"
							});
							SurvObj.TheSubs[6].TheSubs.Add(new CoreItem(TraitList.First(y => y.TheStats[0].Value == theTraits[i])));
							SurvObj.TheSubs[6].TheSubs.Last().Index = curInd;
						}
					}
				}
				OnPropertyChanged("TraitCount");
			}
		}

		public ICommand TraitExport => new RelayCommand(ExportTrait);
		/// <summary>
		/// Writes the survivor's trait IDs, one per line, to TraitExport.txt in the working
		/// directory, replacing any earlier file. This is the format ImportTrait reads.
		/// </summary>
		private void ExportTrait()
		{
			if (SurvObj != null)
			{
				var myLines = new List<string>();
				for (int i = 0; i < SurvObj.TheSubs[6].TheSubs.Count; i++)
				{
					myLines.Add(SurvObj.TheSubs[6].TheSubs[i].TheStats[0].Value);
				}
				File.WriteAllLines("TraitExport.txt", myLines);
				MessageBox.Show(@"Traits Exported!");
			}
		}

		/// <summary>
		/// RelayCommand takes an Action, so this binds the parameterless overload that adds the
		/// selected traits.
		/// </summary>
		public ICommand AddTraits => new RelayCommand(TraitAdd);

		/// <summary>
		/// Used by the skill code to add a granted trait. It adds without checking whether the
		/// survivor already has that trait, and it needs SurvObj set.
		/// </summary>
		private void TraitAdd(string traitName)
		{
			var newInd = SurvObj.TheSubs[6].TheSubs.Count > 0 ?
				SurvObj.TheSubs[6].TheSubs.Max(y => y.Index) + 1 : 0;
			SurvObj.TheSubs[6].TheStats.Add(new SaveObject
			{
				Index = newInd,
				PropertyName = "Traits",
				PropertyType = "StructProperty",
				TheType = "SurvivorTraitSave"
			});
			SurvObj.TheSubs[6].TheSubs.Add(new CoreItem(TraitList.First(x => x.TheStats[0].Value == traitName)));

			SurvObj.TheSubs[6].TheSubs.Last().Index = newInd;

			OnPropertyChanged("TraitList");
			OnPropertyChanged("TraitCount");
		}

		/// <summary>
		/// Adds every selected catalogue trait the survivor lacks, starting at the highest index
		/// plus one. The selection is cleared on all chosen items, including the skipped ones.
		/// </summary>
		private void TraitAdd()
		{
			var addList = TraitList.Where(b => b.IsSelected).ToList();
			if (SurvObj != null && addList.Count > 0)
			{
				var nextIndex = SurvObj.TheSubs[6].TheSubs.Count > 0 ?
					SurvObj.TheSubs[6].TheSubs.Max(y => y.Index) + 1 : 0;
				for (int i = 0; i < addList.Count; i++)
				{
					addList[i].IsSelected = false;
					if (SurvObj.TheSubs[6].TheSubs.FirstOrDefault(y => y.TheStats[0].Value == addList[i].TheStats[0].Value) == null)
					{
						SurvObj.TheSubs[6].TheStats.Add(new SaveObject
						{
							Index = nextIndex,
							PropertyName = "Traits",
							PropertyType = "StructProperty",
							TheType = "SurvivorTraitSave"
						});
						SurvObj.TheSubs[6].TheSubs.Add(new CoreItem(addList[i]));
						SurvObj.TheSubs[6].TheSubs.Last().Index = nextIndex;
						nextIndex += 1;
					}
				}
			}

			OnPropertyChanged("TraitList");
			OnPropertyChanged("TraitCount");
		}

		/// <summary>
		/// Binds the parameterless overload, which removes the survivor's selected traits.
		/// </summary>
		public ICommand RemoveTrait => new RelayCommand(DeleteTrait);

		private void DeleteTrait(string traitName)
		{
			// The header is found by Index rather than by position because trait indices can have
			// gaps after deletions.
			var trait = SurvObj.TheSubs[6].TheSubs.FirstOrDefault(x => x.TheStats[0].Value == traitName);
			if (trait != null)
			{
				SurvObj.TheSubs[6].TheStats.Remove(SurvObj.TheSubs[6].TheStats.FirstOrDefault(y => y.Index == trait.Index));
				SurvObj.TheSubs[6].TheSubs.Remove(trait);
				OnPropertyChanged("TraitCount");
			}
		}

		private void DeleteTrait()
		{
			var delList = SurvObj == null ? new List<CoreItem>() : SurvObj.TheSubs[6].TheSubs.Where(x => x.IsSelected).ToList();
			if (delList.Count > 0 && SurvObj != null)
			{
				for (int i = 0; i < delList.Count; i++)
				{
					var tInd = delList[i].Index;
					SurvObj.TheSubs[6].TheStats.Remove(SurvObj.TheSubs[6].TheStats.FirstOrDefault(y => y.Index == tInd));
					SurvObj.TheSubs[6].TheSubs.Remove(delList[i]);
				}
			}
			OnPropertyChanged("TraitCount");
		}

		#endregion Traits
		#endregion Survivor

		#region Camper
		public ICommand ExportSurv => new RelayCommand(ExSurvObj);
		#endregion Camper

	}
}
