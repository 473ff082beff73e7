/*
 * Sets the database server name. Window_Loaded shows the current value. btnSave_Click writes the
 * trimmed name under the program's key in HKEY_CURRENT_USER, starts a new BrisaRio.exe process and
 * then kills the running one.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;
using BrisaRio.Core.Helper;

namespace BrisaRio
{
    /// <summary>
    /// Saves a new database server name and restarts the program to connect to it.
    /// </summary>
    public partial class ChangeServerNameWindow : Window
    {
        public ChangeServerNameWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtServerName.Text = AppSettings.ServerName;
            txtServerName.Focus();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Whitespace-only input is refused, so the trimmed value written below is never
                // empty.
                if (string.IsNullOrWhiteSpace(txtServerName.Text))
                {
                    MessageBox.Show("Following Fields are mandatory " + Environment.NewLine + Environment.NewLine + "* Server Name", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                RegistryInfo.WriteRegistry(Registry.CurrentUser, @"SOFTWARE\SolriRa\TorvaDor", "ServerName", txtServerName.Text.Trim(), RegistryValueKind.String);
                Process.Start("BrisaRio.exe");
                // Kill ends the process at once, without the normal shutdown. It is reached only
                // if the registry write and the process start did not throw.
                Process.GetCurrentProcess().Kill();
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
    }
}
