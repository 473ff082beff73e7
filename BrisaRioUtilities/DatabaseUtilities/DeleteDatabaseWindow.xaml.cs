/*
 * Lets the user pick PostgreSQL databases from a grid and drop them. On load, each name from
 * Common.GetAllDatabases is checked against pg_database and shown as a DeleteDatabaseModel row.
 * The delete handler works through the ticked rows in turn: it ends other sessions on each
 * database, drops it, then checks again whether it exists to set the row's status. The grid's list
 * is shared state. The select-all handlers and the delete handler all edit its rows in place and
 * call Items.Refresh to redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Npgsql;
using BrisaRio.Core.Helper;

namespace BrisaRioUtilities.DatabaseUtilities
{
    /// <summary>
    /// Interaction logic for DeleteDatabaseWindow.xaml
    /// </summary>
    public partial class DeleteDatabaseWindow : Window
    {
        /// <summary>
        /// One grid row. Its plain properties raise no change notifications, so each edit is
        /// followed by dgDeleteDatabase.Items.Refresh() to make the grid show it.
        /// </summary>
        public class DeleteDatabaseModel
        {
            public int SrNo { get; set; }
            public bool RecordSelected { get; set; }
            public string DatabaseName { get; set; } = "";
            public string DatabaseStatus { get; set; } = "";
        }

        public DeleteDatabaseWindow()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                List<DeleteDatabaseModel> dbList = new List<DeleteDatabaseModel>();

                // Rows are numbered from 1 in the order the names come back. Each name is checked
                // one at a time, and each query is awaited before the next starts.
                int sr = 1;
                foreach (string db in Common.GetAllDatabases())
                {
                    bool exists = await DatabaseExistsAsync(db);
                    dbList.Add(new DeleteDatabaseModel
                    {
                        SrNo = sr++,
                        DatabaseName = db,
                        DatabaseStatus = exists ? "Ready" : "Not Exists",
                        RecordSelected = false
                    });
                }

                // The delete and select-all handlers read this same List instance back by casting
                // ItemsSource.
                dgDeleteDatabase.ItemsSource = dbList;
            }
            catch (Exception ex)
            {
                // Puts the controls back into their idle state before reporting the error.
                HideProgress();
                MessageBox.Show($"Unable to process.{Environment.NewLine}Error is: {ex.Message}", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Asks the server catalog whether a database with this exact name exists, connecting to
        /// the postgres database rather than the one being tested. Errors propagate to the caller.
        /// </summary>
        public async Task<bool> DatabaseExistsAsync(string dbName)
        {
            try
            {
                string query =
                    @"SELECT 1 FROM pg_database WHERE datname = @dbName;";

                object result = await PGSQLDataAccess.SQLExecuteScalarAsync(
                    "postgres",              // connect to system DB
                    query,
                    cmd =>
                    {
                        cmd.Parameters.AddWithValue("dbName", dbName);
                    }
                );

                // SELECT 1 yields one row holding 1 when the name is present and no row otherwise.
                // With no row the scalar result is null, so this returns false.
                return result != null && result.ToString() == "1";
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedDbs = (dgDeleteDatabase.ItemsSource as List<DeleteDatabaseModel>)
                                .Where(x => x.RecordSelected)
                                .ToList();

                if (selectedDbs.Count == 0)
                {
                    MessageBox.Show("Please select at least one database to delete.", "TorvaDor Pro Utilities", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Nothing is dropped unless the user answers Yes.
                var confirm = MessageBox.Show("Are you sure you want to delete the selected databases?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (confirm != MessageBoxResult.Yes)
                    return;

                ShowProgress();

                // Databases are handled one after another, so the grid shows each row move through
                // Deleting... to its final status.
                foreach (var db in selectedDbs)
                {
                    db.DatabaseStatus = "Deleting...";
                    dgDeleteDatabase.Items.Refresh();

                    // Runs the drop on a thread-pool thread.
                    await Task.Run(async () => await DropDatabase(db.DatabaseName));

                    // The row's status comes from a fresh look at pg_database, not from
                    // DropDatabase's return value. A database that is still present is marked
                    // Failed, and one that is gone is marked Not Exists.
                    bool exists = await DatabaseExistsAsync(db.DatabaseName);

                    db.DatabaseStatus = exists ? "Failed" : "Not Exists";

                    db.RecordSelected = false;
                }

                dgDeleteDatabase.Items.Refresh();

                HideProgress();
                // Counts rows by the literal "Failed" set above, so both strings must change
                // together.
                int failed = selectedDbs.Count(x => x.DatabaseStatus == "Failed");
                if (failed > 0)
                    MessageBox.Show(failed + " of " + selectedDbs.Count + " database(s) could not be deleted.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    MessageBox.Show("Process completed Successfully.", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show($"Unable to process.{Environment.NewLine}Error is: {ex.Message}", "TorvaDor GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Ends other sessions on the target, then drops it, with both steps run through the
        /// postgres database. PostgreSQL refuses to drop a database that has other connections or
        /// that the session is connected to. Errors are shown in a message box and reported as
        /// false.
        /// </summary>
        public async Task<bool> DropDatabase(string dbName)
        {
            try
            {
                string query = string.Empty;
                // The name is written as a quoted identifier with each embedded double quote
                // doubled, e.g. my"db becomes "my""db". IF EXISTS lets a name that is already gone
                // succeed without error.
                query = "DROP DATABASE IF EXISTS \"" + (dbName ?? string.Empty).Replace("\"", "\"\"") + "\"";

                string terminateConn = @"
            SELECT pg_terminate_backend(pid)
            FROM pg_stat_activity
            WHERE datname = @dbName AND pid <> pg_backend_pid();";

                // The condition pid <> pg_backend_pid() keeps this session's own connection from
                // being ended. This step must run before the drop.
                await PGSQLDataAccess.SQLExecuteNonQueryAsync("postgres", terminateConn, cmd =>
                {
                    cmd.Parameters.AddWithValue("dbName", dbName ?? string.Empty);
                });

                await PGSQLDataAccess.SQLExecuteNonQueryAsync("postgres", query, null);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to drop database: " + ex.Message, "TorvaDor Pro Utilities", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Locks the grid and the Delete button while deletions run. The Close button is relabelled
        /// Cancel but still only closes the window.
        /// </summary>
        private void ShowProgress()
        {
            gridBody.IsEnabled = false;
            btnDelete.IsEnabled = false;
            btnClose.Content = "Cancel";
        }

        private void HideProgress()
        {
            gridBody.IsEnabled = true;
            btnDelete.IsEnabled = true;
            btnClose.Content = "Close";
        }

        /// <summary>
        /// Ticks every row, including rows marked Not Exists.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            var list = dgDeleteDatabase.ItemsSource as List<DeleteDatabaseModel>;
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.RecordSelected = true;
                }
                dgDeleteDatabase.Items.Refresh();
            }
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            var list = dgDeleteDatabase.ItemsSource as List<DeleteDatabaseModel>;
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.RecordSelected = false;
                }
                dgDeleteDatabase.Items.Refresh();
            }
        }
    }
}
