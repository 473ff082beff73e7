/*
 * Holds application options as static properties with built-in defaults, which SetOptions
 * overwrites from the option service once it is awaited. Each value is the first option that
 * matches its type and name. FilesLocation keeps its default because SetOptions never sets it.
 */
using System.Data;
using static BrisaRio.Core.Helper.BrisaRioFunctions;
using BrisaRio.Core.Models.Options;
using System.Linq;

namespace BrisaRio.Core.Helper
{
    public class OptionsHelper
    {
        public static readonly IOptionService optionService = new OptionService();

        public static bool LoginSystem { get; set; } = true;
        public static string FilesLocation { get; set; } = "Server";
        public static string DefaultBrowser { get; set; }
        public static string AdditionalBackupPath { get; set; }

        public async static Task SetOptions()
        {
            try
            {
                var lsOptions = await optionService.GetOptions();

                if (lsOptions != null)
                {
                    // A missing option falls back to "True"; Convert.ToBoolean accepts only "True"
                    // or "False" text, in any case, and throws FormatException on anything else.
                    LoginSystem = Convert.ToBoolean(lsOptions.Where(w => w?.OptionType == "SYSTEM" && w?.OptionName == "LOGINSYSTEM").Select(s => s?.OptionValue).FirstOrDefault() ?? "True");
                    // Both this value and AdditionalBackupPath become null when no matching option
                    // exists.
                    DefaultBrowser = lsOptions.Where(w => w?.OptionType == "SYSTEM" && w?.OptionName == "DEFAULTBROWSER").Select(s => s?.OptionValue).FirstOrDefault();
                    AdditionalBackupPath = lsOptions.Where(w => w?.OptionType == "GENERAL" && w?.OptionName == "ADDITIONALBACKUPPATH").Select(s => s?.OptionValue).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
