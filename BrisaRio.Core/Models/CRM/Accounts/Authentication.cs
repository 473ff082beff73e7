/*
 * Login name and password sent as the body of the CRM authentication request.
 */
namespace BrisaRio.Core.Models.CRM.Accounts
{
    public class Authentication
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
