/*
 * Describes a service link by its id, its service type and its link status.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsServiceLink
    {
        public long ServiceLinkId { get; set; }
        public GoogleAdwordsServiceLinkType ServiceType { get; set; }
        public GoogleAdwordsServiceLinkStatus LinkStatus { get; set; }
    }
}
