/*
 * Token response holding the access token, its type and its lifetime, all as strings.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class AccountResponse
    {
        public string access_token { get; set; }

        public string expires_in { get; set; }

        public string token_type { get; set; }
    }
}
