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
        public static string ColorTheme { get; set; } = "Light";
    }
}
