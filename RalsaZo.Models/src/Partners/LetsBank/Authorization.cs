/*
 * Carries a code, an access token, a refresh token and two scope strings, all null until assigned.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class Authorization
    {
        public string code { get; set; }
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public string scopeBank { get; set; }
        public string scopeBillet { get; set; }
    }
}
