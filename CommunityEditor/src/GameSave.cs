/*
 * Holds a parsed save tree and reaches its map data by walking fixed child positions under one
 * named entry.
 */
using System.Linq;

using SaveParser;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Community_Editor
{
	public class GameSave
	{
		public CoreItem SaveFile;
		/// <summary>
		/// Finds the first MapSaveCollection entry, takes its first child, then that child's last
		/// sub-item; throws if any step is missing.
		/// </summary>
		public CoreItem MapData => SaveFile.TheSubs.FirstOrDefault(x => x.PropertyName == "MapSaveCollection").TheSubs[0].TheSubs.Last();
	}
}
