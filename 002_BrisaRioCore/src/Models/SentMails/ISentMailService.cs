#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.SentMails
{
    public interface ISentMailService
    {
        Task<(bool?, string, Guid?)> SaveSentMail(SentMail sentMail);
        Task<ObservableCollection<SentMail>> GetSentMails();
        Task<SentMail> GetSentMailByID(Guid sentMailID);
        Task<(bool?, string)> DeleteSentMail(Guid sentMailID);
    }
}
