/*
 * Connects to the database server the way the main program does. On load it reads the server name
 * from HKEY_CURRENT_USER under the same key ChangeServerNameWindow writes, and falls back to
 * localhost when none is saved. It then tests a connection to the postgres database. Only a true
 * result enables the utilities panel. A false result leaves the panel disabled under the
 * 'Connecting to' text, and an exception shows 'Not Connected' with the error. The delete and
 * repair buttons open modal windows owned by this one.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using BrisaRio.Core.Helper;
using BrisaRioUtilities.DatabaseUtilities;

namespace BrisaRioUtilities
{
    /// <summary>
    /// Connects to the database server as the main program does, then opens the database utilities.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AppSettings.ServerName = RegistryInfo.ReadRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "ServerName");
                AppSettings.SQLServerName = string.IsNullOrEmpty(AppSettings.ServerName) ? "localhost" : AppSettings.ServerName;
                lblConnectionStatus.Text = "Connecting to " + AppSettings.SQLServerName;

                if (await PGSQLDataAccess.SQLServerConnection("postgres"))
                {
                    lblConnectionStatus.Text = "Connected to: " + AppSettings.SQLServerName;
                    spUtilities.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                lblConnectionStatus.Text = "Not Connected";
                MessageBox.Show("Unable to Connect to " + AppSettings.SQLServerName + "." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnDeleteDatabase_Click(object sender, RoutedEventArgs e)
        {
            DeleteDatabaseWindow deleteDatabaseWindow = new DeleteDatabaseWindow();
            // Owned by this window so it stays on top, and ShowDialog blocks this window until it
            // closes.
            deleteDatabaseWindow.Owner = this;
            deleteDatabaseWindow.ShowDialog();
        }

        private void btnRepairDatabase_Click(object sender, RoutedEventArgs e)
        {
            RepairDatabaseWindow repairDatabaseWindow = new RepairDatabaseWindow();
            repairDatabaseWindow.Owner = this;
            repairDatabaseWindow.ShowDialog();
        }
    }
}
