/*
 * Code-behind: the constructor only builds the window from its XAML.
 */
using System.Windows;

namespace Community_Editor
{
    public partial class ImportWindow : Window
    {
        public ImportWindow()
        {
            InitializeComponent();
        }
    }
}
