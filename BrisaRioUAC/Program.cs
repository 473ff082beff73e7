using BrisaRio.Core.Helper;
using Microsoft.Win32;

namespace BrisaRioUAC
{
    /// <summary>
    /// BrisaRio runs this program elevated to write what only an administrator may write. Its arguments come
    /// encrypted with EncryptDecrypt.Encrypt: "WriteRegistry", the sub key, the key name and the value, written
    /// under HKEY_LOCAL_MACHINE.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Exit codes: 0 when the value is written, 1 for a wrong command or argument count, 2 for
        /// any exception, decryption included.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                // Every argument, the command word too, is decrypted before it is compared.
                string[] values = args.Select(EncryptDecrypt.Decrypt).ToArray();
                if (values.Length == 4 && values[0] == "WriteRegistry")
                {
                    // The value is always stored as a string.
                    RegistryInfo.WriteRegistry(Registry.LocalMachine, values[1], values[2], values[3], RegistryValueKind.String);
                    return 0;
                }
                Console.Error.WriteLine("Usage: BrisaRioUAC WriteRegistry <sub key> <key name> <value>, each encrypted.");
                return 1;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Unable to process. Error is: " + ex.Message);
                return 2;
            }
        }
    }
}
