/*
 * Exercises the database that the shared fixture builds. It checks the create script's tables and
 * version, an upgrade from the first version, the seeded administrator login, the options loader
 * and the master-table lookups. Every test in the Database collection shares this one database.
 * For that reason, the options test rewrites the options table in finally.
 */
using BrisaRio.Core.Helper;
using Xunit;

namespace BrisaRio.Tests
{
    [Collection("Database")]
    public class DatabaseTests
    {
        [Fact]
        public async Task CreatesAndUpdatesTheDatabase()
        {
            // The fourteen tables the create script must make; counting them in information_schema
            // checks all of them in one query.
            string[] tables = { "users", "user_roles", "user_role_permission", "registration_details", "licenses", "products_master",
                "client_pc_details", "mail_accounts", "sent_mails", "state_master", "year_master", "contact_details", "options", "db_version" };
            // count(*) comes back as a PostgreSQL bigint, hence the cast to long. The array is
            // passed as one parameter for ANY.
            long found = (long)await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio",
                "SELECT count(*) FROM information_schema.tables WHERE table_schema = 'public' AND table_name = ANY(@names)",
                CM => CM.Parameters.AddWithValue("names", tables));
            Assert.Equal(tables.Length, found);
            Assert.True(await DatabaseFunctions.IsDatabaseExists("BrisaRio"));
            Assert.False(await DatabaseFunctions.IsDatabaseExists("NoSuchBrisaRioDatabase"));
            Assert.True(await DatabaseFunctions.IsPGSQLTableSpaceExists("pg_default"));
            Assert.False(await DatabaseFunctions.IsPGSQLTableSpaceExists("NoSuchBrisaRioTS"));
            Assert.Equal(Convert.ToInt32(BrisaRioFunctions.LatestBrisaRioDBVersion.Replace(".", "")), await BrisaRioFunctions.GetDatabaseVersion("BrisaRio"));

            // a 1.0.0.0 database, whose passwords were encrypted under a key, gets them hashed
            await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", "UPDATE db_version SET db_version = '1.0.0.0'; " +
                "ALTER TABLE users ALTER COLUMN user_password TYPE bytea USING pgp_sym_encrypt('admin', 'YOUR_ENCRYPTION_KEY')");
            // After the update, the version check and the login below show that the old encrypted
            // password became one ValidateUser accepts.
            await DatabaseFunctions.ExecuteStoredProcedurePG(DatabaseFixture.UpdateScript, typeof(DatabaseTests).Assembly, "sp_update_torvador_pro_tables", "BrisaRio");
            Assert.Equal(Convert.ToInt32(BrisaRioFunctions.LatestBrisaRioDBVersion.Replace(".", "")), await BrisaRioFunctions.GetDatabaseVersion("BrisaRio"));
            Assert.True(await UserHelper.ValidateUser("admin", "admin", false));
        }

        [Fact]
        public async Task AMissingScriptIsReported()
        {
            // An unknown resource name must surface as a FileNotFoundException.
            await Assert.ThrowsAsync<FileNotFoundException>(() => DatabaseFunctions.ExecuteStoredProcedurePG(
                "BrisaRio.Scripts.SQL.StoredProcedures.NoSuchScript.sql", typeof(DatabaseTests).Assembly, "sp_create_torvador_pro_tables", "BrisaRio"));
        }

        [Fact]
        public async Task LogsTheSeededAdministratorIn()
        {
            // The checks after this call on UserHelper's name and flags depend on the seeded admin
            // row.
            Assert.True(await UserHelper.ValidateUser("admin", "admin", true));
            Assert.Equal("admin", UserHelper.UserName);
            Assert.True(UserHelper.IsAdmin);
            Assert.True(UserHelper.IsSystemDefined);

            // A wrong password and an unknown user both give false, not an exception.
            Assert.False(await UserHelper.ValidateUser("admin", "wrong", false));
            Assert.False(await UserHelper.ValidateUser("nobody", "admin", false));
        }

        [Fact]
        public async Task SetsOptionsFromTheSeed()
        {
            // Set to false first, so the assertion proves SetOptions read true from the seed
            // rather than a leftover value.
            OptionsHelper.LoginSystem = false;
            await OptionsHelper.SetOptions();
            Assert.True(OptionsHelper.LoginSystem);

            // a database without the entry keeps the login page on
            await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", "DELETE FROM options WHERE option_name = 'LOGINSYSTEM'; " +
                "INSERT INTO options (option_type, option_name, option_value) VALUES ('SYSTEM', 'DEFAULTBROWSER', 'Firefox')");
            try
            {
                await OptionsHelper.SetOptions();
                Assert.True(OptionsHelper.LoginSystem);
                Assert.Equal("Firefox", OptionsHelper.DefaultBrowser);
            }
            finally
            {
                // Replaces the whole options table with a single LOGINSYSTEM row set to True.
                await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", "DELETE FROM options; INSERT INTO options (option_type, option_name, option_value) VALUES ('SYSTEM', 'LOGINSYSTEM', 'True')");
            }
        }

        [Fact]
        public async Task AnswersFromTheMasterTables()
        {
            // The lookups below are not awaited, so they depend on this load having finished
            // first.
            await TorvaDorMasterTables.SetMasterTables();

            Assert.Equal("2026-2027", BrisaRioFunctions.GetFinYearByYearID(LicenseDetails.YearAvailable));
            Assert.Equal(LicenseDetails.YearAvailable, BrisaRioFunctions.GetYearIDByFinYear("2026-2027"));
            // An unknown financial year gives 0 instead of throwing.
            Assert.Equal(0, BrisaRioFunctions.GetYearIDByFinYear("1999-2000"));
            Assert.Equal(2026, BrisaRioFunctions.GetShortYearByYearID(LicenseDetails.YearAvailable));
            Assert.Equal(2026, (await new BrisaRio.Core.Models.YearMasters.YearMasterService().GetYearByID(LicenseDetails.YearAvailable)).ShortYear);
            Assert.Equal("Select", BrisaRioFunctions.GetAllStates()[0].StateName);
            Assert.Single(BrisaRioFunctions.GetAllStates(), state => state.StateName == "Select");
            Assert.Equal("Maharashtra", BrisaRioFunctions.GetStateNameByITStateID(19));
        }
    }
}
