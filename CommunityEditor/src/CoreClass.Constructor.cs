using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using SaveParser;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Controls.Primitives;

namespace Community_Editor
{
	public partial class CoreClass : UpdateClass
	{
        /// <summary>
        /// Static, so every CoreClass instance shares one map.
        /// </summary>
        public static Dictionary<string, ObservableCollection<SaveObject>> ItemClassList { get; set; } = new Dictionary<string, ObservableCollection<SaveObject>>();

        /// <summary>
        /// Static defaults: only the public flag starts Visible. _ceVersion reads these flags when
        /// an instance is created.
        /// </summary>
        public static Visibility IsLocked { get; set; } = Visibility.Collapsed;
        public static Visibility IsInternal { get; set; } = Visibility.Collapsed;
        public static Visibility IsPrivate { get; set; } = Visibility.Collapsed;
        public static Visibility IsPublic { get; set; } = Visibility.Visible;

        public CoreClass()
		{
            // Only warns; the editor keeps loading when the game is found. ProcessName has no
            // ".exe", so the match is on the bare executable name.
            if (Process.GetProcesses().Where(x => x.ProcessName == "StateOfDecay2-Win64-Shipping").Count() > 0)
            MessageBox.Show("The game is currently open. This editor may not work while the game is running. It is recommended you close the game before continuing.");

            CETitle = CEVersion;

            // Reading LocalApplicationData and the version check share one try, so a failure in
            // either switches the window to broken mode instead of stopping construction.
            try
			{
				LocalAppEnv = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				CheckVersions();
			}
			catch
			{
				AdvMode = Visibility.Hidden;
                BrokenMode = Visibility.Visible;
                OnPropertyChanged("BrokenMode");
            }

            // The folder must exist before the listing below, since enumerating a missing
            // directory throws.
            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\Backups"))
			{
				Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + @"\Backups");
			}

			// Sorts on the last character of each name, then creation time, then reverses the
			// whole list. Folders "x1" and "y2" list as "y2", "x1". Among folders ending in the
			// same character, the newest comes first.
			Subdirs = new ObservableCollection<string>(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + @"\Backups").EnumerateDirectories().OrderBy(d => d.Name.Last()).ThenBy(d => d.CreationTime).Reverse().Select(d => d.Name).ToList());
		}

		#region Object class handling

		/// <summary>
		/// Blank survivor layout. Code below reaches TheSubs by list position, not by Index.
		/// Position 7 is Equipment (Index 37), 8 is Inventory, 9 is TimedBuffSaves and 10 is
		/// LastLegacyEnclaveName. Adding, removing or reordering any Add above shifts those
		/// positions.
		/// </summary>
		public class SurvivorTemplate : CoreItem
		{
			public SurvivorTemplate()
			{
				PropertyName = "SurvivorSave";
				SubStruct = "SurvivorSave";
				TheSubs.Add(new CoreItem { Index = 1, PropertyName = "FirstName", ArrayType = "TextProperty" });
				TheSubs.Add(new CoreItem { Index = 2, PropertyName = "LastName", ArrayType = "TextProperty" });
				TheSubs.Add(new CoreItem { Index = 3, PropertyName = "NickName", ArrayType = "TextProperty" });
				TheSubs.Add(new CoreItem { Index = 6, PropertyName = "FamilyRelationships", SubStruct = "FullRelationship", ArrayType = "StructProperty" });
				TheSubs.Add(new CoreItem { Index = 8, PropertyName = "outfit", SubStruct = "DaytonCharacterOutfit" });
				TheSubs.Add(new CoreItem { Index = 35, PropertyName = "Skills", SubStruct = "SurvivorSkillSave", ArrayType = "StructProperty" });
				TheSubs.Add(new CoreItem { Index = 36, PropertyName = "Traits", SubStruct = "SurvivorTraitSave", ArrayType = "StructProperty" });
				TheSubs.Add(new CoreItem { Index = 37, PropertyName = "Equipment", SubStruct = "EquipmentSave" });
				TheSubs.Add(new CoreItem { Index = 38, PropertyName = "Inventory", SubStruct = "InventorySave" });
				TheSubs.Add(new CoreItem { Index = 40, PropertyName = "TimedBuffSaves", SubStruct = "TimedCharacterBuffSaveCollection" });
				TheSubs.Add(new CoreItem { Index = 43, PropertyName = "LastLegacyEnclaveName", ArrayType = "TextProperty" });

				List<string> TheTypes = new List<string> { "BackpackItem", "MeleeItem", "CloseCombatItem", "RangedItem", "RucksackItem" };

				// Each equipment slot gets a stat and a sub with the same Index, and the sub's own
				// Index stat starts at -1.
				for (int i = 0; i < TheTypes.Count; i++)
				{
					TheSubs[7].TheStats.Add(new SaveObject { Index = i, PropertyName = TheTypes[i], PropertyType = "StructProperty", TheType = "ItemInstanceSave" });
					TheSubs[7].TheSubs.Add(new CoreItem { Index = i, PropertyName = TheTypes[i], SubStruct = "ItemInstanceSave" });
					TheSubs[7].TheSubs.Last().TheStats.Add(new SaveObject { Index = 0, PropertyName = "Index", PropertyType = "IntProperty", Value = "-1" });
					Terminate(TheSubs[7].TheSubs.Last().TheStats);
				}

				// Called after the loop, so every slot stat is added before Terminate.
				Terminate(TheSubs[7].TheStats);

				TheSubs[8].TheSubs.Add(new CoreItem { Index = 0, PropertyName = "Slots", SubStruct = "ItemInstanceSave", ArrayType = "StructProperty" });
				TheSubs[8].TheStats.Add(new SaveObject { Index = 0, PropertyName = "Slots", PropertyType = "ArrayProperty", TheType = "StructProperty" });
				Terminate(TheSubs[8].TheStats);

				TheSubs[9].TheSubs.Add(new CoreItem { Index = 0, PropertyName = "TimedBuffSaves", SubStruct = "TimedCharacterBuffSave", ArrayType = "StructProperty" });
				TheSubs[9].TheStats.Add(new SaveObject { Index = 0, PropertyName = "TimedBuffSaves", PropertyType = "ArrayProperty", TheType = "StructProperty" });
				Terminate(TheSubs[9].TheStats);

				TheSubs[10].TheStats.Add(new SaveObject { Index = 0, PropertyName = "LastLegacyEnclaveName", PropertyType = "TextProperty", TheType = "-5" });
			}
		}

		/// <summary>
		/// Builds an item entry named like a parsed one from theType, so "Ammo" gives an
		/// "AmmoItemInstances" element of struct "AmmoItemInstanceSave". For
		/// Ammo, Consumable and Miscellaneous, count is the StackCount. For RangedWeapon, count is
		/// the Index of AmmoItemInstance. For both weapon types, dura fills Durability and
		/// PreviousMaxDurability.
		/// </summary>
		public class ItemTemplate : CoreItem
		{
			public ItemTemplate(string theType, string classIndex, string count = "", string dura = "")
			{
				PropertyName = theType + "ItemInstances";
				PropertyType = "StructProperty";
				SubStruct = theType + "ItemInstanceSave";

				// Running Index for the next stat. ClassIndex takes it once the type branches have
				// run.
				int index = 0;

				if (theType == "Ammo" || theType == "Consumable" || theType == "Miscellaneous")
				{
					TheStats.Add(new SaveObject { Index = index, PropertyName = "StackInfo", PropertyType= "StructProperty", TheType = "ItemInstanceStackInfoSave" });
					TheSubs.Add(new CoreItem { Index = index, PropertyName = "StackInfo", SubStruct = "ItemInstanceStackInfoSave" });
					TheSubs[0].TheStats.Add(new SaveObject { Index = 0, PropertyName = "StackCount", PropertyType = "IntProperty", Value = count });
					Terminate(TheSubs[0].TheStats);
					index++;
				}

				// The type branches are exclusive, so TheSubs[0] here is the AmmoItemInstance sub
				// added just below.
				if (theType == "RangedWeapon")
				{
					TheStats.Add(new SaveObject { Index = index, PropertyName = "AmmoItemInstance", PropertyType = "StructProperty", TheType = "ItemInstanceSave" });
                    TheSubs.Add(new CoreItem { Index = index, PropertyName = "AmmoItemInstance", SubStruct = "ItemInstanceSave" });

					TheStats.Add(new SaveObject { Index = index + 1, PropertyName = "ModClassIndices", PropertyType = "ArrayProperty", TheType = "IntProperty" });
                    TheSubs.Add(new CoreItem { Index = index + 1, PropertyName = "ModClassIndices", ArrayType = "IntProperty" });

                    TheStats.Add(new SaveObject { Index = index + 2, PropertyName = "Durability", PropertyType = "IntProperty", Value = dura });
					TheStats.Add(new SaveObject { Index = index + 3, PropertyName = "PreviousMaxDurability", PropertyType = "IntProperty", Value = dura });
					TheStats.Add(new SaveObject { Index = index + 4, PropertyName = "FireModeIndex", PropertyType = "IntProperty", Value = "-1" });
					TheStats.Add(new SaveObject { Index = index + 5, PropertyName = "BlowsSincePreviousStateChange", PropertyType = "IntProperty", Value = "0" });

					TheSubs[0].TheStats.Add(new SaveObject { Index = 0, PropertyName = "Index", PropertyType = "IntProperty", Value = count });
					Terminate(TheSubs[0].TheStats);

					index += 6;
				}

				if (theType == "MeleeWeapon")
				{
					TheStats.Add(new SaveObject { Index = index, PropertyName = "Durability", PropertyType = "IntProperty", Value = dura });
					TheStats.Add(new SaveObject { Index = index + 1, PropertyName = "PreviousMaxDurability", PropertyType = "IntProperty", Value = dura });
					TheStats.Add(new SaveObject { Index = index + 2, PropertyName = "BlowsSincePreviousStateChange", PropertyType = "IntProperty", Value = "0" });

					index += 3;
				}

				TheStats.Add(new SaveObject { Index = index, PropertyName = "ClassIndex", PropertyType = "IntProperty", Value = classIndex });
				// Comes after ClassIndex, which is the last stat added.
				Terminate(TheStats);
			}
		}


		#endregion

		ObservableCollection<SaveParser.CoreItem> _theMods = new ObservableCollection<SaveParser.CoreItem>();
		ObservableCollection<Marker> _theCaches = new ObservableCollection<Marker>();
		ObservableCollection<SaveParser.CoreItem> _theSkill = new ObservableCollection<SaveParser.CoreItem>();
		ObservableCollection<Marker> _theEvents = new ObservableCollection<Marker>(), _neighborhoods = new ObservableCollection<Marker>();
		ObservableCollection<EnclaveClass> _theEnclaves = new ObservableCollection<EnclaveClass>();
		ObservableCollection<SaveParser.CoreItem> traitlist = new ObservableCollection<SaveParser.CoreItem>();

		bool modmove = true;

		List<SaveParser.CoreItem> PerkLister = new List<SaveParser.CoreItem>();
	
		Dictionary<string, int[]> TypeIndex = new Dictionary<string, int[]>();

		ObservableCollection<ItemClass> ItemClasses = new ObservableCollection<ItemClass>();

		Visibility BaseVisibility = Visibility.Hidden;
		Visibility ItemVisibility = Visibility.Hidden;

		int Level = 1;
		List<SaveParser.CoreItem> BoonList = new List<SaveParser.CoreItem>();
		string[] _facCondition = new string[] { "EFacilityState::Completed", "EFacilityState::Damaged", "EFacilityState::Building" };
		ObservableCollection<Marker> _plotCache = new ObservableCollection<Marker>();
		ObservableCollection<SaveParser.CoreItem> _enclaveBoons = new ObservableCollection<SaveParser.CoreItem>();
		ObservableCollection<SaveParser.CoreItem> _enclaveOutposts = new ObservableCollection<SaveParser.CoreItem>();
		ObservableCollection<SaveParser.CoreItem> _enclaveSkills = new ObservableCollection<SaveParser.CoreItem>();
		ObservableCollection<SaveParser.CoreItem> _enclaveSurvivors = new ObservableCollection<SaveParser.CoreItem>();
		int iconsize = 6;

		int mapsize = 800;

		ObservableCollection<SaveParser.CoreItem> _theRDs = new ObservableCollection<SaveParser.CoreItem>();
		ObservableCollection<Marker> _theSkillTrees = new ObservableCollection<Marker>();

		/// <summary>
		/// Built once per instance from the static flags, so later flag changes do not update it.
		/// With only IsLocked Visible, it reads "Version 4.2.0 Unlocked".
		/// </summary>
		string _ceVersion = "Version 4.2.0" + (IsLocked == Visibility.Visible ? " Unlocked" : "") + (IsInternal == Visibility.Visible ? " Internal" : "") +(IsPrivate == Visibility.Visible ? " PRIVATE MODE" : "");

		ObservableCollection<Visibility> MapBasicVisibility = new ObservableCollection<Visibility> { Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden };

		Visibility OutpostBoon = Visibility.Hidden, BoonVisibility = Visibility.Hidden, BaseInfo = Visibility.Hidden, CompletionButtonsVisibility = Visibility.Hidden, EditingVisibility = Visibility.Collapsed;

		string[] theFiles = new string[7];
		SaveParser.ReadFile[] ReadFiles = new ReadFile[7];

		Visibility ClearUI = Visibility.Hidden, BoonEditVisibility = Visibility.Hidden, ChangesVisibility = Visibility.Hidden;

		/// <summary>
		/// Ends with a label, so callers add the code after it.
		/// </summary>
		string _pirateMsg = "There was an error detecting your saves\nEnsure the game is installed on this PC\nand played recently to create and sync your saves\n\nError code: ";
	}
}
