/*
 * Confirmation dialog shown from the main window's Closing handler, offering backup and exit,
 * exit, or cancel. Each button sets DialogResult, which closes the modal dialog and returns
 * control to the caller. The caller reads IsBackupExit when the result is true. On load, the
 * backup option is hidden for Client installations whose connection type is either of two remote
 * types.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrisaRio.Core.Helper;

namespace BrisaRio
{
    /// <summary>
    /// Interaction logic for SoftwareCloseWindow.xaml
    /// </summary>
    public partial class SoftwareCloseWindow : Window
    {
        /// <summary>
        /// Flag to set Backup and Exit
        /// </summary>
        public bool IsBackupExit;

        public SoftwareCloseWindow()
        {
            InitializeComponent();
        }

        #region "Events"

        #region "Window"

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The string comparisons are exact and case-sensitive. For example, "Client" with
                // "Virtual Server/VPN" hides the button, while any other installation type keeps
                // it visible.
                if (AppSettings.InstallationType.Equals("Client"))
                {
                    if (AppSettings.DatabaseConnectionType != null && (AppSettings.DatabaseConnectionType.Equals("Virtual Server/VPN")
                        || AppSettings.DatabaseConnectionType.Equals("Magnum Cloud Server")))
                    {
                        btnBackupExit.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region "Button"

        private async void btnBackupExit_Click(object sender, RoutedEventArgs e)
        {
            await SetDataProcessing();
            // The flag is set before DialogResult, so it is already true when the caller reads it
            // after ShowDialog returns.
            IsBackupExit = true;
            this.DialogResult = true;
        }

        private async void btnExit_Click(object sender, RoutedEventArgs e)
        {
            await SetDataProcessing();
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A false result makes the caller set e.Cancel, so the main window stays open.
            this.DialogResult = false;
        }

        #endregion
        #endregion

        #region "Methods"
        /// <summary>
        /// Method SetDataProcessing.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task SetDataProcessing()
        {
            try
            {
                // The task is already complete, so the await finishes at once, and both exit
                // buttons set their result right after it.
                await Task.CompletedTask;
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
