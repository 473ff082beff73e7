/*
 * Async CRM license calls keyed by customer ID, product ID and product type. Every call returns a
 * CRMApiResponse, and the activate and surrender calls also take a machine ID.
 */
namespace BrisaRio.Core.Models.CRM.CRMLicenses
{
    public interface ICRMLicenseService
    {
        Task<CRMApiResponse> GetActivateLicense(string customerID, int productID, string productType, string productKey, string machineID, string machineName);
        Task<CRMApiResponse> GetRegisteredSoftwares(string customerID);
        Task<CRMApiResponse> GetProductKey(string customerID, int productID, string productType);
        Task<CRMApiResponse> SurrenderLicense(string customerID, int productID, string productType, string machineID);
    }
}
