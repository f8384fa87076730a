/*
 * Holds an access_token together with its refresh_token string.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class RefreshToken
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
    }
}
