/*
 * Writes and removes rows of the licenses table in PostgreSQL through PGSQLDataAccess on the
 * "BrisaRio" connection. SaveLicense works as an upsert in two steps: it first asks whether a row
 * with the product id exists, then runs either an INSERT or an UPDATE keyed by product_id. Both
 * statements encrypt the license type, machine id, activation id and demo date inside the database
 * with pgp_sym_encrypt. The two delete methods remove rows by license id or by product id and
 * judge success by the affected row count. Every method rethrows exceptions unchanged.
 */
using System;
using System.Threading.Tasks;
using Npgsql;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.Licenses
{
    public class LicenseService : ILicenseService
    {
        /// <summary>
        /// The success flag is set to true on every normal return, because the result of the write
        /// is never inspected; any failure reaches the caller only as an exception.
        /// </summary>
        public async Task<(bool? success, string message)> SaveLicense(License license)
        {
            bool? success = false;
            string message = string.Empty;


            try
            {
                string insertQuery = string.Empty;
                string updateQuery = string.Empty;
                string recordExistsQuery = string.Empty;
                string query = string.Empty;

                // INSERT QUERY------------------------------------
                insertQuery = @"INSERT INTO licenses (
                            product_id,
                            license_type,
                            product_type,
                            product_key,
                            machine_id,
                            activation_id,
                            activation_date,
                            demo_date,
                            license_status,
                            remarks
                        ) VALUES (
                            @product_id,
                            pgp_sym_encrypt(@license_type, @encrypt_key),
                            @product_type,
                            @product_key,
                            pgp_sym_encrypt(@machine_id, @encrypt_key),
                            pgp_sym_encrypt(@activation_id, @encrypt_key),
                            @activation_date,
                            pgp_sym_encrypt(@demo_date, @encrypt_key),
                            @license_status,
                            @remarks
                        )";


                // UPDATE QUERY------------------------------------
                updateQuery = @"UPDATE licenses
                            SET
                                license_type = pgp_sym_encrypt(@license_type, @encrypt_key),
                                product_type = @product_type,
                                product_key = @product_key,
                                machine_id = pgp_sym_encrypt(@machine_id, @encrypt_key),
                                activation_id = pgp_sym_encrypt(@activation_id, @encrypt_key),
                                activation_date = @activation_date,
                                demo_date = pgp_sym_encrypt(@demo_date, @encrypt_key),
                                license_status = @license_status,
                                remarks = @remarks
                            WHERE product_id = @product_id;";

                // EXISTS always returns exactly one boolean row, so Convert.ToBoolean gets true or
                // false and never an empty result.
                recordExistsQuery = @"SELECT EXISTS (SELECT 1 FROM licenses WHERE product_id = @product_id)";


                bool recordExists = false;
                recordExists = Convert.ToBoolean(await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", recordExistsQuery, CM =>
                {
                    CM.Parameters.AddWithValue("product_id", license.ProductID);
                }));

                // With no row for this product id the INSERT runs. Otherwise the UPDATE overwrites
                // every column of that product's row.
                if (!recordExists)
                {
                    query = insertQuery;
                }
                else
                {
                    query = updateQuery;
                }

                // Execute UPSERT 
                object result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("product_id", license.ProductID);
                    // Null or empty strings are sent as SQL NULL. For example, a LicenseType of ""
                    // is stored as NULL and is not encrypted as empty text.
                    CM.Parameters.AddWithValue("license_type", license.LicenseType != null && !string.IsNullOrEmpty(license.LicenseType) ? license.LicenseType : DBNull.Value);
                    CM.Parameters.AddWithValue("product_type", license.ProductType != null && !string.IsNullOrEmpty(license.ProductType) ? license.ProductType : DBNull.Value);
                    CM.Parameters.AddWithValue("product_key", license.ProductKey != null && !string.IsNullOrEmpty(license.ProductKey) ? license.ProductKey : DBNull.Value);
                    CM.Parameters.AddWithValue("machine_id", license.MachineID != null && !string.IsNullOrEmpty(license.MachineID) ? license.MachineID : DBNull.Value);
                    CM.Parameters.AddWithValue("activation_id", license.ActivationID != null && !string.IsNullOrEmpty(license.ActivationID) ? license.ActivationID : DBNull.Value);
                    // A missing activation date becomes SQL NULL, and any other value is passed as
                    // a date.
                    CM.Parameters.AddWithValue("activation_date", license.ActivationDate == null ? DBNull.Value : license.ActivationDate);
                    // The demo date is turned into text as two-digit day, two-digit month and
                    // four-digit year before encryption, so the column holds ciphertext rather
                    // than a date. In a .NET custom format, "/" is replaced by the current
                    // culture's date separator.
                    CM.Parameters.AddWithValue("demo_date", license.DemoDate != null ?  Convert.ToDateTime(license.DemoDate).ToString("dd/MM/yyyy") : DBNull.Value);
                    CM.Parameters.AddWithValue("license_status", license.LicenseStatus != null && !string.IsNullOrEmpty(license.LicenseStatus) ? license.LicenseStatus : DBNull.Value);
                    CM.Parameters.AddWithValue("remarks", license.Remarks != null && !string.IsNullOrEmpty(license.Remarks) ? license.Remarks : DBNull.Value);
                    // One key parameter feeds all four pgp_sym_encrypt calls, and reading those
                    // columns back requires pgp_sym_decrypt with the same key.
                    CM.Parameters.AddWithValue("encrypt_key", "LICENSE_ENCRYPTION_KEY");

                });

                success = true;
                message = "Saved Successfully";

            }
            catch (Exception)
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
            return (success, message);
        }

        /// <summary>
        /// Deletes by the license_id column. If no row matches, rowsAffected is 0 and the result is
        /// (false, "Delete Failed"). A null count also fails the &gt; 0 test and gives the same
        /// result.
        /// </summary>
        public async Task<(bool? success, string message)> DeleteLicense(Guid licenseID)
        {
            bool? success = false;
            string message = string.Empty;

            try
            {
                string query = string.Empty;

                query = @"
                        DELETE FROM licenses
                        WHERE license_id = @license_id;";

                int? rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("license_id", licenseID);
                });

                if (rowsAffected > 0)
                {
                    success = true;
                    message = "Deleted Successfully";
                }
                else
                {
                    success = false;
                    message = "Delete Failed";
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (success, message);
        }

        /// <summary>
        /// Every row that shares the product id is removed, and any count above zero reports
        /// success. For example, deleting 3 rows returns (true, "Deleted Successfully").
        /// </summary>
        public async Task<(bool? success, string message)> DeleteLicenseByProductID(int productID)
        {
            bool? success = false;
            string message = string.Empty;

            try
            {
                string query = string.Empty;

                query = @"
                        DELETE FROM licenses
                        WHERE product_id = @product_id;";

                int? rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("product_id", productID);
                });

                if (rowsAffected > 0)
                {
                    success = true;
                    message = "Deleted Successfully";
                }
                else
                {
                    success = false;
                    message = "Delete Failed";
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (success, message);
        }
    }
}
