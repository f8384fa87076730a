/*
 * Pairs an install ID with the catalog item to send for that install.
 */
using RalsaZo.Models.Partners.Eccomerce.Moovin;

namespace RalsaZo.Models.Partners.Ecommerce.Moovin
{
    public class ProductRequest
    {
        public int InstallID { get; set; }
        public RalsaZo.Models.Catalog.Item Item { get; set; }

        public ProductRequest()
        {

        }

    }
}
