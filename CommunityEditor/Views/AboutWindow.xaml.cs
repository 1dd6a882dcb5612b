/*
 * Code-behind whose constructor only loads the window's XAML content.
 */
using System.Windows;

namespace Community_Editor
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
