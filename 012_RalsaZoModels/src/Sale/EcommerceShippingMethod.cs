namespace RalsaZo.Models.Sale
{
    public class EcommerceShippingMethod
    {
    }
}
