/*
 * Async reads of YearMaster rows, either one by integer ID or the whole list.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.YearMasters
{
    public interface IYearMasterService
    {
        Task<YearMaster> GetYearByID(int id);
        Task<ObservableCollection<YearMaster>> GetYearMaster();
    }
}
