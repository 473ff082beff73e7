/*
 * Starts logging, then reads the installation type from HKEY_LOCAL_MACHINE to choose the first
 * window. A missing or empty value opens the installation type window, marked as the first launch.
 * Any other value opens the main window.
 */
using System.Windows;
using Microsoft.Win32;
using BrisaRio.Core.Helper;

namespace BrisaRio
{
    /// <summary>
    /// The start: logging, the installation type (written under HKLM by BrisaRioUAC), then the first window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            SerilogService.InitializeLogger();

            AppSettings.InstallationType = RegistryInfo.ReadRegistry(Registry.LocalMachine, @"SOFTWARE\SolriRa\TorvaDor", "InstallationType");
            if (string.IsNullOrEmpty(AppSettings.InstallationType))
            {
                InstallationTypeWindow installationTypeWindow = new InstallationTypeWindow();
                installationTypeWindow.IsFirstlaunch = true;
                // Assigned to MainWindow so that the one Show call below covers both branches.
                MainWindow = installationTypeWindow;
            }
            else
            {
                MainWindow = new MainWindow();
            }
            MainWindow.Show();
        }
    }
}
