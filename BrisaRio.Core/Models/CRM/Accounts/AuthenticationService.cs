using System.Net.Http;

namespace BrisaRio.Core.Models.CRM.Accounts
{
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// No Query call builds this route, so appkey is appended here by hand.
        /// </summary>
        public async Task<CRMApiResponse> Authenticate(Authentication authentication)
        {
            try
            {
                // The token is what this call fetches: it is sent without one.
                return await CRMApiClient.SendAsync(HttpMethod.Post, "/api/Accounts/Authenticate?appkey=" + CRMApiClient.AppKey, authentication, useToken: false);
            }
            catch (System.Exception) { throw; }
        }
    }
}
