/*
 * Async storage for ClientPCDetail records. Save returns a nullable success flag, a message and an
 * inserted Guid, and delete works by Guid.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.ClientPCDetails
{
    public interface IClientPCDetailService
    {
        Task<(bool? success, string message, Guid? insertedID)> SaveClientPCDetail(ClientPCDetail clientPCDetail);
        Task<ObservableCollection<ClientPCDetail>> GetClientPCDetails();
        Task<(bool? success, string message)> DeleteClientPCDetail(Guid clientPCDetailID);
    }
}
