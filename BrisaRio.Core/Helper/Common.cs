using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;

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
                // The trailing slash is trimmed, so the returned url never ends with "/".
                string url = AppSettings.CRMApiUrl.TrimEnd('/');
                if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                {
                    return null;
                }
                using (HttpClient httpClient = new() { Timeout = TimeSpan.FromSeconds(10) })
                {
                    // Any HTTP answer counts, error statuses included. Only a failed request or
                    // the 10-second timeout gives null. The response is disposed at once because
                    // only the answer matters.
                    using (await httpClient.GetAsync(uri))
                    {
                        return new[] { url, uri.Authority };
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

        /// <summary>
        /// The text in the case asked for: "TITLE" gives Title Case; any other case leaves it as it is.
        /// </summary>
        public static string ConvertTextCase(string text, string textCase)
        {
            try
            {
                if (string.IsNullOrEmpty(text) || textCase != "TITLE")
                {
                    return text;
                }
                // The text is lower-cased first because ToTitleCase leaves all-capital words
                // unchanged, e.g. "NEW DELHI" would stay as it is.
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
            }
            catch (Exception) { throw; }
        }

        public static bool IsValidEmailID(string emailID)
        {
            return !string.IsNullOrEmpty(emailID) && Regex.IsMatch(emailID.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// An Indian mobile number: ten digits, the first 6 to 9.
        /// </summary>
        public static bool IsValidMobileNo(string mobileNo)
        {
            return !string.IsNullOrEmpty(mobileNo) && Regex.IsMatch(mobileNo.Trim(), @"^[6-9][0-9]{9}$");
        }

        public static bool IsValidDate(string date)
        {
            // Parsing uses the current culture, so "13/01/2024" passes or fails depending on the
            // machine's locale.
            return DateTime.TryParse(date, out _);
        }

        /// <summary>
        /// Starts a program elevated (Windows asks for consent) and, when asked to, waits for it to end.
        /// </summary>
        public static void RunProcessAsAdmin(string fileName, bool waitForExit)
        {
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true, Verb = "runas" }))
                {
                    if (waitForExit)
                    {
                        // Process.Start can return null when the shell hands the file to an
                        // existing process. If the user declines the consent prompt, Start throws
                        // Win32Exception.
                        process?.WaitForExit();
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Whether the process runs with administrator rights (elevated on Windows).
        /// </summary>
        public static bool IsRunAsAdmin()
        {
            return Environment.IsPrivilegedProcess;
        }

        public static bool ConvertToBoolean(object value)
        {
            // Only text that parses as a boolean "true" (any case) gives true. Null, 1 and any
            // other text give false.
            return bool.TryParse(Convert.ToString(value), out bool result) && result;
        }

        public static string ConvertToString(object value)
        {
            // Null and DBNull both come back as an empty string.
            return Convert.ToString(value) ?? string.Empty;
        }

        /// <summary>
        /// The product's databases (the database utilities list them).
        /// </summary>
        public static List<string> GetAllDatabases()
        {
            return new List<string> { BrisaRioFunctions.DatabaseName };
        }
    }
}
