using BrisaRio.Core.Helper;
using Xunit;

namespace BrisaRio.Tests
{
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
                await Assert.ThrowsAnyAsync<Exception>(() => PGSQLDataAccess.SQLServerConnection("postgres"));
            }
            finally
            {
                AppSettings.SQLServerName = "localhost";
                await PGSQLDataAccess.SQLServerConnection("postgres");
            }
        }
    }
}
