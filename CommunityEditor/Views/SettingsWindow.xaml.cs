/*
 * Window over the user settings whose Save button persists Settings.Default and then closes it.
 */
using System.Windows;
using Community_Editor.Properties;

namespace Community_Editor
{
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.Save();
            Close();
        }
    }
}
