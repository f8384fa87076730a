/*
 * A flat marketplace view of one catalog item. It holds identity and catalog keys, dimensions and
 * weights, prices, site texts and current stock. It also holds the brand, category, group and
 * subcategory names, with images as ItemImage entries.
 */
using RalsaZo.Models.Catalog;
using System.Collections.Generic;

namespace RalsaZo.Models.Marketplace
{
    public class MarketplaceItem
    {
        public bool Active { get; set; }
        public string Barcode { get; set; }
        public int BrandID { get; set; }
        public decimal GrossWeight { get; set; }
        public decimal Height { get; set; }
        public int ItemID { get; set; }
        public int ItemUnitID { get; set; }
        public decimal Length { get; set; }
        /// <summary>
        /// MarketplaceActive, MarketplacePublished and StockMovementEnabled are strings, not bools,
        /// and nothing here parses or checks them.
        /// </summary>
        public string MarketplaceActive { get; set; }
        public decimal MarketplacePrice { get; set; }
        public string MarketplacePublished { get; set; }
        public int MarketplaceSubcategoryID { get; set; }
        public string Model { get; set; }
        public string Name { get; set; }
        public decimal NetWeight { get; set; }
        public string SiteDescription { get; set; }
        public string SiteName { get; set; }
        public string SiteSpecification { get; set; }
        public string SiteWarranty { get; set; }
        public string StockMovementEnabled { get; set; }
        public decimal Value { get; set; }
        public decimal Width { get; set; }
        /// <summary>
        /// imageLink is null until assigned, not an empty list.
        /// </summary>
        public List<ItemImage> imageLink { get; set; }
        public decimal StockCurrent { get; set; }
        public string Ncm { get; set; }
        public string BrandName { get; set; }
        public string CategoryName { get; set; }
        public string GroupName { get; set; }
        public string subcategoryName { get; set; }
        public decimal ItemFragQuantity { get; set; }
    }
}
