/*
 * Username and password for a user-level login.
 */
namespace RalsaZo.Models.Partners.Bs2
{
    public class Bs2UserConfig
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
