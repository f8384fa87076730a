namespace RalsaZo.Models.Partners.DeliveryApps.JamesDelivery
{
    public class JamesDeliveryClient
    {
    }
}
