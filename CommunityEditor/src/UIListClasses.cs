using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using SaveParser;
using Community_Editor;
using GalaSoft.MvvmLight.Command;

namespace Community_Editor
{
	/// <summary>
	/// Static lookup tables shared by the whole editor. Load fills every one of them from the data
	/// file shipped with the editor (Data/UILists.json), before any CoreClass is made.
	/// </summary>
	public class UILists
	{
		/// <summary>
		/// Plain fields, unlike the properties below. WPF bindings resolve only properties, so
		/// these must be read from code.
		/// </summary>
		public static string[] InsertClasses, InsertInstances;

		/// <summary>
		/// Fields as well, so bindings cannot reach them either.
		/// </summary>
		public static Dictionary<string, string[]> InfestMaps, AmmoCount;
		public static Dictionary<string, string> SkillTrait { get; set; }
		public static Dictionary<string, string> ClassChange { get; set; }
		public static string[] Standing { get; set; }

		public static string[] Philosophy { get; set; }
		public static string[] Leaders { get; set; }
		public static string[] Relations { get; set; }
		public static string[] Bases { get; set; }
		public static Dictionary<string, Dictionary<string, string[]>> HeartMaps { get; set; }
		public static Dictionary<string, BountyUnlock> BountyListings { get; set; }
		public static string[] Models { get; set; }
		public static string[] HatListings { get; set; }
		public static string[] BodyListings { get; set; }
		public static List<string[]> Voices { get; set; }
		public static Dictionary<string, List<string[]>> ArrayLists { get; set; }
		public static string[] BoonLists { get; set; }
		public static Dictionary<string, Dictionary<string, string>> ClassLists { get; set; }
		public static Dictionary<string, string> GunAmmo { get; set; }

		/// <summary>
		/// Sets each table above from the file's entry of the same name; a missing entry throws.
		/// </summary>
		public static void Load(string path)
		{
			var options = new JsonSerializerOptions { IncludeFields = true };
			using (JsonDocument file = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (FieldInfo f in typeof(UILists).GetFields(BindingFlags.Public | BindingFlags.Static))
					f.SetValue(null, file.RootElement.GetProperty(f.Name).Deserialize(f.FieldType, options));
				foreach (PropertyInfo p in typeof(UILists).GetProperties(BindingFlags.Public | BindingFlags.Static))
					p.SetValue(null, file.RootElement.GetProperty(p.Name).Deserialize(p.PropertyType, options));
			}
		}
	}


	public class BountyUnlock
	{
		public string[] TheList;
		public int Run;
	}
}
