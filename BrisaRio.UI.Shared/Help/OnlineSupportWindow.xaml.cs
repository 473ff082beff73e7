/*
 * Starts remote-support tools from a help window, one click handler per tool. TeamViewer, ShowMyPC
 * and AnyDesk start from relative paths under "Remote Support" and show launch errors in a dialog.
 * UltraViewer starts from a fixed install folder on the system drive. Two helpers show and hide a
 * progress overlay.
 */
using System;
using System.IO;
using System.Windows;
using BrisaRio.Core.Helper;

namespace BrisaRio.UI.Shared.Help
{
    public partial class OnlineSupportWindow : Window
    {
        string ultraViewerFilePath = string.Empty;
        public OnlineSupportWindow()
        {
            InitializeComponent();
        }
        private void lnkTeamviewer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The relative path resolves against the process's current working directory.
                System.Diagnostics.Process.Start("Remote Support\\TeamViewerQS.exe");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to open Teamviewer." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void lnkShowMyPC_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("Remote Support\\ShowMyPC.exe");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to open ShowMyPC." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void lnkAnyDesk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // AnyDesk goes through the shared Common helper, but its exceptions still reach
                // the dialog below.
                Common.RunProcessAsAdmin(@"Remote Support\AnyDesk.exe",false);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to open AnyDesk." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void lnkUltraViewer_Click(object sender, RoutedEventArgs e)
        {
            // If Environment.SystemDirectory is "C:\Windows\system32", the root is "C:\" and the
            // path becomes "C:\Program Files (x86)\UltraViewer\UltraViewer_Desktop.exe".
            ultraViewerFilePath = Path.GetPathRoot(Environment.SystemDirectory) + @"Program Files (x86)\UltraViewer\UltraViewer_Desktop.exe";
            // If the file is missing, nothing happens and no message is shown; errors from
            // Process.Start here are not caught.
            if (File.Exists(ultraViewerFilePath))
            {
                System.Diagnostics.Process.Start(ultraViewerFilePath);
            }
        }
        private void ShowProgress()
        {
            gridProgress.Visibility = Visibility.Visible;
            // Disabling the body blocks input while the overlay is visible; HideProgress undoes
            // both.
            gridBody.IsEnabled = false;
        }
        private void HideProgress()
        {
            gridProgress.Visibility = Visibility.Collapsed;
            gridBody.IsEnabled = true;
        }
    }
}
