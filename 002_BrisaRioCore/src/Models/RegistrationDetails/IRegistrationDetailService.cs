#nullable enable
namespace BrisaRio.Core.Models.RegistrationDetails
{
    public interface IRegistrationDetailService
    {
        Task<(bool?, string, Guid?)> SaveRegistrationDetails(RegistrationDetail registrationDetail);
    }
}
