/*
 * Creates, updates, lists, fetches and deletes roles in user_roles through PGSQLDataAccess on the
 * "BrisaRio" connection. It also offers two checks: whether any users row points at a role, and
 * whether a role name is already taken. Roles are addressed by their database-generated
 * user_role_id Guid, which SaveUserRole returns and the other methods take. DeleteUserRole also
 * removes the role's rows in user_role_permission in the same statement. Write methods report a
 * zero-row result as success false with a message, while database errors are rethrown to the
 * caller.
 */
using System.Collections.ObjectModel;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.UserRoles
{
    public class UserRoleService : IUserRoleService
    {
        #region User Role Service Methods

        /// <summary>
        /// Saves a new user role to the database and returns the generated ID.
        /// </summary>        
        /// <returns>Tuple - success, message, inserted ID</returns>
        public async Task<(bool? success, string message, Guid? insertedID)> SaveUserRole(UserRole userRole)
        {
            bool? success = false;
            string message = string.Empty;
            // Left unassigned here because both branches set it, so a failed save gives
            // Guid.Empty, not null.
            Guid? insertedID;

            try
            {
                string? query = string.Empty;

                // is_system_defined and user_role_status are written only here; UpdateUserRole
                // never changes them.
                query = @"
                        INSERT INTO user_roles (
                            role_name,
                            role_description,
                            is_system_defined,
                            user_role_status                           
                        )
                        VALUES (
                            @role_name,
                            @role_description,
                            @is_system_defined,
                            @user_role_status  
                        )
                        RETURNING user_role_id;";

                var result = await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {                    
                    // RoleName is sent as it is. This method does not check for a duplicate name;
                    // GetUserRoleNameExists makes that check separately.
                    CM.Parameters.AddWithValue("role_name", userRole.RoleName);
                    // A null description or status is stored as an empty string, whereas
                    // UpdateUserRole stores an empty description as NULL. The read methods turn
                    // both into an empty string.
                    CM.Parameters.AddWithValue("role_description", userRole.RoleDescription == null ? "" : userRole.RoleDescription);
                    CM.Parameters.AddWithValue("is_system_defined", userRole.IsSystemDefined);                    
                    CM.Parameters.AddWithValue("user_role_status", userRole.UserRoleStatus == null ? "" : userRole.UserRoleStatus);
                });

                if (result != null && result != DBNull.Value)
                {
                    // The RETURNING value is unboxed straight to Guid, which throws if the column
                    // yields another type.
                    insertedID = (Guid)result;
                    success = true;
                    message = "Saved Successfully";
                }
                else
                {
                    // On failure the caller gets Guid.Empty with "Save Failed", so success has to
                    // be checked before the id is used.
                    insertedID = Guid.Empty;
                    success = false;
                    message = "Save Failed";
                }
            }
            catch (Exception)
            {
                // throw; rethrows with the original stack, so database errors such as a constraint
                // violation surface as exceptions, not as success false.
                throw;
            }
            return (success, message, insertedID);
        }


        /// <summary>
        /// Updates an existing user role in the database.
        /// </summary>        
        /// <returns>Tuple - success, message</returns>
        public async Task<(bool? success, string message)> UpdateUserRole(Guid userRoleID, UserRole userRole)
        {
            bool? success = false;
            string message = string.Empty;

            try
            {
                string? query = string.Empty;

                // Only the name and description change. When no row matches, for example for an
                // unknown id, zero rows are affected and "Update Failed" is returned.
                query = @"
                        UPDATE user_roles SET
                            role_name = @role_name,
                            role_description = @role_description                            
                        WHERE user_role_id = @user_role_id;";

                var rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("user_role_id", userRoleID);
                    CM.Parameters.AddWithValue("role_name", userRole.RoleName);
                    // A null or empty description is stored here as NULL, not as ''.
                    CM.Parameters.AddWithValue("role_description", userRole.RoleDescription != null && !string.IsNullOrEmpty(userRole.RoleDescription) ? userRole.RoleDescription : DBNull.Value);
                });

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
        /// Retrieves all user roles from the database.
        /// </summary>
        /// <returns>ObservableCollection of user roles or null.</returns>
        public async Task<ObservableCollection<UserRole>?> GetUserRoles()
        {
            // Replaced by null below when no rows come back, so callers get null rather than an
            // empty list.
            ObservableCollection<UserRole> userRoles = new ObservableCollection<UserRole>();
            try
            {
                string? query = string.Empty;

                // Sorted by role_name ascending, using PostgreSQL's text comparison.
                query = @"
                        SELECT 
                            ROW_NUMBER() OVER (ORDER BY (SELECT 1)) AS sr_no,
                            u.id,
                            u.user_role_id,
                            u.role_name,
                            u.role_description,
                            u.is_system_defined,
                            u.user_role_status
                        FROM user_roles u order by role_name ASC;";

                using (var sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, null))
                {
                    if (sdr != null && sdr.HasRows)
                    {
                        while (sdr.Read())
                        {
                            UserRole userRole = new UserRole();
                            // id, user_role_id and is_system_defined are read without a NULL
                            // check, so a NULL in any of them makes the conversion or cast throw.
                            userRole.ID = Convert.ToInt32(sdr["id"]);
                            userRole.UserRoleID = (Guid)sdr["user_role_id"];                            
                            userRole.RoleName = Convert.ToString(sdr["role_name"]) ?? string.Empty;
                            // Convert.ToString gives an empty string for NULL, so the description
                            // and status are never null on returned roles.
                            userRole.RoleDescription = Convert.ToString(sdr["role_description"]) ?? string.Empty;
                            userRole.IsSystemDefined = Convert.ToBoolean(sdr["is_system_defined"]);
                            userRole.UserRoleStatus = Convert.ToString(sdr["user_role_status"]) ?? string.Empty;
                            userRoles.Add(userRole);
                        }
                    }
                    else
                    {
                        userRoles = null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (ObservableCollection<UserRole>?)userRoles;
        }
        
        /// <summary>
        /// Retrieves a user role from the database based on user role id.
        /// </summary>
        /// <returns>User role record or empty.</returns>
        public async Task<UserRole?> GetUserRoleByID(Guid userRoleID)
        {
            // Returned as is when no row matches, so the caller gets a role with UserRoleID
            // Guid.Empty and an empty RoleName rather than null.
            UserRole userRole = new UserRole();
            try
            {
                string? query = string.Empty;
                query = @"
                        SELECT
                            ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS sr_no,
                            ur.id,
                            ur.user_role_id,
                            ur.role_name,
                            ur.role_description,
                            ur.is_system_defined,
                            ur.user_role_status                            
                        FROM user_roles ur
                        Where user_role_id=@user_role_id;";

                using (var sdr = await PGSQLDataAccess.SQLExecuteReaderAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("user_role_id", userRoleID);
                }))
                {
                    if (sdr != null && sdr.HasRows)
                    {
                        // Each row overwrites the same object, so if several rows matched, the
                        // last one read would win.
                        while (sdr.Read())
                        {                            
                            userRole.ID = Convert.ToInt32(sdr["id"]);
                            userRole.UserRoleID = (Guid)sdr["user_role_id"];                            
                            userRole.RoleName = Convert.ToString(sdr["role_name"]) ?? string.Empty;
                            userRole.RoleDescription = Convert.ToString(sdr["role_description"]) ?? string.Empty;
                            userRole.IsSystemDefined = Convert.ToBoolean(sdr["is_system_defined"]);
                            userRole.UserRoleStatus = Convert.ToString(sdr["user_role_status"]) ?? string.Empty;                            
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return userRole;
        }

        /// <summary>
        /// Check if the user role id is in use.
        /// </summary>
        /// <param name="userRoleID"></param>        
        /// <returns></returns>
        public async Task<bool> GetUserRoleIDInUse(Guid userRoleID)
        {
            bool result = false;
            try
            {
                string? query = string.Empty;
                // EXISTS stops at the first users row with this role. The query yields the text
                // 'True' or 'False', which Convert.ToBoolean parses; for example, two users
                // holding the role give 'True' and so true. DeleteUserRole does not call this
                // check itself.
                query = @"SELECT
                      CASE
                        WHEN EXISTS (
                          SELECT 1
                            FROM users
                           WHERE user_role_id = @user_role_id
                        )
                        THEN 'True'
                        ELSE 'False'
                      END AS has_users_with_role;";

                result = Convert.ToBoolean(await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("user_role_id", userRoleID);
                }));
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Check if the role name already exists
        /// </summary>
        /// <param name="userRoleID"></param>
        /// <param name="roleName"></param>        
        /// <returns></returns>
        public async Task<bool> GetUserRoleNameExists(Guid? userRoleID, string roleName)
        {
            bool result = false;
            try
            {
                string? query = string.Empty;
                // When a role is renamed, its own row is left out by user_role_id <>
                // @user_role_id, so keeping its current name is not reported as taken. For
                // example, another role already named "Admin" gives true, while the role's own
                // unchanged name gives false. Names are compared with = on the stored text.
                query = @"
                        SELECT EXISTS (
                           SELECT 1
                             FROM user_roles
                            WHERE role_name = @role_name
                              AND (@user_role_id IS NULL OR user_role_id <> @user_role_id)
                        );";


                result = Convert.ToBoolean(await PGSQLDataAccess.SQLExecuteScalarAsync("BrisaRio", query, CM =>
                {
                    // A null userRoleID is sent as Guid.Empty, not as NULL. The comparison then
                    // excludes only a row whose id is Guid.Empty, so every existing role with that
                    // name counts.
                    CM.Parameters.AddWithValue("user_role_id", userRoleID ?? Guid.Empty);
                    CM.Parameters.AddWithValue("role_name", roleName);
                }));
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Deletes a user role from the database.
        /// </summary>
        /// <returns>Tuple - success, message</returns>
        public async Task<(bool? success, string message)> DeleteUserRole(Guid userRoleID)
        {
            bool? success = false;
            string message = string.Empty;

            try
            {
                string? query = string.Empty;

                // The data-modifying CTE runs both deletes in one statement, so the permission
                // rows and the role are removed together or not at all. The permission delete runs
                // even though its result is never referenced.
                query = @"
                          WITH deleted_perms AS (
                            DELETE FROM user_role_permission
                             WHERE user_role_id = @user_role_id
                          )
                          DELETE FROM user_roles
                           WHERE user_role_id = @user_role_id;
                        ";

                var rowsAffected = await PGSQLDataAccess.SQLExecuteNonQueryAsync("BrisaRio", query, CM =>
                {
                    CM.Parameters.AddWithValue("user_role_id", userRoleID);
                });

                // A count of zero is reported as "Delete Failed" rather than thrown.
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
        #endregion User Role Service Methods
    }
}
