/*
 * Holds a shipping method's name and its integer id.
 */
namespace RalsaZo.Models.Sale
{
    public class EcommerceShippingMethod
    {
        public string Name { get; set; }
        public int EcommerceShippingMethodID { get; set; }
    }
}
