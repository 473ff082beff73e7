/*
 * Checks the connection handling and stored-procedure calls against a local PostgreSQL server.
 * AppSettings.SQLServerName is shared state, so the unknown-host case restores localhost and
 * reconnects in finally. That leaves later tests connected to the working server.
 */
using BrisaRio.Core.Helper;
using Xunit;

namespace BrisaRio.Tests
{
    /// <summary>
    /// The Database collection makes these tests run after the shared fixture builds the database,
    /// and never in parallel with the collection's other tests.
    /// </summary>
    [Collection("Database")]
    public class ConnectionTests
    {
        [Fact]
        public async Task ConnectsToTheDatabaseServerAndFailsForAnUnknownHost()
        {
            AppSettings.SQLServerName = "localhost";
            Assert.True(await PGSQLDataAccess.SQLServerConnection("postgres"));

            AppSettings.SQLServerName = "no-such-host.invalid";
            try
            {
                // An unresolvable host makes the connection attempt throw instead of returning
                // false.
                await Assert.ThrowsAnyAsync<Exception>(() => PGSQLDataAccess.SQLServerConnection("postgres"));
            }
            finally
            {
                AppSettings.SQLServerName = "localhost";
                await PGSQLDataAccess.SQLServerConnection("postgres");
            }
        }

        [Fact]
        public async Task RunsStoredProceduresAndReportsAFailedTransaction()
        {
            await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", @"CREATE OR REPLACE PROCEDURE sp_test_new_id(INOUT out_inserted_id uuid DEFAULT NULL,
                INOUT out_success boolean DEFAULT NULL, INOUT out_message text DEFAULT NULL) LANGUAGE plpgsql
                AS $$ BEGIN out_inserted_id := gen_random_uuid(); out_success := true; out_message := 'Saved Successfully'; END; $$;");
            // The procedure's INOUT parameters supply the success flag, the message and the new id
            // returned in the tuple.
            var (success, message, insertedID) = await PGSQLDataAccess.SQLExecuteStoredProcedureAsync("BrisaRio", "sp_test_new_id", null);
            Assert.True(success);
            Assert.Equal("Saved Successfully", message);
            Assert.NotEqual(Guid.Empty, insertedID.Value);

            // the server's own error reaches the caller, not a failed rollback's
            await Assert.ThrowsAsync<Npgsql.PostgresException>(() => PGSQLDataAccess.SQLTransactionAsync("BrisaRio", "UPDATE no_such_table SET x = 1", null));
        }
    }
}
