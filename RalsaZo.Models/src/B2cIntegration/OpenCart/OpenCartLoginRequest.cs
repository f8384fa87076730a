/*
 * Carries the email and password used to log in to OpenCart.
 */
namespace RalsaZo.Models.B2cIntegration.OpenCart
{
    public class OpenCartLoginRequest
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
