/*
 * Async lead checks and ID lookups by mobile number and email ID, plus saving and updating Lead
 * records; each call returns a CRMApiResponse.
 */
namespace BrisaRio.Core.Models.CRM.Leads
{
    public interface ILeadService
    {
        Task<CRMApiResponse> GetLeadExists(string mobileNo, string emailID, bool isDemoLead);
        Task<CRMApiResponse> GetLeadIDByMobileEmail(string mobileNo, string emailID);
        Task<CRMApiResponse> SaveLead(Lead lead);
        Task<CRMApiResponse> UpdateLead(int id, Lead lead);
    }
}
