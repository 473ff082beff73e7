#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.UserRoles
{
    public interface IUserRoleService
    {
        Task<(bool?, string, Guid?)> SaveUserRole(UserRole userRole);
        Task<(bool?, string)> UpdateUserRole(Guid userRoleID, UserRole userRole);
        Task<ObservableCollection<UserRole>> GetUserRoles();
        Task<UserRole> GetUserRoleByID(Guid userRoleID);
        Task<bool> GetUserRoleIDInUse(Guid userRoleID);
        Task<bool> GetUserRoleNameExists(Guid? userRoleID, string roleName);
        Task<(bool?, string)> DeleteUserRole(Guid userRoleID);
    }
}
