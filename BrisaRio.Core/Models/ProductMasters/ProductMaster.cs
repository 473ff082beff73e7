/*
 * Pairs a product's numeric ID with its name.
 */
namespace BrisaRio.Core.Models.ProductMasters
{
    public class ProductMaster
    {
        public int ID { get; set; }
        public string ProductName { get; set; } = string.Empty;
    }
}
