/*
 * Asks the CRM web API for a partner ID by registration number. It gets the server URL and host
 * from Common.TorvaDorCRMApiUri, makes sure CRMAuthentication holds a token, then sends one GET
 * through a new HttpClient. A 401 or 404 reply becomes a CRMApiResponse with status_cd 0 and an
 * error object. Any other status is read as CRMApiResponse JSON from the body, and exceptions
 * reach the caller unchanged.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.CRM.Partners;

namespace BrisaRio.Core.Models.CRM.Partners
{
    public class PartnerService : IPartnerService
    {
        public async Task<CRMApiResponse> GetPartnerIDByRegistrationNo(int registrationNo)
        {
            CRMApiResponse cRMApiResponse = new();
            try
            {

                string serverURL = string.Empty;
                string serverHost = string.Empty;

                // Index 0 is read as the base URL and index 1 as the Host header value; a null
                // array stops the call with an exception.
                string[] serverURLDetails = await Common.TorvaDorCRMApiUri();
                if (serverURLDetails == null)
                {
                    throw new System.Exception("Server is down. Please try again latter or contact product support.");
                }
                serverURL = serverURLDetails[0];
                serverHost = serverURLDetails[1];

                // With registrationNo 42, the base URL is followed by
                // /api/Partners/GetPartnerIDByRegistrationNo?registrationno=42 and then the appkey
                // parameter.
                Uri requestUri = new(serverURL + "/api/Partners/GetPartnerIDByRegistrationNo?registrationno=" + registrationNo.ToString() + "&appkey=<CRM_APP_KEY>");
                // Must finish before the Authorization header below reads CRMAuthentication.Token;
                // if authentication did not succeed, that header carries an empty token.
                await CRMAuthentication.SetCRMAuthToken();
                using (HttpClient httpclient = new())
                {
                    httpclient.DefaultRequestHeaders.Add("Host", serverHost);
                    httpclient.DefaultRequestHeaders.Accept.Clear();
                    httpclient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", CRMAuthentication.Token);
                    // After 60 seconds the GET is cancelled and the resulting exception propagates
                    // instead of an error response.
                    httpclient.Timeout = new TimeSpan(0, 0, 60);
                    using (HttpResponseMessage response = await httpclient.GetAsync(requestUri))
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            CRMApiResponse.Error error = new();
                            cRMApiResponse.status_cd = 0;
                            error.error_cd = "401";
                            error.message = "You do not have permission. Please contact your Administrator.";
                            cRMApiResponse.error = error;
                            return cRMApiResponse;
                        }
                        else if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            // A 404 is reported to the caller with error code 501.
                            CRMApiResponse.Error error = new();
                            cRMApiResponse.status_cd = 0;
                            error.error_cd = "501";
                            error.message = "Unable to contact to Activation Server.";
                            cRMApiResponse.error = error;
                            return cRMApiResponse;
                        }
                        else
                        {
                            // Every other status, server errors included, is parsed as JSON; a
                            // body that is not valid JSON throws.
                            return await response.Content.ReadFromJsonAsync<CRMApiResponse>();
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
