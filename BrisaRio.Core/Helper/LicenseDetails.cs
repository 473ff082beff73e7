/*
 * Builds and queries a process-wide table of product licenses for this machine. MachineID is
 * computed once from the Windows registry MachineGuid: it is hashed with SHA-256 and the first 25
 * Base64 characters are kept in upper case. LoadProductsLicense fills dtProductsLicense from
 * PostgreSQL, with the stored fields decrypted inside the query. For each Registered row it then
 * searches year and client-PC combinations for one whose MD5-based installation ID, once
 * encrypted, equals the stored activation ID. Registered rows with no match are retagged; every
 * lookup method reads only dtProductsLicense and returns its default until a load has completed.
 */
using System.Data;
using BrisaRio.Core.Helper;
using System.Security.Cryptography;
using System.Text;
using System.Management;
using static BrisaRio.Core.Helper.BrisaRioFunctions;
using Microsoft.Win32;

namespace BrisaRio.Core.Helper
{
    public class LicenseDetails
    {
        /// <summary>
        /// Upper bound of the year search in GetExtraLicInfoFromLicenseKey, which tries year IDs 1
        /// through this value inclusive.
        /// </summary>
        public const int YearAvailable = 21;                // Number of years available
        /// <summary>
        /// Evaluated once, during static initialization of the class, so every later read returns
        /// the same value; LoadProductsLicense also writes it into the machine_id column of each
        /// verified row.
        /// </summary>
        public static string MachineID { get; set; } = GetMachineID();
        /// <summary>
        /// Result of LoadProductsLicense, replaced on each load and read by all lookups below; the
        /// left join gives at least one row per product, and a product with no license row gets
        /// null license columns and license_status 'Not Activated'.
        /// </summary>
        public static DataTable dtProductsLicense;

        /// <summary>
        /// Get computer machine unique number
        /// </summary>
        /// <returns></returns>
        public static string GetMachineID()
        {
            try
            {
                // When the registry value is missing this is the text "Unknown", so every such
                // machine hashes to the same ID; Substring(0, 25) needs at least 25 characters to
                // remain after ComputeHash strips '+', '/' and '=', otherwise it throws.
                string MachineGuid = GetMachineGuid();

                // Create Unique Number
                return ComputeHash(MachineGuid).Substring(0, 25).ToUpper();
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace; the same catch-and-rethrow pattern
                // recurs in the methods below and adds no handling.
                throw;
            }
        }
        /// <summary>
        /// Reads HKLM\SOFTWARE\Microsoft\Cryptography\MachineGuid, the per-installation GUID that
        /// Windows stores there, and returns "Unknown" if the key or the value is absent.
        /// </summary>
        private static string GetMachineGuid()
        {
            string location = @"SOFTWARE\Microsoft\Cryptography";
            string name = "MachineGuid";

            // OpenSubKey opens the key read-only and returns null when it does not exist; the
            // using block releases the key handle.
            using (RegistryKey rk = Registry.LocalMachine?.OpenSubKey(location))
            {
                if (rk != null)
                {
                    object value = rk.GetValue(name);
                    if (value != null) return value.ToString();
                }
            }
            return "Unknown";
        }
        /// <summary>
        /// Hashes the UTF-8 bytes of input, with null treated as empty, and returns the Base64 text
        /// with '+', '/' and '=' removed, so only letters and digits remain; a 32-byte digest is 44
        /// Base64 characters including one '=', so at most 43 are left.
        /// </summary>
        private static string ComputeHash(string input)
        {
            // Create SHA256 hash
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(input ?? String.Empty));
                // Convert the hash to a Base64 string without '+', '/' and '='
                return Convert.ToBase64String(hashBytes).Replace("+", "").Replace("/", "").Replace("=", "");
            }
        }

        /// <summary>
        /// The caller must await this before the lookup methods see any data; exceptions from the
        /// query or from the row conversions reach the caller.
        /// </summary>
        public async static Task LoadProductsLicense()
        {
            try
            {
                // Task.Run with an async lambda unwraps the inner task, so the outer await
                // completes only after the query and the whole row loop have finished.
                await Task.Run(async () =>                                        // Thread for fast load
                {
                    //SQL query to fetch license information
                    string query = @"SELECT products_master.id AS product_id, products_master.product_name, 
                        CAST(pgp_sym_decrypt(licenses.license_type::bytea, 'LICENSE_ENCRYPTION_KEY') AS TEXT) AS license_type, 
                        licenses.product_type, licenses.product_key, NULL AS year_id, '' AS installed_year, NULL AS client_pcs, 
                        CAST(pgp_sym_decrypt(licenses.machine_id::bytea, 'LICENSE_ENCRYPTION_KEY') AS TEXT) AS machine_id, 
                        CAST(pgp_sym_decrypt(licenses.activation_id::bytea, 'LICENSE_ENCRYPTION_KEY') AS TEXT) AS activation_id, 
                        licenses.activation_date, CAST(pgp_sym_decrypt(licenses.demo_date::bytea, 'LICENSE_ENCRYPTION_KEY') AS TEXT) AS demo_date, 
                        COALESCE(licenses.license_status, 'Not Activated') AS license_status, '' AS error_description 
                        FROM products_master LEFT JOIN licenses ON licenses.product_id = products_master.id";

                    // pgp_sym_decrypt runs in PostgreSQL, so license_type, machine_id,
                    // activation_id and demo_date arrive as plain text; year_id, installed_year
                    // and client_pcs start NULL or empty and are filled in below for verified
                    // Registered rows only.
                    dtProductsLicense = await BrisaRio.Core.Helper.PGSQLDataAccess.SQLFillDataTableAsync("BrisaRio", query, null);

                    // Rows are rewritten in place, so the shared table reflects the verification
                    // results as soon as the loop finishes.
                    if (dtProductsLicense != null && dtProductsLicense.Rows.Count > 0)
                    {
                        for (int lic = 0; lic < dtProductsLicense.Rows.Count; lic++)
                        {
                            int productID = 0;
                            string productName = string.Empty;
                            string licenseType = string.Empty;
                            string productType = string.Empty;
                            string productKey = string.Empty;
                            string activationID = string.Empty;
                            int clientPCS = 0;
                            string installationID = string.Empty;
                            DateTime? activationDate;
                            DateTime? demoDate;
                            string licenseStatus = string.Empty;

                            // Convert.ToString turns DBNull into an empty string, so a product
                            // with no license row has empty strings here, matches neither branch
                            // below and keeps an empty license_type.
                            productID = Convert.ToInt32(dtProductsLicense.Rows[lic]["product_id"]);
                            productName = Convert.ToString(dtProductsLicense.Rows[lic]["product_name"]);
                            licenseType = Convert.ToString(dtProductsLicense.Rows[lic]["license_type"]);
                            productType = Convert.ToString(dtProductsLicense.Rows[lic]["product_type"]);
                            productKey = Convert.ToString(dtProductsLicense.Rows[lic]["product_key"]);
                            activationID = Convert.ToString(dtProductsLicense.Rows[lic]["activation_id"]);
                            // activation_date comes from a date column; demo_date is decrypted
                            // text, so Convert.ToDateTime parses it using the current culture and
                            // throws if the text is not a date.
                            activationDate = dtProductsLicense.Rows[lic]["activation_date"] != DBNull.Value ? Convert.ToDateTime(dtProductsLicense.Rows[lic]["activation_date"]) : (DateTime?)null;
                            demoDate = dtProductsLicense.Rows[lic]["demo_date"] != DBNull.Value ? Convert.ToDateTime(dtProductsLicense.Rows[lic]["demo_date"]) : (DateTime?)null;
                            licenseStatus = Convert.ToString(dtProductsLicense.Rows[lic]["license_status"]);

                            // Validate if ProductName already activated
                            if (licenseType != null && licenseType.Equals("Demo"))
                            {
                                // A Demo row keeps its own values, except that year_id and
                                // installed_year are cleared, client_pcs becomes 0 and machine_id
                                // is replaced with this machine's MachineID.
                                dtProductsLicense.Rows[lic]["product_id"] = productID;
                                dtProductsLicense.Rows[lic]["product_name"] = productName;
                                dtProductsLicense.Rows[lic]["license_type"] = licenseType;
                                dtProductsLicense.Rows[lic]["product_type"] = productType;
                                dtProductsLicense.Rows[lic]["product_key"] = productKey;
                                dtProductsLicense.Rows[lic]["year_id"] = DBNull.Value;
                                dtProductsLicense.Rows[lic]["installed_year"] = string.Empty;
                                dtProductsLicense.Rows[lic]["client_pcs"] = clientPCS;
                                dtProductsLicense.Rows[lic]["machine_id"] = MachineID;
                                dtProductsLicense.Rows[lic]["activation_id"] = activationID;
                                dtProductsLicense.Rows[lic]["activation_date"] = activationDate == null ? DBNull.Value : activationDate;
                                dtProductsLicense.Rows[lic]["demo_date"] = demoDate == null ? DBNull.Value : demoDate;
                                dtProductsLicense.Rows[lic]["license_status"] = licenseStatus;
                            }

                            else if (licenseType != null && licenseType.Equals("Registered"))
                            {
                                //  Extract year_id and client_pcs from productKey
                                string[] extraInfo = null;
                                // Recovers the year ID and client-PC count the activation ID was
                                // issued for, as "year#pcs", or an empty string when no tried
                                // combination matches.
                                if (productType != null && productKey != null && MachineID != null)
                                {
                                    // For a result of "3#2" the split gives ["3","2"]; an empty
                                    // result splits to [""], which sends the row to the Tempered
                                    // branch below.
                                    extraInfo = GetExtraLicInfoFromLicenseKey(productID, productType, productKey, MachineID, activationID).ToString().Split('#');
                                }

                                if (extraInfo != null && !string.IsNullOrEmpty(extraInfo[0]))
                                {
                                    // Convert extracted values to appropriate types
                                    int yearID = Convert.ToInt32(extraInfo[0]);
                                    clientPCS = Convert.ToInt32(extraInfo[1]);

                                    // Generate InstallationID
                                    if (productType != null && productKey != null && MachineID != null)
                                    {
                                        // Recomputes the installation ID from the recovered pair;
                                        // the search above has already matched these same inputs,
                                        // so ValidateLicense below repeats that check.
                                        installationID = GenerateInstallationID(productID, productType, productKey, MachineID, yearID, clientPCS);
                                    }

                                    // Validate the license using stored ActivationID
                                    bool isValid = ValidateLicense(installationID, activationID);

                                    // If the check fails, the row is left exactly as it was
                                    // loaded.
                                    if (isValid)
                                    {
                                        // Same rewrite as the Demo branch, except that year_id,
                                        // client_pcs and installed_year (through
                                        // GetFullYearByYearID) come from the pair decoded from the
                                        // key.
                                        dtProductsLicense.Rows[lic]["product_id"] = productID;
                                        dtProductsLicense.Rows[lic]["product_name"] = productName;
                                        dtProductsLicense.Rows[lic]["license_type"] = licenseType;
                                        dtProductsLicense.Rows[lic]["product_type"] = productType;
                                        dtProductsLicense.Rows[lic]["product_key"] = productKey;
                                        dtProductsLicense.Rows[lic]["year_id"] = yearID;
                                        dtProductsLicense.Rows[lic]["installed_year"] = GetFullYearByYearID(yearID);
                                        dtProductsLicense.Rows[lic]["client_pcs"] = clientPCS;
                                        dtProductsLicense.Rows[lic]["machine_id"] = MachineID;
                                        dtProductsLicense.Rows[lic]["activation_id"] = activationID;
                                        dtProductsLicense.Rows[lic]["activation_date"] = activationDate == null ? DBNull.Value : activationDate;
                                        dtProductsLicense.Rows[lic]["demo_date"] = demoDate == null ? DBNull.Value : demoDate;
                                        dtProductsLicense.Rows[lic]["license_status"] = licenseStatus;
                                    }
                                }
                                else
                                {
                                    // No year and client-PC pair matched the stored activation ID,
                                    // so the product gets this license type and no longer counts
                                    // as Registered in IsProductsLicensed or IsProductLicensed.
                                    dtProductsLicense.Rows[lic]["license_type"] = "Tempered";
                                }
                                extraInfo = null;
                            }
                        }
                    }
                });
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Tries client-PC counts 0 to 100 in the outer loop and year IDs 1 to YearAvailable in the
        /// inner loop, and returns the first pair whose installation ID validates against
        /// activationID. That is at most 101 × 21 = 2121 hash-and-encrypt rounds per product.
        /// Example: a key issued for year 3 with 2 PCs matches on try 2×21+3 = 45 and returns
        /// "3#2".
        /// </summary>
        public static string GetExtraLicInfoFromLicenseKey(int productID, string productType, string productKey, string machineID, string activationID)
        {
            string output = string.Empty;
            try
            {
                // Variable to Call fn_GenerateInstallationID
                string installationID = string.Empty;
                int YearAvailable = LicenseDetails.YearAvailable;           // Number of years available - 21 in num
                for (int clnPCS = 0; clnPCS <= 100; clnPCS++)
                {
                    for (int yr = 1; yr <= YearAvailable; yr++)
                    {
                        installationID = GenerateInstallationID(productID, productType, productKey, machineID, yr, clnPCS);

                        // Validate the license using stored ActivationID
                        if (ValidateLicense(installationID, activationID))
                        {
                            output = Convert.ToString(yr) + "#" + Convert.ToString(clnPCS);
                            return output;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            // Reached only when no combination matched, so the result is the empty string.
            return output;
        }

        /// <summary>
        /// Removes dashes from the key and the machine ID, joins productID, productType, key,
        /// machine ID, yearID and clientPCS with no separators, and hashes the text with
        /// EncryptDecrypt.GetMD5Hash. Example: ID 7, type "Full", key "AB-CD", machine "XY", year 3
        /// and 2 PCs hash "7FullABCDXY32". productKey and machineID must not be null, because
        /// Replace would throw.
        /// </summary>
        public static string GenerateInstallationID(int productID, string productType, string productKey, string machineID, int yearID, int clientPCS)
        {
            string output = string.Empty;
            try
            {
                productKey = productKey.Replace("-", "");
                machineID = machineID.Replace("-", "");

                // Call fun to GetMD5Hash
                output = EncryptDecrypt.GetMD5Hash(productID.ToString() + productType + productKey + machineID + yearID.ToString() + clientPCS.ToString());
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }

        /// <summary>
        /// Returns true only when both IDs are non-empty and EncryptLicense of the dash-free
        /// installation ID, with dashes removed again, equals the activation ID without dashes and
        /// in upper case. The string comparison is case-sensitive, so the encrypted value must
        /// already be upper case to match.
        /// </summary>
        public static bool ValidateLicense(string InstallationID, string ActivationID)
        {
            try
            {
                if (!string.IsNullOrEmpty(InstallationID) && !string.IsNullOrEmpty(ActivationID))      // Both given
                {
                    string EncryptedID = string.Empty;
                    EncryptedID = EncryptDecrypt.EncryptLicense(InstallationID.Replace("-", ""));  // Convert to encrypted ID - InstallatioinID
                    EncryptedID = EncryptedID.Replace("-", "");
                    ActivationID = ActivationID.Replace("-", "").ToUpper();

                    if (EncryptedID == ActivationID.ToString())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns license_type of the first row with this product name; that is null when no row
        /// matches or nothing is loaded, and otherwise Demo, Registered, Tempered or empty as left
        /// by LoadProductsLicense.
        /// </summary>
        public static string? GetLicenseType(string productName)        // License Type i.e. Registered / Demo
        {
            string? output = null;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = dtProductsLicense.AsEnumerable().Where(p => p.Field<string>("product_name") == productName).Select(p => p.Field<string>("license_type")).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }

        /// <summary>
        /// True when any row is Registered; rows retagged Tempered do not count. Before a load it
        /// returns false, not null.
        /// </summary>
        public static bool? IsProductsLicensed()
        {
            bool? output = false;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = dtProductsLicense.AsEnumerable().Where(p => p.Field<string>("license_type") == "Registered").Any();
                }
            }
            catch (Exception) { throw; }
            return output;
        }

        /// <summary>
        /// Same test as IsProductsLicensed, limited to rows with the given product name.
        /// </summary>
        public static bool? IsProductLicensed(string productName)
        {
            bool? output = false;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = dtProductsLicense.AsEnumerable().Where(p => p.Field<string>("product_name") == productName && p.Field<string>("license_type") == "Registered").Any();
                }
            }
            catch (Exception) { throw; }
            return output;
        }

        /// <summary>
        /// FirstOrDefault replaces the initial empty string, so the result is null when no row has
        /// this ID.
        /// </summary>
        public static string GetProductType(int productID)          // Product Type i.e Full or Multiuser etc
        {
            string output = string.Empty;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = dtProductsLicense.AsEnumerable().Where(p => p.Field<int>("Product_ID") == productID).Select(p => p.Field<string>("Product_Type")).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }

        /// <summary>
        /// Returns the key of the first row with this ID, or null when none matches.
        /// </summary>
        public static string GetProductKey(int productID)      // Product Key
        {
            string output = string.Empty;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = dtProductsLicense.AsEnumerable().Where(p => p.Field<int>("Product_ID") == productID).Select(p => p.Field<string>("Product_Key")).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }

        /// <summary>
        /// Returns the first matching row's year column read as a string, or null when no row
        /// matches.
        /// </summary>
        public static string GetProductInstalledYear(int productID)      // Installed Year of Product
        {
            string output = string.Empty;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = dtProductsLicense.AsEnumerable().Where(p => p.Field<int>("Product_ID") == productID).Select(p => p.Field<string>("Year_ID")).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }

        /// <summary>
        /// With no matching row, FirstOrDefault over DateTime yields DateTime.MinValue rather than
        /// null; a matching row whose activation date is DBNull makes Field&lt;DateTime&gt; throw.
        /// </summary>
        public static DateTime? GetProductActivationDate(int productID)     // Activation Date
        {
            DateTime? output = null;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = dtProductsLicense.AsEnumerable().Where(p => p.Field<int>("Product_ID") == productID).Select(p => p.Field<DateTime>("Activation_Date")).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }

        /// <summary>
        /// Takes the first non-null client-PC value across all products, not per product. With no
        /// such value, SingleOrDefault gives null and Convert.ToInt32(null) returns 0.
        /// </summary>
        public static int? GetClientPCS()       // Number of Client PCS
        {
            int? output = null;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = Convert.ToInt32(dtProductsLicense.AsEnumerable().Where(p => p.Field<string>("Client_PCS") != null).Select(p => p.Field<string>("Client_PCS")).Take(1).SingleOrDefault());
                }
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }

        /// <summary>
        /// Same lookup as GetProductKey, but it matches on product name instead of ID.
        /// </summary>
        public static string ProductKey(string productName)       // Product Key
        {
            string output = string.Empty;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = dtProductsLicense.AsEnumerable().Where(p => p.Field<string>("product_name") == productName).Select(p => p.Field<string>("product_key")).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }

        /// <summary>
        /// Returns 0 when no row matches, the default for int.
        /// </summary>
        public static int ProductYearID(string productName)       // Product YearID
        {
            int output = 0;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = dtProductsLicense.AsEnumerable().Where(p => p.Field<string>("product_name") == productName).Select(p => p.Field<int>("YearID")).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }

        /// <summary>
        /// Reads the demo date of the fixed product name in the filter, whatever productName is
        /// passed, and formats it as dd/MM/yyyy. If that product has no row,
        /// Convert.ToDateTime(null) gives DateTime.MinValue and the result is 01/01/0001.
        /// </summary>
        public static string? DemoDate(string productName)                // Demo Date for TorvaDor GST
        {
            string? output = null;
            try
            {
                if (dtProductsLicense != null)
                {
                    output = Convert.ToDateTime(dtProductsLicense.AsEnumerable().Where(p => p.Field<string>("product_name") == "TorvaDor GST").Select(p => p.Field<string>("demo_date")).FirstOrDefault()).ToString("dd/MM/yyyy");
                }
            }
            catch (Exception)
            {
                throw;
            }
            return output;
        }
    }
}
