namespace RalsaZo.Models.Partners.DeliveryApps.Partners.AnotaAI
{
    public class Subitem
    {
    }
}
