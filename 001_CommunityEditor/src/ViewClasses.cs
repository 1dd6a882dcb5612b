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

    public class EnclaveClass
    {
        public CoreItem Item { get; set; }
        public string ClassName { get; set; }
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
