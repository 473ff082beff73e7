/*
 * Asks the CRM server, with the bearer token, for a demo-registration OTP for an email and mobile
 * number.
 */
using System.Net.Http;

namespace BrisaRio.Core.Models.CRM.OTP
{
    public class OTPService : IOTPService
    {
        public async Task<CRMApiResponse> GetDemoRegistrationOTP(string emailID, string mobileNo)
        {
            try
            {
                // Both values go escaped in the query string.
                return await CRMApiClient.SendAsync(HttpMethod.Get, "/api/OTP/GetDemoRegistrationOTP" + CRMApiClient.Query(("emailid", emailID), ("mobileno", mobileNo)));
            }
            catch (System.Exception) { throw; }
        }
    }
}
