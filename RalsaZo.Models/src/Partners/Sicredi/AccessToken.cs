/*
 * Holds a single access_token string.
 */
namespace RalsaZo.Models.Partners.Sicredi
{
    public class AccessToken
    {
        // SICREDI
        public string access_token { get; set; }
    }
}
