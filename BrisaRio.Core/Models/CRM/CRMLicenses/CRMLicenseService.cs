/*
 * Wraps the CRM license routes. Each method sends a GET through CRMApiClient with the bearer
 * token, and its arguments go in the query string built by Query. The server's answer is passed
 * back unchanged, so success or failure is read from the returned CRMApiResponse.
 */
using System.Net.Http;

namespace BrisaRio.Core.Models.CRM.CRMLicenses
{
    public class CRMLicenseService : ICRMLicenseService
    {
        /// <summary>
        /// All six values go in the query, productID as its decimal text (5 becomes "productid=5").
        /// Values are escaped, so a machine name with spaces or '&amp;' stays one parameter.
        /// </summary>
        public async Task<CRMApiResponse> GetActivateLicense(string customerID, int productID, string productType, string productKey, string machineID, string machineName)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Get, "/api/CRMLicenses/GetActivateLicense" + CRMApiClient.Query(("customerid", customerID),
                    ("productid", productID), ("producttype", productType), ("productkey", productKey), ("machineid", machineID), ("machinename", machineName)));
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Only the customer id is sent; the answer lists that customer's registered software as
        /// the server returns it.
        /// </summary>
        public async Task<CRMApiResponse> GetRegisteredSoftwares(string customerID)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Get, "/api/CRMLicenses/GetRegisteredSoftwares" + CRMApiClient.Query(("customerid", customerID)));
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Identifies the product by customer, product id and product type, with no machine
        /// details.
        /// </summary>
        public async Task<CRMApiResponse> GetProductKey(string customerID, int productID, string productType)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Get, "/api/CRMLicenses/GetProductKey" + CRMApiClient.Query(("customerid", customerID),
                    ("productid", productID), ("producttype", productType)));
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Also a GET. It adds machineID, so the request names the machine whose license is
        /// surrendered.
        /// </summary>
        public async Task<CRMApiResponse> SurrenderLicense(string customerID, int productID, string productType, string machineID)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Get, "/api/CRMLicenses/SurrenderLicense" + CRMApiClient.Query(("customerid", customerID),
                    ("productid", productID), ("producttype", productType), ("machineid", machineID)));
            }
            catch (System.Exception) { throw; }
        }
    }
}
