using System.Windows;

namespace BrisaRioUtilities
{
    /// <summary>
    /// TorvaDor Pro Utilities: deletes or repairs the product's databases.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The utilities window opens on startup and connects to the server when it loads.
            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
