/*
 * Requests a demo-registration OTP for an email ID and mobile number, returning a CRMApiResponse.
 */
namespace BrisaRio.Core.Models.CRM.OTP
{
    public interface IOTPService
    {
        Task<CRMApiResponse> GetDemoRegistrationOTP(string emailID, string mobileNo);
    }
}
