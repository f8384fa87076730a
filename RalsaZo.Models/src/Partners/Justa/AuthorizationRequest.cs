/*
 * Username, password and grant_type strings for an authorization request, with lowercase names as
 * written.
 */
namespace RalsaZo.Models.Partners.Justa
{
    public class AuthorizationRequest
    {
        public string username { get; set; }
        public string password { get; set; }
        public string grant_type { get; set; }
    }
}
