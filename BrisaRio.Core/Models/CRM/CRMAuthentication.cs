/*
 * Keeps one CRM bearer token in a static property for the whole process and fills it on demand.
 * SetCRMAuthToken sends encrypted credentials to an AuthenticationService and stores the returned
 * token. The service classes call it before each request and then read Token into their
 * Authorization header.
 */
using System.Threading.Tasks;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.CRM.Accounts;

namespace BrisaRio.Core.Models.CRM
{
    public class CRMAuthentication
    {
        public static string Token { get; set; } = string.Empty;
        private static readonly IAuthenticationService authenticationService = new AuthenticationService();
        public static async Task SetCRMAuthToken()
        {
            try
            {

                // Authenticates only while no token is cached; nothing here refreshes or clears a
                // stored token.
                if (string.IsNullOrEmpty(Token))
                {
                    CRMApiResponse authResponse = new();
                    Authentication _Authentication = new();
                    _Authentication.UserName = EncryptDecrypt.Encrypt("admin");
                    _Authentication.Password = EncryptDecrypt.Encrypt("<CRM_PASSWORD>");
                    authResponse = await authenticationService.Authenticate(_Authentication);
                    if (authResponse != null)
                    {
                        // Token is set only when status_cd equals 1, so after a failed attempt it
                        // stays empty and the next call retries.
                        if (authResponse.status_cd.Equals(1))
                        {
                            Token = authResponse.Token;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
