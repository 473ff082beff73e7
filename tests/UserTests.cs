/*
 * Checks the user and user-role services through the database and relies on an existing user named
 * "admin", whose role is reused. One test walks a user through save, update, login validation and
 * password change, where the stored password differs from the one entered but the helper still
 * accepts it. Another confirms that a user saved without a role reads back with an empty role ID
 * and appears in the list. The role test creates, renames and deletes a role while checking name
 * uniqueness and whether any user holds the role.
 */
using BrisaRio.Core.Helper;
using BrisaRio.Core.Models.UserRoles;
using BrisaRio.Core.Models.Users;
using Xunit;

namespace BrisaRio.Tests
{
    [Collection("Database")]
    public class UserTests
    {
        private readonly IUserService userService = new UserService();
        private readonly IUserRoleService userRoleService = new UserRoleService();

        [Fact]
        public async Task AddsEditsAndChangesThePasswordOfAUser()
        {
            // The admin ID is found by name and then its role is read, so the new user gets a role
            // that exists. This needs an "admin" user in the database.
            Guid adminRoleID = (await userService.GetUserByID(await userService.GetUserIDByUserName("admin"))).UserRoleID;
            User user = new User { UserRoleID = adminRoleID, FullName = "Asha Rao", UserName = "asha", UserPassword = "first-pass", UserStatus = "Active", StateID = 19 };

            var (success, _, insertedID) = await userService.SaveUser(user);
            Assert.True(success);
            Guid userID = insertedID.Value;
            User loaded = await userService.GetUserByID(userID);
            // The stored password differs from the one entered, so the save changes it before
            // storing.
            Assert.NotEqual("first-pass", loaded.UserPassword);
            loaded.Designation = "Clerk";
            // The update sends back the loaded object, which carries the stored password form. The
            // validation that follows still accepts the original password afterwards.
            Assert.True((await userService.UpdateUser(userID, loaded)).Success);
            Assert.True(await UserHelper.ValidateUser("asha", "first-pass", false));
            // Passing null leaves no user out, so the name is found. Passing the user's own ID
            // skips that row, so the same name reads as free.
            Assert.True(await userService.GetUserNameExists(null, "asha"));
            Assert.False(await userService.GetUserNameExists(userID, "asha"));

            user.FullName = "Asha R. Rao";
            Assert.True((await userService.UpdateUser(userID, user)).Success);
            Assert.Equal("Asha R. Rao", (await userService.GetUserByID(userID)).FullName);
            // An update for an ID that has no row must report failure.
            Assert.False((await userService.UpdateUser(Guid.NewGuid(), user)).Success);

            // The password is changed through its own call, which takes only the new password
            // wrapped in a User. Afterwards the new password validates and the old one does not.
            await userService.UpdateUserPassword(userID, new User { UserPassword = "second-pass" });
            Assert.True(await UserHelper.ValidateUser("asha", "second-pass", false));
            Assert.False(await UserHelper.ValidateUser("asha", "first-pass", false));
            // An unknown user name yields Guid.Empty rather than null or an exception.
            Assert.Equal(Guid.Empty, await userService.GetUserIDByUserName("nobody"));
        }

        [Fact]
        public async Task ListsAndReadsAUserSavedWithoutARole()
        {
            // No role is set on this user, so it must read back as Guid.Empty. This service's
            // tuple uses InsertedID and Success rather than lowercase names.
            Guid userID = (await userService.SaveUser(new User { FullName = "No Role", UserName = "norole", UserPassword = "pass", UserStatus = "Active" })).InsertedID.Value;
            Assert.Equal(Guid.Empty, (await userService.GetUserByID(userID)).UserRoleID);
            Assert.Contains(await userService.GetUsersList(), u => u.UserID == userID);
        }

        [Fact]
        public async Task AddsEditsAndDeletesAUserRole()
        {
            UserRole role = new UserRole { RoleName = "Accountant", RoleDescription = "Books", UserRoleStatus = "Active" };
            var (success, _, insertedID) = await userRoleService.SaveUserRole(role);
            Assert.True(success);
            Guid roleID = insertedID.Value;

            Assert.True(await userRoleService.GetUserRoleNameExists(null, "Accountant"));
            Assert.False(await userRoleService.GetUserRoleNameExists(roleID, "Accountant"));
            // The new role has no users. The admin's role counts as in use because the admin user
            // holds it.
            Assert.False(await userRoleService.GetUserRoleIDInUse(roleID));
            Assert.True(await userRoleService.GetUserRoleIDInUse((await userService.GetUserByID(await userService.GetUserIDByUserName("admin"))).UserRoleID));

            // The replacement object carries no description. The update is matched by ID, and the
            // rename is confirmed by reading the role back.
            role = new UserRole { RoleName = "Senior Accountant", UserRoleStatus = "Active" };
            Assert.True((await userRoleService.UpdateUserRole(roleID, role)).success);
            Assert.Equal("Senior Accountant", (await userRoleService.GetUserRoleByID(roleID)).RoleName);

            Assert.True((await userRoleService.DeleteUserRole(roleID)).success);
            // After deletion the new name is free again, and a repeated delete must report
            // failure.
            Assert.False(await userRoleService.GetUserRoleNameExists(null, "Senior Accountant"));
            Assert.False((await userRoleService.DeleteUserRole(roleID)).success);
        }
    }
}
