#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.ClientPCDetails
{
    public interface IClientPCDetailService
    {
        Task<(bool?, string, Guid?)> SaveClientPCDetail(ClientPCDetail clientPCDetail);
        Task<ObservableCollection<ClientPCDetail>> GetClientPCDetails();
        Task<(bool?, string)> DeleteClientPCDetail(Guid clientPCDetailID);
    }
}
