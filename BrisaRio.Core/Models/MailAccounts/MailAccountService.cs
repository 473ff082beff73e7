/*
 * Creates, reads, updates and deletes mail account settings in the mail_accounts table through
 * PGSQLDataAccess on the "BrisaRio" connection. The password is encrypted inside the SQL with
 * pgp_sym_encrypt and a key written into the query text on both insert and update. Only
 * GetMailAccountByID decrypts it when reading, while GetMailAccounts returns the column as stored.
 * Inserts report success through the returned id, updates and deletes through affected row counts,
 * and every exception is rethrown unchanged.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Npgsql;
using BrisaRio.Core.Models.MailAccounts;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.MailAccounts
{
public class MailAccountService : IMailAccountService
    {
        /// <summary>
        /// RETURNING mail_account_id makes the INSERT yield the new row's Guid as a scalar. That
        /// value is how the method tells success from failure and what it hands back to the caller.
        /// </summary>
        public async Task<(bool? success, string message, Guid? insertedID)> SaveMailAccount(MailAccount mailAccount)
        {
            bool? success = false;
            string message = string.Empty;
            // Left unassigned here because both branches below assign it before the return.
            Guid? insertedID;
            try
            {
                string query = string.Empty;

                // The ::TEXT cast matches the explicitly typed text parameter, so pgp_sym_encrypt
                // receives text, and the same key must be used later with pgp_sym_decrypt.
                query = @"
                            INSERT INTO mail_accounts (
                                account_name,
                                mail_provider,
                                email_id,
                                mail_password,
                                outgoing_mail_server,
                                incoming_mail_server,
                                outgoing_mail_port,
                                incoming_mail_port,
                                incoming_mail_ssl,
                                outgoing_mail_ssl,
                                mail_footer_text                               
                            ) VALUES (
                                @account_name,
                                @mail_provider,
                                @email_id,
                                pgp_sym_encrypt(@mail_password::TEXT, '<ENCRYPTION_KEY>'),
                                @outgoing_mail_server,
                                @incoming_mail_server,
                                @outgoing_mail_port,
                                @incoming_mail_port,
                                @incoming_mail_ssl,
                                @outgoing_mail_ssl,
                                @mail_footer_text       
                            )
                            RETURNING mail_account_id;";

                object result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("account_name", mailAccount.AccountName != null && !string.IsNullOrEmpty(mailAccount.AccountName) ? mailAccount.AccountName : DBNull.Value);
                    CM.Parameters.AddWithValue("mail_provider", mailAccount.MailProvider != null && !string.IsNullOrEmpty(mailAccount.MailProvider) ? mailAccount.MailProvider : DBNull.Value);
                    CM.Parameters.AddWithValue("email_id", mailAccount.EmailID != null && !string.IsNullOrEmpty(mailAccount.EmailID) ? mailAccount.EmailID : DBNull.Value);
                    // The password is added with an explicit Text type, and only null maps to SQL
                    // NULL. Unlike the other strings, an empty password is passed on as "" and
                    // encrypted rather than stored as NULL.
                    CM.Parameters.Add("mail_password", NpgsqlTypes.NpgsqlDbType.Text).Value = mailAccount.MailPassword ?? (object)DBNull.Value;
                    CM.Parameters.AddWithValue("outgoing_mail_server", mailAccount.OutgoingMailServer != null && !string.IsNullOrEmpty(mailAccount.OutgoingMailServer) ? mailAccount.OutgoingMailServer : DBNull.Value);
                    // The incoming server, ports and SSL flags are passed as they are, with no
                    // empty-to-NULL mapping. An empty incoming server is therefore stored as "",
                    // while an empty outgoing server becomes NULL.
                    CM.Parameters.AddWithValue("incoming_mail_server", mailAccount.IncomingMailServer);
                    CM.Parameters.AddWithValue("outgoing_mail_port", mailAccount.OutgoingMailPort);
                    CM.Parameters.AddWithValue("incoming_mail_port", mailAccount.IncomingMailPort);
                    CM.Parameters.AddWithValue("incoming_mail_ssl", mailAccount.IncomingMailSSL);
                    CM.Parameters.AddWithValue("outgoing_mail_ssl", mailAccount.OutgoingMailSSL);
                    CM.Parameters.AddWithValue("mail_footer_text", mailAccount.MailFooterText != null && !string.IsNullOrEmpty(mailAccount.MailFooterText) ? mailAccount.MailFooterText : DBNull.Value);
                });

                // The (Guid) unboxing needs the returned column to arrive as a Guid. Any other
                // type would throw an InvalidCastException here and not take the failure branch.
                if (result != null && result != DBNull.Value)
                {
                    insertedID = (Guid)result;
                    success = true;
                    message = "Saved Successfully";
                }
                else
                {
                    // Guid.Empty marks that no id came back, so callers can test the id as well as
                    // the flag.
                    insertedID = Guid.Empty;
                    success = false;
                    message = "Save Failed";
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (success, message, insertedID);
        }

        /// <summary>
        /// Overwrites every listed column from the given object and keeps nothing from the existing
        /// row. The password is re-encrypted from MailPassword on each call.
        /// </summary>
        public async Task<(bool? success, string message)> UpdateMailAccount(Guid mailAccountID, MailAccount mailAccount)
        {
            bool? success = false;
            string message = string.Empty;

            try
            {
                string query = string.Empty;

                query = @"
                        UPDATE mail_accounts
                        SET account_name     = @account_name,
                            mail_provider    = @mail_provider,
                            email_id         = @email_id,
                            mail_password    = pgp_sym_encrypt(@mail_password::TEXT, '<ENCRYPTION_KEY>'),
                            outgoing_mail_server = @outgoing_mail_server,
                            incoming_mail_server = @incoming_mail_server,
                            outgoing_mail_port = @outgoing_mail_port,
                            incoming_mail_port = @incoming_mail_port,
                            incoming_mail_ssl = @incoming_mail_ssl,
                            outgoing_mail_ssl = @outgoing_mail_ssl,
                            mail_footer_text = @mail_footer_text                           
                        WHERE mail_account_id= @mail_account_id;";

                int? rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("mail_account_id", mailAccountID);
                    CM.Parameters.AddWithValue("account_name", mailAccount.AccountName != null && !string.IsNullOrEmpty(mailAccount.AccountName) ? mailAccount.AccountName : DBNull.Value);
                    CM.Parameters.AddWithValue("mail_provider", mailAccount.MailProvider != null && !string.IsNullOrEmpty(mailAccount.MailProvider) ? mailAccount.MailProvider : DBNull.Value);
                    CM.Parameters.AddWithValue("email_id", mailAccount.EmailID != null && !string.IsNullOrEmpty(mailAccount.EmailID) ? mailAccount.EmailID : DBNull.Value);
                    CM.Parameters.Add("mail_password", NpgsqlTypes.NpgsqlDbType.Text).Value = mailAccount.MailPassword ?? (object)DBNull.Value;
                    CM.Parameters.AddWithValue("outgoing_mail_server", mailAccount.OutgoingMailServer != null && !string.IsNullOrEmpty(mailAccount.OutgoingMailServer) ? mailAccount.OutgoingMailServer : DBNull.Value);
                    CM.Parameters.AddWithValue("incoming_mail_server", mailAccount.IncomingMailServer);
                    CM.Parameters.AddWithValue("outgoing_mail_port", mailAccount.OutgoingMailPort);
                    CM.Parameters.AddWithValue("incoming_mail_port", mailAccount.IncomingMailPort);
                    CM.Parameters.AddWithValue("incoming_mail_ssl", mailAccount.IncomingMailSSL);
                    CM.Parameters.AddWithValue("outgoing_mail_ssl", mailAccount.OutgoingMailSSL);
                    CM.Parameters.AddWithValue("mail_footer_text", mailAccount.MailFooterText != null && !string.IsNullOrEmpty(mailAccount.MailFooterText) ? mailAccount.MailFooterText : DBNull.Value);
                });

                // An id that matches no row affects 0 rows and gives (false, "Update Failed").
                if (rowsAffected > 0)
                {
                    success = true;
                    message = "Updated Successfully";
                }
                else
                {
                    success = false;
                    message = "Update Failed";
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (success, message);
        }


        /// <summary>
        /// Returns every mail account, but gives back null rather than an empty collection when the
        /// reader is null or has no rows. Callers must check for null before enumerating.
        /// </summary>
        public async Task<ObservableCollection<MailAccount>> GetMailAccounts()
        {
            ObservableCollection<MailAccount> mailAccounts = new ObservableCollection<MailAccount>();
            try
            {
                string query = string.Empty;

                // The password column is selected as stored, without pgp_sym_decrypt, unlike the
                // query in GetMailAccountByID.
                query = @"
                        SELECT
                            ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS sr_no,
                            ma.id,
                            ma.mail_account_id,
                            ma.account_name,
                            ma.mail_provider,
                            ma.email_id,
                            ma.mail_password,
                            ma.outgoing_mail_server,
                            ma.incoming_mail_server,
                            ma.outgoing_mail_port,
                            ma.incoming_mail_port,
                            ma.incoming_mail_ssl,
                            ma.outgoing_mail_ssl,
                            ma.mail_footer_text                           
                        FROM mail_accounts ma;";

                // This query has no parameters, so no parameter callback is given.
                using (NpgsqlDataReader sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, null))
                {
                    // Both a null reader and an empty result lead to the else branch, which
                    // replaces the collection with null.
                    if (sdr != null && sdr.HasRows)
                    {
                        while (sdr.Read())
                        {
                            var mailAccount = new MailAccount();

                            // Convert.ToString turns a database NULL into "", so text fields never
                            // end up null. Convert.ToInt32 and Convert.ToBoolean throw on a NULL,
                            // so a NULL id, port or SSL flag aborts the whole read.
                            mailAccount.ID = Convert.ToInt32(sdr["id"]);
                            mailAccount.MailAccountID = (Guid)(sdr["mail_account_id"]);
                            mailAccount.AccountName = Convert.ToString(sdr["account_name"]) ?? string.Empty;
                            mailAccount.MailProvider = Convert.ToString(sdr["mail_provider"]) ?? string.Empty;
                            mailAccount.EmailID = Convert.ToString(sdr["email_id"]) ?? string.Empty;
                            mailAccount.MailPassword = Convert.ToString(sdr["mail_password"]) ?? string.Empty;
                            mailAccount.OutgoingMailServer = Convert.ToString(sdr["outgoing_mail_server"]) ?? string.Empty;
                            mailAccount.IncomingMailServer = Convert.ToString(sdr["incoming_mail_server"]) ?? string.Empty;
                            mailAccount.OutgoingMailPort = Convert.ToInt32(sdr["outgoing_mail_port"]);
                            mailAccount.IncomingMailPort = Convert.ToInt32(sdr["incoming_mail_port"]);
                            mailAccount.IncomingMailSSL = Convert.ToBoolean(sdr["incoming_mail_ssl"]);
                            mailAccount.OutgoingMailSSL = Convert.ToBoolean(sdr["outgoing_mail_ssl"]);
                            mailAccount.MailFooterText = Convert.ToString(sdr["mail_footer_text"]) ?? string.Empty;
                            mailAccounts.Add(mailAccount);
                        }
                    }
                    else
                    {
                        // Discards the empty collection made above so that "no rows" is reported
                        // as null.
                        mailAccounts = null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return mailAccounts;
        }


        /// <summary>
        /// Returns a blank MailAccount, not null, when no row matches. Callers can check for an ID
        /// of 0 or an empty MailAccountID to detect a miss.
        /// </summary>
        public async Task<MailAccount> GetMailAccountByID(Guid mailAccountID)
        {
            MailAccount mailAccount = new MailAccount();
            try
            {
                string query = string.Empty;

                // Decrypts the password with the same literal key used by the insert and update. A
                // row written with a different key would make pgp_sym_decrypt raise an error here.
                query = @"
                        SELECT
                            ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS sr_no,
                            ma.id,
                            ma.mail_account_id,
                            ma.account_name,
                            ma.mail_provider,
                            ma.email_id,
                            pgp_sym_decrypt(ma.mail_password, '<ENCRYPTION_KEY>') AS mail_password,
                            ma.outgoing_mail_server,
                            ma.incoming_mail_server,
                            ma.outgoing_mail_port,
                            ma.incoming_mail_port,
                            ma.incoming_mail_ssl,
                            ma.outgoing_mail_ssl,
                            ma.mail_footer_text                            
                        FROM mail_accounts ma                        
                        Where mail_account_id=@mail_account_id;";

                using (NpgsqlDataReader sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, (cm) =>
                {
                    cm.Parameters.AddWithValue("mail_account_id", mailAccountID);
                }))
                {
                    if (sdr != null && sdr.HasRows)
                    {
                        // Each row read overwrites the same object, so if several rows matched,
                        // the last one read would win.
                        while (sdr.Read())
                        {
                            mailAccount.ID = Convert.ToInt32(sdr["id"]);
                            mailAccount.MailAccountID = (Guid)(sdr["mail_account_id"]);
                            mailAccount.AccountName = Convert.ToString(sdr["account_name"]) ?? string.Empty;
                            mailAccount.MailProvider = Convert.ToString(sdr["mail_provider"]) ?? string.Empty;
                            mailAccount.EmailID = Convert.ToString(sdr["email_id"]) ?? string.Empty;
                            mailAccount.MailPassword = Convert.ToString(sdr["mail_password"]) ?? string.Empty;
                            mailAccount.OutgoingMailServer = Convert.ToString(sdr["outgoing_mail_server"]) ?? string.Empty;
                            mailAccount.IncomingMailServer = Convert.ToString(sdr["incoming_mail_server"]) ?? string.Empty;
                            mailAccount.OutgoingMailPort = Convert.ToInt32(sdr["outgoing_mail_port"]);
                            mailAccount.IncomingMailPort = Convert.ToInt32(sdr["incoming_mail_port"]);
                            mailAccount.IncomingMailSSL = Convert.ToBoolean(sdr["incoming_mail_ssl"]);
                            mailAccount.OutgoingMailSSL = Convert.ToBoolean(sdr["outgoing_mail_ssl"]);
                            mailAccount.MailFooterText = Convert.ToString(sdr["mail_footer_text"]) ?? string.Empty;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return mailAccount;
        }


        /// <summary>
        /// Convert.ToString returns "" both for a null scalar, when no account matches, and for a
        /// database NULL footer. A missing account and an empty footer look the same to the caller.
        /// </summary>
        public async Task<string> GetMailFooterText(Guid mailAccountID)
        {
            string result = string.Empty;
            try
            {
                string query = string.Empty;

                query = @"
                        SELECT
                            mail_footer_text
                        FROM mail_accounts
                        WHERE mail_account_id = @mail_account_id;";

                result = Convert.ToString(await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, (CM) =>
                {
                    CM.Parameters.AddWithValue("mail_account_id", mailAccountID);
                }));
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }


        /// <summary>
        /// A zero or null affected row count gives (false, "Delete Failed"), and any positive count
        /// reports success.
        /// </summary>
        public async Task<(bool? success, string message)> DeleteMailAccount(Guid mailAccountID)
        {
            bool? success = false;
            string message = string.Empty;

            try
            {
                string query = string.Empty;

                query = @"
                        DELETE FROM mail_accounts
                        WHERE mail_account_id = @mail_account_id;";

                int? rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("mail_account_id", mailAccountID);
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
