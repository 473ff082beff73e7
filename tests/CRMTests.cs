/*
 * Runs the CRMServer program on a free loopback port for this test class and checks the CRM client
 * calls against it. That server answers every request with 401. Each call is therefore expected to
 * return status 0, error code 401 and the permission message, and no token is kept. The second
 * test clears the CRM URL and expects the URL lookup to be null, the internet check false and a
 * client call to throw 'Server is down'.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.CRM;
using BrisaRio.Core.Models.CRM.Clients;
using BrisaRio.Core.Models.CRM.CRMLicenses;
using BrisaRio.Core.Models.CRM.OTP;
using Xunit;

namespace BrisaRio.Tests
{
    /// <summary>
    /// Starts the CRM stand-in (stubs/CRMServer) on a free loopback port.
    /// </summary>
    public class CRMServerFixture : IDisposable
    {
        public string Url { get; }
        private readonly Process process;

        public CRMServerFixture()
        {
            // Binding to port 0 lets the system pick a free port. The probe stops at once so the
            // server process can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            // The server dll is expected beside the test assembly and takes the port as its only
            // argument.
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "CRMServer.dll")}\" {port}")
            { RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();      // it writes one line once it listens
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }

    public class CRMTests : IClassFixture<CRMServerFixture>
    {
        private readonly CRMServerFixture server;

        public CRMTests(CRMServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TheLicenceServerRefusesEveryJob()
        {
            AppSettings.CRMApiUrl = server.Url;
            Assert.True(await Common.IsInternetAvailable());

            ICRMLicenseService licenseService = new CRMLicenseService();
            CRMApiResponse[] answers =
            {
                await new ClientService().GetClientByCustomerID("CUST-001"),
                await new OTPService().GetDemoRegistrationOTP("asha@example.com", "9876543210"),
                await licenseService.GetRegisteredSoftwares("CUST-001"),
                await licenseService.GetProductKey("CUST-001", 1, "Full"),
                await licenseService.GetActivateLicense("CUST-001", 1, "Full", "KEY", "MACHINE", "PC"),
                await licenseService.SurrenderLicense("CUST-001", 1, "Full", "MACHINE"),
            };
            Assert.All(answers, answer =>
            {
                Assert.Equal(0, answer.status_cd);
                Assert.Equal("401", answer.error.error_cd);
                Assert.Equal("You do not have permission. Please contact your Administrator.", answer.error.message);
            });
            // Refused logins must leave the stored token empty.
            Assert.Equal(string.Empty, CRMAuthentication.Token);
        }

        [Fact]
        public async Task WithoutTheSettingTheServerIsDown()
        {
            AppSettings.CRMApiUrl = string.Empty;
            try
            {
                Assert.Null(await Common.TorvaDorCRMApiUri());
                Assert.False(await Common.IsInternetAvailable());
                Exception ex = await Assert.ThrowsAnyAsync<Exception>(() => new ClientService().GetClientByCustomerID("CUST-001"));
                Assert.StartsWith("Server is down", ex.Message);
            }
            finally
            {
                // Restored because AppSettings is static and both tests share it, as well as the
                // fixture.
                AppSettings.CRMApiUrl = server.Url;
            }
        }
    }
}
