/*
 * Token reply whose expires_at is kept as a string, so callers parse it.
 */
namespace RalsaZo.Models.Partners
{
    public class IziCreditoAuthResponse
    {
        public string token { get; set; }
        public string expires_at { get; set; }
    }
}
