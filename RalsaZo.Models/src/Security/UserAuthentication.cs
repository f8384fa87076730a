/*
 * Login input and result bag: identity fields such as user ID, login, password, email and
 * credential, mobile and PDV flags, a permission ID list, and an issued token with its expiry.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Security
{
    public class UserAuthentication
    {
        public int? UserId { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Credential { get; set; }
        public bool IsMobile { get; set; }
        public bool IsPDVUser { get; set; }
        public List<int> ListPermitions { get; set; }
        public string AuthToken { get; set; }
        public long AuthTokenExpireIn { get; set; }
    }
}
