/*
 * Runs one end-to-end pass over the licence flow against the shared database. It clears the
 * product's licence row, then alternately saves a record through the licence service and reloads
 * the static licence state, asserting what that state reports after each save. Each assertion
 * reads state loaded from the rows saved just before it, so the steps must stay in this order.
 */
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.Licenses;
using Xunit;

namespace BrisaRio.Tests
{
    /// <summary>
    /// Classes in the "Database" collection are not run in parallel with each other, so these steps
    /// cannot interleave with the other database tests.
    /// </summary>
    [Collection("Database")]
    public class LicenseTests
    {
        private const int ProductID = 1;
        private readonly ILicenseService licenseService = new LicenseService();

        [Fact]
        public async Task LicenceChecksStayInForce()
        {
            // Clearing first makes the unlicensed check hold whatever an earlier run left. The
            // result is ignored because the row may not exist.
            await licenseService.DeleteLicenseByProductID(ProductID);
            await LicenseDetails.LoadProductsLicense();
            Assert.False(LicenseDetails.IsProductsLicensed());

            await licenseService.SaveLicense(new License
            {
                ProductID = ProductID, LicenseType = "Demo", ProductType = "Full", MachineID = LicenseDetails.MachineID,
                DemoDate = new DateTime(2026, 12, 1), LicenseStatus = "Demo"
            });
            await LicenseDetails.LoadProductsLicense();
            Assert.Equal("Demo", LicenseDetails.GetLicenseType(BrisaRioFunctions.ProductName));
            Assert.False(LicenseDetails.IsProductLicensed(BrisaRioFunctions.ProductName));

            await licenseService.SaveLicense(new License
            {
                ProductID = ProductID, LicenseType = "Registered", ProductType = "Full", ProductKey = "ABCDE-FGHIJ-KLMNO",
                MachineID = LicenseDetails.MachineID, ActivationID = "00000-00000-00000-00000-00000", ActivationDate = DateTime.Now, LicenseStatus = "Activated"
            });
            await LicenseDetails.LoadProductsLicense();
            // After the registered record is saved, the reloaded state reports the type as
            // "Tempered" rather than the stored "Registered", and the products still count as
            // unlicensed.
            Assert.Equal("Tempered", LicenseDetails.GetLicenseType(BrisaRioFunctions.ProductName));
            Assert.False(LicenseDetails.IsProductsLicensed());

            string installationID = LicenseDetails.GenerateInstallationID(ProductID, "Full", "ABCDE-FGHIJ-KLMNO", LicenseDetails.MachineID, 21, 0);
            Assert.False(LicenseDetails.ValidateLicense(installationID, "00000-00000-00000-00000-00000"));
            Assert.False(LicenseDetails.ValidateLicense(installationID, string.Empty));

            // The first delete must succeed because a row exists. The second must fail, so a
            // delete that matches no row reports failure.
            Assert.True((await licenseService.DeleteLicenseByProductID(ProductID)).success);
            Assert.False((await licenseService.DeleteLicenseByProductID(ProductID)).success);
        }
    }
}
