/*
 * Async save and delete of License records, by license Guid or by integer product ID, each
 * returning a nullable success flag and a message.
 */
#nullable enable
namespace BrisaRio.Core.Models.Licenses
{
    public interface ILicenseService
    {
        Task<(bool? success, string message)> SaveLicense(License license);
        Task<(bool? success, string message)> DeleteLicense(Guid licenseID);
        Task<(bool? success, string message)> DeleteLicenseByProductID(int productID);
    }
}
