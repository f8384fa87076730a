/*
 * Minimal marketplace partner view: an integer ID and a name.
 */
namespace RalsaZo.Models.Marketplace
{
    public class MarketplacePartnerDevApi
    {
        public int MarketplacePartnerID { get; set; }
        public string Name { get; set; }
    }
}
