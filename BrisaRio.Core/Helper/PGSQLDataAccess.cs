/*
 * Provides static async helpers that run PostgreSQL text commands, stored procedures,
 * transactions, grid updates and binary COPY imports through Npgsql. SQLServerConnection has to
 * run first, because it builds the connection string, keeps it in the static
 * postgresConnectionString and tests it by opening a connection. Each other public method opens
 * its own connection from that shared string. It compares the database named in the string with
 * its databaseName argument and switches the open connection when they differ. Most methods then
 * let the caller's addParameters callback fill in parameters before executing. Reader-returning
 * methods hand their open connection to the reader, and the rest dispose their connection before
 * returning.
 */
using Microsoft.Win32;
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BrisaRio.Core.Helper
{
    /// <summary>
    /// Has no instance state and every member is static, so all callers in the process share one
    /// connection string and therefore one server and credential set.
    /// </summary>
    public class PGSQLDataAccess
    {
        /// <summary>
        /// Written by SQLServerConnection and read by every other public method, so calling any of
        /// them before SQLServerConnection builds connections from whatever this holds at that
        /// moment.
        /// </summary>
        public static string postgresConnectionString { get; set; }
        /// <summary>
        /// Builds the connection string from AppSettings and the registry, stores it, then proves
        /// it by opening a connection. The catch only rethrows, so the result is true on success
        /// and any failure reaches the caller as an exception, never as false.
        /// </summary>
        public static async Task<bool> SQLServerConnection(string databaseName)
        {
            bool returnValue = false;
            try
            {
                NpgsqlConnectionStringBuilder npgBuilder = new NpgsqlConnectionStringBuilder();

                npgBuilder.Host = AppSettings.SQLServerName;
                npgBuilder.Database = databaseName;  // PostgreSQL से कनेक्ट होने के लिए ज़रूरी
                // Npgsql's Timeout is the number of seconds to wait while establishing a
                // connection, so an unreachable host fails after about 15 seconds.
                npgBuilder.Timeout = 15;
                npgBuilder.Username = "postgres";

                // The password is read from the current user's registry hive and is also cached in
                // AppSettings.SQLServerPassword for other code to read.
                AppSettings.SQLServerPassword = RegistryInfo.ReadRegistry(Registry.CurrentUser,
                    "SOFTWARE\\SolriRa\\TorvaDor", @"SQLPassword");
                npgBuilder.Password = AppSettings.SQLServerPassword;

                // A null or empty registry value falls back to the fixed password below.
                if (string.IsNullOrEmpty(npgBuilder.Password))
                {
                    npgBuilder.Password = "<db-password>";
                }

                // The string is stored before the test open, so a failed open still leaves this
                // new string in place for later calls.
                postgresConnectionString = npgBuilder.ConnectionString;

                using (NpgsqlConnection npgConn = new NpgsqlConnection(postgresConnectionString))
                {
                    // The connection is opened only as a test and is closed again by the using
                    // block.
                    await npgConn.OpenAsync();
                    returnValue = true;
                }
            }
            catch
            {
                throw;
            }
            return returnValue;
        }
        /// <summary>
        /// Runs a text command and returns the row count reported by ExecuteNonQueryAsync, which
        /// overwrites the initial 0 whenever execution completes.
        /// </summary>
        public static async Task<int?> SQLExecuteNonQueryAsync(string databaseName, string commandText, Action<NpgsqlCommand> addParameters = null)
        {
            int? returnValue = 0;
            try
            {
                using (NpgsqlConnection npgConn = new NpgsqlConnection(postgresConnectionString))
                {
                    using (NpgsqlCommand npgCmd = new NpgsqlCommand(commandText, npgConn))
                    {
                        await npgConn.OpenAsync();
                        // The database-switch check splits the stored string on ';' and treats the
                        // second segment as the Database entry. For example,
                        // "Host=srv;Database=sales;Timeout=15" gives "sales", and a databaseName
                        // of "sales" skips the switch while "audit" triggers ChangeDatabaseAsync.
                        // If the second segment holds some other key, the names never match and
                        // the switch runs on every call.
                        string[] splitConnString = postgresConnectionString?.Split(';'); 
                        string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                        if (filterDatabaseName != databaseName)
                        {
                            await npgConn.ChangeDatabaseAsync(databaseName);
                        }
                        npgCmd.CommandType = System.Data.CommandType.Text;
                        npgCmd.CommandText = commandText;
                        // A CommandTimeout of 0 makes the command wait without limit, so a long
                        // statement is never cancelled by the client.
                        npgCmd.CommandTimeout = 0;
                        // The callback runs after the command is fully configured, so it can add
                        // parameters and can also override the command text or timeout set above.
                        if (addParameters != null)
                        {
                            addParameters(npgCmd);
                        }
                        returnValue = await npgCmd.ExecuteNonQueryAsync();
                    }
                }
            }
            catch
            {
                throw;
            }
            return returnValue;
        }
        /// <summary>
        /// Runs a text command and returns the first column of the first row. Per ADO.NET, this is
        /// null when there are no rows and DBNull.Value when that column is SQL NULL.
        /// </summary>
        public static async Task<object> SQLExecuteScalarAsync(string databaseName, string commandText, Action<NpgsqlCommand> addParameters = null)
        {
            object returnValue;
            try
            {
                using (NpgsqlConnection npgConn = new NpgsqlConnection(postgresConnectionString))
                {
                    using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand(commandText, npgConn))
                    {
                        await npgConn.OpenAsync();
                        string[] splitConnString = postgresConnectionString?.Split(';');
                        string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                        if (filterDatabaseName != databaseName)
                        {
                            await npgConn.ChangeDatabaseAsync(databaseName);
                        }
                        npgsqlCommand.CommandType = System.Data.CommandType.Text;
                        npgsqlCommand.CommandText = commandText;
                        npgsqlCommand.CommandTimeout = 0;
                        if (addParameters != null)
                        {
                            addParameters(npgsqlCommand);
                        }
                        returnValue = await npgsqlCommand.ExecuteScalarAsync();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return returnValue;
        }
        /// <summary>
        /// Calls a stored procedure and returns its integer result, read from an output parameter
        /// named return_value rather than from the scalar result.
        /// </summary>
        public static async Task<int?> SQLExecuteStoredProcedureAsyncOld(string databaseName, string storedProcedureName, Action<NpgsqlCommand> addParameters)
        {
            int? returnValue = null;

            try
            {
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString))
                {
                    using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand(storedProcedureName, npgsqlConnection))
                    {
                        await npgsqlConnection.OpenAsync();

                        // Server NOTICE messages, such as those raised by RAISE NOTICE inside the
                        // procedure, are echoed to the console while this connection is alive.
                        npgsqlConnection.Notice += (sender, args) =>
                        {
                            Console.WriteLine("NOTICE: " + args.Notice.MessageText);
                        };

                        string[] splitConnString = postgresConnectionString?.Split(';');
                        string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                        if (filterDatabaseName != databaseName)
                        {
                            await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                        }

                        npgsqlCommand.CommandType = CommandType.StoredProcedure;
                        npgsqlCommand.CommandTimeout = 0;

                        if (addParameters != null)
                        {
                            addParameters.Invoke(npgsqlCommand);
                        }

                        // The output parameter is appended after the caller's parameters, so it is
                        // always last, and its name has to match the procedure's output name.
                        NpgsqlParameter returnParameter = npgsqlCommand.Parameters.Add("return_value", NpgsqlDbType.Integer);
                        returnParameter.Direction = ParameterDirection.Output;

                        // The scalar result is not used, and the call runs only so that the output
                        // parameter gets filled.
                        object result = await npgsqlCommand.ExecuteScalarAsync();

                        // Convert.ToInt32 turns a null Value into 0, but a DBNull.Value throws
                        // InvalidCastException, which the general catch rethrows.
                        returnValue = Convert.ToInt32(returnParameter.Value);
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // SqlState is PostgreSQL's five-character error code, logged together with the
                // message before the exception is rethrown.
                Console.WriteLine("PostgreSQL Error: " + ex.Message);
                Console.WriteLine("Error Code: " + ex.SqlState);
                throw;
            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;
        }
        /// <summary>
        /// Calls a stored procedure that reports through three output parameters and returns them
        /// as a tuple. The success flag starts as false and the message as empty, so the tuple
        /// carries those defaults if nothing else is assigned.
        /// </summary>
        public static async Task<(bool? success, string message, Guid? insertedID)> SQLExecuteStoredProcedureAsync(string databaseName, string storedProcedureName,
               Action<NpgsqlCommand> addParameters)
        {
            bool? success = false;
            string message = string.Empty;
            Guid? insertedID = null;
            try
            {
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString))
                {
                    using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand(storedProcedureName, npgsqlConnection))
                    {
                        await npgsqlConnection.OpenAsync();

                        npgsqlConnection.Notice += (sender, args) =>
                        {
                            Console.WriteLine("NOTICE: " + args.Notice.MessageText);
                        };

                        string[] splitConnString = postgresConnectionString?.Split(';');
                        string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                        if (filterDatabaseName != databaseName)
                        {
                            await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                        }

                        npgsqlCommand.CommandType = CommandType.StoredProcedure;
                        npgsqlCommand.CommandTimeout = 0;

                        if (addParameters != null)
                        {
                            addParameters.Invoke(npgsqlCommand);
                        }

                        // The three outputs are appended after the caller's parameters in the
                        // order id, success, message, and the procedure must expose outputs with
                        // exactly these names.
                        NpgsqlParameter insertedIDParam = npgsqlCommand.Parameters.Add("out_inserted_id", NpgsqlDbType.Uuid);
                        insertedIDParam.Direction = ParameterDirection.Output;

                        NpgsqlParameter successParam = npgsqlCommand.Parameters.Add("out_success", NpgsqlDbType.Boolean);
                        successParam.Direction = ParameterDirection.Output;

                        NpgsqlParameter errorMsgParam = npgsqlCommand.Parameters.Add("out_message", NpgsqlDbType.Text);
                        errorMsgParam.Direction = ParameterDirection.Output;

                        await npgsqlCommand.ExecuteNonQueryAsync();


                        // A DBNull id is skipped so insertedID stays null when the procedure
                        // reports no inserted row.
                        if (insertedIDParam.Value != DBNull.Value)
                        {
                            insertedID = (Guid?)insertedIDParam.Value;
                        }
                        // The direct cast requires the procedure to set out_success, because
                        // unboxing DBNull.Value to bool? throws InvalidCastException, which then
                        // propagates through the general catch.
                        success = (bool?)successParam.Value;
                        // The as-cast turns a DBNull message into null instead of throwing.
                        message = errorMsgParam.Value as string;


                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // Unlike the other helpers, a PostgreSQL error is not rethrown here: it becomes a
                // false success with the server's message, while any other exception type still
                // propagates.
                Console.WriteLine("PostgreSQL Error: " + ex.Message);
                Console.WriteLine("Error Code: " + ex.SqlState);
                success = false;
                message = ex.Message;
            }
            catch (Exception)
            {
                throw;
            }
            return (success, message, insertedID);
        }
        /// <summary>
        /// Returns an open reader over a stored procedure's results. The connection belongs to that
        /// reader, so the caller must dispose the reader to release the connection.
        /// </summary>
        public static async Task<NpgsqlDataReader> SQLStoredProcedureExecuteReaderAsync(string databaseName, string storedProcedureName, Action<NpgsqlCommand> addParameters)
        {
            NpgsqlDataReader? npgsqlDataReader;
            // The connection is deliberately outside a using block because it has to outlive this
            // method for the returned reader to work.
            NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString);
            try
            {
                using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand(storedProcedureName, npgsqlConnection))
                {
                    await npgsqlConnection.OpenAsync();
                    string[] splitConnString = postgresConnectionString?.Split(';');
                    string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                    if (filterDatabaseName != databaseName)
                    {
                        await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                    }
                    npgsqlCommand.CommandType = CommandType.StoredProcedure;
                    npgsqlCommand.CommandTimeout = 0;
                    if (addParameters != null)
                    {
                        addParameters(npgsqlCommand);
                    }
                    // With CloseConnection, disposing or closing the returned reader also closes
                    // this connection.
                    npgsqlDataReader = await npgsqlCommand.ExecuteReaderAsync(CommandBehavior.CloseConnection);
                }
            }
            catch (Exception)
            {
                // On failure no reader owns the connection, so it is disposed here before
                // rethrowing.
                await npgsqlConnection.DisposeAsync();
                throw;
            }
            return npgsqlDataReader;
        }
        /// <summary>
        /// Runs a stored procedure and copies its rows into a DataTable through a data reader. The
        /// columns come from the reader's result schema.
        /// </summary>
        public static async Task<DataTable> SQLStoreProcedureFillDataTableExecuteReaderAsync(string databaseName, string storedProcedureName, Action<NpgsqlCommand> addParameters)
        {
            DataTable dataTable;
            try
            {
                using (NpgsqlConnection npgConn = new NpgsqlConnection(postgresConnectionString))
                {
                    using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand(storedProcedureName, npgConn))
                    {
                        using (DataTable dtTable = new DataTable())
                        {
                            await npgConn.OpenAsync();
                            string[] splitConnString = postgresConnectionString?.Split(';');
                            string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                            if (filterDatabaseName != databaseName)
                            {
                                await npgConn.ChangeDatabaseAsync(databaseName);
                            }
                            npgsqlCommand.CommandType = CommandType.StoredProcedure;
                            npgsqlCommand.CommandTimeout = 0;
                            if (addParameters != null)
                            {
                                addParameters(npgsqlCommand);
                            }
                            // DataTable.Load reads every row of the result, and CloseConnection
                            // ties closing the reader to closing the connection, which the outer
                            // using also disposes.
                            NpgsqlDataReader reader = await npgsqlCommand.ExecuteReaderAsync(CommandBehavior.CloseConnection);
                            dtTable.Load(reader);
                            dataTable = dtTable;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dataTable;
        }
        /// <summary>
        /// Fills a DataTable from a stored procedure through a data adapter. It returns null only
        /// when the adapter has no SelectCommand.
        /// </summary>
        public static async Task<DataTable> SQLStoreProcedureFillDataTableAsync(string databaseName, string storedProcedureName, Action<NpgsqlCommand> addParameters)
        {
            DataTable dataTable = null;
            try
            {
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString))
                {
                    // The connection is opened before Fill, and DbDataAdapter leaves an
                    // already-open connection open. This lets the database switch below take
                    // effect for the fill.
                    await npgsqlConnection.OpenAsync();
                    using (DataTable dtTable = new DataTable())
                    {
                        // The adapter is created with the procedure name as its select text, and
                        // that text is then run as a procedure once CommandType is set below.
                        using (NpgsqlDataAdapter npgsqlDataAdapter = new NpgsqlDataAdapter(storedProcedureName, npgsqlConnection))
                        {
                            string[] splitConnString = postgresConnectionString?.Split(';');
                            string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                            if (filterDatabaseName != databaseName)
                            {
                                await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                            }
                            if (npgsqlDataAdapter.SelectCommand is not null)
                            {
                                npgsqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                                npgsqlDataAdapter.SelectCommand.CommandTimeout = 0;
                                if (addParameters != null)
                                {
                                    addParameters(npgsqlDataAdapter.SelectCommand);
                                }
                                // DbDataAdapter.Fill is synchronous, so it is pushed onto a
                                // thread-pool thread to keep the caller's thread free while it
                                // waits.
                                await Task.Run(() =>
                                   {
                                       npgsqlDataAdapter.Fill(dtTable);
                                   });
                                dataTable = dtTable;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dataTable;
        }
        /// <summary>
        /// Fills a DataSet from a stored procedure, with each result set becoming its own table,
        /// named Table, Table1 and so on by the adapter's default naming. It returns null if the
        /// adapter has no SelectCommand.
        /// </summary>
        public static async Task<DataSet> SQLStoreProcedureFillDataSetAsync(string databaseName, string storedProcedureName, Action<NpgsqlCommand> addParameters)
        {
            DataSet? dataSet = null;
            try
            {
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString))
                {
                    await npgsqlConnection.OpenAsync();
                    using (NpgsqlDataAdapter npgsqlDataAdapter = new NpgsqlDataAdapter(storedProcedureName, npgsqlConnection))
                    {
                        using (DataSet dsDataSet = new DataSet())
                        {
                            string[] splitConnString = postgresConnectionString?.Split(';');
                            string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                            if (filterDatabaseName != databaseName)
                            {
                                await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                            }
                            if (npgsqlDataAdapter.SelectCommand is not null)
                            {
                                npgsqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                                npgsqlDataAdapter.SelectCommand.CommandTimeout = 0;
                                if (addParameters != null)
                                {
                                    addParameters(npgsqlDataAdapter.SelectCommand);
                                }
                                await Task.Run(() =>
                                {
                                    npgsqlDataAdapter.Fill(dsDataSet);
                                });
                                dataSet = dsDataSet;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dataSet;
        }
        /// <summary>
        /// Calls a stored procedure and returns the first column of its first row, or null or
        /// DBNull.Value as described for SQLExecuteScalarAsync.
        /// </summary>
        public static async Task<object> SQLStoreProcedureExecuteScalarAsync(string databaseName, string storedProcedureName, Action<NpgsqlCommand> addParameters)
        {
            object result;
            try
            {
                using (NpgsqlConnection npgConn = new NpgsqlConnection(postgresConnectionString))
                {
                    using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand(storedProcedureName, npgConn))
                    {
                        await npgConn.OpenAsync();

                        string[] splitConnString = postgresConnectionString?.Split(';');
                        string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                        if (filterDatabaseName != databaseName)
                        {
                            await npgConn.ChangeDatabaseAsync(databaseName);
                        }

                        npgsqlCommand.CommandType = CommandType.StoredProcedure;
                        npgsqlCommand.CommandTimeout = 0;
                        if (addParameters != null)
                        {
                            addParameters(npgsqlCommand);
                        }
                        result = await npgsqlCommand.ExecuteScalarAsync();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Follows the same steps as SQLExecuteNonQueryAsync. The only difference is that
        /// addParameters has no default value, so callers must pass it explicitly, although null is
        /// still accepted.
        /// </summary>
        public static async Task<int?> SQLExecuteNonQueryChangeDatabaseAsync(string databaseName, string commandText, Action<NpgsqlCommand> addParameters)
        {
            int? returnValue = 0;
            try
            {
                using (NpgsqlConnection npgConn = new NpgsqlConnection(postgresConnectionString))
                {
                    using (NpgsqlCommand npgCmd = new NpgsqlCommand(commandText, npgConn))
                    {
                        await npgConn.OpenAsync();
                        string[] splitConnString = postgresConnectionString?.Split(';');
                        string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                        if (filterDatabaseName != databaseName)
                        {
                            await npgConn.ChangeDatabaseAsync(databaseName);
                        }
                        npgCmd.CommandType = CommandType.Text;
                        npgCmd.CommandText = commandText;
                        npgCmd.CommandTimeout = 0;
                        if (addParameters != null)
                        {
                            addParameters(npgCmd);
                        }
                        returnValue = await npgCmd.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return returnValue;
        }
        /// <summary>
        /// Fills a DataTable from a text query. Unlike the stored-procedure fill, a missing
        /// SelectCommand raises InvalidOperationException instead of returning null.
        /// </summary>
        public static async Task<DataTable> SQLFillDataTableAsync(string databaseName, string commandText, Action<NpgsqlCommand> addParameters)
        {
            DataTable returnValue;
            try
            {
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString))
                {
                    await npgsqlConnection.OpenAsync();
                    string[] splitConnString = postgresConnectionString?.Split(';');
                    string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                    if (filterDatabaseName != databaseName)
                    {
                        // The switch happens before the adapter is built, so the adapter's command
                        // runs against databaseName.
                        await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                    }
                    using (NpgsqlDataAdapter npgsqlDataAdapter = new NpgsqlDataAdapter(commandText, npgsqlConnection))
                    {
                        using (DataTable dtTable = new DataTable())
                        {
                            if (npgsqlDataAdapter.SelectCommand is not null)
                            {
                                npgsqlDataAdapter.SelectCommand.CommandType = CommandType.Text;
                                npgsqlDataAdapter.SelectCommand.CommandTimeout = 0;
                                if (addParameters != null)
                                {
                                    addParameters(npgsqlDataAdapter.SelectCommand);
                                }
                                await Task.Run(() =>
                                    {
                                        npgsqlDataAdapter.Fill(dtTable);
                                    });
                                returnValue = dtTable;
                            }
                            else
                            {
                                throw new InvalidOperationException("SelectCommand is null.");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return returnValue;
        }
        /// <summary>
        /// Runs a text query and loads all its rows into a DataTable through a data reader, with
        /// the same connection handling as SQLStoreProcedureFillDataTableExecuteReaderAsync.
        /// </summary>
        public static async Task<DataTable> SQLFillDataTableExecuteReaderAsync(string databaseName, string commandText, Action<NpgsqlCommand> addParameters)
        {
            DataTable returnValue;
            try
            {
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString))
                {
                    using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand(commandText, npgsqlConnection))
                    {
                        using (DataTable dtTable = new DataTable())
                        {
                            await npgsqlConnection.OpenAsync();
                            string[] splitConnString = postgresConnectionString?.Split(';');
                            string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                            if (filterDatabaseName != databaseName)
                            {
                                await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                            }
                            npgsqlCommand.CommandType = CommandType.Text;
                            npgsqlCommand.CommandTimeout = 0;
                            if (addParameters != null)
                            {
                                addParameters(npgsqlCommand);
                            }
                            NpgsqlDataReader reader = await npgsqlCommand.ExecuteReaderAsync(CommandBehavior.CloseConnection);
                            dtTable.Load(reader);
                            returnValue = dtTable;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return returnValue;
        }
        /// <summary>
        /// Returns an open reader over a text query's results. As with
        /// SQLStoredProcedureExecuteReaderAsync, the reader owns the connection and must be
        /// disposed by the caller.
        /// </summary>
        public static async Task<NpgsqlDataReader> SQLExecuteReaderAsync(string databaseName, string commandText, Action<NpgsqlCommand> addParameters)
        {
            NpgsqlDataReader npgsqlDataReader;
            NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString);
            try
            {
                using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand(commandText, npgsqlConnection))
                {
                    await npgsqlConnection.OpenAsync();
                    string[] splitConnString = postgresConnectionString?.Split(';');
                    string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                    if (filterDatabaseName != databaseName)
                    {
                        await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                    }
                    npgsqlCommand.CommandType = CommandType.Text;
                    npgsqlCommand.CommandTimeout = 0;
                    if (addParameters != null)
                    {
                        addParameters(npgsqlCommand);
                    }
                    npgsqlDataReader = await npgsqlCommand.ExecuteReaderAsync(CommandBehavior.CloseConnection);
                }
            }
            catch (Exception)
            {
                // No reader exists yet on this path, so the connection is released here before the
                // exception is rethrown.
                await npgsqlConnection.DisposeAsync();
                throw;
            }
            return npgsqlDataReader;
        }
        /// <summary>
        /// Runs one text command inside a transaction and commits it only if the command succeeds.
        /// </summary>
        public async static Task SQLTransactionAsync(string databaseName, string query, Action<NpgsqlCommand> addParameters)
        {
            NpgsqlTransaction? npgsqlTransaction = null;
            try
            {
                using (NpgsqlConnection npgConn = new NpgsqlConnection(postgresConnectionString))
                {
                    await npgConn.OpenAsync();
                    string[] splitConnString = postgresConnectionString?.Split(';');
                    string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                    if (filterDatabaseName != databaseName)
                    {
                        await npgConn.ChangeDatabaseAsync(databaseName);
                    }
                    // The transaction is started after any database switch, so it belongs to the
                    // connection that is on databaseName.
                    npgsqlTransaction = await npgConn.BeginTransactionAsync();
                    NpgsqlCommand? npgsqlCommand = null;

                    // A null or empty query skips the command, so the method then commits an empty
                    // transaction and changes nothing.
                    if (!string.IsNullOrEmpty(query))
                    {
                        // The command is built with the transaction, which enlists it, so its
                        // changes become visible only when the commit below succeeds.
                        npgsqlCommand = new NpgsqlCommand(query, npgConn, npgsqlTransaction);
                        npgsqlCommand.CommandType = CommandType.Text;
                        npgsqlCommand.CommandTimeout = 0;
                        if (addParameters != null)
                        {
                            addParameters(npgsqlCommand);
                        }
                        await npgsqlCommand.ExecuteNonQueryAsync();
                    }
                    await npgsqlTransaction.CommitAsync();
                }
            }
            catch (Exception)
            {
                // the connection's using block has already rolled back an uncommitted transaction on closing
                if (npgsqlTransaction?.Connection is not null)
                {
                    // The null check skips the rollback when the transaction no longer has a
                    // connection, and the caught exception is rethrown after that check either
                    // way.
                    await npgsqlTransaction.RollbackAsync();
                }
                throw;
            }
        }
        /// <summary>
        /// Writes a DataTable's pending changes back through insert, update and delete commands
        /// that NpgsqlCommandBuilder generates from the select text. Each row is handled according
        /// to its RowState.
        /// </summary>
        public static async Task UpdateGridDataAsync(string databaseName, string commandText, Action<NpgsqlCommand> addParameters, DataTable dataTable)
        {
            // Both checks run before any connection is opened, so bad arguments fail without
            // touching the server.
            if (dataTable == null)
            {
                throw new ArgumentNullException(nameof(dataTable), "DataTable cannot be null.");
            }
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentException("Command text cannot be null or empty.", nameof(commandText));
            }
            try
            {
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString))
                {
                    await npgsqlConnection.OpenAsync();
                    string[] splitConnString = postgresConnectionString?.Split(';'); 
                    string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                    if (filterDatabaseName != databaseName)
                    {
                        await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                    }
                    using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(commandText, npgsqlConnection))
                    {
                        // The builder attaches to the adapter and derives the change commands from
                        // the schema of the select query's result. Updates and deletes need that
                        // result to include key column information.
                        using (NpgsqlCommandBuilder builder = new NpgsqlCommandBuilder(adapter))
                        {
                            if (adapter.SelectCommand is not null)
                            {                               
                                adapter.SelectCommand.CommandTimeout = 0;
                                if (addParameters != null)
                                {
                                    addParameters(adapter.SelectCommand);
                                }
                                // DbDataAdapter.Update is synchronous, so it runs on the thread
                                // pool. Its row count is discarded, and by default each applied
                                // row is accepted, which clears its pending state.
                                await Task.Run(() => adapter.Update(dataTable));
                            }
                            else
                            {
                                throw new InvalidOperationException("SelectCommand is null.");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the primary-key column names of schema.table, in key order, using the connection
        /// the caller has already opened. It returns an empty list when the table has no primary
        /// key or no relation matches.
        /// </summary>
        private static async Task<List<string>> GetPrimaryKeyColumnsAsync(
    NpgsqlConnection conn, string schema, string table)
        {
            const string sql = @"
                SELECT a.attname
                FROM pg_constraint c
                JOIN pg_class    t ON c.conrelid = t.oid
                JOIN pg_namespace n ON t.relnamespace = n.oid
                JOIN pg_attribute a 
                  ON a.attrelid = t.oid 
                 AND a.attnum   = ANY(c.conkey)
                WHERE c.contype = 'p'
                  AND t.relname = @table
                  AND n.nspname = @schema
                ORDER BY array_position(c.conkey, a.attnum);
                ";
            // relname and nspname are compared exactly, so unquoted identifiers have to be passed
            // in the lower case that PostgreSQL stores them in. array_position keeps composite
            // keys in constraint order: conkey {3,1} lists attribute 3 before attribute 1.
            await using var cmd = new NpgsqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("schema", schema);
            cmd.Parameters.AddWithValue("table", table);
            var pkCols = new List<string>();
            // await using closes the reader before returning, which frees the caller's connection
            // for its next command.
            await using var reader = await cmd.ExecuteReaderAsync();
            while (await reader.ReadAsync()) 
                pkCols.Add(reader.GetString(0));
            return pkCols;
        }
        /// <summary>
        /// Takes the first "from" clause in the SQL and splits it into schema and table. For
        /// example, "SELECT * FROM sales.orders WHERE id=1" gives ("sales","orders"), and "select
        /// id from orders" gives ("public","orders").
        /// </summary>
        private static (string schema, string table) ExtractSchemaAndTable(string sql)
        {
            var m = Regex.Match(sql, @"from\s+([\w]+)\.([\w]+)", RegexOptions.IgnoreCase);
            if (m.Success) return (m.Groups[1].Value, m.Groups[2].Value);
            // An unqualified name is assumed to be in the public schema, and names with quotes or
            // other non-word characters fail both patterns.
            m = Regex.Match(sql, @"from\s+([\w]+)", RegexOptions.IgnoreCase);
            if (m.Success) return ("public", m.Groups[1].Value);
            // SQL with no matching "from" clause fails with the whole statement included in the
            // message.
            throw new InvalidOperationException("Cannot parse table name from SQL: " + sql);
        }
        /// <summary>
        /// Applies a DataTable's pending changes using commands that NpgsqlCommandBuilder derives
        /// from a stored procedure's result schema. The procedure therefore acts as the select
        /// source for the generated insert, update and delete commands.
        /// </summary>
        public static async Task UpdateStoredProcedureGridDataAsync(
     string databaseName,
     string storedProcedureName,
     Action<NpgsqlCommand> addParameters,
     DataTable dataTable)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException(nameof(dataTable), "DataTable cannot be null.");
            }

            try
            {
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(postgresConnectionString))
                {
                    await npgsqlConnection.OpenAsync();
                    string[] splitConnString = postgresConnectionString?.Split(';');
                    string filterDatabaseName = splitConnString?[1]?.Replace("Database=", "");
                    if (filterDatabaseName != databaseName)
                    {
                        await npgsqlConnection.ChangeDatabaseAsync(databaseName);
                    }
                    // Create a new NpgsqlCommand for the stored procedure
                    using (NpgsqlCommand command = new NpgsqlCommand(storedProcedureName, npgsqlConnection))
                    {
                        // The procedure command is fully configured, including the caller's
                        // parameters, before it becomes the adapter's select command, because the
                        // builder reads its schema through it.
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 0;

                        // Add parameters if provided
                        if (addParameters != null)
                        {
                            addParameters(command);
                        }

                        // Create an NpgsqlDataAdapter for the command
                        using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
                        {
                            // Create an NpgsqlCommandBuilder for the adapter
                            using (NpgsqlCommandBuilder commandBuilder = new NpgsqlCommandBuilder(adapter))
                            {                                
                                // Perform the update
                                adapter.InsertCommand = commandBuilder.GetInsertCommand();
                                // Generating the commands here, not lazily during Update, makes a
                                // result without key columns fail with InvalidOperationException
                                // before any row is written.
                                adapter.UpdateCommand = commandBuilder.GetUpdateCommand();
                                adapter.DeleteCommand = commandBuilder.GetDeleteCommand();
                                // Update runs synchronously on the thread pool and applies each
                                // changed row according to its RowState, through the three
                                // commands fetched above.
                                await Task.Run(() => adapter.Update(dataTable));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Streams every row of a DataTable into destTableName using PostgreSQL's binary COPY. Its
        /// column list is taken from the DataTable after any ignored columns are removed.
        /// </summary>
        public static async Task SQLBulkCopyDataTableAsync(string databaseName,DataTable dataTable,string destTableName,string[] ignoreColumns = null)
        {
            if (dataTable == null)
                throw new ArgumentNullException(nameof(dataTable), "DataTable cannot be null.");
            if (string.IsNullOrEmpty(destTableName))
                throw new ArgumentException("Destination table name cannot be null or empty.", nameof(destTableName));
            try
            {
                using (var conn = new NpgsqlConnection(postgresConnectionString))
                {
                    await conn.OpenAsync();
                    string[] split = postgresConnectionString?.Split(';');
                    string filterDatabaseName = split?[1]?.Replace("Database=", "");
                    if (filterDatabaseName != databaseName)
                    {
                        await conn.ChangeDatabaseAsync(databaseName);
                    }
                    // The table is copied before columns are removed, so the caller's DataTable
                    // keeps all its columns. Names in ignoreColumns that do not exist are skipped.
                    if (ignoreColumns != null)
                    {
                        dataTable = dataTable.Copy();
                        foreach (var colName in ignoreColumns)
                        {
                            if (dataTable.Columns.Contains(colName)) dataTable.Columns.Remove(colName);
                        }
                    }
                    // The column list follows the DataTable's column order. For example, columns
                    // Id and Name with ignoreColumns ["Id"] produce "COPY dest (Name) FROM STDIN
                    // (FORMAT BINARY)". The destination therefore has to have columns with exactly
                    // these names and compatible types.
                    using (var importer = conn.BeginBinaryImport($"COPY {destTableName} ({string.Join(", ", dataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName))}) FROM STDIN (FORMAT BINARY)"))
                    {
                        // Each row's ItemArray values are written in column order, which matches
                        // the COPY column list. Npgsql infers each value's wire type from its CLR
                        // type.
                        foreach (DataRow row in dataTable.Rows)
                        {
                            importer.StartRow();
                            foreach (var val in row.ItemArray)
                                importer.Write(val);
                        }
                        // CompleteAsync commits the import, and disposing the importer without it
                        // cancels the COPY so no rows are kept.
                        await importer.CompleteAsync();
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }            
        }
    }
}
