/*
 * Async save, list, fetch and delete of SentMail records keyed by Guid; save also returns the
 * inserted Guid.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.SentMails
{
    public interface ISentMailService
    {
        Task<(bool? success, string message, Guid? insertedID)> SaveSentMail(SentMail sentMail);
        Task<ObservableCollection<SentMail>> GetSentMails();
        Task<SentMail> GetSentMailByID(Guid sentMailID);
        Task<(bool? success, string message)> DeleteSentMail(Guid sentMailID);
    }
}
