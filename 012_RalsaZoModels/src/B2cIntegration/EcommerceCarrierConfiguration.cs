namespace RalsaZo.Models.B2cIntegration
{
    public class EcommerceCarrierConfiguration
    {
    }
}
