using System.Net.Http;

namespace BrisaRio.Core.Helper
{
    public class Common
    {
        /// <summary>
        /// The CRM / activation server's address (AppSettings.CRMApiUrl) as { url, host } when it answers an HTTP request;
        /// null when the setting is empty or the server doesn't answer.
        /// </summary>
        public static async Task<string[]> TorvaDorCRMApiUri()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(AppSettings.CRMApiUrl) || !Uri.TryCreate(AppSettings.CRMApiUrl.TrimEnd('/'), UriKind.Absolute, out Uri uri))
                {
                    return null;
                }
                using (HttpClient httpClient = new() { Timeout = TimeSpan.FromSeconds(10) })
                {
                    using (await httpClient.GetAsync(uri))
                    {
                        return new[] { uri.GetLeftPart(UriPartial.Authority) + uri.AbsolutePath.TrimEnd('/'), uri.Authority };
                    }
                }
            }
            catch (HttpRequestException) { return null; }
            catch (TaskCanceledException) { return null; }
        }

        /// <summary>
        /// Whether the CRM / activation server answers; no other host is contacted.
        /// </summary>
        public static async Task<bool> IsInternetAvailable()
        {
            try
            {
                return await TorvaDorCRMApiUri() != null;
            }
            catch (Exception) { throw; }
        }
    }
}
