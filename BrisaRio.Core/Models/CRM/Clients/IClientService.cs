/*
 * Async client lookups by customer ID and an update by numeric id, each returning a
 * CRMApiResponse.
 */
namespace BrisaRio.Core.Models.CRM.Clients
{
    public interface IClientService
    {
        Task<CRMApiResponse> GetClientByCustomerID(string customerID);
        Task<CRMApiResponse> UpdateClient(int id, Client client);
        Task<CRMApiResponse> GetClientIDByCustomerID(string customerID);
    }
}
