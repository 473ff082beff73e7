/*
 * Async contract for User records keyed by Guid: save, update, delete and list, plus a separate
 * password update, user-name checks, and lookups of a user's email or Guid by user name. Unlike
 * the other services, its tuple fields are capitalized as Success, Message and InsertedID.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.Users
{
    public interface IUserService
    {
        Task<(bool? Success, string Message, Guid? InsertedID)> SaveUser(User user);
        Task<(bool? Success, string Message)> UpdateUser(Guid userID, User user);
        Task UpdateUserPassword(Guid? userID, User user);
        Task<bool> ValidateUserName(string userName);
        Task<ObservableCollection<User>> GetUsersList();
        Task<User> GetUserByID(Guid userID);
        Task<string> GetUserEmailIDByUserName(string userName);
        Task<Guid> GetUserIDByUserName(string userName);
        Task<bool> GetUserNameExists(Guid? userID, string userName);
        Task<(bool? Success, string Message)> DeleteUser(Guid userID);
    }
}
