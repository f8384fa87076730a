/*
 * Token lookup result: an AuthSession from RalsaZo.Models.Common rather than the Security one, its
 * status, the token, its expiry, and message and error strings.
 */
namespace RalsaZo.Models.Security
{
    public class TokenGetResponse
    {
        public RalsaZo.Models.Common.AuthSession AuthSession { get; set; }

        public int AuthSessionStatusID { get; set; }

        public string AuthSessionStatusName { get; set; }

        public string Token { get; set; }

        public long ExpireIn { get; set; }

        public string message { get; set; }

        public string errorMessage { get; set; }
    }
}
