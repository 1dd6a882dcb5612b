using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SaveParser;

namespace Community_Editor
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        // TreeView.SelectedItem is read-only, so the selections reach the view model here.
        private void Section_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((CoreClass)DataContext).SelectedSection = e.NewValue as CoreItem;
        }

        private void Inventory_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((CoreClass)DataContext).SelectedInvItem = e.NewValue as ItemClass;
        }
    }

    /// <summary>
    /// A trait's text: its id when TraitStrings is set or the id has no display text, else the display text.
    /// </summary>
    public class TraitNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string id = values[0] as string;
            return values[1] is false && id != null && UILists.ClassLists["Traits"].TryGetValue(id, out string text) ? text : id;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
