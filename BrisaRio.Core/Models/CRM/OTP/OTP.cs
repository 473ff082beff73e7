/*
 * Holds a pair of one-time codes, one for email, one for mobile.
 */
namespace BrisaRio.Core.Models.CRM.OTP
{
    public class OTP
    {
        public string EmailOTP { get; set; }
        public string MobileOTP { get; set; }
    }
}
