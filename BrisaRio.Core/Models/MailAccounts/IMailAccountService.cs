/*
 * Async create, read, update and delete contract for MailAccount records keyed by Guid. Writes
 * return a nullable success flag and a message, and saves also return the inserted Guid.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.MailAccounts
{
    public interface IMailAccountService
    {
        Task<(bool? success, string message, Guid? insertedID)> SaveMailAccount(MailAccount mailAccount);
        Task<(bool? success, string message)> UpdateMailAccount(Guid mailAccountID, MailAccount mailAccount);
        Task<ObservableCollection<MailAccount>> GetMailAccounts();
        Task<MailAccount> GetMailAccountByID(Guid mailAccountID);
        /// <summary>
        /// Fetches only the footer text of one mail account, not the whole record.
        /// </summary>
        Task<string> GetMailFooterText(Guid mailAccountID);
        Task<(bool? success, string message)> DeleteMailAccount(Guid mailAccountID);
    }
}
