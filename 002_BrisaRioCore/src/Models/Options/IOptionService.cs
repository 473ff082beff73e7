#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.Options
{
    public interface IOptionService
    {
        Task<(bool?, string, Guid?)> SaveOption(Option option);
        Task<(bool?, string)> UpdateOption(Option option);
        Task<ObservableCollection<Option>> GetOptions();
    }
}
