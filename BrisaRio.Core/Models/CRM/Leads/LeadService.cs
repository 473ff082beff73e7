/*
 * Wraps the CRM lead routes through CRMApiClient, each sent with the bearer token. Lookups go by
 * mobile number and email, a save is a POST with the Lead as its body, and an update is a PUT with
 * the id in the query.
 */
using System.Net.Http;

namespace BrisaRio.Core.Models.CRM.Leads
{
    public class LeadService : ILeadService
    {
        /// <summary>
        /// isDemoLead is sent as "True" or "False", the text Convert.ToString gives for a bool.
        /// </summary>
        public async Task<CRMApiResponse> GetLeadExists(string mobileNo, string emailID, bool isDemoLead)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Get, "/api/Leads/GetLeadExists" + CRMApiClient.Query(("mobileno", mobileNo),
                    ("emailid", emailID), ("isdemolead", isDemoLead)));
            }
            catch (System.Exception) { throw; }
        }

        public async Task<CRMApiResponse> GetLeadIDByMobileEmail(string mobileNo, string emailID)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Get, "/api/Leads/GetLeadIDByMobileEmail" + CRMApiClient.Query(("mobileno", mobileNo), ("emailid", emailID)));
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// No query values besides the app key, so the route appends it directly instead of using
        /// Query.
        /// </summary>
        public async Task<CRMApiResponse> SaveLead(Lead lead)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Post, "/api/Leads/SaveLead?appkey=" + CRMApiClient.AppKey, lead);
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// The id travels in the query string and the Lead in the body.
        /// </summary>
        public async Task<CRMApiResponse> UpdateLead(int id, Lead lead)
        {
            try
            {
                return await CRMApiClient.SendAsync(HttpMethod.Put, "/api/Leads/UpdateLead" + CRMApiClient.Query(("id", id)), lead);
            }
            catch (System.Exception) { throw; }
        }
    }
}
