/*
 * Declares one async call that authenticates an Authentication value and returns a CRMApiResponse.
 */
namespace BrisaRio.Core.Models.CRM.Accounts
{
    public interface IAuthenticationService
    {
        Task<CRMApiResponse> Authenticate(Authentication authentication);
    }
}
