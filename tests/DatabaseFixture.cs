using BrisaRio.Core.Helper;
using Npgsql;
using Xunit;

namespace BrisaRio.Tests
{
    /// <summary>
    /// Creates the BrisaRio database once for the tests that share it: a plain CREATE DATABASE (the program's
    /// Windows collation does not exist here), the extensions, then the create script as the program runs it.
    /// </summary>
    public class DatabaseFixture : IAsyncLifetime
    {
        public const string CreateScript = "BrisaRio.Scripts.SQL.StoredProcedures.sp_CreateBrisaRioTables.sql";
        public const string UpdateScript = "BrisaRio.Scripts.SQL.StoredProcedures.sp_UpdateBrisaRioTables.sql";

        public async Task InitializeAsync()
        {
            AppSettings.SQLServerName = "localhost";
            await PGSQLDataAccess.SQLServerConnection("postgres");
            // Empties the connection pools so no idle pooled connection outlives the forced drop
            // below.
            NpgsqlConnection.ClearAllPools();
            // FORCE ends other sessions on the database, so the drop does not fail on open
            // connections and each run starts empty.
            await PGSQLDataAccess.SQLExecuteNonQueryAsync("postgres", @"DROP DATABASE IF EXISTS ""BrisaRio"" WITH (FORCE);");
            // template0 lets the encoding be set independently of template1's.
            await PGSQLDataAccess.SQLExecuteNonQueryAsync("postgres", @"CREATE DATABASE ""BrisaRio"" ENCODING 'UTF8' TEMPLATE template0;");
            // pgcrypto supplies pgp_sym_encrypt, which the upgrade test uses.
            await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", @"CREATE EXTENSION IF NOT EXISTS ""pgcrypto"" WITH SCHEMA public;
                CREATE EXTENSION IF NOT EXISTS ""uuid-ossp"" WITH SCHEMA public;");
            await DatabaseFunctions.ExecuteStoredProcedurePG(CreateScript, typeof(DatabaseFixture).Assembly, "sp_create_torvador_pro_tables", "BrisaRio");
        }

        /// <summary>
        /// Nothing to tear down, because the next run drops the database first.
        /// </summary>
        public Task DisposeAsync() => Task.CompletedTask;
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
