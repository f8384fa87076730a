namespace RalsaZo.Models.B2cIntegration.OpenCart
{
    public class OpenCartOrderAddressRequest
    {
    }
}
