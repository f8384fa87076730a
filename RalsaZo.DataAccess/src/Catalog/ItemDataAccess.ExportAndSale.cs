/*
 * Reads and writes catalog items through stored procedures called with Dapper. Every method except
 * RemoveTempTable scopes its call with installAttributes.ClientId. Lists of items or IDs travel as
 * table-valued parameters built into DataTables. Reads that return several result sets are joined
 * back together in memory: child rows are attached to their parent object by matching ItemID,
 * ColorID, SizeID or ItemUnitID. Delete also clears the install's cached sync list so that later
 * reads do not serve the removed item.
 */
using Dapper;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Purchase;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalsaZo.Models.Tax;
using RalsaZo.Models.Fiscal;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using Tag = RalsaZo.Models.Sync.Tag;

namespace RalsaZo.DataAccess.Catalog
{
    public partial class ItemDataAccess
    {
        /// <summary>
        /// Sends only the item's ID, NCM ID and CST ID. Any other changes on the passed Item are
        /// ignored by this call.
        /// </summary>
        public void UpdateTaxData(Item item)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ItemID", item.ItemID);
            parameters.Add("NcmID", item.NcmID);
            parameters.Add("CstID", item.CstID);

            Database.Execute("ItemUpdateTaxData", parameters, logger);
        }

        public void Delete(int itemID)
        {
            // The key covers the whole install rather than one item, so the entire cached sync
            // list for the install is dropped. It is removed before the procedure runs.
            var key = $"sync-items-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, key);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", itemID);

            Database.Execute("ItemDelete", parameters, logger);
        }

        public List<ItemXls> Export(
            string name = null, string barcode = null, int? categoryID = null, int? subcategoryID = null, int? tagID = null,
            string tagName = null, int? active = null, bool? isService = false, int? ncmStatus = null, int? cestStatus = null,
            decimal? costFrom = null, decimal? costTo = null, decimal? saleValueFrom = null, decimal? saleValueTo = null,
            decimal? wholesaleValueFrom = null, decimal? wholesaleValueTo = null, bool? hasWholesale = null,
            bool? isGrid = null, bool? stockMoves = null
        )
        {
            var parameters = new DynamicParameters();
            // IsService is always sent, even when the caller passes null. Its default of false
            // means an unfiltered call exports goods only, not services.
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("IsService", isService);

            // Null and empty strings are both treated as "no filter". The parameter is left out
            // entirely so the procedure falls back to its own default for it.
            if (!string.IsNullOrEmpty(name)) { parameters.Add("name", name); }
            if (!string.IsNullOrEmpty(barcode)) { parameters.Add("barcode", barcode); }
            if (categoryID.HasValue) { parameters.Add("categoryID", categoryID); }
            if (subcategoryID.HasValue) { parameters.Add("subcategoryID", subcategoryID); }
            if (tagID.HasValue) { parameters.Add("tagID", tagID); }
            if (!string.IsNullOrEmpty(tagName)) { parameters.Add("tagName", tagName); }
            if (active.HasValue) { parameters.Add("active", active); }
            // The remaining filters follow the same pattern: a parameter exists only when the
            // caller supplied a value. For example, costFrom = 10 with costTo left null sends a
            // lower bound only.
            if (ncmStatus.HasValue) { parameters.Add("ncmStatus", ncmStatus.Value); }
            if (cestStatus.HasValue) { parameters.Add("cestStatus", cestStatus.Value); }
            if (costFrom.HasValue) { parameters.Add("costFrom", costFrom.Value); }
            if (costTo.HasValue) { parameters.Add("costTo", costTo.Value); }
            if (saleValueFrom.HasValue) { parameters.Add("saleValueFrom", saleValueFrom.Value); }
            if (saleValueTo.HasValue) { parameters.Add("saleValueTo", saleValueTo.Value); }
            if (wholesaleValueFrom.HasValue) { parameters.Add("wholesaleValueFrom", wholesaleValueFrom.Value); }
            if (wholesaleValueTo.HasValue) { parameters.Add("wholesaleValueTo", wholesaleValueTo.Value); }
            if (hasWholesale.HasValue) { parameters.Add("hasWholesale", hasWholesale.Value); }
            if (isGrid.HasValue) { parameters.Add("isGrid", isGrid.Value); }
            if (stockMoves.HasValue) { parameters.Add("stockMoves", stockMoves.Value); }

            // The procedure must return its result sets in this order: items, then their images,
            // then their tags.
            var resultMultiple = Database.QueryMultiple<ItemXls, ItemImage, Tag>("ItemExport", parameters, logger);
            var itens = resultMultiple.Result1.ToList();
            var itensImages = resultMultiple.Result2.ToList();
            var itensTags = resultMultiple.Result3.ToList();

            if (itens != null)
            {
                foreach (var item in itens)
                {
                    // Each item scans the full image and tag lists. An item with no matching rows
                    // gets an empty list, not null. For example, images for ItemIDs 5, 5 and 9
                    // give item 5 two images and item 9 one.
                    item.ItemImageList = itensImages.Where(x => x.ItemID == item.ItemID).ToList();
                    item.Tags = itensTags.Where(x => x.ItemID == item.ItemID).ToList();
                }
            }

            return itens;
        }

        /// <summary>
        /// Removes the import-validation rows of one import run. The rows are keyed only by the
        /// process ID, so no install ID is passed.
        /// </summary>
        public void RemoveTempTable(string processId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("ProcessID", processId);

            Database.Execute("DeleteItemCatalogImportValidation", parameters, logger);
        }

        public void UpdateItemCost(List<PurchaseOrderItem> itens)
        {
            // The helper turns the purchase order lines into a DataTable. Its columns must match
            // dbo.PurchaseOrderItemCostUpdateTableType, or the call fails when executed.
            var itensDataTable = CreatePurchaseOrderItemCostUpdateListParameter(itens);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ItemCostUpdateItens", Database.GetTableValueParameter(
                itensDataTable, "dbo.PurchaseOrderItemCostUpdateTableType"));

            Database.Execute("PurchaseOrderItemCostUpdate", parameters, logger);
        }

        public Item GetForSale(int itemID, int? clientID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", Database.ForeignKeyValue(itemID));

            // clientID is sent only when given, so the procedure can tell an anonymous sale from a
            // sale to a known client.
            if (clientID.HasValue)
            {
                parameters.Add("clientID", clientID);
            }

            // Fourteen result sets are read by position, so their order must match the procedure's
            // SELECTs exactly. Result3 and Result4 hold the items referenced by composite lines
            // and the units of those lines. Result9 and Result10 hold the item's own unit and its
            // fragmentation unit. Result14 holds the units of the referenced items.
            var resultMultiple = Database.QueryMultiple<
                Item, ItemComposite, Item, ItemUnit,
                ItemImage, ItemGrid, Color, Size,
                ItemUnit, ItemUnit, Ncm, TaxItemType, Cest, ItemUnit
            >(
                "ItemGetForSale", parameters, logger
            );

            // When no item matches, null is returned and no other result set is used.
            var currentItem = resultMultiple.Result1.FirstOrDefault();
            if (currentItem != null)
            {
                // The raw enumerable is assigned here without ToList, unlike the image and grid
                // lists below.
                currentItem.ItemCompositeList = resultMultiple.Result2;
                var referenceItens = resultMultiple.Result3;
                var referenceItensItemUnit = resultMultiple.Result4;

                currentItem.ItemImageList = resultMultiple.Result5.ToList();
                currentItem.ItemGridList = resultMultiple.Result6.ToList();
                var colorList = resultMultiple.Result7.ToList();
                var sizeList = resultMultiple.Result8.ToList();

                foreach (var itg in currentItem.ItemGridList)
                {
                    // A grid row whose color or size has no matching row keeps a null Color or
                    // Size.
                    itg.Color = colorList.FirstOrDefault(x => x.ColorID == itg.ColorID);
                    itg.Size = sizeList.FirstOrDefault(x => x.SizeID == itg.SizeID);
                }

                currentItem.ItemUnit = resultMultiple.Result9.FirstOrDefault();
                currentItem.FragmentationItemUnit = resultMultiple.Result10.FirstOrDefault();
                currentItem.Ncm = resultMultiple.Result11.FirstOrDefault();
                currentItem.TaxItemType = resultMultiple.Result12.FirstOrDefault();
                currentItem.Cest = resultMultiple.Result13.FirstOrDefault();
                var itemItemUnits = resultMultiple.Result14.ToList();


                if (currentItem.ItemCompositeList != null)
                {
                    foreach (var itc in currentItem.ItemCompositeList)
                    {
                        // Each composite line needs its referenced item present in Result3. If it
                        // is missing, itc.Item is null and the next-but-one line throws
                        // NullReferenceException. When several lines reference the same item, they
                        // share one Item object.
                        itc.ItemUnit = referenceItensItemUnit.FirstOrDefault(x => x.ItemUnitID == itc.ItemUnitID);
                        itc.Item = referenceItens.FirstOrDefault(x => x.ItemID == itc.ItemID);
                        // The component item's unit is looked up by the component's own ItemUnitID
                        // in Result14. This can differ from the composite line's unit taken from
                        // Result4.
                        itc.Item.ItemUnit = itemItemUnits.FirstOrDefault(x => x.ItemUnitID == itc.Item.ItemUnitID);
                    }
                }
            }

            return currentItem;
        }

        public Item GetForInvoice(int itemID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", Database.ForeignKeyValue(itemID));

            var resultMultiple = Database.QueryMultiple<
                Item, ItemImage, ItemGrid, Color, Size,
                ItemUnit, ItemUnit, Ncm, TaxItemType, Cest, TaxCfop, ItemFiscalCode,
                ItemFiscalCodeType, ItemFuelOrigin
            >("ItemGetForInvoice", parameters, logger);

            var currentItem = resultMultiple.Result1.FirstOrDefault();
            // Unlike GetForSale, this method returns early, so none of the other result sets are
            // read for a missing item.
            if (currentItem == null)
            {
                return null;
            }

            // Images and grids are assigned as returned, without being copied into lists.
            currentItem.ItemImageList = resultMultiple.Result2;
            currentItem.ItemGridList = resultMultiple.Result3;
            var itemGridColorList = resultMultiple.Result4;
            var itemGridSizeList = resultMultiple.Result5;

            foreach (var itg in currentItem.ItemGridList)
            {
                itg.Color = itemGridColorList.FirstOrDefault(x => x.ColorID == itg.ColorID);
                itg.Size = itemGridSizeList.FirstOrDefault(x => x.SizeID == itg.SizeID);
            }

            currentItem.ItemUnit = resultMultiple.Result6.FirstOrDefault();
            currentItem.FragmentationItemUnit = resultMultiple.Result7.FirstOrDefault();
            currentItem.Ncm = resultMultiple.Result8.FirstOrDefault();
            currentItem.TaxItemType = resultMultiple.Result9.FirstOrDefault();
            currentItem.Cest = resultMultiple.Result10.FirstOrDefault();
            currentItem.Cfop = resultMultiple.Result11.FirstOrDefault();
            currentItem.ItemFiscalCode = resultMultiple.Result12.FirstOrDefault();

            // The fiscal code type and fuel origins are attached only when a fiscal code exists.
            // The type is matched by ItemFiscalCodeTypeID, but every Result14 row is attached
            // unfiltered.
            if (currentItem.ItemFiscalCode != null)
            {
                currentItem.ItemFiscalCode.ItemFiscalCodeType = resultMultiple.Result13.FirstOrDefault(x => x.ItemFiscalCodeTypeID == currentItem.ItemFiscalCode.ItemFiscalCodeTypeID);
                currentItem.ItemFiscalCode.ItemFuelOrigins = resultMultiple.Result14;
            }

            return currentItem;
        }

        public List<SaleValueForClient> GetSaleValuesForClient(int clientID, List<int> itemIDList)
        {
            // The item IDs are sent as one dbo.IDListTableType parameter. This lets one call
            // return prices for the whole list for the given client.
            var itensIDListDataTable = Database.CreateIDListParameter(itemIDList);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("clientID", clientID);
            parameters.Add("ItemIDList", Database.GetTableValueParameter(itensIDListDataTable, "dbo.IDListTableType"));

            return Database.Query<SaleValueForClient>("GetSaleValuesForClient", parameters, logger);
        }

        public void InsertRangeForImport(List<ItemXls> itens)
        {
            // Both tables are built from the same item list: one for item rows and one for their
            // tags. They are sent together so a single procedure call can insert both.
            var itensDataTable = CreateItemForImportParameter(itens);
            var tagsDataTable = CreateItemForImportTagsParameter(itens);

            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ItemForImport", Database.GetTableValueParameter(itensDataTable, "dbo.ItemForImportTableType"));
            parameters.Add("ItemTags", Database.GetTableValueParameter(tagsDataTable, "dbo.ItemForImportTagsTableType"));

            Database.Execute("ItemInsertRangeForImport", parameters, logger);
        }

        public void InactiveMultipleIDs(List<int> itemIDs, bool inactiveItemsInList)
        {
            // A one-column ItemID table matching dbo.ItemInactiveMultipleIDsType. IDs are added in
            // list order and duplicates are kept. An empty list sends an empty table.
            var itensDataTable = new DataTable();
            itensDataTable.Columns.Add("ItemID", typeof(int));

            foreach (var itemID in itemIDs)
            {
                itensDataTable.Rows.Add(itemID);
            }

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemInactiveMultipleIDs", Database.GetTableValueParameter(itensDataTable, "dbo.ItemInactiveMultipleIDsType"));
            // The flag is passed through unchanged. The procedure decides how it applies to the
            // IDs in the list.
            parameters.Add("inactiveItemsInList", inactiveItemsInList);

            Database.Execute("ItemInactiveMultipleIDs", parameters, logger);
        }
    }
}
