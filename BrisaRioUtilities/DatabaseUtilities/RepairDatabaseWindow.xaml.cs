/*
 * Lets the user pick PostgreSQL databases from a grid and run maintenance on them. On load, each
 * name from Common.GetAllDatabases is checked against pg_database and shown as a row. The repair
 * handler runs CHECKPOINT, VACUUM, ANALYZE and REINDEX on each ticked database in turn and records
 * the outcome in its row. The grid's list is shared state that the select-all and repair handlers
 * edit in place, each followed by Items.Refresh to redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BrisaRio.Core.Helper;

namespace BrisaRioUtilities.DatabaseUtilities
{
    /// <summary>
    /// Interaction logic for RepairDatabaseWindow.xaml
    /// </summary>
    public partial class RepairDatabaseWindow : Window
    {
        /// <summary>
        /// One grid row. Its plain properties raise no change notifications, so edits become
        /// visible only after dgRepairDatabase.Items.Refresh().
        /// </summary>
        public class RepairDatabaseModel
        {
            public int SrNo { get; set; }
            public bool RecordSelected { get; set; }
            public string DatabaseName { get; set; } = "";
            public string DatabaseStatus { get; set; } = "";
        }

        public RepairDatabaseWindow()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                List<RepairDatabaseModel> dbList = new List<RepairDatabaseModel>();

                // Rows are numbered from 1, and each existence check is awaited before the next
                // name is examined.
                int sr = 1;
                foreach (string db in Common.GetAllDatabases())
                {
                    bool exists = await DatabaseExistsAsync(db);
                    dbList.Add(new RepairDatabaseModel
                    {
                        SrNo = sr++,
                        DatabaseName = db,
                        DatabaseStatus = exists ? "Ready" : "Not Exists",
                        RecordSelected = false
                    });
                }

                dgRepairDatabase.ItemsSource = dbList;
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show($"Error loading databases: {ex.Message}", "Repair Database", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Looks the name up in pg_database through the postgres database. A missing row gives a
        /// null scalar and therefore false. Errors propagate to the caller.
        /// </summary>
        private async Task<bool> DatabaseExistsAsync(string dbName)
        {
            try
            {
                string query = @"SELECT 1 FROM pg_database WHERE datname = @dbName;";
                object result = await PGSQLDataAccess.SQLExecuteScalarAsync("postgres", query, cmd => cmd.Parameters.AddWithValue("dbName", dbName));
                return result != null && result.ToString() == "1";
            }
            catch (Exception) { throw; }
        }

        private async void btnRepair_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedDbs = (dgRepairDatabase.ItemsSource as List<RepairDatabaseModel>)
                                .Where(x => x.RecordSelected)
                                .ToList();

                if (selectedDbs.Count == 0)
                {
                    MessageBox.Show("Please select at least one database to repair.", "Repair Database", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Disables the grid and the Repair button and shows the message until HideProgress
                // runs. No confirmation is asked before repairs start.
                ShowProgress("Repairing databases, please wait...");

                foreach (var db in selectedDbs)
                {
                    db.DatabaseStatus = "Repairing...";
                    dgRepairDatabase.Items.Refresh();

                    // RepairDatabase blocks until all its steps finish, so it runs on a
                    // thread-pool thread to keep the window responsive. Its return value alone
                    // decides the row's status.
                    bool success = await Task.Run(() => RepairDatabase(db.DatabaseName));

                    db.DatabaseStatus = success ? "Repaired" : "Repair Failed";
                    db.RecordSelected = false;
                }

                dgRepairDatabase.Items.Refresh();
                HideProgress();
                // Counts rows by the literal "Repair Failed" set above, so both strings must
                // change together.
                int failed = selectedDbs.Count(x => x.DatabaseStatus == "Repair Failed");
                if (failed > 0)
                    MessageBox.Show(failed + " of " + selectedDbs.Count + " database(s) could not be repaired.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    MessageBox.Show("Process completed Successfully.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show($"Error: {ex.Message}", "Repair Database", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs the maintenance commands one by one while connected to the target database itself.
        /// REINDEX DATABASE needs this, because it can only rebuild indexes of the current
        /// database. The first failing step ends the loop, the error is shown and false is
        /// returned. Steps that already ran keep their effect.
        /// </summary>
        private bool RepairDatabase(string dbName)
        {
            try
            {
                var steps = new List<string>
                {
                    "CHECKPOINT;",
                    "VACUUM;",
                    "ANALYZE;",
                    "REINDEX DATABASE \"" + (dbName ?? string.Empty).Replace("\"", "\"\"") + "\";"
                };

                foreach (var sql in steps)
                    PGSQLDataAccess.SQLExecuteNonQueryAsync(dbName, sql, null).Wait();

                return true;
            }
            catch (Exception ex)
            {
                // Wait() wraps failures in an AggregateException, so the inner exception's message
                // is shown when there is one.
                MessageBox.Show("Unable to repair database " + dbName + ": " + (ex.InnerException ?? ex).Message, "TorvaDor Pro Utilities", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Also sets lblProgressStatus. HideProgress does not clear it, so the last message stays
        /// on screen.
        /// </summary>
        private void ShowProgress(string message)
        {
            gridBody.IsEnabled = false;
            lblProgressStatus.Text = message;
            btnRepair.IsEnabled = false;
            btnClose.Content = "Cancel";
        }

        private void HideProgress()
        {
            gridBody.IsEnabled = true;
            btnRepair.IsEnabled = true;
            btnClose.Content = "Close";
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            var list = dgRepairDatabase.ItemsSource as List<RepairDatabaseModel>;
            if (list != null)
            {
                foreach (var item in list)
                {
                    // Rows marked Not Exists at load are left unticked by select-all.
                    if (item.DatabaseStatus != "Not Exists")
                    {
                        item.RecordSelected = true;
                    }
                }
                dgRepairDatabase.Items.Refresh();
            }
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            var list = dgRepairDatabase.ItemsSource as List<RepairDatabaseModel>;
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.RecordSelected = false;
                }
                dgRepairDatabase.Items.Refresh();
            }
        }
    }
}
