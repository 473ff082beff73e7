#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.ContactDetails
{
    public interface IContactDetailService
    {
        Task<(bool?, string, Guid?)> SaveContactDetail(ContactDetail contactDetail);
        Task<(bool?, string)> UpdateContactDetail(Guid contactDetailID, ContactDetail contactDetail);
        Task<ObservableCollection<ContactDetail>> GetContactDetails();
        Task<ContactDetail> GetContactDetailByID(Guid contactDetailID);
        Task<bool> GetContactExists(string emailID, Guid contactDetailID);
        Task<(bool?, string)> DeleteContactDetailByIDS(List<Guid> contactDetailIDs);
    }
}
