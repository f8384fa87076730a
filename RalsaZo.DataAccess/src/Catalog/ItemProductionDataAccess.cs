/*
 * Reads and writes item production records, their produced items and the component items they
 * consume, through stored procedures limited to the current install's client ID. Reads return
 * several result sets, which are joined in memory by matching IDs: productions get their
 * production items, items get their composite components, and components get their units and
 * component items. Insert flattens the production items and each item's components into two
 * table-valued parameters. It then reloads the saved record through Get, so callers of Insert
 * receive the same object graph that Get builds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.Catalog
{
    /// <summary>
    /// Every public method adds installID (or InstallID) from the injected install attributes, so
    /// each procedure call is limited to one client install.
    /// </summary>
    public class ItemProductionDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ItemProductionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Builds the page from three result sets: the page of productions, their production items,
        /// and the items those rows point to. barCode and itemName are sent only when non-empty, so
        /// an empty string acts the same as no filter.
        /// </summary>
        public PagedList<ItemProduction> GetPagedList(DateTime startDate, DateTime endDate, int page = 1, int pageSize = 20, string barCode = null, string itemName = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            parameters.Add("startDate", startDate);
            parameters.Add("endDate", endDate);

            if (!string.IsNullOrEmpty(barCode))
                parameters.Add("barCode", barCode);

            if (!string.IsNullOrEmpty(itemName))
                parameters.Add("itemName", itemName);

            var result = Database.QueryPagedList<ItemProduction, ItemProductionItem, Item>("ItemProductionPagedList", page, pageSize, parameters, logger);

            var pagedList = result.Result1;
            var productionItens = result.Result2;

            // Linking is skipped when no production items come back, and the productions then keep
            // whatever ItemProductionItems value the model gives them.
            if (productionItens.Count > 0)
            {
                var itens = result.Result3.ToList();

                foreach (var pro in pagedList.Items)
                    pro.ItemProductionItems = productionItens.Where(x => x.ItemProductionID == pro.ItemProductionID).ToList();

                // An item that is missing from the third result set leaves pri.Item null instead
                // of throwing, because FirstOrDefault is used.
                foreach (var pri in productionItens)
                    pri.Item = itens.Where(x => x.ItemID == pri.ItemID).FirstOrDefault();
            }

            return pagedList;
        }

        /// <summary>
        /// Uses the same filters as GetPagedList but has no paging, and no production items or
        /// items are attached to the returned productions.
        /// </summary>
        public List<ItemProduction> List(DateTime startDate, DateTime endDate, string barCode = null, string itemName = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("startDate", startDate);
            parameters.Add("endDate", endDate);

            if (!string.IsNullOrEmpty(barCode))
                parameters.Add("barCode", barCode);

            if (!string.IsNullOrEmpty(itemName))
                parameters.Add("itemName", itemName);

            return Database.Query<ItemProduction>("ItemProductionList", parameters, logger);
        }

        /// <summary>
        /// Expects ten result sets in a fixed order: production, production items, origin location,
        /// destination location, items, composite rows, component items, units, stock movement
        /// items and history. The generic arguments must stay aligned with that order.
        /// </summary>
        public ItemProduction Get(int itemProductionID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemProductionID", Database.ForeignKeyValue(itemProductionID));

            var queryResult = Database.QueryMultiple<ItemProduction, ItemProductionItem, StockLocation, StockLocation, Item, ItemComposite, Item, ItemUnit, StockMovementItem, ItemProduction>("ItemProductionGet", parameters, logger);
            // FirstOrDefault yields null when no production matches this install and ID, and the
            // caller then gets null back.
            ItemProduction itemProduction = queryResult.Result1.FirstOrDefault();
            if (itemProduction == null)
                return null;
            itemProduction.ItemProductionItems = queryResult.Result2;

            itemProduction.StockLocationOrigin = queryResult.Result3.FirstOrDefault();
            itemProduction.StockLocationDestination = queryResult.Result4.FirstOrDefault();

            var items = queryResult.Result5;

            foreach (var pri in itemProduction.ItemProductionItems)
                pri.Item = items.Where(x => x.ItemID == pri.ItemID).FirstOrDefault();

            var itemCompositeList = queryResult.Result6;
            var itemCompositeListItems = queryResult.Result7;
            var itemUnits = queryResult.Result8;
            itemProduction.StockMovementItems = queryResult.Result9;

            foreach (var pri in itemProduction.ItemProductionItems)
            {
                pri.Item = items.Where(x => x.ItemID == pri.ItemID).FirstOrDefault();
                // A production item is linked to the first stock movement item with the same
                // ItemID, so two production rows for one item would share one movement row.
                pri.StockMovementItem = itemProduction.StockMovementItems.Where(x => x.ItemID == pri.ItemID).FirstOrDefault();

                var itm = pri.Item;

                // Composite rows are matched where ItemCompositeID equals the produced item's ID.
                // So ItemCompositeID names the parent item, and the row's own ItemID names the
                // component, which is then looked up below.
                itm.ItemCompositeList = itemCompositeList.Where(x => x.ItemCompositeID == itm.ItemID).ToList();

                foreach (var itc in itm.ItemCompositeList)
                {
                    itc.ItemUnit = itemUnits.Where(x => x.ItemUnitID == itc.ItemUnitID).FirstOrDefault();
                    itc.Item = itemCompositeListItems.Where(x => x.ItemID == itc.ItemID).FirstOrDefault();
                }
            }

            itemProduction.ItemProductionHistory = queryResult.Result10;

            return itemProduction;
        }

        /// <summary>
        /// Requires StockMovement to be set and each production item's Item.ItemCompositeList to be
        /// loaded, because both are dereferenced directly while the parameters are built. The new
        /// ID comes back as the procedure's scalar and is used to reload the full record.
        /// </summary>
        public ItemProduction Insert(ItemProduction itemProduction)
        {
            var itemProductionItemTable = CreateItemProductionItemParameter(itemProduction.ItemProductionItems);
            var itemCompositeItemProductionTable = CreateItemProductionCompositeParameter(itemProduction.ItemProductionItems);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("StockMovementID", itemProduction.StockMovement.StockMovementID);
            parameters.Add("StockLocationOriginID", itemProduction.StockLocationOriginID);
            parameters.Add("StockLocationDestinationID", itemProduction.StockLocationDestinationID);

            parameters.Add("DateStart", itemProduction.DateStart);
            parameters.Add("DateEnd", itemProduction.DateEnd);
            parameters.Add("StockMovementComponentsID", itemProduction.StockMovementComponentsID);
            parameters.Add("Person", itemProduction.Person);
            parameters.Add("Cost", itemProduction.Cost);
            parameters.Add("Observation", itemProduction.Observation);
            // The DataTable columns built by the two helpers are laid out to line up with these
            // named table types, so adding or reordering a column must be done on both sides.
            parameters.Add("ItemProductionItems", Database.GetTableValueParameter(itemProductionItemTable, "dbo.ItemProductionItemTableType"));
            parameters.Add("ItemProductionComposite", Database.GetTableValueParameter(itemCompositeItemProductionTable, "dbo.ItemProductionCompositeTableType"));
            itemProduction.ItemProductionID = Database.ExecuteScalar("ItemProductionInsert", parameters, logger);
            return Get(itemProduction.ItemProductionID);
        }

        public void Delete(int itemProductionID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemProductionID", itemProductionID);

            Database.Execute("ItemProductionDelete", parameters, logger);
        }

        /// <summary>
        /// Adds one row per production item with its ItemID and Quantity. A null list yields an
        /// empty table, so the table parameter is still sent.
        /// </summary>
        private DataTable CreateItemProductionItemParameter(List<ItemProductionItem> ItemProductionItems)
        {
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("ItemID", typeof(Int32));
            dataTable.Columns.Add("Quantity", typeof(float));

            if (ItemProductionItems != null)
            {
                foreach (ItemProductionItem itemProductionItem in ItemProductionItems)
                {
                    dataTable.Rows.Add(
                        itemProductionItem.ItemID,
                        itemProductionItem.Quantity
                    );
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Flattens every component of every produced item into one table. Quantity is scaled by
        /// the produced amount: a component needing 0.5 per unit in a production of 4 gives a row
        /// with 2. A component used by two produced items yields two rows.
        /// </summary>
        private DataTable CreateItemProductionCompositeParameter(List<ItemProductionItem> ItemProductionItems)
        {
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("ItemCompositeID", typeof(Int32));
            dataTable.Columns.Add("ItemID", typeof(Int32));
            dataTable.Columns.Add("ItemUnitID", typeof(Int32));
            dataTable.Columns.Add("Quantity", typeof(float));
            dataTable.Columns.Add("Cost", typeof(float));
            dataTable.Columns.Add("FragmentationStockCurrent", typeof(float));

            if (ItemProductionItems != null)
            {
                foreach (ItemProductionItem componitemProductionItem in ItemProductionItems)
                {
                    foreach (var itemComposite in componitemProductionItem.Item.ItemCompositeList)
                    {
                        dataTable.Rows.Add(
                            itemComposite.ItemCompositeID,
                            itemComposite.ItemID,
                            itemComposite.ItemUnitID,
                            itemComposite.Quantity * componitemProductionItem.Quantity,
                            itemComposite.Item.Cost,
                            itemComposite.Item.FragmentationStockCurrent
                        );
                    }
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Returns the items from the first result set, each with its components attached, and each
        /// component with its unit and item. Unlike Get, each component item also gets its own base
        /// unit, taken from the fifth result set.
        /// </summary>
        public List<Item> ProductionPendingList()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            var queryResult = Database.QueryMultiple<Item, ItemComposite, Item, ItemUnit, ItemUnit>("ProductionPendingList", parameters, logger);

            var pendingItens = queryResult.Result1;
            var itemCompositeList = queryResult.Result2;
            var itemCompositeListItems = queryResult.Result3;
            var itemUnits = queryResult.Result4;

            var itemUnitBase = queryResult.Result5;

            foreach (var pendingItem in pendingItens)
            {
                pendingItem.ItemCompositeList = itemCompositeList.Where(x => x.ItemCompositeID == pendingItem.ItemID).ToList();

                foreach (var itc in pendingItem.ItemCompositeList)
                {
                    itc.ItemUnit = itemUnits.Where(x => x.ItemUnitID == itc.ItemUnitID).FirstOrDefault();
                    itc.Item = itemCompositeListItems.Where(x => x.ItemID == itc.ItemID).FirstOrDefault();
                    // Assumes every component row has a matching item in the third result set,
                    // because itc.Item is dereferenced without a check.
                    itc.Item.ItemUnit = itemUnitBase.Where(x => x.ItemUnitID == itc.Item.ItemUnitID).FirstOrDefault();
                }
            }

            return pendingItens;
        }

        /// <summary>
        /// Passes the ID through Database.ForeignKeyValue, in the same way as Get.
        /// </summary>
        public void Cancel(int itemProductionID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemProductionID", Database.ForeignKeyValue(itemProductionID));

            Database.Execute("ItemProductionCancel", parameters, logger);
        }

        /// <summary>
        /// Loads the components of one item, with each component's unit and item attached. IDs with
        /// no match leave those properties null.
        /// </summary>
        public List<ItemComposite> CompositeItemList(int itemID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", itemID);

            var queryResult = Database.QueryMultiple<ItemComposite, Item, ItemUnit>("CompositeItemList", parameters, logger);

            var itemCompositeList = queryResult.Result1;
            var itemCompositeListItems = queryResult.Result2;
            var itemUnits = queryResult.Result3;

            foreach (var itc in itemCompositeList)
            {
                itc.ItemUnit = itemUnits.Where(x => x.ItemUnitID == itc.ItemUnitID).FirstOrDefault();
                itc.Item = itemCompositeListItems.Where(x => x.ItemID == itc.ItemID).FirstOrDefault();
            }

            return itemCompositeList;
        }

        /// <summary>
        /// Returns the procedure's scalar result read as an int.
        /// </summary>
        public int QuantityPendingProductionGet()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            int quantityPendingProduction = Database.ExecuteScalar<int>("QuantityPendingProductionGet", parameters, logger);
            return quantityPendingProduction;
        }

        /// <summary>
        /// Names the result sets of ItemProductionGet in the same order that Get reads them as
        /// Result1 to Result10.
        /// </summary>
        private enum GetItemProductionTableEnum
        {
            ItemProduction,
            ItemProductionItem,
            StockLocationOrigin,
            StockLocationDestination,
            Item,
            ItemCompositeList,
            ItemCompositeListItems,
            ItemCompositeListItemUnits,
            StockMovementItem,
            ItemProductionHistory
        }

        /// <summary>
        /// Its order matches the first three result sets read by ProductionPendingList.
        /// </summary>
        private enum GetItemTableEnum
        {
            Item,
            ItemCompositeList,
            ItemCompositeListItems
        }
    }
}
