/*
 * Token fields from authentication. Error and error_description are nullable, so a reply can carry
 * error details in place of token data.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class AuthenticationResponse
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string scope { get; set; }
        public string? error { get; set; }
        public string? error_description { get; set; }
    }
}
