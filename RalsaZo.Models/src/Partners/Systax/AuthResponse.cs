/*
 * Holds a token, its expiry as text and an error text.
 */
namespace RalsaZo.Models.Partners.Systax
{
    public class AuthResponse
    {
        public string token { get; set; }
        public string exp { get; set; }
        public string error { get; set; }
    }
}
