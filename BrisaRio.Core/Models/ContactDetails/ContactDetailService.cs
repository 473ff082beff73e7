/*
 * Saves, updates, lists, looks up, checks and deletes rows of contact_details in the BrisaRio
 * database through PGSQLDataAccess. Writes share AddParameters, which stores empty text as NULL,
 * and reads share ReadContactDetail, which turns NULL back into empty text. Each SELECT must
 * return every column ReadContactDetail reads, sr_no included. Rows are identified by the Guid
 * contact_detail_id, which the database generates on insert.
 */
using System.Collections.ObjectModel;
using Npgsql;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.ContactDetails
{
    public class ContactDetailService : IContactDetailService
    {
        /// <summary>
        /// Returns a success flag, a message for the user and the new row's contact_detail_id,
        /// which the INSERT sends back.
        /// </summary>
        public async Task<(bool? success, string message, Guid? insertedID)> SaveContactDetail(ContactDetail contactDetail)
        {
            bool? success = false;
            string message = string.Empty;
            Guid? insertedID;
            try
            {
                string query = string.Empty;
                // contact_detail_id and id are not in the column list, so the table supplies them,
                // and RETURNING hands the Guid back as the scalar result.
                query = @"INSERT INTO contact_details (
                            contact_name,
                            email_id,
                            full_address,
                            mobile_no,
                            phone_std_code,
                            phone_no
                          ) VALUES (
                            @contact_name,
                            @email_id,
                            @full_address,
                            @mobile_no,
                            @phone_std_code,
                            @phone_no
                          )
                          RETURNING contact_detail_id;";

                object result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM => AddParameters(CM, contactDetail));

                // No row or a NULL result is reported as "Save Failed" with Guid.Empty as the id.
                if (result != null && result != DBNull.Value)
                {
                    // A direct cast, so the returned column has to come back as a Guid.
                    insertedID = (Guid)result;
                    success = true;
                    message = "Saved Successfully";
                }
                else
                {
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
        /// Updates all six text fields of the row whose contact_detail_id matches; empty values
        /// become NULL.
        /// </summary>
        public async Task<(bool? success, string message)> UpdateContactDetail(Guid contactDetailID, ContactDetail contactDetail)
        {
            bool? success = false;
            string message = string.Empty;
            try
            {
                string query = string.Empty;
                query = @"UPDATE contact_details
                          SET contact_name   = @contact_name,
                              email_id       = @email_id,
                              full_address   = @full_address,
                              mobile_no      = @mobile_no,
                              phone_std_code = @phone_std_code,
                              phone_no       = @phone_no
                          WHERE contact_detail_id = @contact_detail_id;";

                // Parameters are matched by name, so adding the id before the others does not
                // matter.
                int? rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("contact_detail_id", contactDetailID);
                    AddParameters(CM, contactDetail);
                });

                // A null count fails the > 0 test and so counts as a failure, as does 0 when no
                // row has that id.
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
        /// Returns every contact ordered by name, or null when the table is empty.
        /// </summary>
        public async Task<ObservableCollection<ContactDetail>> GetContactDetails()
        {
            ObservableCollection<ContactDetail> contactDetails = new ObservableCollection<ContactDetail>();
            try
            {
                string query = string.Empty;
                // ROW_NUMBER uses the same order as the query, so SrNo runs 1, 2, 3… down the
                // list; three contacts named C, A and B get 1 for A, 2 for B and 3 for C.
                query = @"SELECT ROW_NUMBER() OVER(ORDER BY contact_name) AS sr_no, id, contact_detail_id, contact_name, email_id,
                                 full_address, mobile_no, phone_std_code, phone_no
                          FROM contact_details
                          ORDER BY contact_name;";

                using (NpgsqlDataReader sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, null))
                {
                    if (sdr != null && sdr.HasRows)
                    {
                        while (sdr.Read())
                        {
                            contactDetails.Add(ReadContactDetail(sdr));
                        }
                    }
                    else
                    {
                        // An empty table gives null, not an empty collection, so callers must test
                        // for null.
                        contactDetails = null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return contactDetails;
        }

        /// <summary>
        /// Returns the matching contact, or null when no row has that id.
        /// </summary>
        public async Task<ContactDetail> GetContactDetailByID(Guid contactDetailID)
        {
            ContactDetail contactDetail = null;
            try
            {
                string query = string.Empty;
                // A constant sr_no is selected so the shared reader finds the column; a single row
                // always gets SrNo 1.
                query = @"SELECT 1 AS sr_no, id, contact_detail_id, contact_name, email_id,
                                 full_address, mobile_no, phone_std_code, phone_no
                          FROM contact_details
                          WHERE contact_detail_id = @contact_detail_id;";

                using (NpgsqlDataReader sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("contact_detail_id", contactDetailID);
                }))
                {
                    // Only the first row is read, since contact_detail_id selects at most the one
                    // contact.
                    if (sdr != null && sdr.Read())
                    {
                        contactDetail = ReadContactDetail(sdr);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return contactDetail;
        }

        /// <summary>
        /// True when another contact already uses this email. The row with contactDetailID is left
        /// out, so a contact keeping its own address does not count as a duplicate.
        /// </summary>
        public async Task<bool> GetContactExists(string emailID, Guid contactDetailID)
        {
            bool result = false;
            try
            {
                string query = string.Empty;
                // The = test matches exact text and never matches NULL, so an empty email, which
                // AddParameters stores as NULL, finds no stored contact.
                query = @"SELECT EXISTS (
                            SELECT 1
                            FROM contact_details
                            WHERE email_id = @email_id
                              AND contact_detail_id <> @contact_detail_id
                          );";

                result = Convert.ToBoolean(await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {
                    // A null email is sent as empty text so the parameter always has a value.
                    CM.Parameters.AddWithValue("email_id", emailID ?? string.Empty);
                    CM.Parameters.AddWithValue("contact_detail_id", contactDetailID);
                }));
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Deletes every listed contact in one statement.
        /// </summary>
        public async Task<(bool? success, string message)> DeleteContactDetailByIDS(List<Guid> contactDetailIDs)
        {
            bool? success = false;
            string message = string.Empty;
            try
            {
                string query = string.Empty;
                // ANY matches each id in the array, so duplicates in the list do no harm.
                query = @"DELETE FROM contact_details
                          WHERE contact_detail_id = ANY(@contact_detail_ids);";

                int? rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    // The Guid array is sent as a single array parameter.
                    CM.Parameters.AddWithValue("contact_detail_ids", contactDetailIDs.ToArray());
                });

                // Success means at least one row went, so deleting two of three ids reports
                // success, while an empty list or only unknown ids gives "Delete Failed".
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
        /// Fills the six text parameters used by both INSERT and UPDATE.
        /// </summary>
        private static void AddParameters(NpgsqlCommand CM, ContactDetail contactDetail)
        {
            // Null or empty text is stored as NULL, so "" is written as NULL and later read back
            // as "".
            CM.Parameters.AddWithValue("contact_name", !string.IsNullOrEmpty(contactDetail.ContactName) ? contactDetail.ContactName : DBNull.Value);
            CM.Parameters.AddWithValue("email_id", !string.IsNullOrEmpty(contactDetail.EmailID) ? contactDetail.EmailID : DBNull.Value);
            CM.Parameters.AddWithValue("full_address", !string.IsNullOrEmpty(contactDetail.FullAddress) ? contactDetail.FullAddress : DBNull.Value);
            CM.Parameters.AddWithValue("mobile_no", !string.IsNullOrEmpty(contactDetail.MobileNo) ? contactDetail.MobileNo : DBNull.Value);
            CM.Parameters.AddWithValue("phone_std_code", !string.IsNullOrEmpty(contactDetail.PhoneStdCode) ? contactDetail.PhoneStdCode : DBNull.Value);
            CM.Parameters.AddWithValue("phone_no", !string.IsNullOrEmpty(contactDetail.PhoneNo) ? contactDetail.PhoneNo : DBNull.Value);
        }

        /// <summary>
        /// Builds a ContactDetail from the current row. The row must include sr_no, id and
        /// contact_detail_id besides the text columns.
        /// </summary>
        private static ContactDetail ReadContactDetail(NpgsqlDataReader sdr)
        {
            ContactDetail contactDetail = new ContactDetail();
            // Convert.ToInt32 is used because ROW_NUMBER yields a 64-bit number, which a direct
            // int cast would reject.
            contactDetail.SrNo = Convert.ToInt32(sdr["sr_no"]);
            contactDetail.ID = Convert.ToInt32(sdr["id"]);
            // A direct cast, so contact_detail_id must be a non-NULL Guid.
            contactDetail.ContactDetailID = (Guid)sdr["contact_detail_id"];
            // Convert.ToString turns a NULL column (DBNull) into empty text, which undoes
            // AddParameters' mapping.
            contactDetail.ContactName = Convert.ToString(sdr["contact_name"]) ?? string.Empty;
            contactDetail.EmailID = Convert.ToString(sdr["email_id"]) ?? string.Empty;
            contactDetail.FullAddress = Convert.ToString(sdr["full_address"]) ?? string.Empty;
            contactDetail.MobileNo = Convert.ToString(sdr["mobile_no"]) ?? string.Empty;
            contactDetail.PhoneStdCode = Convert.ToString(sdr["phone_std_code"]) ?? string.Empty;
            contactDetail.PhoneNo = Convert.ToString(sdr["phone_no"]) ?? string.Empty;
            return contactDetail;
        }
    }
}
