/*
 * Reads, writes, deletes and tests for named values under a subkey of a caller-supplied registry
 * root. Each method opens the subkey itself and disposes it before returning, so no handle is
 * shared between calls. A null root, subkey or value name makes every method do nothing and return
 * an empty string or false. Registry exceptions reach the caller unchanged.
 */
using Microsoft.Win32;
using System;
using System.Security.Principal;

namespace BrisaRio.Core.Helper
{
    /// <summary>
    /// class for read / write / delete Registry items
    /// </summary>
    public class RegistryInfo
    {
        /// <summary>
        /// Convert.ToString turns a missing subkey or missing value into an empty string, and turns
        /// a DWORD of 5 into "5".
        /// </summary>
        public static string ReadRegistry(RegistryKey registryKey, string subKey, string keyName)
        {
            string strReturnValue = string.Empty;
            try
            {
                if (registryKey != null && subKey != null && keyName != null)
                {
                    using (RegistryKey regKeyAppRoot = registryKey.OpenSubKey(subKey))
                    {
                        if (regKeyAppRoot != null)
                        {
                            strReturnValue = Convert.ToString(regKeyAppRoot.GetValue(keyName));
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return strReturnValue;
        }

        /// <summary>
        /// CreateSubKey opens the subkey for writing and creates any missing levels along the path.
        /// An existing value with the same name is overwritten with the new kind.
        /// </summary>
        public static void WriteRegistry(RegistryKey registryKey, string subKey, string keyName, string value, RegistryValueKind registryValueKind)
        {
            try
            {
                if (registryKey != null && subKey != null && keyName != null)
                {
                    using (RegistryKey regKeyAppRoot = registryKey.CreateSubKey(subKey))
                    {
                        regKeyAppRoot.SetValue(keyName, value, registryValueKind);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void DeleteRegistry(RegistryKey registryKey, string subKey, string keyName)
        {
            try
            {
                if (registryKey != null && subKey != null && keyName != null)
                {
                    // CreateSubKey creates the subkey if it is absent and opens it writable.
                    // DeleteValue then throws if keyName is not present.
                    using (RegistryKey regKeyAppRoot = registryKey.CreateSubKey(subKey))
                    {
                        if (regKeyAppRoot != null)
                        {
                            regKeyAppRoot.DeleteValue(keyName);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Tests for the named value, not the subkey. The result is true only when the subkey opens
        /// and GetValue returns non-null for keyName.
        /// </summary>
        public static bool CheckRegistryKeyExists(RegistryKey registryKey, string subKey, string keyName)
        {
            bool blnReturnValue = false;
            try
            {
                if (registryKey != null && subKey != null && keyName != null)
                {
                    using (RegistryKey regKeyAppRoot = registryKey.OpenSubKey(subKey))
                    {
                        if (regKeyAppRoot != null)
                        {
                            if (regKeyAppRoot.GetValue(keyName) != null)
                            {
                                blnReturnValue = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return blnReturnValue;
        }
    }
}
