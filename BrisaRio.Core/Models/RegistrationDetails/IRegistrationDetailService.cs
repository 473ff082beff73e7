/*
 * Declares one async save of a RegistrationDetail, returning a success flag, a message and the
 * inserted Guid.
 */
#nullable enable
namespace BrisaRio.Core.Models.RegistrationDetails
{
    public interface IRegistrationDetailService
    {
        Task<(bool? success, string message, Guid? insertedID)> SaveRegistrationDetails(RegistrationDetail registrationDetail);
    }
}
