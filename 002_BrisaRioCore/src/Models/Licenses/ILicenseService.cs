#nullable enable
namespace BrisaRio.Core.Models.Licenses
{
    public interface ILicenseService
    {
        Task<(bool?, string)> SaveLicense(License license);
        Task<(bool?, string)> DeleteLicense(Guid licenseID);
        Task<(bool?, string)> DeleteLicenseByProductID(int productID);
    }
}
