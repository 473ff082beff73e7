/*
 * Declares one async call that returns the StateMaster list and takes an addSelect flag.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.StateMasters
{
    public interface IStateMasterService
    {
        Task<ObservableCollection<StateMaster>> GetStates(bool addSelect);
    }
}
