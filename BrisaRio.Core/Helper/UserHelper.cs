/*
 * Holds the signed-in user's profile in static properties that the whole application shares, and
 * fills them from the database. ValidateUser checks the name, password and Active status with one
 * SQL count. When asked, it then fetches the user_id and calls SetUserInfo, which loads the User
 * through userService and copies its fields. Until SetUserInfo finds a user, the properties keep
 * their defaults or the previous user's values.
 */
#nullable enable

using System.Threading.Tasks;
using BrisaRio.Core.Models.Users;

namespace BrisaRio.Core.Helper
{
    public static class UserHelper
    {
        public static int? ID { get; set; }
        public static System.Guid UserID { get; set; }
        public static System.Guid? UserRoleID { get; set; }
        public static string? FullName { get; set; }
        public static string? UserName { get; set; }
        public static string? UserPassword { get; set; }
        public static string? ContactPerson { get; set; }
        public static bool IsAdmin { get; set; }
        public static bool? IsSystemDefined { get; set; }
        public static DateTime? CreatedDate { get; set; }
        public static string? UserStatus { get; set; }

        /// <summary>
        /// A single UserService instance is created with the class's static fields and shared by
        /// every call.
        /// </summary>
        public static readonly IUserService userService = new UserService();

        /// <summary>
        /// A null user leaves every property unchanged. IsAdmin is true only for the role name
        /// "administrator" in any letter case, and false when UserRole is null.
        /// </summary>
        public static async Task SetUserInfo(System.Guid userID)
        {
            try
            {
                User user = await userService.GetUserByID(userID);
                if (user != null)
                {
                    UserHelper.ID = user.ID;
                    UserHelper.UserID = user.UserID;
                    UserHelper.UserRoleID = user.UserRoleID;
                    UserHelper.FullName = user.FullName;
                    UserHelper.UserName = user.UserName;
                    UserHelper.UserPassword = user.UserPassword;
                    UserHelper.ContactPerson = user.ContactPerson;
                    UserHelper.IsAdmin = user.UserRole?.ToLower() == "administrator";
                    UserHelper.IsSystemDefined = user.IsSystemDefined;
                    UserHelper.CreatedDate = user.CreatedDate;
                    UserHelper.UserStatus = user.UserStatus;
                }
            }
            catch (System.Exception) { throw; }
        }

        public static async Task<bool> ValidateUser(string userName, string password, bool setUserInfo)
        {
            bool result = false;
            try
            {
                // crypt(@user_password, user_password) rehashes the typed password with the stored
                // hash as salt, so it matches the stored value only for the right password. The
                // CASE turns the count into 'True' or 'False' text for Convert.ToBoolean.
                result = System.Convert.ToBoolean(await PGSQLDataAccess.SQLExecuteScalarAsync(
                    BrisaRioFunctions.DatabaseName, "SELECT Case Count(id) When 0 then 'False' Else 'True' END FROM Users " +
                    "Where user_name=@user_name and user_password = crypt(@user_password, user_password) and user_status=@user_status",
                    CM =>
                    {
                        CM.Parameters.AddWithValue("user_name", userName);
                        CM.Parameters.AddWithValue("user_password", password);
                        CM.Parameters.AddWithValue("user_status", "Active");
                    }));

                // The second query runs only after a successful match, and it finds the user by
                // name alone.
                if (result && setUserInfo)
                {
                    System.Guid userID = (System.Guid)await PGSQLDataAccess.SQLExecuteScalarAsync(BrisaRioFunctions.DatabaseName,
                        "Select user_id from users Where user_name=@user_name",
                        CM =>
                        {
                            CM.Parameters.AddWithValue("user_name", userName);
                        });

                    await SetUserInfo(userID);
                }
            }
            catch (System.Exception) { throw; }

            return result;
        }
    }
}
