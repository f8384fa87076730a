/*
 * Holds access_token and token_type strings and a double expires_in, which reads 0 until set.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class Auth
    {
        public double expires_in { get; set; }
        public string token_type { get; set; }
        public string access_token { get; set; }
    }
}
