/*
 * Declares one async call that saves a DemoLicense and returns a CRMApiResponse.
 */
namespace BrisaRio.Core.Models.CRM.DemoLicenses
{
    public interface IDemoLicenseService
    {
        Task<CRMApiResponse> SaveDemoLicense(DemoLicense demoLicense);
    }
}
