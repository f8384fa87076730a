/*
 * Saves changes to an existing catalog item through the "ItemUpdate" stored procedure, then
 * returns the item's ID. It first clears the client's cached item-sync entry in Redis. Each child
 * collection on the item is turned into a table-valued parameter. The scalar fields are gathered
 * into a single DynamicParameters set alongside those tables. Everything goes to the database in
 * one call, so the item row and its related lists are sent together.
 */
using Dapper;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess.Catalog
{
    public partial class ItemDataAccess
    {
        /// <summary>
        /// The returned number is item.ItemID as passed in, not a value read back from the
        /// database, so callers must already hold a valid ItemID.
        /// </summary>
        public int Update(Item item)
        {

            // The key is scoped by the install's ClientId, so only this client's cached item list
            // is cleared; other clients' entries stay untouched.
            string cacheKey = $"sync-items-{installAttributes.ClientId.ToString()}";
            // The cache is cleared before the procedure runs, so if Database.Execute throws, the
            // cache entry has already been deleted even though nothing was saved.
            RedisHelper.DeleteCache(logger, cacheKey);

            // Each child collection is converted by its own Create*Parameter helper and then
            // wrapped, further down, in a table-valued parameter of the matching dbo table type.
            var ItemCompositeList = CreateItemCompositeParameter(item.ItemCompositeList);
            var ItemImageList = CreateItemImageParameter(item.ItemImageList);
            var ItemGridList = CreateItemGridParameter(item.ItemGridList);
            var ItemPosButton = CreateItemPosButtonParameter(item.ItemPosButton);
            var ItemTags = CreateItemTagsParameter(item.Tags);
            var ItemPosTags = CreatePosAdditionalTagsParameter(item.PosAdditionalItemTags);
            var PosCombinedItemTags = CreatePosCombinedItemTagsParameter(item.PosCombinedItemTags);

            // The item holds at most one fiscal code, but the table-valued parameter needs a list.
            // A null fiscal code therefore gives an empty list rather than a null argument.
            var itemFiscalCode = new List<ItemFiscalCode>();
            if (item.ItemFiscalCode != null)
                itemFiscalCode.Add(item.ItemFiscalCode);
            var ItemFiscalCode = CreateItemFiscalCodeParameter(itemFiscalCode);


            // Fuel origins are used only when a fiscal code exists and its ItemFuelOrigins list is
            // non-null with at least one entry. The `?.Any() == true` check treats a null list as
            // empty, so a fiscal code with no origins still sends an empty list.
            var fuelOrigins = new List<ItemFuelOrigin>();
            if (item.ItemFiscalCode != null && item.ItemFiscalCode.ItemFuelOrigins?.Any() == true)
                fuelOrigins = item.ItemFiscalCode.ItemFuelOrigins;

            var ItemFuelOriginList = CreateItemFuelOriginParameter(fuelOrigins);

            var parametros = new DynamicParameters();
            parametros.Add("InstallID", installAttributes.ClientId);
            parametros.Add("ItemID", item.ItemID);
            parametros.Add("ItemUnitID", item.ItemUnitID);
            parametros.Add("BrandID", item.BrandID);
            parametros.Add("ItemTypeID", item.ItemTypeID);
            parametros.Add("CategoryID", item.CategoryID);
            parametros.Add("SubcategoryID", item.SubcategoryID);
            parametros.Add("Name", item.Name);
            parametros.Add("BarCode", item.BarCode);
            // When InternalCode is null or empty, the parameter is left out entirely instead of
            // being sent as null or an empty string.
            if (!String.IsNullOrEmpty(item.InternalCode))
                parametros.Add("InternalCode", item.InternalCode);

            parametros.Add("InBalance", item.InBalance);
            parametros.Add("BalanceCode", item.BalanceCode);
            parametros.Add("Model", item.Model);
            parametros.Add("Cost", item.Cost);
            parametros.Add("CostCalculatedByComposition", item.CostCalculatedByComposition);
            parametros.Add("SaleValue", item.SaleValue);
            parametros.Add("WholesaleValue", item.WholesaleValue);
            parametros.Add("WholesaleAmount", item.WholesaleAmount);
            parametros.Add("IsActive", item.IsActive);
            parametros.Add("InStock", item.InStock);
            parametros.Add("InGrid", item.InGrid);
            parametros.Add("StockMinimum", item.StockMinimum);
            parametros.Add("StockCurrent", item.StockCurrent);

            parametros.Add("InNf", item.InNf);
            parametros.Add("TaxItemTypeID", item.TaxItemTypeID);
            parametros.Add("NcmID", item.NcmID);
            parametros.Add("CstID", item.CstID);
            parametros.Add("CestID", item.CestID);
            parametros.Add("InComposite", item.InComposite);
            parametros.Add("InMoveStockComposite", item.InMoveStockComposite);
            parametros.Add("HasCompositeParent", item.HasCompositeParent);
            parametros.Add("FragmentationItemUnitID", item.FragmentationItemUnitID);
            parametros.Add("FragmentationQuantity", item.FragmentationQuantity);
            parametros.Add("FragmentationValue", item.FragmentationValue);

            parametros.Add("InEcommerce", item.InEcommerce);
            parametros.Add("EcommerceCategoryID", item.EcommerceCategoryID);
            parametros.Add("EcommerceSubcategoryID", item.EcommerceSubcategoryID);
            parametros.Add("EcommerceName", item.EcommerceName);
            parametros.Add("EcommerceListPrice", item.EcommerceListPrice);
            parametros.Add("EcommerceSaleValue", item.EcommerceSaleValue);
            parametros.Add("EcommerceInHomeDestak", item.EcommerceInHomeDestak);
            parametros.Add("InSpecialDimensions", item.InSpecialDimensions);
            parametros.Add("GrossWeith", item.GrossWeith);
            parametros.Add("Heigth", item.Heigth);

            parametros.Add("Width", item.Width);
            parametros.Add("Length", item.Length);
            parametros.Add("Description", item.Description);
            parametros.Add("Warranty", item.Warranty);
            parametros.Add("Specification", item.Specification);
            parametros.Add("IncludedItens", item.IncludedItens);
            parametros.Add("MarketplacePrice", item.MarketplacePrice);
            parametros.Add("MarketplaceActive", item.MarketplaceActive);
            parametros.Add("MarketplacePublished", item.MarketplacePublished);
            parametros.Add("MarketplaceApproved", item.MarketplaceApproved);
            parametros.Add("MarketplaceSubcategoryID", item.MarketplaceSubcategoryID);

            parametros.Add("HalfValue", item.HalfValue);
            parametros.Add("ThirdValue", item.ThirdValue);
            parametros.Add("QuarterValue", item.QuarterValue);
            parametros.Add("CombinedActive", item.CombinedActive);
            parametros.Add("CombinedQuantityMin", item.CombinedQuantityMin);
            parametros.Add("CombinedQuantityMax", item.CombinedQuantityMax);
            parametros.Add("CombinedTypeCalculation", item.CombinedTypeCalculation);

            parametros.Add("FacebookIsFacebookActive", item.FacebookIsFacebookActive);
            parametros.Add("FacebookIsInstagramActive", item.FacebookIsInstagramActive);
            parametros.Add("FacebookBrandID", item.FacebookBrandID);
            // The Facebook category and subcategory are added only when they hold a value. When
            // they are null, the parameters are omitted rather than sent as null, unlike
            // FacebookBrandID and FacebookConditionID, which are always sent.
            if (item.FacebookCategoryID.HasValue)
                parametros.Add("FacebookCategoryID", item.FacebookCategoryID.Value);
            if (item.FacebookSubcategoryID.HasValue)
                parametros.Add("FacebookSubcategoryID", item.FacebookSubcategoryID.Value);
            parametros.Add("FacebookConditionID", item.FacebookConditionID);
            // Each table-typed parameter is paired with a named dbo table type. The converted rows
            // and the type name passed here must match that type's shape, or the procedure call
            // will fail.
            parametros.Add("ItemCompositeList", Database.GetTableValueParameter(ItemCompositeList, "dbo.ItemCompositeTableType"));
            parametros.Add("ItemImageList", Database.GetTableValueParameter(ItemImageList, "dbo.ItemImageTableType"));
            parametros.Add("ItemGridList", Database.GetTableValueParameter(ItemGridList, "dbo.ItemGridTableType"));
            parametros.Add("ItemPosButton", Database.GetTableValueParameter(ItemPosButton, "dbo.ItemPosButtonTableType"));
            parametros.Add("ItemTags", Database.GetTableValueParameter(ItemTags, "dbo.ItemTagsTableType"));
            parametros.Add("PosAdditionalTags", Database.GetTableValueParameter(ItemPosTags, "dbo.PosAdditionalTagsTableType"));
            parametros.Add("PosCombinedItemTags", Database.GetTableValueParameter(PosCombinedItemTags, "dbo.PosCombinedItemTagsTableType"));
            parametros.Add("ItemFiscalCode", Database.GetTableValueParameter(ItemFiscalCode, "dbo.ItemFiscalCodeTableType"));
            parametros.Add("ItemFuelOriginList", Database.GetTableValueParameter(ItemFuelOriginList, "dbo.ItemFuelOriginTableType"));

            // The procedure is named "ItemUpdate", with the logger and 180 passed alongside the
            // parameters. No result from this call is used; the method returns the incoming ID
            // whatever the procedure reports.
            Database.Execute("ItemUpdate", parametros, logger, 180);

            return item.ItemID;
        }
    }
}
