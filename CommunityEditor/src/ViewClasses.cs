using System.Collections.ObjectModel;
using SaveParser;

namespace Community_Editor
{
    /// <summary>
    /// A node of the inventory tree: a group label with its Items, or one item of the save.
    /// </summary>
    public class ItemClass : UpdateClass
    {
        string className;
        public CoreItem Item { get; set; }
        public string ItemType { get; set; }
        public string ClassName { get => className; set { className = value; OnPropertyChanged(nameof(ClassName)); } }
        public ObservableCollection<ItemClass> Items { get; set; } = new ObservableCollection<ItemClass>();
    }

    /// <summary>
    /// An enclave of the list. Its name is the first text of its entry, where InitEnclaves finds
    /// the community's own name.
    /// </summary>
    public class EnclaveClass
    {
        public CoreItem Item { get; set; }
        public string ClassName { get => Item.TheSubs[0].TheStats[0].Value; set => Item.TheSubs[0].TheStats[0].Value = value; }
    }

    /// <summary>
    /// A dot on the map.
    /// </summary>
    public class Marker : UpdateClass
    {
        string theFill;
        public int Index { get; set; }
        public string TheFill { get => theFill; set { theFill = value; OnPropertyChanged(nameof(TheFill)); } }
    }

    public class CircleVM : Marker
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double EllipseHeight { get; set; }
        public double EllipseWidth { get; set; }
        public string TheStroke { get; set; }
    }
}
