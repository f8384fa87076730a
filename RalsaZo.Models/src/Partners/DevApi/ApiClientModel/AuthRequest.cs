/*
 * Carries an email and password pair, set through the constructor and still writable afterwards.
 */
namespace RalsaZo.Models.Partners.DevApi.ApiClientModel
{
    public class AuthRequest
    {
        public AuthRequest(string email, string password)
        {
            this.email = email;
            this.password = password;
        }

        public string email { get; set; }
        public string password { get; set; }
    }
}
