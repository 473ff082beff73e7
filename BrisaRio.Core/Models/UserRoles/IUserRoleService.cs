/*
 * Async create, read, update and delete contract for UserRole records keyed by Guid, plus checks
 * for whether a role is in use and whether a role name already exists.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.UserRoles
{
    public interface IUserRoleService
    {
        Task<(bool? success, string message, Guid? insertedID)> SaveUserRole(UserRole userRole);
        Task<(bool? success, string message)> UpdateUserRole(Guid userRoleID, UserRole userRole);
        Task<ObservableCollection<UserRole>> GetUserRoles();
        Task<UserRole> GetUserRoleByID(Guid userRoleID);
        Task<bool> GetUserRoleIDInUse(Guid userRoleID);
        Task<bool> GetUserRoleNameExists(Guid? userRoleID, string roleName);
        Task<(bool? success, string message)> DeleteUserRole(Guid userRoleID);
    }
}
