/*
 * Async reads of ProductMaster records, either one by integer product ID or the whole list.
 */
#nullable enable
using System.Collections.ObjectModel;
namespace BrisaRio.Core.Models.ProductMasters
{
    public interface IProductMasterService
    {
        Task<ProductMaster> GetProductByID(int productID);
        Task<ObservableCollection<ProductMaster>> GetProducts();
    }
}
