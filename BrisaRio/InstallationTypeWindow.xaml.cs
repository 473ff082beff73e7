/*
 * Lets the user choose whether this machine runs as a server or a client, stores that choice in
 * the registry through an elevated helper process, and then restarts the application. The
 * constructor shows a shield image only when the process is not elevated, and Window_Loaded
 * preselects the radio button that matches the stored setting. btnContinue_Click passes the
 * selection to WriteRegistryUAC and, when the helper reports success, starts a new instance and
 * kills this one. Callers set IsFirstlaunch so that closing the window ends the process.
 */
using System;
using System.Diagnostics;
using System.Windows;
using BrisaRio.Core.Helper;
using BrisaRio.Resources;

namespace BrisaRio
{
    public partial class InstallationTypeWindow : Window
    {
        public bool IsFirstlaunch = false;
        public InstallationTypeWindow()
        {

            InitializeComponent();

            // When the process is already elevated, the helper launch raises no consent prompt, so
            // the shield image is hidden; otherwise it is filled from the system stock shield
            // icon.
            if (Common.IsRunAsAdmin())
                ImgUAC.Visibility = Visibility.Collapsed;
            else
            {
                var res1 = new StockIcon();
                res1.Identifier = StockIconIdentifier.SIID_SHIELD;
                ImgUAC.Source = res1.Bitmap;
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the exact strings "Server" and "Client" preselect a button; any other value,
            // including null, leaves both unchecked, so Continue shows the selection warning.
            if (AppSettings.InstallationType == "Server")
                rdoInstallationTypeServer.IsChecked = true;
            else if (AppSettings.InstallationType == "Client")
                rdoInstallationTypeClient.IsChecked = true;
        }

        /// <summary>
        /// Writes one registry value by starting the helper executable from the current directory.
        /// Each argument (the command, subkey, name and value) is encrypted on its own and joined
        /// with spaces. The UI thread is blocked until the helper exits, and the method returns
        /// true only for exit code 0; if launching fails, for example when the prompt is declined,
        /// the exception is logged and shown, and the method returns false.
        /// </summary>
        private bool WriteRegistryUAC(string subKey, string keyName, string value)
        {
            try
            {
                Process proc = new Process();
                ProcessStartInfo start = new ProcessStartInfo();
                // The "runas" verb only takes effect through the shell, so UseShellExecute has to
                // be true for the elevation request to happen.
                start.UseShellExecute = true;
                start.WorkingDirectory = Environment.CurrentDirectory;
                start.FileName = "BrisaRioUAC.exe";
                start.Arguments = EncryptDecrypt.Encrypt("WriteRegistry") + " " + EncryptDecrypt.Encrypt(subKey) + " " + EncryptDecrypt.Encrypt(keyName) + " " + EncryptDecrypt.Encrypt(value);
                start.Verb = "runas";
                proc.StartInfo = start;
                proc.Start();
                proc.WaitForExit();
                return proc.ExitCode == 0;
            }
            catch (Exception ex)
            {
                SerilogService.Error("An error occurred", ex);
                MessageBox.Show("Unable to process." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (rdoInstallationTypeServer.IsChecked == true)
                {
                    if (WriteRegistryUAC(@"SOFTWARE\SolriRa\TorvaDor", "InstallationType", "Server"))
                    {
                        // The new instance starts before this process is killed, so it reads the
                        // installation type just written; when the write fails, nothing is started
                        // and the window stays open.
                        Process.Start("BrisaRio.exe");
                        Process.GetCurrentProcess().Kill();
                    }
                }
                else if (rdoInstallationTypeClient.IsChecked == true)
                {
                    if (WriteRegistryUAC(@"SOFTWARE\SolriRa\TorvaDor", "InstallationType", "Client"))
                    {
                        Process.Start("BrisaRio.exe");
                        Process.GetCurrentProcess().Kill();
                    }
                }
                else
                    MessageBox.Show("Please select Installation Type", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Save Registry Settings." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With IsFirstlaunch set, closing by any route, including Cancel, terminates the whole
            // process instead of returning to the code that opened the window.
            if (IsFirstlaunch)
                Process.GetCurrentProcess().Kill();
        }
    }
}
