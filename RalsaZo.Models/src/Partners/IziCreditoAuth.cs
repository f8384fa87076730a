/*
 * Carries username, password and client secret; the lowercase names serialize unchanged as the
 * JSON keys.
 */
namespace RalsaZo.Models.Partners
{
    public class IziCreditoAuth
    {
        public string username { get; set; }
        public string password { get; set; }
        public string client_secret { get; set; }
    }
}
