/*
 * Stores, lists, fetches and deletes records of sent mails in the sent_mails table through
 * PGSQLDataAccess on the "BrisaRio" connection. SaveSentMail turns empty strings and
 * DateTime.MinValue into NULL on the way in, and both read methods turn NULL back into empty
 * strings and DateTime.MinValue, so empty parts read back as the same empty values. The database,
 * not the caller, creates sent_mail_id: SaveSentMail returns it, and GetSentMailByID and
 * DeleteSentMail take it as their key. Each method rethrows database errors unchanged, and the
 * failure messages cover only the cases where no row comes back or none is affected.
 */
using System.Collections.ObjectModel;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.SentMails
{
    public class SentMailService : ISentMailService
    {
        /// <summary>
        /// Saves a new sent mail to the database and returns the generated ID.
        /// </summary>        
        /// <returns>Tuple - success, message, inserted ID</returns>
        public async Task<(bool? success, string message, Guid? insertedID)> SaveSentMail(SentMail sentMail)
        {
            // success is set only to false or true in this method, never to null, so callers can
            // test it as a plain yes or no despite the bool? type.
            bool? success = false;
            string message = string.Empty;
            // insertedID has no initial value because each branch below assigns it, so a failed
            // save yields Guid.Empty rather than null.
            Guid? insertedID;

            try
            {
                string? query = string.Empty;

                // The passed mail's ID and SentMailID are not sent. RETURNING hands back the
                // sent_mail_id that the database assigns to the new row, and it arrives as the
                // scalar result.
                query = @"
                            INSERT INTO sent_mails (
                                email_id,
                                mail_subject,
                                mail_header,
                                mail_body,
                                mail_footer,
                                mail_attachments,
                                mail_sent_date
                            ) VALUES (
                                @email_id,
                                @mail_subject,
                                @mail_header,
                                @mail_body,
                                @mail_footer,
                                @mail_attachments,
                                @mail_sent_date
                            ) RETURNING sent_mail_id;";

                var result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {
                    // A null or empty string goes in as DBNull, so an empty subject is stored as
                    // NULL and not as ''.
                    CM.Parameters.AddWithValue("email_id", sentMail.EmailID != null && !string.IsNullOrEmpty(sentMail.EmailID) ? sentMail.EmailID : DBNull.Value);
                    CM.Parameters.AddWithValue("mail_subject", sentMail.MailSubject != null && !string.IsNullOrEmpty(sentMail.MailSubject) ? sentMail.MailSubject : DBNull.Value);
                    CM.Parameters.AddWithValue("mail_header", sentMail.MailHeader != null && !string.IsNullOrEmpty(sentMail.MailHeader) ? sentMail.MailHeader : DBNull.Value);
                    CM.Parameters.AddWithValue("mail_body", sentMail.MailBody != null && !string.IsNullOrEmpty(sentMail.MailBody) ? sentMail.MailBody : DBNull.Value);
                    CM.Parameters.AddWithValue("mail_footer", sentMail.MailFooter != null && !string.IsNullOrEmpty(sentMail.MailFooter) ? sentMail.MailFooter : DBNull.Value);
                    CM.Parameters.AddWithValue("mail_attachments", sentMail.MailAttachments != null && !string.IsNullOrEmpty(sentMail.MailAttachments) ? sentMail.MailAttachments : DBNull.Value);
                    // DateTime.MinValue, which is the default of an unset DateTime, stands for "no
                    // date" and is stored as NULL. Any other value, including one with a time
                    // part, is stored as given.
                    CM.Parameters.AddWithValue("mail_sent_date", sentMail.MailSentDate == DateTime.MinValue ? DBNull.Value : sentMail.MailSentDate);
                });

                // A null or DBNull scalar means no id came back. Otherwise the value is unboxed
                // straight to Guid, which throws InvalidCastException if the column yields another
                // type.
                if (result != null && result != DBNull.Value)
                {
                    insertedID = (Guid)result;
                    success = true;
                    message = "Saved Successfully";
                }
                else
                {
                    // On failure the caller gets Guid.Empty together with "Save Failed", so
                    // success has to be checked before the id is used.
                    insertedID = Guid.Empty;
                    success = false;
                    message = "Save Failed";
                }
            }
            catch (Exception)
            {
                // throw; rethrows with the original stack, so any database error reaches the
                // caller as an exception rather than as success false.
                throw;
            }
            return (success, message, insertedID);
        }

        /// <summary>
        /// Retrieves all sent mails from the database.
        /// </summary>
        /// <returns>ObservableCollection of sent mails or null.</returns>
        public async Task<ObservableCollection<SentMail>?> GetSentMails()
        {
            // Starts as an empty collection but is replaced by null when the query returns no
            // rows, so callers get null rather than an empty list.
            ObservableCollection<SentMail> sentMails = new ObservableCollection<SentMail>();
            try
            {
                string? query = string.Empty;

                // There is no ORDER BY, so rows come in whatever order PostgreSQL returns them.
                // Ordering the window by the constant 1 imposes no order, so sr_no simply numbers
                // the rows 1, 2, 3 in that returned order.
                query = @"
                        SELECT
                            ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS sr_no,
                            sm.id,
                            sm.sent_mail_id,
                            sm.email_id,
                            sm.mail_subject,
                            sm.mail_header,
                            sm.mail_body,
                            sm.mail_footer,
                            sm.mail_attachments,
                            sm.mail_sent_date

                        FROM sent_mails sm;";

                using (var sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, null))
                {
                    // A null reader and a reader without rows both lead to the null result below.
                    if (sdr != null && sdr.HasRows)
                    {
                        while (sdr.Read())
                        {
                            SentMail sentMail = new SentMail();
                            // id and sent_mail_id are read without a DBNull check, so a NULL in
                            // either column makes the conversion or the cast throw.
                            sentMail.ID = Convert.ToInt32(sdr["id"]);
                            sentMail.SentMailID = (Guid)sdr["sent_mail_id"];
                            sentMail.SrNo = Convert.ToInt32(sdr["sr_no"]);
                            // NULL text columns become empty strings, which matches the defaults
                            // in SentMail.
                            sentMail.EmailID = sdr["email_id"] != DBNull.Value ? (sdr["email_id"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailSubject = sdr["mail_subject"] != DBNull.Value ? (sdr["mail_subject"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailHeader = sdr["mail_header"] != DBNull.Value ? (sdr["mail_header"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailBody = sdr["mail_body"] != DBNull.Value ? (sdr["mail_body"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailFooter = sdr["mail_footer"] != DBNull.Value ? (sdr["mail_footer"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailAttachments = sdr["mail_attachments"] != DBNull.Value ? (sdr["mail_attachments"].ToString() ?? string.Empty) : string.Empty;
                            // A NULL date comes back as DateTime.MinValue, the same value
                            // SaveSentMail stores as NULL, so the empty date survives a save and a
                            // read.
                            sentMail.MailSentDate = sdr["mail_sent_date"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(sdr["mail_sent_date"]);
                            sentMails.Add(sentMail);
                        }
                    }
                    else
                    {
                        sentMails = null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (ObservableCollection<SentMail>?)sentMails;
        }

        /// <summary>
        /// Retrieves a sent mail from the database based on sent mail id.
        /// </summary>
        /// <returns>Sent Mail record or empty.</returns>
        public async Task<SentMail?> GetSentMailByID(Guid sentMailID)
        {
            // Unlike GetSentMails, this returns a new empty SentMail (ID 0, SentMailID Guid.Empty)
            // rather than null when no row matches, so callers detect a missing mail by those
            // values.
            SentMail sentMail = new SentMail();
            try
            {
                string? query = string.Empty;
                // The WHERE clause filters before numbering, so the matched row always gets sr_no
                // 1.
                query = @"
                        SELECT
                            ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS sr_no,
                            sm.id,
                            sm.sent_mail_id,
                            sm.email_id,
                            sm.mail_subject,
                            sm.mail_header,
                            sm.mail_body,
                            sm.mail_footer,
                            sm.mail_attachments,
                            sm.mail_sent_date
                                                                             
                        FROM sent_mails sm                        
                        Where sent_mail_id=@sent_mail_id;";

                using (var sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("sent_mail_id", sentMailID);
                }))
                {
                    if (sdr != null && sdr.HasRows)
                    {
                        // Each row read overwrites the same object, so if several rows shared the
                        // id, the last one read would be returned.
                        while (sdr.Read())
                        {
                            sentMail.ID = Convert.ToInt32(sdr["id"]);
                            sentMail.SentMailID = (Guid)sdr["sent_mail_id"];
                            sentMail.SrNo = Convert.ToInt32(sdr["sr_no"]);
                            sentMail.EmailID = sdr["email_id"] != DBNull.Value ? (sdr["email_id"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailSubject = sdr["mail_subject"] != DBNull.Value ? (sdr["mail_subject"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailHeader = sdr["mail_header"] != DBNull.Value ? (sdr["mail_header"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailBody = sdr["mail_body"] != DBNull.Value ? (sdr["mail_body"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailFooter = sdr["mail_footer"] != DBNull.Value ? (sdr["mail_footer"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailAttachments = sdr["mail_attachments"] != DBNull.Value ? (sdr["mail_attachments"].ToString() ?? string.Empty) : string.Empty;
                            sentMail.MailSentDate = sdr["mail_sent_date"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(sdr["mail_sent_date"]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return sentMail;
        }

        /// <summary>
        /// Deletes a sent mail from the database.
        /// </summary>
        /// <returns>Tuple - success, message</returns>
        public async Task<(bool? success, string message)> DeleteSentMail(Guid sentMailID)
        {
            bool? success = false;
            string message = string.Empty;

            try
            {
                string? query = string.Empty;

                // Deletes by the sent_mail_id Guid, not by the integer id column.
                query = @"
                        DELETE FROM sent_mails
                        WHERE sent_mail_id = @sent_mail_id;";

                var rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("sent_mail_id", sentMailID);
                });

                // A count of zero means no mail had that id. This is reported as "Delete Failed"
                // rather than thrown.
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
