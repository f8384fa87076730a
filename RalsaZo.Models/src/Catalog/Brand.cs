/*
 * Pairs a brand's integer BrandID with its Name.
 */
namespace RalsaZo.Models.Catalog
{
    public class Brand
    {
        public int BrandID { get; set; }
        public string Name { get; set; }
    }
}
