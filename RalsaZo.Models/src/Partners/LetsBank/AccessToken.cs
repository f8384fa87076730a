/*
 * Holds just an access_token string; no expiry is kept here.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class AccessToken
    {
        public string access_token { get; set; }
    }
}
