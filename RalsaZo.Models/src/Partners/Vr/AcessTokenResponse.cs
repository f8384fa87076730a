/*
 * Holds an access token and its expires_in value as a double.
 */
namespace RalsaZo.Models.Partners.Vr
{
    public class AcessTokenResponse
    {
        public string access_token { get; set; }
        public double expires_in { get; set; }
    }
}
