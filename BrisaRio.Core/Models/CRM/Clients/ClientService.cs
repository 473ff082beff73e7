/*
 * Wraps the CRM client routes through CRMApiClient, each sent with the bearer token. Lookups are
 * GETs keyed by customer id; an update is a PUT.
 */
using System.Net.Http;

namespace BrisaRio.Core.Models.CRM.Clients
{
    public class ClientService : IClientService
    {
        public async Task<CRMApiResponse> GetClientByCustomerID(string customerID)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Get, "/api/Clients/GetClientByCustomerID" + CRMApiClient.Query(("customerid", customerID)));
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// The numeric id goes in the query string and the whole Client is sent as the JSON body.
        /// </summary>
        public async Task<CRMApiResponse> UpdateClient(int id, Client client)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Put, "/api/Clients/UpdateClient" + CRMApiClient.Query(("id", id)), client);
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Returns the answer as the server sends it; the id is not extracted here.
        /// </summary>
        public async Task<CRMApiResponse> GetClientIDByCustomerID(string customerID)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Get, "/api/Clients/GetClientIDByCustomerID" + CRMApiClient.Query(("customerid", customerID)));
            }
            catch (System.Exception) { throw; }
        }
    }
}
