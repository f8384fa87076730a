/*
 * Holds the token, username, password and API URL as plain strings.
 */
namespace RalsaZo.Models.Partners
{
    public class ZenviaConfiguration
    {
        public string Token { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ApiUrl { get; set; }
    }
}
