using Npgsql;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace BrisaRio.Core.Helper
{
    /// <summary>
    /// Holds one registration record as process-wide static values. Every reader sees whatever the
    /// most recent SetRegistrationValues call loaded.
    /// </summary>
    public class RegistrationHelper
    {
        /// <summary>
        /// Gets or sets the registration type.
        /// </summary>
        /// <value>
        /// The registration type.
        /// </value>
        public static string RegistrationType { get; set; }


        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public static string UserName { get; set; }


        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public static string Password { get; set; }


        /// <summary>
        /// Gets or sets the name of the first.
        /// </summary>
        /// <value>
        /// The name of the first.
        /// </value>
        public static string FirstName { get; set; }


        /// <summary>
        /// Gets or sets the name of the last.
        /// </summary>
        /// <value>
        /// The name of the last.
        /// </value>
        public static string LastName { get; set; }


        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        /// <value>
        /// The name of the company.
        /// </value>
        public static string CompanyName { get; set; }


        /// <summary>
        /// Gets or sets the gstin.
        /// </summary>
        /// <value>
        /// The gstin.
        /// </value>
        public static string GSTIN { get; set; }


        /// <summary>
        /// Gets or sets the pan no.
        /// </summary>
        /// <value>
        /// The pan no.
        /// </value>
        public static string PANNo { get; set; }


        /// <summary>
        /// Gets or sets the gstinwef.
        /// </summary>
        /// <value>
        /// The gstinwef.
        /// </value>
        public static DateTime? GSTINWEF { get; set; }


        /// <summary>
        /// Gets or sets the type of the client.
        /// </summary>
        /// <value>
        /// The type of the client.
        /// </value>
        public static string ClientType { get; set; }


        /// <summary>
        /// Gets or sets the industry.
        /// </summary>
        /// <value>
        /// The industry.
        /// </value>
        public static string Industry { get; set; }


        /// <summary>
        /// Gets or sets the profession.
        /// </summary>
        /// <value>
        /// The profession.
        /// </value>
        public static string Profession { get; set; }


        /// <summary>
        /// Gets or sets the contact person.
        /// </summary>
        /// <value>
        /// The contact person.
        /// </value>
        public static string ContactPerson { get; set; }


        /// <summary>
        /// Gets or sets the block flat no.
        /// </summary>
        /// <value>
        /// The block flat no.
        /// </value>
        public static string BlockFlatNo { get; set; }


        /// <summary>
        /// Gets or sets the name of the building.
        /// </summary>
        /// <value>
        /// The name of the building.
        /// </value>
        public static string BuildingName { get; set; }


        /// <summary>
        /// Gets or sets the street road.
        /// </summary>
        /// <value>
        /// The street road.
        /// </value>
        public static string StreetRoad { get; set; }


        /// <summary>
        /// Gets or sets the area locality.
        /// </summary>
        /// <value>
        /// The area locality.
        /// </value>
        public static string AreaLocality { get; set; }


        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public static string State { get; set; }


        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        /// <value>
        /// The city.
        /// </value>
        public static string City { get; set; }


        /// <summary>
        /// Gets or sets the pin code.
        /// </summary>
        /// <value>
        /// The pin code.
        /// </value>
        public static string PinCode { get; set; }


        /// <summary>
        /// Gets or sets the phone no.
        /// </summary>
        /// <value>
        /// The phone no.
        /// </value>
        public static string PhoneNo { get; set; }


        /// <summary>
        /// Gets or sets the mobile no.
        /// </summary>
        /// <value>
        /// The mobile no.
        /// </value>
        public static string MobileNo { get; set; }


        /// <summary>
        /// Gets or sets the email identifier.
        /// </summary>
        /// <value>
        /// The email identifier.
        /// </value>
        public static string EmailID { get; set; }


        /// <summary>
        /// Gets or sets the name of the partner.
        /// </summary>
        /// <value>
        /// The name of the partner.
        /// </value>
        public static string PartnerName { get; set; }


        /// <summary>
        /// Gets or sets the registration date.
        /// </summary>
        /// <value>
        /// The registration date.
        /// </value>
        public static DateTime? RegistrationDate { get; set; }


        /// <summary>
        /// Gets or sets the analytics date.
        /// </summary>
        /// <value>
        /// The analytics date.
        /// </value>
        public static DateTime? AnalyticsDate { get; set; }


        /// <summary>
        /// Gets or sets the client status.
        /// </summary>
        /// <value>
        /// The client status.
        /// </value>
        public static string ClientStatus { get; set; }


        /// <summary>
        /// Sets the registration values.
        /// </summary>
        public static async Task SetRegistrationValues()
        {
            try
            {
                string strSQry = string.Empty;
                // registration_type and user_password are stored encrypted and decrypted in
                // PostgreSQL with pgcrypto's pgp_sym_decrypt. The cast to varchar makes the reader
                // return them as text rather than bytes. The column aliases must match the names
                // read below.
                strSQry = @"select cast(pgp_sym_decrypt(registration_type::bytea, 'YOUR_ENCRYPTION_KEY') as varchar) as registration_type, user_name, cast(pgp_sym_decrypt(user_password::bytea, 'YOUR_ENCRYPTION_KEY') as varchar) as user_password, first_name, last_name, company_name, gstin, pan_no, gstin_wef, client_type, industry, profession, contact_person, block_flat_no, building_name, street_road, area_locality, state_id, city, pin_code, phone_no, mobile_no, email_id, partner_name, registration_date, analytics_date, client_status from registration_details";

                // The reader is disposed when this block ends, so every value is copied into the
                // properties inside the loop.
                using (NpgsqlDataReader sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", strSQry, null))
                {
                    // If the reader is null or returns no rows, nothing is assigned. The
                    // properties then keep their earlier values, or null if they were never
                    // loaded.
                    if (sdr != null && sdr.HasRows)
                    {
                        // Each row overwrites every property, so with several rows only the last
                        // row read remains.
                        while (sdr.Read())
                        {
                            // Convert.ToString turns a database NULL into an empty string, so text
                            // properties are not null once a row has been read.
                            RegistrationType = Convert.ToString(sdr["registration_type"]);
                            UserName = Convert.ToString(sdr["user_name"]);
                            Password = Convert.ToString(sdr["user_password"]);
                            FirstName = Convert.ToString(sdr["first_name"]);
                            LastName = Convert.ToString(sdr["last_name"]);
                            CompanyName = Convert.ToString(sdr["company_name"]);
                            GSTIN = Convert.ToString(sdr["gstin"]);
                            PANNo = Convert.ToString(sdr["pan_no"]);
                            // Date columns are tested against DBNull first because
                            // Convert.ToDateTime throws InvalidCastException on it. A NULL date
                            // becomes null instead.
                            GSTINWEF = sdr["gstin_wef"] != DBNull.Value ? Convert.ToDateTime(sdr["gstin_wef"]) : null;
                            ClientType = Convert.ToString(sdr["client_type"]);
                            Industry = Convert.ToString(sdr["industry"]);
                            Profession = Convert.ToString(sdr["profession"]);
                            ContactPerson = Convert.ToString(sdr["contact_person"]);
                            BlockFlatNo = Convert.ToString(sdr["block_flat_no"]);
                            BuildingName = Convert.ToString(sdr["building_name"]);
                            StreetRoad = Convert.ToString(sdr["street_road"]);
                            AreaLocality = Convert.ToString(sdr["area_locality"]);
                            City = Convert.ToString(sdr["city"]);
                            PinCode = Convert.ToString(sdr["pin_code"]);
                            PhoneNo = Convert.ToString(sdr["phone_no"]);
                            MobileNo = Convert.ToString(sdr["mobile_no"]);
                            EmailID = Convert.ToString(sdr["email_id"]);
                            PartnerName = Convert.ToString(sdr["partner_name"]);
                            RegistrationDate = sdr["registration_date"] != DBNull.Value ? Convert.ToDateTime(sdr["registration_date"]) : null;
                            AnalyticsDate = sdr["analytics_date"] != DBNull.Value ? Convert.ToDateTime(sdr["analytics_date"]) : null;
                            ClientStatus = Convert.ToString(sdr["client_status"]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
