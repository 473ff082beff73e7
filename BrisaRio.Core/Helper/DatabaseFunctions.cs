/*
 * Checks PostgreSQL catalogs for a database or tablespace and installs and runs a stored procedure
 * from a SQL script embedded in an assembly. All database work goes through PGSQLDataAccess with a
 * database name as the first argument.
 */
using System.IO;
using System.Reflection;

namespace BrisaRio.Core.Helper
{
    public class DatabaseFunctions
    {
        /// <summary>
        /// Runs in the postgres database and reads pg_database, so it needs no connection to the
        /// database being looked for.
        /// </summary>
        public static async Task<bool> IsDatabaseExists(string databaseName)
        {
            try
            {
                // EXISTS always yields one boolean row, so the result is true or false, never
                // empty. The name is compared exactly.
                return Convert.ToBoolean(await PGSQLDataAccess.SQLExecuteScalarAsync("postgres",
                    "SELECT EXISTS (SELECT 1 FROM pg_database WHERE datname = @database_name)",
                    CM => CM.Parameters.AddWithValue("database_name", databaseName)));
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Same pattern as IsDatabaseExists, against pg_tablespace.
        /// </summary>
        public static async Task<bool> IsPGSQLTableSpaceExists(string tableSpaceName)
        {
            try
            {
                return Convert.ToBoolean(await PGSQLDataAccess.SQLExecuteScalarAsync("postgres",
                    "SELECT EXISTS (SELECT 1 FROM pg_tablespace WHERE spcname = @table_space_name)",
                    CM => CM.Parameters.AddWithValue("table_space_name", tableSpaceName)));
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Runs the SQL script held as a manifest resource of the assembly in the database (it defines the procedure), then CALLs the procedure.
        /// </summary>
        public static async Task ExecuteStoredProcedurePG(string resourceName, Assembly assembly, string procedureName, string databaseName)
        {
            try
            {
                string script = string.Empty;
                // A wrong resource name gives null from GetManifestResourceStream; it is turned
                // into a FileNotFoundException that names both the resource and the assembly.
                using (Stream stream = assembly.GetManifestResourceStream(resourceName)
                    ?? throw new FileNotFoundException("Script " + resourceName + " not found in " + assembly.GetName().Name))
                using (StreamReader reader = new StreamReader(stream))
                {
                    script = await reader.ReadToEndAsync();
                }
                // The script must run first, because the CALL that follows needs the procedure it
                // defines. The procedure is called with no arguments.
                await PGSQLDataAccess.SQLExecuteNonQueryAsync(databaseName, script);
                await PGSQLDataAccess.SQLExecuteNonQueryAsync(databaseName, "CALL " + procedureName + "();");
            }
            catch (Exception) { throw; }
        }
    }
}
