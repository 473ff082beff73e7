/*
 * Builds and sends CRM requests. Query turns named values into an escaped query string that ends
 * with the app key. SendAsync resolves the server address, sets a bearer token when asked, sends
 * the request with an optional JSON body and turns the answer into a CRMApiResponse. Every
 * SendAsync call first makes the probe request of Common.TorvaDorCRMApiUri, then its own.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.CRM
{
    /// <summary>
    /// Sends one request to the CRM / activation server the way PartnerService does:
    /// the address from Common.TorvaDorCRMApiUri, the CRMAuthentication token,
    /// 401 and 404 answered with error responses, JSON read otherwise.
    /// </summary>
    internal static class CRMApiClient
    {
        /// <summary>
        /// Appended as appkey by Query, and directly by callers that build a route without Query.
        /// </summary>
        internal const string AppKey = "<CRM_APP_KEY>";

        /// <summary>
        /// Names are used as given. Values go through Convert.ToString, with null becoming empty,
        /// and are then escaped. For example, ("customerid", "A B") and ("productid", 5) give
        /// "?customerid=A%20B&amp;productid=5&amp;appkey=" followed by the key.
        /// </summary>
        internal static string Query(params (string name, object value)[] parameters)
        {
            return "?" + string.Join("&", parameters.Select(p => p.name + "=" + Uri.EscapeDataString(Convert.ToString(p.value) ?? string.Empty)))
                + "&appkey=" + AppKey;
        }

        /// <summary>
        /// With useToken false, no Authorization header is sent; this is used by the call that
        /// obtains the token. A body is sent as JSON only when it is not null.
        /// </summary>
        internal static async Task<CRMApiResponse> SendAsync(HttpMethod method, string route, object body = null, bool useToken = true)
        {
            CRMApiResponse cRMApiResponse = new();
            try
            {
                string serverURL = string.Empty;
                string serverHost = string.Empty;

                // The probe gives null when the setting is empty or the server does not answer
                // within 10 seconds. Here that becomes an exception, so callers get a throw, not
                // an error response.
                string[] serverURLDetails = await Common.TorvaDorCRMApiUri();
                if (serverURLDetails == null)
                {
                    throw new System.Exception("Server is down. Please try again latter or contact product support.");
                }
                serverURL = serverURLDetails[0];
                serverHost = serverURLDetails[1];

                // The routes passed in start with '/', which joins them to serverURL after its
                // trailing slash was trimmed.
                Uri requestUri = new(serverURL + route);
                if (useToken)
                {
                    // This must run before Token is read into the Authorization header below,
                    // since that line only reads Token.
                    await CRMAuthentication.SetCRMAuthToken();
                }
                using (HttpClient httpclient = new())
                {
                    // The authority from the probe is the host plus any non-default port.
                    httpclient.DefaultRequestHeaders.Add("Host", serverHost);
                    httpclient.DefaultRequestHeaders.Accept.Clear();
                    httpclient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    if (useToken)
                    {
                        httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", CRMAuthentication.Token);
                    }
                    // Each request gets 60 seconds, against 10 for the probe.
                    httpclient.Timeout = new TimeSpan(0, 0, 60);
                    using (HttpRequestMessage request = new(method, requestUri))
                    {
                        if (body != null)
                        {
                            // body.GetType() serializes the properties of the runtime type, not of
                            // object.
                            request.Content = JsonContent.Create(body, body.GetType());
                        }
                        using (HttpResponseMessage response = await httpclient.SendAsync(request))
                        {
                            // A 401 or 404 comes back as a CRMApiResponse with status_cd 0 and a
                            // filled error, not as a throw.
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
                                CRMApiResponse.Error error = new();
                                cRMApiResponse.status_cd = 0;
                                error.error_cd = "501";
                                error.message = "Unable to contact to Activation Server.";
                                cRMApiResponse.error = error;
                                return cRMApiResponse;
                            }
                            else
                            {
                                // Any other status, success or failure, is read as a JSON
                                // CRMApiResponse. A body that is not that JSON throws here.
                                return await response.Content.ReadFromJsonAsync<CRMApiResponse>();
                            }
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
