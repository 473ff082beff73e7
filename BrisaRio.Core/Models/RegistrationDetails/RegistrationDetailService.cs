/*
 * Adds one customer registration as a row of registration_details and returns the id the database
 * generated for it. Every field of the RegistrationDetail becomes a typed command parameter, and
 * null values are sent as SQL NULL. The database encrypts the registration type and the password
 * inside the INSERT itself with pgcrypto's pgp_sym_encrypt, so those two values reach the table
 * only in encrypted form. If the command fails, the error is rethrown. If the command runs but
 * returns no id, that is reported through the tuple instead.
 */
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.RegistrationDetails
{
    public class RegistrationDetailService : IRegistrationDetailService
    {
        public async Task<(bool? success, string message, Guid? insertedID)> SaveRegistrationDetails(RegistrationDetail registrationDetail)
        {
            bool? success = false;
            string message = string.Empty;
            Guid? insertedID;
            try
            {
                string query = string.Empty;
                // registration_type and user_password are kept encrypted under the key RegistrationHelper decrypts with.
                query = @"INSERT INTO registration_details (
                            registration_type, user_name, user_password, first_name, last_name, company_name, gstin, pan_no, gstin_wef,
                            client_type, industry, profession, contact_person, block_flat_no, building_name, street_road, area_locality,
                            state_id, city, pin_code, phone_no, mobile_no, email_id, partner_name, registration_date, analytics_date, client_status
                          ) VALUES (
                            pgp_sym_encrypt(@registration_type::TEXT, 'YOUR_ENCRYPTION_KEY'), @user_name, pgp_sym_encrypt(@user_password::TEXT, 'YOUR_ENCRYPTION_KEY'),
                            @first_name, @last_name, @company_name, @gstin, @pan_no, @gstin_wef,
                            @client_type, @industry, @profession, @contact_person, @block_flat_no, @building_name, @street_road, @area_locality,
                            @state_id, @city, @pin_code, @phone_no, @mobile_no, @email_id, @partner_name, @registration_date, @analytics_date, @client_status
                          )
                          RETURNING registration_detail_id;";

                // The column list and the VALUES list must stay in the same order, with 27 entries
                // each. The lambda below must add a parameter for every name used there, or the
                // command fails when it runs.
                object result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {
                    // Parameters are named without the "@" used in the SQL, and Npgsql matches
                    // them by name. The (object) cast lets ?? choose DBNull.Value. For example, a
                    // null RegistrationType reaches pgp_sym_encrypt as NULL, and because that
                    // function returns NULL for NULL input, the column is stored as NULL instead
                    // of ciphertext.
                    CM.Parameters.Add("registration_type", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.RegistrationType ?? DBNull.Value;
                    CM.Parameters.Add("user_name", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.UserName ?? DBNull.Value;
                    // The password is sent as a text parameter, and the ::TEXT cast in the SQL
                    // hands it to pgp_sym_encrypt, whose bytea result is what gets stored.
                    CM.Parameters.Add("user_password", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.Password ?? DBNull.Value;
                    CM.Parameters.Add("first_name", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.FirstName ?? DBNull.Value;
                    CM.Parameters.Add("last_name", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.LastName ?? DBNull.Value;
                    CM.Parameters.Add("company_name", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.CompanyName ?? DBNull.Value;
                    CM.Parameters.Add("gstin", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.GSTIN ?? DBNull.Value;
                    CM.Parameters.Add("pan_no", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.PANNo ?? DBNull.Value;
                    // Dates are sent as Timestamp, that is without time zone, so each DateTime is
                    // stored with the clock value it has, with no conversion.
                    CM.Parameters.Add("gstin_wef", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = (object)registrationDetail.GSTINWEF ?? DBNull.Value;
                    CM.Parameters.Add("client_type", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.ClientType ?? DBNull.Value;
                    CM.Parameters.Add("industry", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.Industry ?? DBNull.Value;
                    CM.Parameters.Add("profession", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.Profession ?? DBNull.Value;
                    CM.Parameters.Add("contact_person", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.ContactPerson ?? DBNull.Value;
                    CM.Parameters.Add("block_flat_no", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.BlockFlatNo ?? DBNull.Value;
                    CM.Parameters.Add("building_name", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.BuildingName ?? DBNull.Value;
                    CM.Parameters.Add("street_road", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.StreetRoad ?? DBNull.Value;
                    CM.Parameters.Add("area_locality", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.AreaLocality ?? DBNull.Value;
                    // state_id is the only Integer parameter. Every other non-date field is sent
                    // as Text, whatever its value looks like.
                    CM.Parameters.Add("state_id", NpgsqlTypes.NpgsqlDbType.Integer).Value = (object)registrationDetail.StateID ?? DBNull.Value;
                    CM.Parameters.Add("city", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.City ?? DBNull.Value;
                    CM.Parameters.Add("pin_code", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.PinCode ?? DBNull.Value;
                    CM.Parameters.Add("phone_no", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.PhoneNo ?? DBNull.Value;
                    CM.Parameters.Add("mobile_no", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.MobileNo ?? DBNull.Value;
                    CM.Parameters.Add("email_id", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.EmailID ?? DBNull.Value;
                    CM.Parameters.Add("partner_name", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.PartnerName ?? DBNull.Value;
                    CM.Parameters.Add("registration_date", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = (object)registrationDetail.RegistrationDate ?? DBNull.Value;
                    CM.Parameters.Add("analytics_date", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = (object)registrationDetail.AnalyticsDate ?? DBNull.Value;
                    CM.Parameters.Add("client_status", NpgsqlTypes.NpgsqlDbType.Text).Value = (object)registrationDetail.ClientStatus ?? DBNull.Value;
                });

                // A null or DBNull result means the insert returned no id. The tuple then carries
                // Guid.Empty and "Save Failed" instead of an exception.
                if (result != null && result != DBNull.Value)
                {
                    // The cast needs registration_detail_id to come back as a uuid. Any other type
                    // throws InvalidCastException here, and the catch below rethrows it.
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
    }
}
