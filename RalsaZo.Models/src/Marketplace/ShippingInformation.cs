/*
 * Carries only the integer ID of a chosen shipping type.
 */
namespace RalsaZo.Models.Marketplace
{
    public class ShippingInformation
    {
        public int shippingTypeID { get; set; }
    }
}
