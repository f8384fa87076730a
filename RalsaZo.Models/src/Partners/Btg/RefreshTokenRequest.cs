/*
 * Refresh request body. The parameterless constructor leaves both fields null for later setting.
 */
namespace RalsaZo.Models.Partners.Btg
{
    public class RefreshTokenRequest
    {
        public string refresh_token { get; set; }
        public string grant_type { get; set; }

        public RefreshTokenRequest()
        {
        }

        public RefreshTokenRequest(string refresh_token, string grant_type)
        {
            // this. is needed because each parameter has the same name as its property.
            this.refresh_token = refresh_token;
            this.grant_type = grant_type;
        }
    }
}
