/*
 * Maps a subcategory to a marketplace partner's own PartnerCode, holding both foreign keys and
 * both related objects; Subcategory is an alias for the Sync SubCategory type.
 */
using Subcategory = RalsaZo.Models.Sync.SubCategory;
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.MarketplacePartner
{
    public class MarketplacePartnerSubcategory
    {
        public int MarketplacePartnerSubcategoryID { get; set; }

        public int MarketplacePartnerID { get; set; }

        public int SubcategoryID { get; set; }

        public string PartnerCode { get; set; }

        public MarketplacePartner MarketplacePartner { get; set; }

        public Subcategory Subcategory { get; set; }
    }
}
