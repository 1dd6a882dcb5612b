/*
 * Window whose constructor just loads the layout defined in XAML.
 */
using System.Windows;

namespace Community_Editor
{
    public partial class BackupWindow : Window
    {
        public BackupWindow()
        {
            InitializeComponent();
        }
    }
}
