/*
 * Holds the fields of a token request; both code and refresh_token exist, and nothing here ensures
 * only one is set.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class AuthRequest
    {
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string code { get; set; }
        public string grant_type { get; set; }
        public string redirect_uri { get; set; }
        public bool test_token { get; set; }
        public string refresh_token { get; set; }
    }
}
