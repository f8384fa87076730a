/*
 * Token response with access and refresh tokens, their int lifetimes expires_in and
 * refresh_expires_in, token_type and scope; the lifetimes read 0 if absent.
 */
namespace RalsaZo.Models.Partners.Brinks
{
    public class BrinksMateraAuthResponse
    {
        public int expires_in { get; set; }
        public string access_token { get; set; }
        public int refresh_expires_in { get; set; }
        public string refresh_token { get; set; }
        public string token_type { get; set; }
        public string scope { get; set; }
    }
}
