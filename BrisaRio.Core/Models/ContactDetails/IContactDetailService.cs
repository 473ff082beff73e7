/*
 * Async create, read, update and delete contract for ContactDetail records keyed by Guid. Writes
 * report a nullable success flag and a message, and saves also return the inserted Guid.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.ContactDetails
{
    public interface IContactDetailService
    {
        Task<(bool? success, string message, Guid? insertedID)> SaveContactDetail(ContactDetail contactDetail);
        Task<(bool? success, string message)> UpdateContactDetail(Guid contactDetailID, ContactDetail contactDetail);
        Task<ObservableCollection<ContactDetail>> GetContactDetails();
        Task<ContactDetail> GetContactDetailByID(Guid contactDetailID);
        Task<bool> GetContactExists(string emailID, Guid contactDetailID);
        /// <summary>
        /// Deletes several contacts in one call from a list of their IDs.
        /// </summary>
        Task<(bool? success, string message)> DeleteContactDetailByIDS(List<Guid> contactDetailIDs);
    }
}
