/*
 * Hosts the application's main frame and status bar, and decides whether the application may
 * close. On load it shows the installation type in a status item and navigates the frame to the
 * SQL connection page. Double-clicking a status item opens a modal dialog to change either the
 * installation type or the server name. Closing the window opens SoftwareCloseWindow, and its
 * DialogResult and IsBackupExit decide whether closing continues and whether a backup window
 * opens.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrisaRio.Core.Helper;
using BrisaRio.UI.Shared;

namespace BrisaRio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        #region "Event Handler"
        #region "Window"

        /// <summary>
        /// Method Window_Loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Errors while filling the status item or navigating are logged and shown, so they do
            // not escape the Loaded event.
            try
            {
                sbiInstallationType.Content = "Installation Type: " + AppSettings.InstallationType;
                SQLConnectPage page = new SQLConnectPage();
                mainFrame.Navigate(page);
            }
            catch (Exception ex)
            {
                SerilogService.Error("An error occurred", ex);
                MessageBox.Show(ex.Message);
            }
        }

        private void sbiInstallationType_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a Yes answer opens the dialog; any other answer leaves the installation type
            // unchanged.
            if (MessageBox.Show("Do you want to change Installation Type.", "TorvaDor", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                InstallationTypeWindow window = new InstallationTypeWindow();
                window.IsFirstlaunch = false;
                window.ShowDialog();
            }
        }

        #endregion

        #region "Custom Button Event"
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Giving the dialog the main window as its owner keeps it in front of that window
                // while it is open.
                SoftwareCloseWindow window = new SoftwareCloseWindow();
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
                // A null DialogResult leaves e.Cancel at its default of false, so closing the
                // dialog without a button still lets the main window close.
                if (window.DialogResult == true)
                {
                    if (window.IsBackupExit)
                    {
                        // The backup window is shown without waiting for it, and the main window
                        // then goes on closing.
                        AutoBackupWindow backupWindow = new AutoBackupWindow();
                        backupWindow.Show();
                    }
                    e.Cancel = false;
                }
                else if (window.DialogResult == false)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to Exit application properly. Please contact product support. Click Ok to Terminate Application.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                // Killing the process ends it at once, so no later closing or shutdown code runs.
                Process.GetCurrentProcess().Kill();
            }
        }

        #endregion

        #endregion

        #region "Control Event"
        private void SbiServerName_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Window window = new ChangeServerNameWindow();
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        #endregion
    }
}
