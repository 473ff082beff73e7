#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.MailAccounts
{
    public interface IMailAccountService
    {
        Task<(bool?, string, Guid?)> SaveMailAccount(MailAccount mailAccount);
        Task<(bool?, string)> UpdateMailAccount(Guid mailAccountID, MailAccount mailAccount);
        Task<ObservableCollection<MailAccount>> GetMailAccounts();
        Task<MailAccount> GetMailAccountByID(Guid mailAccountID);
        Task<string> GetMailFooterText(Guid mailAccountID);
        Task<(bool?, string)> DeleteMailAccount(Guid mailAccountID);
    }
}
