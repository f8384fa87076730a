/*
 * Holds the endpoint URL, the authorization URL and the authorization parameter for one partner.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsOpenDeliveryConfig
    {
        public string Url { get; set; }
        public string UrlAuthorization { get; set; }
        public string AuthorizationParam { get; set; }
        public PartnersEnum Partner { get; set; }
    }
}
