/*
 * Marketplace partner identified by an integer ID, with a name.
 */
namespace RalsaZo.Models.MarketplacePartner
{
    public class MarketplacePartner
    {
        public int MarketplacePartnerID { get; set; }

        public string Name { get; set; }
    }
}
