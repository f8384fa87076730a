/*
 * Holds an account's email, user name, token and redirect URL, all as strings.
 */
namespace RalsaZo.Models.Partners.Systax
{
    public class Account
    {
        public string Email { get; set; }
        public string UserName { get; set; }
        public string Token { get; set; }
        public string UrlRedirect { get; set; }
    }
}
