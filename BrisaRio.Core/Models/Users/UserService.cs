/*
 * Reads and writes rows of the PostgreSQL users table for the User model. Each method builds one
 * SQL statement with named parameters and runs it through the PGSQLDataAccess helper against the
 * "BrisaRio" connection name. Passwords are never hashed in C#: inserts and password changes pass
 * the plain text, and PostgreSQL's crypt with a fresh bcrypt salt from gen_salt('bf') stores the
 * hash, while the read methods return that stored hash in UserPassword. Text fields follow a
 * round-trip rule: writes turn null or empty strings into SQL NULL, and reads turn NULL back into
 * empty strings, so a User that is read, edited and saved keeps its blanks as NULL. No state is
 * kept between calls, and every method rethrows database exceptions unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Security.Cryptography;
using System.Threading.Tasks;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.Users
{
    /// <summary>
    /// Has no fields, so each call depends only on its arguments and on what is in the database.
    /// </summary>
    public class UserService : IUserService
    {
        /// <summary>
        /// Inserts a new user and returns the user_id that the database generated. user_id is not
        /// in the column list, so its value comes from the table side and is read back through
        /// RETURNING. Success is true with that Guid when a value comes back, and false with
        /// Guid.Empty otherwise. The bool? in the tuple is never left null. This method does not
        /// check for duplicate user names; GetUserNameExists covers that.
        /// </summary>
        public async Task<(bool? Success, string Message, Guid? InsertedID)> SaveUser(User user)
        {
            bool? success = false;
            string message = string.Empty;
            Guid? insertedID;

            try
            {
                string query = string.Empty;

                // The password is hashed inside the statement: crypt(plain, gen_salt('bf')) makes
                // a bcrypt hash with a new random salt, so two users with the same password store
                // different hashes. The ::TEXT cast gives crypt a text argument that matches the
                // parameter's explicit Text type.
                query = @"
                            INSERT INTO users (
                                user_role_id,
                                full_name,
                                building_flat_no,
                                floor_no,
                                building_name,
                                road_street,
                                area_locality,
                                state_id,
                                city,
                                pin_code,
                                user_name,
                                user_password,
                                contact_person,
                                designation,
                                mobile_no,
                                email_id,
                                last_login_date,
                                last_password_change_date,
                                is_system_defined,
                                created_date,
                                user_status,
                                remarks
                            ) VALUES (
                                @user_role_id,
                                @full_name,
                                @building_flat_no,
                                @floor_no,
                                @building_name,
                                @road_street,
                                @area_locality,
                                @state_id,
                                @city,
                                @pin_code,
                                @user_name,
                                crypt(@user_password::TEXT, gen_salt('bf')),
                                @contact_person,
                                @designation,
                                @mobile_no,
                                @email_id,
                                @last_login_date,
                                @last_password_change_date,
                                @is_system_defined,
                                @created_date,
                                @user_status,
                                @remarks
                            )
                            RETURNING user_id;";

                object result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, delegate (Npgsql.NpgsqlCommand CM)
                {
                    // Guid.Empty stands for no role and is stored as NULL. Each optional text
                    // column below follows the same null-or-empty-to-NULL rule, e.g. a FullName of
                    // "" is stored as NULL, not as an empty string.
                    CM.Parameters.AddWithValue("user_role_id", user.UserRoleID.Equals(Guid.Empty) ? DBNull.Value : user.UserRoleID);
                    CM.Parameters.AddWithValue("full_name", user.FullName != null && !string.IsNullOrEmpty(user.FullName) ? user.FullName : DBNull.Value);
                    CM.Parameters.AddWithValue("building_flat_no", user.BuildingFlatNo != null && !string.IsNullOrEmpty(user.BuildingFlatNo) ? user.BuildingFlatNo : DBNull.Value);
                    CM.Parameters.AddWithValue("floor_no", user.FloorNo != null && !string.IsNullOrEmpty(user.FloorNo) ? user.FloorNo : DBNull.Value);
                    CM.Parameters.AddWithValue("building_name", user.BuildingName != null && !string.IsNullOrEmpty(user.BuildingName) ? user.BuildingName : DBNull.Value);
                    CM.Parameters.AddWithValue("road_street", user.RoadStreet != null && !string.IsNullOrEmpty(user.RoadStreet) ? user.RoadStreet : DBNull.Value);
                    CM.Parameters.AddWithValue("area_locality", user.AreaLocality != null && !string.IsNullOrEmpty(user.AreaLocality) ? user.AreaLocality : DBNull.Value);
                    // StateID is stored as NULL both when it has no value and when it is 0, so 0
                    // is never written as a state id.
                    CM.Parameters.AddWithValue("state_id", user.StateID.HasValue && !user.StateID.Equals(0) ? user.StateID : DBNull.Value);
                    CM.Parameters.AddWithValue("city", user.City != null && !string.IsNullOrEmpty(user.City) ? user.City : DBNull.Value);
                    CM.Parameters.AddWithValue("pin_code", user.PinCode != null && !string.IsNullOrEmpty(user.PinCode) ? user.PinCode : DBNull.Value);
                    CM.Parameters.AddWithValue("user_name", user.UserName != null && !string.IsNullOrEmpty(user.UserName) ? user.UserName : DBNull.Value);
                    // Added with an explicit Text type that stays set even when the value is
                    // DBNull. Unlike the fields around it, an empty string is not turned into
                    // NULL; it is hashed like any other password.
                    CM.Parameters.Add("user_password", NpgsqlTypes.NpgsqlDbType.Text).Value = (object?)user.UserPassword ?? DBNull.Value;
                    CM.Parameters.AddWithValue("contact_person", user.ContactPerson != null && !string.IsNullOrEmpty(user.ContactPerson) ? user.ContactPerson : DBNull.Value);
                    CM.Parameters.AddWithValue("designation", user.Designation != null && !string.IsNullOrEmpty(user.Designation) ? user.Designation : DBNull.Value);
                    CM.Parameters.AddWithValue("mobile_no", user.MobileNo != null && !string.IsNullOrEmpty(user.MobileNo) ? user.MobileNo : DBNull.Value);
                    CM.Parameters.AddWithValue("email_id", user.EmailID != null && !string.IsNullOrEmpty(user.EmailID) ? user.EmailID : DBNull.Value);
                    // Login and password-change dates are optional and are stored as NULL when
                    // unset.
                    CM.Parameters.AddWithValue("last_login_date", !user.LastLoginDate.HasValue ? DBNull.Value : user.LastLoginDate);
                    CM.Parameters.AddWithValue("last_password_change_date", !user.LastPasswordChangeDate.HasValue ? DBNull.Value : user.LastPasswordChangeDate);
                    CM.Parameters.AddWithValue("is_system_defined", user.IsSystemDefined);
                    // created_date comes from the local clock of the machine running this code
                    // (DateTime.Now, local time), not from the database server. Any CreatedDate
                    // already on the User is ignored.
                    CM.Parameters.AddWithValue("created_date", DateTime.Now);
                    CM.Parameters.AddWithValue("user_status", user.UserStatus);
                    CM.Parameters.AddWithValue("remarks", user.Remarks != null && !string.IsNullOrEmpty(user.Remarks) ? user.Remarks : DBNull.Value);
                });

                // A missing or NULL scalar is treated as a failed save. An insert that errors
                // raises an exception instead, which the catch below passes on.
                if (result != null && result != DBNull.Value)
                {
                    insertedID = (Guid)result; // Get the auto-generated ID from `RETURNING user_id`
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
                // Rethrows with the original stack trace, so database errors such as a constraint
                // violation reach the caller instead of becoming a "Save Failed" result.
                throw;
            }

            return (success, message, insertedID);
        }
        /// <summary>
        /// Overwrites the editable columns of the row whose user_id equals the userID argument;
        /// user.UserID is not used. user_status, remarks, is_system_defined, created_date and both
        /// login and password dates are left as they are. Success is true when at least one row
        /// changed, and false with "Update Failed" when no row has that id.
        /// </summary>
        public async Task<(bool? Success, string Message)> UpdateUser(Guid userID, User user)
        {
            bool? success = false;
            string message = string.Empty;

            try
            {
                string query = string.Empty;

                // last_password_change_date is not touched here, even when the CASE below ends up
                // storing a new hash.
                query = @"
                        UPDATE users
                        SET user_role_id     = @user_role_id,
                            user_name        = @user_name,
                            -- a password left as GetUserByID read it (its hash) stays; another one is hashed anew
                            user_password    = CASE WHEN user_password = @user_password THEN user_password ELSE crypt(@user_password::TEXT, gen_salt('bf')) END,
                            full_name        = @full_name,
                            building_flat_no = @building_flat_no,
                            floor_no         = @floor_no,
                            building_name    = @building_name,
                            road_street      = @road_street,
                            area_locality    = @area_locality,
                            city             = @city,
                            state_id         = @state_id,
                            pin_code         = @pin_code,
                            contact_person   = @contact_person,
                            designation      = @designation,
                            mobile_no        = @mobile_no,
                            email_id         = @email_id
                        WHERE user_id         = @user_id;";

                var rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, delegate (Npgsql.NpgsqlCommand CM)
                {
                    // The row is chosen by the userID argument. The other parameters follow
                    // SaveUser's rules, with blanks and Guid.Empty stored as NULL.
                    CM.Parameters.AddWithValue("user_id", userID);
                    CM.Parameters.AddWithValue("user_role_id", user.UserRoleID.Equals(Guid.Empty) ? DBNull.Value : user.UserRoleID);
                    CM.Parameters.AddWithValue("user_name", user.UserName != null && !string.IsNullOrEmpty(user.UserName) ? user.UserName : DBNull.Value);
                    // The value is compared with the stored hash before any hashing. It must
                    // therefore be either the hash string exactly as it was read, which keeps the
                    // password, or a new plain password, which gets hashed.
                    CM.Parameters.Add("user_password", NpgsqlTypes.NpgsqlDbType.Text).Value = (object?)user.UserPassword ?? DBNull.Value;
                    CM.Parameters.AddWithValue("full_name", user.FullName != null && !string.IsNullOrEmpty(user.FullName) ? user.FullName : DBNull.Value);
                    CM.Parameters.AddWithValue("building_flat_no", user.BuildingFlatNo != null && !string.IsNullOrEmpty(user.BuildingFlatNo) ? user.BuildingFlatNo : DBNull.Value);
                    CM.Parameters.AddWithValue("floor_no", user.FloorNo != null && !string.IsNullOrEmpty(user.FloorNo) ? user.FloorNo : DBNull.Value);
                    CM.Parameters.AddWithValue("building_name", user.BuildingName != null && !string.IsNullOrEmpty(user.BuildingName) ? user.BuildingName : DBNull.Value);
                    CM.Parameters.AddWithValue("road_street", user.RoadStreet != null && !string.IsNullOrEmpty(user.RoadStreet) ? user.RoadStreet : DBNull.Value);
                    CM.Parameters.AddWithValue("area_locality", user.AreaLocality != null && !string.IsNullOrEmpty(user.AreaLocality) ? user.AreaLocality : DBNull.Value);
                    CM.Parameters.AddWithValue("city", user.City != null && !string.IsNullOrEmpty(user.City) ? user.City : DBNull.Value);
                    CM.Parameters.AddWithValue("state_id", user.StateID.HasValue && !user.StateID.Equals(0) ? user.StateID : DBNull.Value);
                    CM.Parameters.AddWithValue("pin_code", user.PinCode != null && !string.IsNullOrEmpty(user.PinCode) ? user.PinCode : DBNull.Value);
                    CM.Parameters.AddWithValue("contact_person", user.ContactPerson != null && !string.IsNullOrEmpty(user.ContactPerson) ? user.ContactPerson : DBNull.Value);
                    CM.Parameters.AddWithValue("designation", user.Designation != null && !string.IsNullOrEmpty(user.Designation) ? user.Designation : DBNull.Value);
                    CM.Parameters.AddWithValue("mobile_no", user.MobileNo != null && !string.IsNullOrEmpty(user.MobileNo) ? user.MobileNo : DBNull.Value);
                    CM.Parameters.AddWithValue("email_id", user.EmailID != null && !string.IsNullOrEmpty(user.EmailID) ? user.EmailID : DBNull.Value);
                });

                // A count of 0 means no row matched userID. It is reported as a failure rather
                // than thrown.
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
        /// Replaces only the password column for the row with userID, using a new bcrypt hash of
        /// user.UserPassword; last_password_change_date is not updated. When user is null, no
        /// statement is run. The method returns no result, so the caller cannot tell whether a row
        /// matched.
        /// </summary>
        public async Task UpdateUserPassword(Guid? userID, User user)
        {
            try
            {
                if (user != null)
                {
                    string query = string.Empty;

                    // Unlike UpdateUser, there is no comparison with the stored value, so a hash
                    // read from the table would itself be hashed again. The value passed in has to
                    // be the new plain password.
                    query = "Update users Set user_password=crypt(@user_password::TEXT, gen_salt('bf')) Where user_id=@user_id";

                    await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, delegate (Npgsql.NpgsqlCommand CM)
                    {
                        CM.Parameters.AddWithValue("user_id", userID);
                        CM.Parameters.Add("user_password", NpgsqlTypes.NpgsqlDbType.Text).Value = (object?)user.UserPassword ?? DBNull.Value;
                    });
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true when at least one user with exactly this user name has user_status
        /// "Active", and false otherwise. It only checks that the name exists among active users;
        /// no password is involved.
        /// </summary>
        public async Task<bool> ValidateUserName(string userName)
        {
            bool result = false;

            try
            {
                string query = string.Empty;

                // The CASE yields the text 'True' or 'False', which Convert.ToBoolean parses into
                // a bool. For example, two matching active rows give COUNT 2, then 'True', then
                // true. The unquoted name Users folds to lowercase in PostgreSQL, so it is the
                // same users table used elsewhere.
                query = @"
                        SELECT
                            CASE COUNT(id)
                                WHEN 0 THEN 'False'
                                ELSE 'True'
                            END
                        FROM Users
                        WHERE user_name = @user_name
                          AND user_status = @user_status;";

                result = Convert.ToBoolean(await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, delegate (Npgsql.NpgsqlCommand CM)
                {
                    CM.Parameters.AddWithValue("user_name", userName);
                    // The status comparison is exact text equality, so a row whose status is
                    // "active" in lowercase or anything other than "Active" does not count.
                    CM.Parameters.AddWithValue("user_status", "Active");
                }));
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
        /// <summary>
        /// Loads every user together with its role name. It returns null, not an empty collection,
        /// when the reader is null or has no rows, so callers must check for null.
        /// </summary>
        public async Task<ObservableCollection<User>> GetUsersList()
        {
            ObservableCollection<User> users = new ObservableCollection<User>();

            try
            {
                string query = string.Empty;

                // ROW_NUMBER over a constant ordering numbers the rows 1, 2, 3 and so on in
                // whatever order they are produced. The query has no ORDER BY, so neither the row
                // order nor which user gets which sr_no is fixed between calls. The LEFT JOIN
                // keeps users whose role is NULL or absent from user_roles; for them user_role is
                // NULL.
                query = @"
                        SELECT
                            ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS sr_no,
                            users.id,
                            users.user_id,
                            users.user_role_id,
                            users.full_name,
                            users.building_flat_no,
                            users.floor_no,
                            users.building_name,
                            users.road_street,
                            users.area_locality,
                            users.state_id,
                            users.city,
                            users.pin_code,
                            users.user_name,
                            users.user_password,
                            users.contact_person,
                            users.designation,
                            users.mobile_no,
                            users.email_id,
                            user_roles.role_name AS user_role,
                            users.last_login_date,
                            users.last_password_change_date,
                            users.is_system_defined,
                            users.created_date,
                            users.user_status,
                            users.remarks
                        FROM users
                        LEFT JOIN user_roles ON user_roles.user_role_id = users.user_role_id;";

                // The using block disposes the reader after all rows have been copied into User
                // objects.
                using (var sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, null))
                {
                    if (sdr != null && sdr.HasRows)
                    {
                        while (sdr.Read())
                        {
                            User user = new User();

                            user.ID = Convert.ToInt32(sdr["id"]);
                            user.UserID = (Guid)sdr["user_id"];
                            user.SrNo = Convert.ToInt32(sdr["sr_no"]);
                            // A NULL role becomes Guid.Empty, which is the same value SaveUser and
                            // UpdateUser write back as NULL.
                            user.UserRoleID = sdr["user_role_id"] != DBNull.Value ? (Guid)sdr["user_role_id"] : Guid.Empty;
                            // Convert.ToString turns DBNull into an empty string, so NULL text
                            // columns arrive as "". If the user is saved again, they go back to
                            // NULL.
                            user.FullName = Convert.ToString(sdr["full_name"]);
                            user.BuildingFlatNo = Convert.ToString(sdr["building_flat_no"]);
                            user.FloorNo = Convert.ToString(sdr["floor_no"]);
                            user.BuildingName = Convert.ToString(sdr["building_name"]);
                            user.RoadStreet = Convert.ToString(sdr["road_street"]);
                            user.AreaLocality = Convert.ToString(sdr["area_locality"]);
                            // A NULL state_id stays null here and is never read back as 0.
                            user.StateID = sdr["state_id"] != DBNull.Value ? Convert.ToInt32(sdr["state_id"]) : (int?)null;
                            user.City = Convert.ToString(sdr["city"]);
                            user.PinCode = Convert.ToString(sdr["pin_code"]);
                            user.UserName = Convert.ToString(sdr["user_name"]);
                            // This is the stored bcrypt hash, not the plain password. UpdateUser
                            // relies on receiving this exact string in order to keep the password
                            // unchanged.
                            user.UserPassword = Convert.ToString(sdr["user_password"]);
                            user.ContactPerson = Convert.ToString(sdr["contact_person"]);
                            user.Designation = Convert.ToString(sdr["designation"]);
                            user.MobileNo = Convert.ToString(sdr["mobile_no"]);
                            user.EmailID = Convert.ToString(sdr["email_id"]);
                            user.UserRole = Convert.ToString(sdr["user_role"]);
                            user.LastLoginDate = sdr["last_login_date"] != DBNull.Value ? Convert.ToDateTime(sdr["last_login_date"]) : (DateTime?)null;
                            user.LastPasswordChangeDate = sdr["last_password_change_date"] != DBNull.Value ? Convert.ToDateTime(sdr["last_password_change_date"]) : (DateTime?)null;
                            // is_system_defined and created_date are converted without a DBNull
                            // check, so a NULL in either column makes the conversion throw.
                            user.IsSystemDefined = Convert.ToBoolean(sdr["is_system_defined"]);
                            user.CreatedDate = Convert.ToDateTime(sdr["created_date"]);
                            user.UserStatus = Convert.ToString(sdr["user_status"]);
                            user.Remarks = Convert.ToString(sdr["remarks"]);

                            users.Add(user);
                        }
                    }
                    else
                    {
                        // Replaces the empty collection with null for the no-rows case.
                        users = null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return users;
        }
        /// <summary>
        /// Loads one user by user_id. When no row matches, it returns a freshly constructed User
        /// rather than null, with every field left at the User defaults, so a caller has to
        /// recognise a miss from those defaults.
        /// </summary>
        public async Task<User> GetUserByID(Guid userID)
        {
            User user = new User();

            try
            {
                string query = string.Empty;

                // Uses the same columns and mapping as GetUsersList. ROW_NUMBER is applied after
                // the WHERE, so a single matching row always gets sr_no 1.
                query = @"
                        SELECT
                            ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS sr_no,
                            users.id,
                            users.user_id,
                            users.user_role_id,
                            users.full_name,
                            users.building_flat_no,
                            users.floor_no,
                            users.building_name,
                            users.road_street,
                            users.area_locality,
                            users.state_id,
                            users.city,
                            users.pin_code,
                            users.user_name,
                            users.user_password,
                            users.contact_person,
                            users.designation,
                            users.mobile_no,
                            users.email_id,
                            user_roles.role_name AS user_role,
                            users.last_login_date,
                            users.last_password_change_date,
                            users.is_system_defined,
                            users.created_date,
                            users.user_status,
                            users.remarks
                        FROM users
                        LEFT JOIN user_roles 
                        ON user_roles.user_role_id = users.user_role_id 
                        Where user_id=@user_id;";

                using (var sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, delegate (Npgsql.NpgsqlCommand CM)
                { CM.Parameters.AddWithValue("user_id", userID); }))
                {
                    if (sdr != null && sdr.HasRows)
                    {
                        // The loop fills the same User object on each pass, so if several rows
                        // matched, the last one read would win.
                        while (sdr.Read())
                        {
                            user.ID = Convert.ToInt32(sdr["id"]);
                            user.UserID = (Guid)sdr["user_id"];
                            user.SrNo = Convert.ToInt32(sdr["sr_no"]);
                            user.UserRoleID = sdr["user_role_id"] != DBNull.Value ? (Guid)sdr["user_role_id"] : Guid.Empty;
                            user.FullName = Convert.ToString(sdr["full_name"]);
                            user.BuildingFlatNo = Convert.ToString(sdr["building_flat_no"]);
                            user.FloorNo = Convert.ToString(sdr["floor_no"]);
                            user.BuildingName = Convert.ToString(sdr["building_name"]);
                            user.RoadStreet = Convert.ToString(sdr["road_street"]);
                            user.AreaLocality = Convert.ToString(sdr["area_locality"]);
                            user.StateID = sdr["state_id"] != DBNull.Value ? Convert.ToInt32(sdr["state_id"]) : (int?)null;
                            user.City = Convert.ToString(sdr["city"]);
                            user.PinCode = Convert.ToString(sdr["pin_code"]);
                            user.UserName = Convert.ToString(sdr["user_name"]);
                            user.UserPassword = Convert.ToString(sdr["user_password"]);
                            user.ContactPerson = Convert.ToString(sdr["contact_person"]);
                            user.Designation = Convert.ToString(sdr["designation"]);
                            user.MobileNo = Convert.ToString(sdr["mobile_no"]);
                            user.EmailID = Convert.ToString(sdr["email_id"]);
                            user.UserRole = Convert.ToString(sdr["user_role"]);
                            user.LastLoginDate = sdr["last_login_date"] != DBNull.Value ? Convert.ToDateTime(sdr["last_login_date"]) : (DateTime?)null;
                            user.LastPasswordChangeDate = sdr["last_password_change_date"] != DBNull.Value ? Convert.ToDateTime(sdr["last_password_change_date"]) : (DateTime?)null;
                            user.IsSystemDefined = Convert.ToBoolean(sdr["is_system_defined"]);
                            user.CreatedDate = Convert.ToDateTime(sdr["created_date"]);
                            user.UserStatus = Convert.ToString(sdr["user_status"]);
                            user.Remarks = Convert.ToString(sdr["remarks"]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return user;
        }
        /// <summary>
        /// Returns the email of the active user with this user name. It returns an empty string
        /// when there is no such user or the email column is NULL, because Convert.ToString maps
        /// both a null and a DBNull scalar to "". A caller cannot tell those two cases apart.
        /// </summary>
        public async Task<string> GetUserEmailIDByUserName(string userName)
        {
            string result = string.Empty;

            try
            {
                string query = string.Empty;

                query = "Select email_id from users Where user_name=@user_name and user_status=@user_status";

                result = Convert.ToString(await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, delegate (Npgsql.NpgsqlCommand CM)
                {
                    CM.Parameters.AddWithValue("user_name", userName);
                    CM.Parameters.AddWithValue("user_status", "Active");
                }));
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
        /// <summary>
        /// Returns the user_id of the active user with this name. The pattern match yields
        /// Guid.Empty for a null or DBNull scalar, so Guid.Empty means no active user had that
        /// name.
        /// </summary>
        public async Task<Guid> GetUserIDByUserName(string userName)
        {
            Guid result = Guid.Empty;

            try
            {
                string query = string.Empty;

                query = "Select user_id from users Where user_name=@user_name and user_status=@user_status";

                result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, delegate (Npgsql.NpgsqlCommand CM)
                {
                    CM.Parameters.AddWithValue("user_name", userName);
                    CM.Parameters.AddWithValue("user_status", "Active");
                }) is Guid userID ? userID : Guid.Empty;

            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
        /// <summary>
        /// Reports whether a user name is already taken by some other user, whatever that user's
        /// status, unlike ValidateUserName. userID is the user being edited and is excluded; for a
        /// new user, null becomes Guid.Empty and excludes no row unless one has that id. For
        /// example, giving user A its own current name returns false, while giving it user B's name
        /// returns true.
        /// </summary>
        public async Task<bool> GetUserNameExists(Guid? userID, string userName)
        {
            bool result = false;

            try
            {
                string query = string.Empty;

                // FOR UPDATE locks any matching rows until the surrounding transaction ends. The
                // result comes back as the text 'true' or 'false', which Convert.ToBoolean parses.
                query = @"SELECT
                      CASE
                        WHEN EXISTS (
                          SELECT 1
                          FROM users
                          WHERE user_id <> @user_id
                            AND user_name = @user_name
                          FOR UPDATE
                        )
                        THEN 'true'
                        ELSE 'false'
                      END AS user_exists;";

                result = Convert.ToBoolean(await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, delegate (Npgsql.NpgsqlCommand CM)
                {
                    CM.Parameters.AddWithValue("user_id", userID ?? Guid.Empty);
                    CM.Parameters.AddWithValue("user_name", userName);
                }));
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
        /// <summary>
        /// Removes the row with this user_id outright rather than changing its status. Success is
        /// true when a row was deleted, and false with "Delete Failed" when no row matched;
        /// database errors are rethrown to the caller.
        /// </summary>
        public async Task<(bool? Success, string Message)> DeleteUser(Guid userID)
        {
            bool? success = false;
            string message = string.Empty;

            try
            {
                string query = string.Empty;

                query = @"
                        DELETE FROM users
                        WHERE user_id = @user_id;";

                var rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, delegate (Npgsql.NpgsqlCommand CM)
                {
                    CM.Parameters.AddWithValue("user_id", userID);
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
