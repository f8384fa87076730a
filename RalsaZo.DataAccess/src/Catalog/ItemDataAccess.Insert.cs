/*
 * Inserts one catalog item and returns the integer that Database.ExecuteScalar gives back for the
 * "ItemInsert" call. Insert first clears the client's cached item sync data. It then turns each
 * child collection into a table-valued parameter and packs them, together with the item's scalar
 * fields, into one Dapper DynamicParameters set. Everything goes to the database in a single call,
 * so the item and its composites, images, grid, POS button, tags, fiscal code and fuel origins
 * travel together.
 */
using Dapper;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess.Catalog
{
    public partial class ItemDataAccess
    {
        /// <summary>
        /// Reads installAttributes.ClientId for both the cache key and the InstallID parameter, so
        /// each item is tied to the current client.
        /// </summary>
        public int Insert(Item item)
        {
            // One key per client: for a ClientId of 42 the key is "sync-items-42".
            var cacheKey = string.Format("sync-items-{0}", installAttributes.ClientId.ToString());

            // The cache is cleared before the database call, so it is dropped even if the insert
            // later throws.
            RedisHelper.DeleteCache(logger, cacheKey);

            // Each Create...Parameter call builds the rows for one table-valued parameter. These
            // are wrapped with their database table type names further down.
            var ItemCompositeList = CreateItemCompositeParameter(item.ItemCompositeList);
            var ItemImageList = CreateItemImageParameter(item.ItemImageList);
            var ItemGridList = CreateItemGridParameter(item.ItemGridList);
            var ItemPosButton = CreateItemPosButtonParameter(item.ItemPosButton);
            var ItemTags = CreateItemTagsParameter(item.Tags);
            var PosAdditionalTags = CreatePosAdditionalTagsParameter(item.PosAdditionalItemTags);
            var PosCombinedItemTags = CreatePosCombinedItemTagsParameter(item.PosCombinedItemTags);
            // The item holds a single fiscal code, but the table type takes rows. Wrapping it in a
            // list sends zero rows when it is null and one row otherwise.
            var itemFiscalCodes = new List<ItemFiscalCode>();
            if (item.ItemFiscalCode != null)
            {
                itemFiscalCodes.Add(item.ItemFiscalCode);
            }
            var ItemFiscalCodeTable = CreateItemFiscalCodeParameter(itemFiscalCodes);

            // Fuel origins are read only through the fiscal code. When the fiscal code is null, or
            // its ItemFuelOrigins is null or empty, the fresh empty list is kept, so a table is
            // still built, just with no rows.
            var itemFuelOrigin = new List<ItemFuelOrigin>();
            if (item.ItemFiscalCode != null && item.ItemFiscalCode.ItemFuelOrigins?.Any() == true)
            {
                itemFuelOrigin = item.ItemFiscalCode.ItemFuelOrigins;
            }
            var ItemFuelOriginTable = CreateItemFuelOriginParameter(itemFuelOrigin);

            // Parameter names are passed exactly as written here, so renaming one changes which
            // database parameter it binds to.
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ItemUnitID", item.ItemUnitID);
            parameters.Add("BrandID", item.BrandID);
            parameters.Add("ItemTypeID", item.ItemTypeID);
            parameters.Add("CategoryID", item.CategoryID);
            parameters.Add("SubcategoryID", item.SubcategoryID);
            parameters.Add("IsTip", item.IsTip);
            parameters.Add("Name", item.Name);
            parameters.Add("BarCode", item.BarCode);
            // A null or empty InternalCode leaves the parameter out entirely, rather than sending
            // a null or an empty string.
            if (!String.IsNullOrEmpty(item.InternalCode))
                parameters.Add("InternalCode", item.InternalCode);
            parameters.Add("InBalance", item.InBalance);
            parameters.Add("BalanceCode", item.BalanceCode);
            parameters.Add("Model", item.Model);
            parameters.Add("Cost", item.Cost);
            parameters.Add("CostCalculatedByComposition", item.CostCalculatedByComposition);
            parameters.Add("SaleValue", item.SaleValue);
            parameters.Add("WholesaleValue", item.WholesaleValue);
            parameters.Add("WholesaleAmount", item.WholesaleAmount);
            parameters.Add("IsActive", item.IsActive);
            parameters.Add("InStock", item.InStock);
            parameters.Add("InGrid", item.InGrid);
            parameters.Add("StockMinimum", item.StockMinimum);
            parameters.Add("StockCurrent", item.StockCurrent);
            parameters.Add("InNf", item.InNf);
            parameters.Add("TaxItemTypeID", item.TaxItemTypeID);
            parameters.Add("NcmID", item.NcmID);
            parameters.Add("CstID", item.CstID);
            parameters.Add("CestID", item.CestID);
            parameters.Add("InComposite", item.InComposite);
            parameters.Add("InMoveStockComposite", item.InMoveStockComposite);
            parameters.Add("FragmentationItemUnitID", item.FragmentationItemUnitID);
            parameters.Add("FragmentationQuantity", item.FragmentationQuantity);
            parameters.Add("FragmentationValue", item.FragmentationValue);
            parameters.Add("InEcommerce", item.InEcommerce);
            parameters.Add("EcommerceCategoryID", item.EcommerceCategoryID);
            parameters.Add("EcommerceSubcategoryID", item.EcommerceSubcategoryID);
            parameters.Add("EcommerceName", item.EcommerceName);
            parameters.Add("EcommerceListPrice", item.EcommerceListPrice);
            parameters.Add("EcommerceSaleValue", item.EcommerceSaleValue);
            parameters.Add("EcommerceInHomeDestak", item.EcommerceInHomeDestak);
            parameters.Add("InSpecialDimensions", item.InSpecialDimensions);
            parameters.Add("GrossWeith", item.GrossWeith);
            parameters.Add("Heigth", item.Heigth);
            parameters.Add("Width", item.Width);
            parameters.Add("Length", item.Length);
            parameters.Add("Description", item.Description);
            parameters.Add("Warranty", item.Warranty);
            parameters.Add("Specification", item.Specification);
            parameters.Add("IncludedItens", item.IncludedItens);
            parameters.Add("MarketplacePrice", item.MarketplacePrice);
            parameters.Add("MarketplaceActive", item.MarketplaceActive);
            parameters.Add("MarketplacePublished", item.MarketplacePublished);
            parameters.Add("MarketplaceSubcategoryID", item.MarketplaceSubcategoryID);
            parameters.Add("HalfValue", item.HalfValue);
            parameters.Add("ThirdValue", item.ThirdValue);
            parameters.Add("QuarterValue", item.QuarterValue);
            parameters.Add("CombinedActive", item.CombinedActive);
            parameters.Add("CombinedQuantityMin", item.CombinedQuantityMin);
            parameters.Add("CombinedQuantityMax", item.CombinedQuantityMax);
            parameters.Add("CombinedTypeCalculation", item.CombinedTypeCalculation);
            parameters.Add("FacebookIsFacebookActive", item.FacebookIsFacebookActive);
            parameters.Add("FacebookIsInstagramActive", item.FacebookIsInstagramActive);
            parameters.Add("FacebookBrandID", item.FacebookBrandID);
            // FacebookCategoryID and FacebookSubcategoryID are added only when not null. The other
            // Facebook fields, such as FacebookBrandID and FacebookConditionID, are always added,
            // even when empty.
            if (item.FacebookCategoryID != null)
                parameters.Add("FacebookCategoryID", item.FacebookCategoryID);
            if (item.FacebookSubcategoryID != null)
                parameters.Add("FacebookSubcategoryID", item.FacebookSubcategoryID);
            parameters.Add("FacebookConditionID", item.FacebookConditionID);
            // Each table is sent under a table type name given as a string, so a rename on the
            // database side must be matched here by hand.
            parameters.Add("ItemCompositeList", Database.GetTableValueParameter(ItemCompositeList, "dbo.ItemCompositeTableType"));
            parameters.Add("ItemImageList", Database.GetTableValueParameter(ItemImageList, "dbo.ItemImageTableType"));
            parameters.Add("ItemGridList", Database.GetTableValueParameter(ItemGridList, "dbo.ItemGridTableType"));
            parameters.Add("ItemPosButton", Database.GetTableValueParameter(ItemPosButton, "dbo.ItemPosButtonTableType"));
            parameters.Add("ItemTags", Database.GetTableValueParameter(ItemTags, "dbo.ItemTagsTableType"));
            parameters.Add("PosAdditionalTags", Database.GetTableValueParameter(PosAdditionalTags, "dbo.PosAdditionalTagsTableType"));
            parameters.Add("PosCombinedItemTags", Database.GetTableValueParameter(PosCombinedItemTags, "dbo.PosCombinedItemTagsTableType"));
            parameters.Add("ItemFiscalCode", Database.GetTableValueParameter(ItemFiscalCodeTable, "dbo.ItemFiscalCodeTableType"));
            // The fuel origin table is named ItemFuelOriginList, unlike its local variable name,
            // and is always sent even when it holds no rows.
            parameters.Add("ItemFuelOriginList", Database.GetTableValueParameter(ItemFuelOriginTable, "dbo.ItemFuelOriginTableType"));
            // The logger is passed along with the parameters. Whatever integer ExecuteScalar
            // returns is handed straight back to the caller unchanged.
            return Database.ExecuteScalar("ItemInsert", parameters, logger);
        }

    }

}
