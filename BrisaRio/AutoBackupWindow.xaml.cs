/*
 * Backs up the database as soon as the window loads. It finds pg_dump off the UI thread and dumps
 * the database in pg_dump's custom format to a time-stamped file in a Backup folder beside the
 * program. When an additional backup path is set, it copies that file there too. Any failure,
 * including a missing pg_dump or a non-zero exit code, is shown in a message box. The finally
 * block closes the window on every path, early returns included.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using BrisaRio.Core.Helper;

namespace BrisaRio
{
    /// <summary>
    /// Backs up the BrisaRio database with pg_dump into the Backup folder beside the program, and into the
    /// additional backup path when one is set; then closes, which ends the program.
    /// </summary>
    public partial class AutoBackupWindow : Window
    {
        public AutoBackupWindow()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The search for pg_dump runs on a worker thread so the window keeps drawing.
                string pgDumpPath = await Task.Run(PgDumpLocator.FindPgDumpExe);
                if (string.IsNullOrEmpty(pgDumpPath))
                {
                    MessageBox.Show("Unable to Backup. pg_dump.exe (PostgreSQL client tools) was not found.", "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string backupFolder = Path.Combine(AppContext.BaseDirectory, "Backup");
                Directory.CreateDirectory(backupFolder);
                // The file name is the database name, an underscore and the local time to the
                // second, so backups made in different seconds never overwrite each other.
                string backupFile = Path.Combine(backupFolder, BrisaRioFunctions.DatabaseName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".backup");

                ProcessStartInfo startInfo = new ProcessStartInfo(pgDumpPath);
                // ArgumentList quotes each entry on its own, so a backup path containing spaces
                // still reaches pg_dump as one argument.
                startInfo.ArgumentList.Add("--host=" + AppSettings.SQLServerName);
                startInfo.ArgumentList.Add("--username=postgres");
                startInfo.ArgumentList.Add("--format=custom");
                startInfo.ArgumentList.Add("--file=" + backupFile);
                startInfo.ArgumentList.Add(BrisaRioFunctions.DatabaseName);
                // pg_dump reads the password from the PGPASSWORD environment variable, so it does
                // not stop to prompt for one.
                startInfo.Environment["PGPASSWORD"] = AppSettings.SQLServerPassword;
                // UseShellExecute must be false for the environment variable and the stderr
                // redirect to take effect.
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardError = true;

                using (Process process = Process.Start(startInfo))
                {
                    // Stderr is read to its end before waiting for exit, because waiting first
                    // could stall once pg_dump fills the pipe.
                    string error = await process.StandardError.ReadToEndAsync();
                    await process.WaitForExitAsync();
                    if (process.ExitCode != 0)
                    {
                        MessageBox.Show("Unable to Backup." + Environment.NewLine + "Error is: " + error, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(OptionsHelper.AdditionalBackupPath))
                {
                    lblBackupStatus.Text = "Copying backup to " + OptionsHelper.AdditionalBackupPath;
                    Directory.CreateDirectory(OptionsHelper.AdditionalBackupPath);
                    // The copy overwrites any file of the same name in the additional path and
                    // runs off the UI thread.
                    await Task.Run(() => File.Copy(backupFile, Path.Combine(OptionsHelper.AdditionalBackupPath, Path.GetFileName(backupFile)), true));
                }
            }
            catch (Exception ex)
            {
                SerilogService.Error("An error occurred", ex);
                MessageBox.Show("Unable to Backup." + Environment.NewLine + "Error is: " + ex.Message, "TorvaDor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Close();
            }
        }
    }
}
