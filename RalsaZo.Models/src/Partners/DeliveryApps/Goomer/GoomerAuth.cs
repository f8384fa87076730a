/*
 * Goomer authentication payloads: the request carries an integration token, a store id, and a
 * client id and secret; the response returns an auth token and a refresh token.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.Goomer
{
    [Common.IgnoreAngularGenerator]
    public class AuthRequest
    {
        public string integrationToken { get; set; }
        public string storeId { get; set; }
        public string clientSecret { get; set; }
        public string clientId { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class AuthResponse
    {
        public string authToken { get; set; }
        public string refreshToken { get; set; }
    }
}
