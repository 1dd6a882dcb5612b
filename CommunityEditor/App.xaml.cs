using System.Windows;

namespace Community_Editor
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The parser's reports ("That is not a readable save file", "Files Zipped!") are user messages.
            SaveParser.Debug.Report = message => MessageBox.Show(message);

            // The tables are filled before the CoreClass below: its constructor may already load a save.
            UILists.Load(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Data", "UILists.json"));

            // Save writes Backups and Saves.zip under the working folder, and the Backups window lists the program's folder: make them one.
            System.IO.Directory.SetCurrentDirectory(System.AppContext.BaseDirectory);
            var core = new CoreClass();
            MainWindow = new MainWindow { DataContext = core };
            MainWindow.Closing += core.OnWindowClosing;
            MainWindow.Show();
        }
    }
}
