/*
 * Declares one parameterless async call that returns a CRMApiResponse for product updates.
 */
namespace BrisaRio.Core.Models.CRM.ProductUpdates
{
    public interface IProductUpdateService
    {
        Task<CRMApiResponse> GetProductUpdate();
    }
}
