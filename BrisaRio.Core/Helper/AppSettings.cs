/*
 * Process-wide settings held in static properties, so every reader shares one mutable copy that
 * any code can overwrite. Values start empty until assigned, except the colour theme and the CRM
 * address, which comes from an environment variable read once.
 */
using System.ComponentModel.DataAnnotations;

namespace BrisaRio.Core.Helper
{
    public class AppSettings
    {

        public static string InstallationType { get; set; } = string.Empty;
        public static string ServerName { get; set; } = string.Empty;
        public static string SQLServerName { get; set; } = string.Empty;
        public static string SQLServerPassword { get; set; } = string.Empty;
        public static string DatabaseConnectionType { get; set; } = string.Empty;
        public static string NetworkSoftwarePath { get; set; } = string.Empty;
        public static string CustomerID { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the other settings, this one defaults to "Light" rather than an empty string.
        /// </summary>
        public static string ColorTheme { get; set; } = "Light";
        // The CRM / activation server's address: a setting, never a fixed host.
        public static string CRMApiUrl { get; set; } = Environment.GetEnvironmentVariable("TORVADOR_CRM_URL") ?? string.Empty;
    }
}
