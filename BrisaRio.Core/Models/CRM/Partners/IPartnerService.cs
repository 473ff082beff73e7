/*
 * Declares one async call that maps an integer registration number to a CRMApiResponse.
 */
namespace BrisaRio.Core.Models.CRM.Partners
{
    public interface IPartnerService
    {
        Task<CRMApiResponse> GetPartnerIDByRegistrationNo(int registrationNo);
    }
}
