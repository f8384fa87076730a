/*
 * Returns the string id and int plu of an updated product.
 */
namespace RalsaZo.Models.Partners.MMC
{
    public class UpdateProductResponse
    {
        public string id { get; set; }
        public int plu { get; set; }
    }
}
