/*
 * Reads and writes stock movements through stored procedures, binding arguments with Dapper
 * DynamicParameters and handing them to the shared Database helper. Reads load one movement with
 * its related rows from several result sets, or return paged lists, reports and exports whose
 * optional filters are added only when the caller sets them. Writes turn a movement's item lines
 * into a DataTable sent as the table-valued type dbo.StockMovementItemTableType. They then copy
 * the id returned by the procedure back onto the same movement object. Two private builders
 * produce that table with identical columns: one copies lines as given, the other nets returns and
 * prices composite items from their components.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Common;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Stock
{
    /// <summary>
    /// Holds no state beyond its two injected dependencies, so one instance can serve any number of
    /// calls for a single install. Each public method builds a fresh parameter set on every call.
    /// </summary>
    public class StockMovementDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which every method adds as a scoping argument (spelled installID,
        /// InstallID or InstallId), so each procedure works inside one install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed through unchanged to every Database call made here.
        /// </summary>
        private readonly ILogger logger;
        private enum GetStockMovementTableEnum
        {
            StockMovement = 0,
            StockMovementItemsList = 1,
            StockLocationOrigin = 4,
            StockLocationDestination = 5,
            PurchaseOrder = 6,
            SaleOrder = 8
        }
        public StockMovementDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        /// <summary>
        /// Loads one movement from StockMovementGet, which must return eight result sets in the
        /// order of the generic arguments: movement, its item lines, purchase order, sale order,
        /// coupon, inventory, stock locations and catalog items. Single-valued sets take their
        /// first row, so a missing related record leaves that property null. The last two sets
        /// serve only as lookup tables for the joins done below.
        /// </summary>
        public StockMovement Get(int StockMovementID)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("MovementID", Database.ForeignKeyValue(StockMovementID));

            var stockMovementResult = Database.QueryMultiple<StockMovement, StockMovementItem, PurchaseOrderQuery, SaleOrderQuery, CouponQuery, StockInventory, StockLocation, Models.Catalog.Item>("StockMovementGet", dynamicParameters, logger, 180);

            // When the procedure returns no movement row, currentItem is null and null is returned.
            var currentItem = stockMovementResult.Result1.FirstOrDefault();
            if (currentItem == null)
                return null;

            // The lines are attached first because the loop at the end walks this list to link
            // each line to its catalog item.
            currentItem.StockMovementItemList = stockMovementResult.Result2;
            currentItem.PurchaseOrder = stockMovementResult.Result3.FirstOrDefault();
            currentItem.SaleOrder = stockMovementResult.Result4.FirstOrDefault();
            currentItem.Coupon = stockMovementResult.Result5.FirstOrDefault();
            currentItem.Inventory = stockMovementResult.Result6.FirstOrDefault();

            // Locations and catalog items arrive as flat lists and are matched by id in memory
            // rather than attached wholesale.
            var ListStockLocation = stockMovementResult.Result7;
            var itemList = stockMovementResult.Result8;

            // Origin is looked up only for a positive id. A null, zero or negative id leaves
            // StockLocationOrigin unset, and an id missing from the location set gives null. For
            // example, origin 3 and destination 7 each pick their own entry from the same list.
            if(currentItem.StockLocationOriginID != null && currentItem.StockLocationOriginID > 0)
                currentItem.StockLocationOrigin = ListStockLocation.FirstOrDefault((x) => x.StockLocationID == currentItem.StockLocationOriginID.Value);

            if(currentItem.StockLocationDestinationID != null && currentItem.StockLocationDestinationID > 0)
                currentItem.StockLocationDestination = ListStockLocation.FirstOrDefault((x) => x.StockLocationID == currentItem.StockLocationDestinationID.Value);

            // Links each line to its catalog item by ItemID. A line whose item is absent from the
            // eighth set keeps a null Item, and lines sharing an ItemID share one Item object.
            foreach (var item in currentItem.StockMovementItemList)
                item.Item = itemList.FirstOrDefault(x => x.ItemID == item.ItemID);

            return currentItem;
        }       
        /// <summary>
        /// Pages movement summaries from StockMovementPagedList, passing page and pageSize both as
        /// procedure arguments and to the paging helper. Filters with no value are left out so the
        /// procedure treats them as absent: a null or zero type, an empty item or type name, and
        /// null or non-positive location, invoice, sale order, coupon and purchase order ids.
        /// </summary>
        public PagedList<SotckMovementItemSummary> GetPagedList(int page, int pageSize, int? type, string itemName, int? locationID, DateTime? movementDateStart, DateTime? movementDateEnd, bool lossAndBreakdown, string typeName, int? invoiceNumber, int? saleOrderID, int? couponID, int? purchaseOrderID, bool itensStockExpiration)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("page", page);
            dynamicParameters.Add("pageSize", pageSize);

            if (type != null && type != 0)
                dynamicParameters.Add("type", type.Value);

            if (!string.IsNullOrEmpty(itemName))
                dynamicParameters.Add("itemName", itemName);

            if (locationID != null && locationID > 0)
                dynamicParameters.Add("location", locationID.Value);

            if (movementDateStart != null)
                dynamicParameters.Add("movementDateStart", movementDateStart.Value);

            // The end date keeps only its calendar day and is moved to 23:59:59, so movements
            // later that same day still match. Passing midnight of a day therefore covers the
            // whole day, and any time the caller supplied is dropped.
            if (movementDateEnd != null)
            {
                movementDateEnd = new DateTime(movementDateEnd.Value.Year, movementDateEnd.Value.Month, movementDateEnd.Value.Day, 23, 59, 59);
                dynamicParameters.Add("movementDateEnd", movementDateEnd.Value);
            }

            // Always sent, so the procedure receives false rather than no argument when the caller
            // passes false; the expiration flag below follows the same rule.
            dynamicParameters.Add("LossAndBreakdown", lossAndBreakdown);

            if (!string.IsNullOrEmpty(typeName))
                dynamicParameters.Add("typeName", typeName);

            if (invoiceNumber != null && invoiceNumber > 0)
                dynamicParameters.Add("invoiceNumber", invoiceNumber.Value);

            if (saleOrderID != null && saleOrderID > 0)
                dynamicParameters.Add("saleOrderID", saleOrderID.Value);

            if (couponID != null && couponID > 0)
                dynamicParameters.Add("couponID", couponID.Value);

            if (purchaseOrderID != null && purchaseOrderID > 0)
                dynamicParameters.Add("purchaseOrderID", purchaseOrderID.Value);

            dynamicParameters.Add("itensStockExpiration", itensStockExpiration);

            return Database.ExecutePagedList<SotckMovementItemSummary>("StockMovementPagedList", page, pageSize, dynamicParameters, logger);
        }
        /// <summary>
        /// Applies the same item-name, location and end-of-day date rules as GetPagedList, but has
        /// no type, flag or order filters. It reads StockTransferPagedList through QueryPagedList,
        /// with 180 passed as the last argument.
        /// </summary>
        public PagedList<SotckMovementItemSummary> GetTransfersPagedList(int page, int pageSize, string itemName, int? locationID, DateTime? movementDateStart, DateTime? movementDateEnd)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("page", page);
            dynamicParameters.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(itemName))
                dynamicParameters.Add("itemName", itemName);

            if (locationID != null && locationID > 0)
                dynamicParameters.Add("location", locationID.Value);

            if (movementDateStart != null)
                dynamicParameters.Add("movementDateStart", movementDateStart.Value);

            if (movementDateEnd != null)
            {
                movementDateEnd = new DateTime(movementDateEnd.Value.Year, movementDateEnd.Value.Month, movementDateEnd.Value.Day, 23, 59, 59);
                dynamicParameters.Add("movementDateEnd", movementDateEnd.Value);
            }

            return Database.QueryPagedList<SotckMovementItemSummary>("StockTransferPagedList", page, pageSize, dynamicParameters, logger, 180);
        }
        /// <summary>
        /// Unpaged form of the transfer filters: reads every matching row from GetTransfersReport
        /// into a list.
        /// </summary>
        public List<SotckMovementItemSummary> GetTransfersReport(string itemName, int? locationID, DateTime? movementDateStart, DateTime? movementDateEnd)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);

            if (!string.IsNullOrEmpty(itemName))
                dynamicParameters.Add("itemName", itemName);

            if (locationID != null && locationID > 0)
                dynamicParameters.Add("location", locationID.Value);

            if (movementDateStart != null)
                dynamicParameters.Add("movementDateStart", movementDateStart.Value);

            if (movementDateEnd != null)
            {
                movementDateEnd = new DateTime(movementDateEnd.Value.Year, movementDateEnd.Value.Month, movementDateEnd.Value.Day, 23, 59, 59);
                dynamicParameters.Add("movementDateEnd", movementDateEnd.Value);
            }

            return Database.Query<SotckMovementItemSummary>("GetTransfersReport", dynamicParameters, logger).ToList();
        }
        /// <summary>
        /// Creates a movement from the object's header fields and item lines. Nullable header
        /// values are sent as they are, so unset ones reach the procedure as nulls, while
        /// StockInventoryID is added only when it has a value. ReasonID is taken from
        /// MovementReasonID here, not from the Reason object that StockMovement uses.
        /// </summary>
        public StockMovement Insert(StockMovement stockMovement)
        {
            // Lines are copied as given; a null list still produces an empty table, so the
            // parameter is always present.
            DataTable dataTable = CreateStockMovementItemParameter(stockMovement.StockMovementItemList);

            DynamicParameters dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);

            dynamicParameters.Add("StockMovementTypeID", stockMovement.StockMovementTypeID);
            dynamicParameters.Add("MovementDate", stockMovement.MovementDate);
            dynamicParameters.Add("InputOutputFactor", stockMovement.InputOutputFactor);

            dynamicParameters.Add("SaleOrderID", stockMovement.SaleOrderID);
            dynamicParameters.Add("PurchaseOrderID", stockMovement.PurchaseOrderID);
            dynamicParameters.Add("CouponID", stockMovement.CouponID);
            dynamicParameters.Add("StockLocationOriginID", stockMovement.StockLocationOriginID);
            dynamicParameters.Add("StockLocationDestinationID", stockMovement.StockLocationDestinationID);

            dynamicParameters.Add("InvoiceNumber", stockMovement.InvoiceNumber);
            dynamicParameters.Add("InvoiceSerieNumber", stockMovement.InvoiceSerieNumber);
            dynamicParameters.Add("InvoiceEmissionDate", stockMovement.InvoiceEmissionDate);

            dynamicParameters.Add("InvoiceAditionalValue", stockMovement.InvoiceAditionalValue);
            dynamicParameters.Add("AditionalInformation", stockMovement.AditionalInformation);
            if (stockMovement.StockInventoryID != null)
                dynamicParameters.Add("StockInventoryID", stockMovement.StockInventoryID.Value);

            dynamicParameters.Add("MovementReason", stockMovement.MovementReason);
            dynamicParameters.Add("LossAndBreakdown", stockMovement.LossAndBreakdown);

            dynamicParameters.Add("PersonID", stockMovement.PersonID);
            dynamicParameters.Add("ReasonID", stockMovement.MovementReasonID);
            dynamicParameters.Add("StockMovementItemList", Database.GetTableValueParameter(dataTable, "dbo.StockMovementItemTableType"));

            // The scalar the procedure returns is taken as the new id and written onto the
            // caller's object, which is also the return value, so the argument and the result are
            // the same instance.
            int stockMovementID = Database.ExecuteScalar("StockMovementInsert", dynamicParameters, logger);
            stockMovement.StockMovementID = stockMovementID;

            return stockMovement;
        }
        /// <summary>
        /// Sends the full header again, keyed by StockMovementID, together with the franchising
        /// install and parent movement ids that Insert does not send. StockInventoryID is not sent
        /// here. The line table is rebuilt from the current list, and the id the procedure returns
        /// overwrites StockMovementID on the object.
        /// </summary>
        public StockMovement Update(StockMovement stockMovement)
        {
            DataTable dataTable = CreateStockMovementItemParameter(stockMovement.StockMovementItemList);
            DynamicParameters dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);

            dynamicParameters.Add("StockMovementID", stockMovement.StockMovementID);
            dynamicParameters.Add("StockMovementTypeID", stockMovement.StockMovementTypeID);
            dynamicParameters.Add("MovementDate", stockMovement.MovementDate);
            dynamicParameters.Add("InputOutputFactor", stockMovement.InputOutputFactor);

            dynamicParameters.Add("SaleOrderID", stockMovement.SaleOrderID);
            dynamicParameters.Add("PurchaseOrderID", stockMovement.PurchaseOrderID);
            dynamicParameters.Add("CouponID", stockMovement.CouponID);
            dynamicParameters.Add("StockLocationOriginID", stockMovement.StockLocationOriginID);
            dynamicParameters.Add("StockLocationDestinationID", stockMovement.StockLocationDestinationID);

            dynamicParameters.Add("InvoiceNumber", stockMovement.InvoiceNumber);
            dynamicParameters.Add("InvoiceSerieNumber", stockMovement.InvoiceSerieNumber);
            dynamicParameters.Add("InvoiceEmissionDate", stockMovement.InvoiceEmissionDate);

            dynamicParameters.Add("InvoiceAditionalValue", stockMovement.InvoiceAditionalValue);
            dynamicParameters.Add("AditionalInformation", stockMovement.AditionalInformation);

            dynamicParameters.Add("FranchisingInstallID", stockMovement.FranchisingInstallID);
            dynamicParameters.Add("StockMovementParentID", stockMovement.StockMovementParentID);

            //Acrescentar o InvoiceID apenas se ele estiver preenchido, sem isso o SP de atualizar o estoque estava sobreescrevendo o ID para nulo.
            if (stockMovement.StockMovementInvoice != null && stockMovement.StockMovementInvoice.InvoiceID != null)
                dynamicParameters.Add("InvoiceID", stockMovement.StockMovementInvoice.InvoiceID);

            dynamicParameters.Add("StockMovementItemList", Database.GetTableValueParameter(dataTable, "dbo.StockMovementItemTableType"));
            dynamicParameters.Add("MovementReason", stockMovement.MovementReason);
            dynamicParameters.Add("LossAndBreakdown", stockMovement.LossAndBreakdown);
            dynamicParameters.Add("PersonID", stockMovement.PersonID);
            dynamicParameters.Add("ReasonID", stockMovement.MovementReasonID);

            var id = Database.ExecuteScalar("StockMovementUpdate", dynamicParameters, logger);

            stockMovement.StockMovementID = id;
            return stockMovement;
        }
        /// <summary>
        /// Passes the invoice number, series and emission date, for the order identified by
        /// originEnum and orderID, to StockMovementUpdateInvoice and discards the scalar result.
        /// </summary>
        public void UpdateInvoice(int originEnum, int orderID, long numInvoice, string numInvoiceSerie, DateTime emissionDate)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("InstallID", installAttributes.ClientId);
            dynamicParameters.Add("OriginID", originEnum);
            dynamicParameters.Add("OrderID", orderID);
            dynamicParameters.Add("NumInvoice", numInvoice);
            dynamicParameters.Add("NumInvoiceSerie", numInvoiceSerie);
            dynamicParameters.Add("EmissionDate", emissionDate);

            Database.ExecuteScalar("StockMovementUpdateInvoice", dynamicParameters, logger);
        }
        /// <summary>
        /// Reads all matching rows for export without paging and also accepts a free search term.
        /// Unlike GetPagedList, type and location are added whenever they are non-null, so a zero
        /// is still sent as a filter. The location argument is named locationID here instead of
        /// location.
        /// </summary>
        public List<StockMovementExport> Export(string searchTerm, string itemName, int? type, int? locationID, DateTime? movementDateStart, DateTime? movementDateEnd, bool lossAndBreakdown)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
                dynamicParameters.Add("SearchTerm", searchTerm);

            if (!string.IsNullOrEmpty(itemName))
                dynamicParameters.Add("itemName", itemName);

            if (type != null)
                dynamicParameters.Add("type", type);

            if (locationID != null)
                dynamicParameters.Add("locationID", locationID);

            if (movementDateStart != null)
                dynamicParameters.Add("movementDateStart", movementDateStart);

            if (movementDateEnd != null)
            {
                // Same end-of-day widening as the list methods, so the whole final day is
                // included.
                movementDateEnd = new DateTime(movementDateEnd.Value.Year, movementDateEnd.Value.Month, movementDateEnd.Value.Day, 23, 59, 59);
                dynamicParameters.Add("movementDateEnd", movementDateEnd);
            }

            dynamicParameters.Add("LossAndBreakdown", lossAndBreakdown);

            return Database.Query<StockMovementExport>("StockMovementExport", dynamicParameters, logger).ToList();
        }
        /// <summary>
        /// Builds the line table for Insert and Update from the lines exactly as the caller set
        /// them, including each line's own StockMovementID and order ids. Rows.Add is positional,
        /// so values must stay in the column order declared below, which must match
        /// dbo.StockMovementItemTableType. CreateStockMovementItemListParameter declares the same
        /// columns for the same type.
        /// </summary>
        private DataTable CreateStockMovementItemParameter(List<StockMovementItem> StockMovementItemList)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("StockMovementID", typeof(int));
            dataTable.Columns.Add("ItemID", typeof(int));
            dataTable.Columns.Add("ItemGridID", typeof(int));
            dataTable.Columns.Add("ItemUnitID", typeof(int));
            dataTable.Columns.Add("ItemFragmentationID", typeof(int));
            dataTable.Columns.Add("ItemName", typeof(string));
            dataTable.Columns.Add("Amount", typeof(decimal));
            dataTable.Columns.Add("AmountFragmentation", typeof(decimal));
            dataTable.Columns.Add("ItemValue", typeof(decimal));
            dataTable.Columns.Add("ManufactureDate", typeof(DateTime));
            dataTable.Columns.Add("ExpirationDate", typeof(DateTime));
            dataTable.Columns.Add("Batch", typeof(string));
            dataTable.Columns.Add("AditionalInformation", typeof(string));
            dataTable.Columns.Add("SaleOrderID", typeof(int));
            dataTable.Columns.Add("SaleOrderItemID", typeof(int));
            dataTable.Columns.Add("PurchaseOrderID", typeof(int));
            dataTable.Columns.Add("PurchaseOrderItemID", typeof(int));
            dataTable.Columns.Add("CouponID", typeof(int));
            dataTable.Columns.Add("BalanceValue", typeof(decimal));
            dataTable.Columns.Add("TotalValue", typeof(decimal));
            dataTable.Columns.Add("ReceivedValue", typeof(decimal));
            dataTable.Columns.Add("StockPositionID", typeof(int));
            dataTable.Columns.Add("DestinationStockPositionID", typeof(int));
            dataTable.Columns.Add("InStock", typeof(bool));
            dataTable.Columns.Add("InMoveStockComposite", typeof(bool));
            dataTable.Columns.Add("AvailableStock", typeof(decimal));

            // A null list yields the column layout with no rows, so the procedure still receives a
            // valid empty table.
            if(StockMovementItemList == null)
                return dataTable;

            // Each line must have its Item loaded, because every row reads the item's base unit,
            // fragmentation quantity, cost and stock flags.
            StockMovementItemList.ForEach(i =>
            {
                int fraction = 1;

                // The line's price is used only when greater than zero; otherwise the catalog cost
                // fills ItemValue. For example, a line priced 0 on an item costing 4.50 sends
                // 4.50.
                decimal? itemValue = (i.ItemValue > 0 ? i.ItemValue : i.Item.Cost);

                // A line in the item's base unit fills the unit column and leaves fragmentation at
                // 0; any other unit goes to the fragmentation column with unit 0. For example,
                // base unit 3 and line unit 7 give 0 and 7. AmountFragmentation is 0 for base-unit
                // lines, otherwise Amount times one over FragmentationQuantity, using 1 when that
                // quantity is not positive. TotalValue multiplies the line's own ItemValue by
                // Amount, not the cost fallback above.
                dataTable.Rows.Add(
                    i.StockMovementID,
                    i.ItemID,
                    i.ItemGridID == 0 ? 0 : i.ItemGridID,
                    i.ItemUnitID == i.Item.ItemUnitID ? i.ItemUnitID : 0, //ID da unidade
                    i.ItemUnitID != i.Item.ItemUnitID ? i.ItemUnitID : 0, //ID da fracionadora
                    i.ItemName,
                    i.Amount, //Quantidade 
                    (i.ItemUnitID == i.Item.ItemUnitID ? 0 : i.Amount * (1 / ((i.Item.FragmentationQuantity > 0 ? i.Item.FragmentationQuantity : fraction) /fraction))), //QTD fracionadora
                    itemValue,
                    i.ManufactureDate,
                    i.ExpirationDate,
                    i.Batch,
                    i.AditionalInformation,
                    i.SaleOrderID,
                    i.SaleOrderItemID,
                    i.PurchaseOrderID,
                    i.PurchaseOrderItemID,
                    i.CouponID,
                    i.BalanceValue,
                    i.ItemValue * i.Amount,
                    i.ReceivedValue,
                    i.StockPositionID,
                    i.DestinationStockPositionID,
                    i.Item.InStock,
                    i.Item.InMoveStockComposite,
                    i.AvailableStock
                );
            });

            return dataTable;
        }
        /// <summary>
        /// Asks StockLocationGetFirstFromSaleOrderId for a stock location tied to the sale order
        /// and returns the first row mapped to StockLocation.
        /// </summary>
        public StockLocation GetFirstStockLocationFromSaleOrderId(int saleOrderId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("SaleOrderId",saleOrderId);

            return Database.QueryFirstOrDefault<StockLocation>("StockLocationGetFirstFromSaleOrderId", parameters, logger, CommandType.StoredProcedure);
        }
        /// <summary>
        /// Returns true only when the procedure's first value is exactly 1; any other value, or a
        /// default 0, gives false. The list must hold at least one line, because the sale order,
        /// purchase order and coupon ids are read from its first element only, each added just when
        /// set.
        /// </summary>
        public bool ExistsStockMovementItem(List<StockMovementItem> stockMovementItemDeliveryList)
        {
            var parameters = new DynamicParameters();
            // Only four values per line are sent, through dbo.StockMovementItemDeliveryTableType:
            // the sale order item, purchase order item and coupon item ids, plus the amount.
            DataTable deliveryListParameter = CreateStockMovementItemDeliveryListParameter(stockMovementItemDeliveryList);
            parameters.Add("InstallId", installAttributes.ClientId);

            if (stockMovementItemDeliveryList.FirstOrDefault().SaleOrderID != null)
                parameters.Add("SaleOrderID", stockMovementItemDeliveryList.FirstOrDefault().SaleOrderID.Value);

            if (stockMovementItemDeliveryList.FirstOrDefault().PurchaseOrderID != null)
                parameters.Add("PurchaseOrderID", stockMovementItemDeliveryList.FirstOrDefault().PurchaseOrderID.Value);

            if (stockMovementItemDeliveryList.FirstOrDefault().CouponID != null)
                parameters.Add("CouponID", stockMovementItemDeliveryList.FirstOrDefault().CouponID.Value);

            parameters.Add("StockMovementItemDeliveryList", Database.GetTableValueParameter(deliveryListParameter, "dbo.StockMovementItemDeliveryTableType"));
            return Database.QueryFirstOrDefault<int>("ExistsStockMovementItem", parameters, logger, CommandType.StoredProcedure) == 1;
        }
        /// <summary>
        /// orderID may be null and is passed as is; sourceID is 1 when the caller omits it.
        /// </summary>
        public StockMovementInvoice SaleGetInvoiceIssuer(int? orderID, int sourceID = 1)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("OrderID", orderID);
            parameters.Add("SourceID", sourceID);

            return Database.QueryFirstOrDefault<StockMovementInvoice>("SaleOrderDeliveryGetInvoiceIssuer", parameters, logger, CommandType.StoredProcedure);
        }
        /// <summary>
        /// Also inserts through StockMovementInsert, but sends only values that are set, plus the
        /// origin type as its integer and the IsComposite flag. Lines are built with
        /// CreateStockMovementItemListParameter, so returns are netted and composite items are
        /// priced. The returned id is written back onto the object, which is then returned.
        /// </summary>
        public StockMovement StockMovement(StockMovement stockMovement, StockMovementOriginTypeEnum OriginType)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("StockMovementTypeID", stockMovement.StockMovementTypeID);
            parameters.Add("MovementDate", stockMovement.MovementDate);
            parameters.Add("InputOutputFactor", stockMovement.InputOutputFactor);
            parameters.Add("StockMovementOriginType", (int) OriginType);

            parameters.Add("IsComposite", stockMovement.IsComposite);
            if (stockMovement.SaleOrderID != null)
                parameters.Add("SaleOrderID", stockMovement.SaleOrderID);

            if (stockMovement.PurchaseOrderID != null)
                parameters.Add("PurchaseOrderID", stockMovement.PurchaseOrderID);

            if (stockMovement.CouponID != null)
                parameters.Add("CouponID", stockMovement.CouponID);

            // Origin is always sent. When it is 0, the second Add under the same name replaces the
            // value with 1, and the assignment inside also sets the object's StockLocationOriginID
            // to 1, so the caller sees the change.
            parameters.Add("StockLocationOriginID", stockMovement.StockLocationOriginID);
            if (stockMovement.StockLocationOriginID == 0)
                parameters.Add("StockLocationOriginID", (stockMovement.StockLocationOriginID = 1));

            if (stockMovement.StockLocationDestinationID != null)
                parameters.Add("StockLocationDestinationID", stockMovement.StockLocationDestinationID);

            // InvoiceID comes only from the attached invoice object and is sent only when that
            // object and its id are present.
            if (stockMovement.StockMovementInvoice != null && stockMovement.StockMovementInvoice.InvoiceID != null)
                parameters.Add("InvoiceID", stockMovement.StockMovementInvoice.InvoiceID);

            // For number and series, the attached invoice wins over the movement's own field
            // whenever it has a value, and the parameter is sent if either side has one. For
            // example, movement InvoiceNumber 100 with invoice InvoiceNumber 200 sends 200; with
            // no invoice object, 100 is sent.
            if (stockMovement.InvoiceNumber != null || (stockMovement.StockMovementInvoice != null && stockMovement.StockMovementInvoice.InvoiceNumber != null))
                parameters.Add("InvoiceNumber", (stockMovement.StockMovementInvoice != null && stockMovement.StockMovementInvoice.InvoiceNumber != null) ? stockMovement.StockMovementInvoice.InvoiceNumber : stockMovement.InvoiceNumber);

            if (!String.IsNullOrEmpty(stockMovement.InvoiceSerieNumber) || (stockMovement.StockMovementInvoice != null && !String.IsNullOrEmpty(stockMovement.StockMovementInvoice.InvoiceSerie)))
                parameters.Add("InvoiceSerieNumber", (stockMovement.StockMovementInvoice != null && !String.IsNullOrEmpty(stockMovement.StockMovementInvoice.InvoiceSerie)) ? stockMovement.StockMovementInvoice.InvoiceSerie : stockMovement.InvoiceSerieNumber);

            // Emission date follows the same rule: the invoice's IssueDate is used when present,
            // otherwise the movement's InvoiceEmissionDate.
            if (stockMovement.InvoiceEmissionDate != null || (stockMovement.StockMovementInvoice != null && stockMovement.StockMovementInvoice.IssueDate != null))
                parameters.Add("InvoiceEmissionDate", (stockMovement.StockMovementInvoice == null || stockMovement.StockMovementInvoice.IssueDate == null) ? stockMovement.InvoiceEmissionDate : stockMovement.StockMovementInvoice.IssueDate);

            if (stockMovement.InvoiceAditionalValue != null)
                parameters.Add("InvoiceAditionalValue", stockMovement.InvoiceAditionalValue);

            if(!String.IsNullOrEmpty(stockMovement.AditionalInformation))
                parameters.Add("AditionalInformation", stockMovement.AditionalInformation);

            if (stockMovement.StockInventoryID != null)
                parameters.Add("StockInventoryID", stockMovement.StockInventoryID);

            // Zero counts as not set for the franchising install and the parent movement, so
            // neither is sent in that case.
            if (stockMovement.FranchisingInstallID != 0)
                parameters.Add("FranchisingInstallID", stockMovement.FranchisingInstallID);

            if (stockMovement.StockMovementParentID != 0)
                parameters.Add("StockMovementParentID", stockMovement.StockMovementParentID);

            parameters.Add("MovementReason", stockMovement.MovementReason);
            parameters.Add("LossAndBreakdown", stockMovement.LossAndBreakdown);

            if (stockMovement.PersonID != null)
                parameters.Add("PersonID", stockMovement.PersonID);

            // The reason id here comes from the Reason object and is skipped when that object is
            // null or its id is 0.
            if (stockMovement.Reason != null && stockMovement.Reason.ReasonID != 0)
                parameters.Add("ReasonID", stockMovement.Reason.ReasonID);


            var dt = this.CreateStockMovementItemListParameter(stockMovement);
            parameters.Add("StockMovementItemList", Database.GetTableValueParameter(dt, "dbo.StockMovementItemTableType"));

            int id = Database.ExecuteScalar("StockMovementInsert", parameters, logger);
            stockMovement.StockMovementID = id;
            return stockMovement;
        }
        /// <summary>
        /// Does nothing when the movement has no sale order (null or 0). Otherwise it sends the
        /// netted line table, built as for StockMovement, to SaleOrderCheckIsDone and ignores the
        /// result.
        /// </summary>
        public void SaleOrderCheckIsDone(StockMovement stockMovement)
        {
            var parameters = new DynamicParameters();

            if (null == stockMovement.SaleOrderID || 0 == stockMovement.SaleOrderID)
                return;

            var dt = this.CreateStockMovementItemListParameter(stockMovement);
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("SaleOrderID", stockMovement.SaleOrderID);
            parameters.Add("SaleOrderDeliveryItemList", Database.GetTableValueParameter(dt, "dbo.StockMovementItemTableType"));

            Database.ExecuteScalar("SaleOrderCheckIsDone", parameters, logger);
        }
        /// <summary>
        /// Same pattern for purchase orders: skipped when PurchaseOrderID is null or 0, with lines
        /// sent as PurchaseOrderReceivableItemList.
        /// </summary>
        public void PurchaseOrderCheckIsDone(StockMovement stockMovement)
        {
            var parameters = new DynamicParameters();

            if (null == stockMovement.PurchaseOrderID || 0 == stockMovement.PurchaseOrderID)
                return;

            var dt = this.CreateStockMovementItemListParameter(stockMovement);
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("PurchaseOrderID", stockMovement.PurchaseOrderID);
            parameters.Add("PurchaseOrderReceivableItemList", Database.GetTableValueParameter(dt, "dbo.StockMovementItemTableType"));

            Database.ExecuteScalar("PurchaseOrderCheckIsDone", parameters, logger);
        }
        /// <summary>
        /// Same guard and parameters as PurchaseOrderCheckIsDone; only the procedure called
        /// differs.
        /// </summary>
        public void PurchaseOrderConsign(StockMovement stockMovement)
        {
            var parameters = new DynamicParameters();

            if (null == stockMovement.PurchaseOrderID || 0 == stockMovement.PurchaseOrderID)
                return;

            var dt = this.CreateStockMovementItemListParameter(stockMovement);
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("PurchaseOrderID", stockMovement.PurchaseOrderID);
            parameters.Add("PurchaseOrderReceivableItemList", Database.GetTableValueParameter(dt, "dbo.StockMovementItemTableType"));

            Database.ExecuteScalar("PurchaseOrderConsign", parameters, logger);
        }
        /// <summary>
        /// Builds the same columns as CreateStockMovementItemParameter for the same table type, but
        /// derives the values. StockMovementID is 0, quantities are net of ReturnAmount, and an
        /// empty item name falls back to the catalog name. The sale order, purchase order and
        /// coupon ids come from the movement header for every line. A null movement yields an empty
        /// table; a non-null one must carry a line list whose lines all have Item loaded.
        /// </summary>
        private DataTable CreateStockMovementItemListParameter(StockMovement stockMovement)
        {
            int fraction = 1;
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("StockMovementID", typeof(int));
            dataTable.Columns.Add("ItemID", typeof(int));
            dataTable.Columns.Add("ItemGridID", typeof(int));
            dataTable.Columns.Add("ItemUnitID", typeof(int));
            dataTable.Columns.Add("ItemFragmentationID", typeof(int));
            dataTable.Columns.Add("ItemName", typeof(string));
            dataTable.Columns.Add("Amount", typeof(decimal));
            dataTable.Columns.Add("AmountFragmentation", typeof(decimal));
            dataTable.Columns.Add("ItemValue", typeof(decimal));
            dataTable.Columns.Add("ManufactureDate", typeof(DateTime));
            dataTable.Columns.Add("ExpirationDate", typeof(DateTime));
            dataTable.Columns.Add("Batch", typeof(string));
            dataTable.Columns.Add("AditionalInformation", typeof(string));
            dataTable.Columns.Add("SaleOrderID", typeof(int));
            dataTable.Columns.Add("SaleOrderItemID", typeof(int));
            dataTable.Columns.Add("PurchaseOrderID", typeof(int));
            dataTable.Columns.Add("PurchaseOrderItemID", typeof(int));
            dataTable.Columns.Add("CouponID", typeof(int));
            dataTable.Columns.Add("BalanceValue", typeof(decimal));
            dataTable.Columns.Add("TotalValue", typeof(decimal));
            dataTable.Columns.Add("ReceivedValue", typeof(decimal));
            dataTable.Columns.Add("StockPositionID", typeof(int));
            dataTable.Columns.Add("DestinationStockPositionID", typeof(int));

            dataTable.Columns.Add("InStock", typeof(bool));
            dataTable.Columns.Add("InMoveStockComposite", typeof(bool));
            dataTable.Columns.Add("AvailableStock", typeof(decimal));


            if (stockMovement != null)
            {
                foreach (var i in stockMovement.StockMovementItemList)
                {
                    // Reset for each line, and stays 0 unless the item is a composite that has
                    // components.
                    decimal itemCostComposite = 0;

                    // For an item that moves stock as a composite, the price is the sum of its
                    // components' cost, so every component needs a loaded Item with a Cost. A
                    // component in its own base unit costs Cost × Quantity. One in another unit
                    // costs Quantity × Cost / FragmentationQuantity, using 1 when that quantity is
                    // null or 0. For example, Cost 5 and Quantity 2 in base unit adds 10, and Cost
                    // 12, FragmentationQuantity 4, Quantity 2 in a fragment unit adds 6, for 16.
                    if (i.Item.InMoveStockComposite && i.Item.ItemCompositeList != null && i.Item.ItemCompositeList.Count > 0)
                    {
                        foreach (var ic in i.Item.ItemCompositeList)
                        {
                            itemCostComposite += (ic.ItemUnitID == ic.Item.ItemUnitID ? (ic.Item.Cost * ic.Quantity) : ic.Quantity * (ic.Item.Cost / (ic.Item.FragmentationQuantity == null || ic.Item.FragmentationQuantity == 0 ? fraction : ic.Item.FragmentationQuantity))).Value;
                        }
                    }

                    decimal? itemValue = (i.ItemValue > 0 ? i.ItemValue : i.Item.Cost);
                    // Values are positional, as in the other builder. Amount, AmountFragmentation
                    // and TotalValue use Amount − ReturnAmount, so 10 received with 3 returned
                    // sends 7. ItemValue is the composite cost whenever InMoveStockComposite is
                    // set, even if that sum stayed 0 for lack of components. Otherwise it is the
                    // line price, or the catalog cost when the price is not positive.
                    dataTable.Rows.Add(
                        0,
                        i.ItemID,
                        i.ItemGridID == 0 ? 0 : i.ItemGridID,
                        i.ItemUnitID == i.Item.ItemUnitID ? i.ItemUnitID : 0, //ID da unidade
                        i.ItemUnitID != i.Item.ItemUnitID ? i.ItemUnitID : 0, //ID da fracionadora
                        String.IsNullOrEmpty(i.ItemName) ? i.Item.Name : i.ItemName,
                        i.Amount - i.ReturnAmount, //Quantidade 
                        (i.ItemUnitID == i.Item.ItemUnitID ? 0 : (i.Amount - i.ReturnAmount) * (1 / ((i.Item.FragmentationQuantity == 0 ? fraction : i.Item.FragmentationQuantity) / fraction))), //QTD fracionadora
                        (i.Item.InMoveStockComposite ? itemCostComposite : itemValue),
                        i.ManufactureDate, //ManufactureDate,
                        i.ExpirationDate, //ExpirationDate,
                        i.Batch ,//Batch,
                        i.AditionalInformation,
                        stockMovement.SaleOrderID,
                        i.SaleOrderItemID,
                        stockMovement.PurchaseOrderID,
                        i.PurchaseOrderItemID ,//PurchaseOrderItemID,
                        stockMovement.CouponID,
                        i.BalanceValue, //BalanceValue,
                        i.ItemValue * (i.Amount - i.ReturnAmount), //TotalValue
                        i.ReceivedValue, //ReceivedValue,
                        i.StockPositionID, //StockPositionID,
                        i.DestinationStockPositionID, //DestinationStockPositionID,
                        i.Item.InStock,
                        i.Item.InMoveStockComposite,
                        i.AvailableStock
                    );
                }
            }

            return dataTable;
        }
        /// <summary>
        /// Builds the narrow table for ExistsStockMovementItem, with one row per line. A null or
        /// empty list gives a table with no rows.
        /// </summary>
        private DataTable CreateStockMovementItemDeliveryListParameter(List<StockMovementItem> Items)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("SaleOrderItemID", typeof(int));
            dataTable.Columns.Add("PurchaseOrderItemID", typeof(int));
            dataTable.Columns.Add("CouponItemID", typeof(int));
            dataTable.Columns.Add("Amount", typeof(decimal));

            if(Items != null && Items.Count > 0)
            {
                foreach(var i in Items)
                {
                    dataTable.Rows.Add(
                        i.SaleOrderItemID,
                        i.PurchaseOrderItemID,
                        i.CouponItemID,
                        i.Amount
                    );
                }
            }
            return dataTable;
        }
    }
}
