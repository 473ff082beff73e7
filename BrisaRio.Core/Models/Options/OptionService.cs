/*
 * Reads and writes the options table through PGSQLDataAccess, using the "BrisaRio" connection
 * name. SaveOption inserts a row and returns the option_id the database generates. UpdateOption
 * changes only the value of rows found by type and name, so it changes nothing until SaveOption
 * has added that pair. GetOptions loads every row. Database errors are not put into the returned
 * tuples: each catch rethrows them to the caller unchanged.
 */
using System.Collections.ObjectModel;
using Npgsql;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.Options
{
    public class OptionService : IOptionService
    {
        public async Task<(bool? success, string message, Guid? insertedID)> SaveOption(Option option)
        {
            bool? success = false;
            string message = string.Empty;
            Guid? insertedID;
            try
            {
                string query = string.Empty;
                query = @"INSERT INTO options (option_type, option_name, option_value)
                          VALUES (@option_type, @option_name, @option_value)
                          RETURNING option_id;";

                // Only type, name and value are supplied. id and option_id come from the table's
                // defaults, and RETURNING makes the scalar result the new option_id.
                object result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("option_type", option.OptionType);
                    CM.Parameters.AddWithValue("option_name", option.OptionName);
                    // A null OptionValue is stored as SQL NULL, which GetOptions later reads back
                    // as an empty string.
                    CM.Parameters.AddWithValue("option_value", option.OptionValue != null ? option.OptionValue : DBNull.Value);
                });

                // If no value comes back, no row was returned; the caller then gets Guid.Empty
                // with success false rather than an exception.
                if (result != null && result != DBNull.Value)
                {
                    insertedID = (Guid)result;
                    success = true;
                    message = "Saved Successfully";
                }
                else
                {
                    insertedID = Guid.Empty;
                    success = false;
                    message = "Save Failed";
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (success, message, insertedID);
        }

        public async Task<(bool? success, string message)> UpdateOption(Option option)
        {
            bool? success = false;
            string message = string.Empty;
            try
            {
                string query = string.Empty;
                // Every row that matches the type and name pair gets the new value. Nothing is
                // inserted when no row matches.
                query = @"UPDATE options SET option_value = @option_value
                          WHERE option_type = @option_type AND option_name = @option_name;";

                int? rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("option_type", option.OptionType);
                    CM.Parameters.AddWithValue("option_name", option.OptionName);
                    CM.Parameters.AddWithValue("option_value", option.OptionValue != null ? option.OptionValue : DBNull.Value);
                });

                // A null count compares as false, so it reports failure just as zero rows do. For
                // example, updating a name that was never saved gives 0 and "Update Failed".
                if (rowsAffected > 0)
                {
                    success = true;
                    message = "Updated Successfully";
                }
                else
                {
                    success = false;
                    message = "Update Failed";
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (success, message);
        }

        public async Task<ObservableCollection<Option>> GetOptions()
        {
            ObservableCollection<Option> options = new ObservableCollection<Option>();
            try
            {
                string query = string.Empty;
                query = @"SELECT id, option_id, option_type, option_name, option_value FROM options;";

                using (NpgsqlDataReader sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, null))
                {
                    // An empty table returns null, not an empty collection, so callers must check
                    // for null before iterating.
                    if (sdr != null && sdr.HasRows)
                    {
                        while (sdr.Read())
                        {
                            Option option = new Option();
                            option.ID = Convert.ToInt32(sdr["id"]);
                            // This direct cast needs option_id to be a non-null uuid. The text
                            // columns go through Convert.ToString, which turns DBNull into an
                            // empty string.
                            option.OptionID = (Guid)sdr["option_id"];
                            option.OptionType = Convert.ToString(sdr["option_type"]) ?? string.Empty;
                            option.OptionName = Convert.ToString(sdr["option_name"]) ?? string.Empty;
                            option.OptionValue = Convert.ToString(sdr["option_value"]) ?? string.Empty;
                            options.Add(option);
                        }
                    }
                    else
                    {
                        options = null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return options;
        }
    }
}
