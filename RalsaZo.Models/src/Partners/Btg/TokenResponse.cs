/*
 * Adds the access and refresh tokens; token_type, scope and expires_in come from BaseResponse.
 */
namespace RalsaZo.Models.Partners.Btg
{
    public class TokenResponse : BaseResponse
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
    }
}
