/*
 * A mini banner of an install's storefront, with its type ID, description and active flag.
 */
namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceConfigurationMiniBanner
    {
        public bool Active { get; set; }
        public string Description { get; set; }
        public int InstallID { get; set; }
        public int TypeID { get; set; }
    }
}
