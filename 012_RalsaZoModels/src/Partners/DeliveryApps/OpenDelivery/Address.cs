namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class Address
    {
    }
}
