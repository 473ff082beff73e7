/*
 * Async save, update and listing of Option records; update takes the Option alone, with no
 * separate ID argument.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.Options
{
    public interface IOptionService
    {
        Task<(bool? success, string message, Guid? insertedID)> SaveOption(Option option);
        Task<(bool? success, string message)> UpdateOption(Option option);
        Task<ObservableCollection<Option>> GetOptions();
    }
}
