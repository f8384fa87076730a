/*
 * Holds a token reply; expires_in is an int and user_id a long, both 0 when absent.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class AuthResponse
    {
        public string scope { get; set; }
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public int expires_in { get; set; }
        public long user_id { get; set; }
    }
}
