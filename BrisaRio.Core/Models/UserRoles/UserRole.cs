/*
 * One row of user_roles. UserRoleID is the Guid key that the service queries by, ID holds the
 * integer id column, and RoleName defaults to empty.
 */
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.UserRoles
{
    public class UserRole
    {
        public int SrNo { get; set; }
        public int ID { get; set; }
        public Guid UserRoleID { get; set; }
        public string RoleName { get; set; } = string.Empty;
        public string? RoleDescription { get; set; }
        public bool IsSystemDefined { get; set; }
        public string? UserRoleStatus { get; set; }
    }
}
