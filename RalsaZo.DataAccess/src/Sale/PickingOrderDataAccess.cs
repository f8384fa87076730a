/*
 * Reads and writes picking orders, their linked sale orders and their items by calling named
 * stored procedures through the Database helper, always passing the install's ClientId as the
 * install id. Read methods take several result sets from one call and attach child rows to parents
 * in memory by matching SaleOrderId or PickingOrderId. Write methods turn item and sale-order
 * lists into DataTables sent as table-valued parameters. GetPickingOrderBySaleOrderId makes two
 * calls: it looks up an id, then loads the full order through GetPickingOrder. The only shared
 * state is the two injected fields, which are set once and never changed.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Sale
{
    /// <summary>
    /// Holds no per-call state, so one instance can serve any number of calls for the same install.
    /// </summary>
    public class PickingOrderDataAccess
    {
        /// <summary>
        /// Supplies ClientId for every procedure call and GetNow for the timestamps that do not use
        /// DateTime.Now.
        /// </summary>
        readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed into every Database helper call, never used directly here.
        /// </summary>
        readonly ILogger logger;

        public PickingOrderDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns one page of picking orders, each with its sale orders and items attached,
        /// together with a fourth result set passed through as it comes. The string filters are
        /// always sent, as null when unset. The nullable filters are added only when they have a
        /// value.
        /// </summary>
        public Tuple<PagedList<PickingOrder>, List<PickingOrderPendingItemData>> GetPagedList(
            int page = 1,
            int pageSize = 20, 
            string searchTerm = null,
            int? pickingOrderIdFilter = null,
            int? pickingOrderStatusFilter = null,
            DateTime? pickingDateFrom = null,
            DateTime? pickingDateTo = null,
            DateTime? saleOrderIssueDateFrom = null,
            DateTime? saleOrderIssueDateTo = null,
            DateTime? saleOrderBillingDateFrom = null,
            DateTime? saleOrderBillingDateTo = null,
            DateTime? saleOrderDeliveryDateFrom = null,
            DateTime? saleOrderDeliveryDateTo = null,
            string carrierName = null,
            string siteName = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            parameters.Add("SearchTerm", searchTerm);
            parameters.Add("CarrierName", carrierName);
            parameters.Add("SiteName", siteName);

            // An unset nullable filter is left out of the parameters entirely, unlike the string
            // filters above, which go as explicit nulls.
            if (pickingOrderIdFilter.HasValue)
                parameters.Add("PickingOrderId", pickingOrderIdFilter);

            if (pickingOrderStatusFilter.HasValue)
                parameters.Add("PickingOrderStatusId", pickingOrderStatusFilter);

            if (pickingDateFrom.HasValue)
                parameters.Add("PickingDateFrom", pickingDateFrom);

            if (pickingDateTo.HasValue)
                parameters.Add("PickingDateTo", pickingDateTo);

            if (saleOrderIssueDateFrom.HasValue)
                parameters.Add("SaleOrderIssueDateFrom", saleOrderIssueDateFrom);

            if (saleOrderIssueDateTo.HasValue)
                parameters.Add("SaleOrderIssueDateTo", saleOrderIssueDateTo);

            if (saleOrderBillingDateFrom.HasValue)
                parameters.Add("SaleOrderBillingDateFrom", saleOrderBillingDateFrom);

            if (saleOrderBillingDateTo.HasValue)
                parameters.Add("SaleOrderBillingDateTo", saleOrderBillingDateTo);

            if (saleOrderDeliveryDateFrom.HasValue)
                parameters.Add("SaleOrderDeliveryDateFrom", saleOrderDeliveryDateFrom);

            if (saleOrderDeliveryDateTo.HasValue)
                parameters.Add("SaleOrderDeliveryDateTo", saleOrderDeliveryDateTo);

            // Result sets come in order: the paged picking orders with TotalItems, the sale-order
            // links, the items, and the pending item data.
            var results = Database.QueryPagedList<PickingOrder, PickingOrderSaleOrder, PickingOrderItem, PickingOrderPendingItemData>("PickingOrderPagedList", page, pageSize, parameters, logger);
            var pickingOrderPagedList = results.Result1;
            var pickingOrderSaleOrderList = results.Result2;
            var pickingOrderItemList = results.Result3;
            var pickingOrderPendingList = results.Result4;

            // Each child list is filtered again for every order. An order with no matching rows
            // gets an empty list, not null, because Where followed by ToList never yields null.
            foreach (var pickingOrder in pickingOrderPagedList.Items)
            {
                pickingOrder.PickingOrderSaleOrderList = pickingOrderSaleOrderList.Where(aa => aa.PickingOrderId == pickingOrder.PickingOrderId).ToList();
                pickingOrder.PickingOrderItemList = pickingOrderItemList.Where(aa => aa.PickingOrderId == pickingOrder.PickingOrderId).ToList();
            }

            // The page and pageSize passed in are used for the returned page, with only TotalItems
            // and Items taken from the query result.
            return new Tuple<PagedList<PickingOrder>, List<PickingOrderPendingItemData>>(new PagedList<PickingOrder>(page, pageSize, pickingOrderPagedList.TotalItems, pickingOrderPagedList.Items), pickingOrderPendingList);
        }

        /// <summary>
        /// Loads the pending sale orders and gives each the items that share its SaleOrderId.
        /// </summary>
        public List<PickingOrderSaleOrder> GetPendingSaleOrderList()
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);

            var results = Database.QueryMultiple<PickingOrderSaleOrder, PickingOrderItem>("PickingOrderSaleOrderPendingGetList", parameters, logger);
            var pickingOrderSaleOrderList = results.Result1;
            var pickingOrderItemList = results.Result2;

            pickingOrderSaleOrderList.ForEach(pickingOrderSaleOrder =>
            {
                // Items are matched on SaleOrderId here, not on PickingOrderId as in GetPagedList.
                pickingOrderSaleOrder.PickingOrderItemList = pickingOrderItemList.Where(aa => aa.SaleOrderId == pickingOrderSaleOrder.SaleOrderId).ToList();
            });

            return pickingOrderSaleOrderList;
        }

        /// <summary>
        /// Builds the pending-picking view from four result sets. saleOrderId is sent only when
        /// set, while the other filters, including both dates, are always sent and may be null.
        /// </summary>
        public PickingOrderPendingList GetPendingList(
            string searchTerm = null,
            int? saleOrderId = null,
            string clientName = null,
            string productName = null,
            string siteName = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);

            if (saleOrderId.HasValue)
                parameters.Add("SaleOrderId", saleOrderId.Value);

            parameters.Add("ClientName", clientName);
            parameters.Add("ProductName", productName);
            parameters.Add("SiteName", siteName);
            parameters.Add("DateFrom", issueDateFrom);
            parameters.Add("DateTo", issueDateTo);

            // Result sets in order: id list, item data with descriptions, sale-order headers, and
            // sale-order item rows.
            var results = Database.QueryMultiple<PickingOrderPendingIdList, PickingOrderPendingItemData, PickingOrderPendingSaleOrderData, PickingOrderPendingSaleOrderItemData>("PickingOrderPendingGetIdList", parameters, logger);

            var pickingOrderPendingList = new PickingOrderPendingList
            {
                PickingOrderPendingIdList = results.Result1,
                PickingOrderPendingItemData = results.Result2,
                PickingOrderPendingSaleOrderData = results.Result3
            };

            // The fourth set is not stored on the result as it is; its rows are copied into a
            // fresh list on each sale order below.
            var pickingOrderPendingSaleOrderItemList = results.Result4;
            
            foreach (var saleOrder in pickingOrderPendingList.PickingOrderPendingSaleOrderData)
            {
                // Replaces any list the row came with, so a sale order with no matching items ends
                // up with an empty list.
                saleOrder.SaleOrderItemList = new List<PickingOrderPendingSaleOrderItemData>();

                // Add the list of items from each sale order
                foreach (var saleOrderItem in pickingOrderPendingSaleOrderItemList.Where(aa => aa.SaleOrderId == saleOrder.SaleOrderId))
                {
                    saleOrder.SaleOrderItemList.Add(new PickingOrderPendingSaleOrderItemData
                    {
                        SaleOrderId = saleOrderItem.SaleOrderId,
                        Item = saleOrderItem.Item,
                        ItemDescription = pickingOrderPendingList.PickingOrderPendingItemData.FirstOrDefault(aa => aa.Item == saleOrderItem.Item).ItemDescription,
                        ItemAmount = saleOrderItem.ItemAmount
                    });
                }
            }

            return pickingOrderPendingList;
        }

        /// <summary>
        /// Inserts each picking order with its own procedure call and writes the returned id back
        /// onto the caller's object, so the list passed in is changed in place.
        /// </summary>
        public void PickingOrderListInsert(List<PickingOrder> pickingOrderList)
        {
            foreach (var pickingOrder in pickingOrderList)
            {
                var orderParam = CreatePickingOrderSaleOrderListParameter(pickingOrder.PickingOrderSaleOrderList);
                    
                // Flattens the items of all sale orders in this picking order into one list before
                // they are grouped.
                var itemAux = pickingOrder.PickingOrderSaleOrderList.SelectMany(aa => aa.PickingOrderItemList).ToList();
                // Calculating the sum of all equal items in the picking order
                var itemList = itemAux.GroupBy(item => new { item.ItemId, item.ItemGridId, item.ItemData })
                    .Select(orderItem => new PickingOrderItem {
                        ItemId = orderItem.Key.ItemId,
                        ItemGridId = orderItem.Key.ItemGridId,
                        ItemData = orderItem.Key.ItemData,
                        ItemAmountRequested = orderItem.Sum(aa => aa.ItemAmountRequested)
                    }).ToList();

                // Only the grouped items are sent; the per-sale-order item rows go to the
                // procedure through the sale-order table alone.
                var itemParam = CreatePickingOrderItemListParameter(itemList);

                var parameters = new DynamicParameters();

                parameters.Add("InstallId", installAttributes.ClientId);
                parameters.Add("PickingOrderSaleOrderList", Database.GetTableValueParameter(orderParam, "dbo.PickingOrderSaleOrderTableType"));
                parameters.Add("PickingOrderItemList", Database.GetTableValueParameter(itemParam, "dbo.PickingOrderItemTableType"));

                // The scalar returned by PickingOrderInsert is taken as the new PickingOrderId.
                pickingOrder.PickingOrderId = Database.ExecuteScalar("PickingOrderInsert", parameters, logger);
            }
        }

        /// <summary>
        /// Rows are added by position, so the column order here has to match
        /// dbo.PickingOrderSaleOrderTableType. A null or empty list still yields the three columns
        /// with no rows.
        /// </summary>
        DataTable CreatePickingOrderSaleOrderListParameter(List<PickingOrderSaleOrder> pickingOrderSaleOrderList)
        {
            var table = new DataTable();
            table.Columns.Add("PickingOrderSaleOrderId", typeof(int));
            table.Columns.Add("PickingOrderId", typeof(int));
            table.Columns.Add("SaleOrderId", typeof(int));

            if (pickingOrderSaleOrderList != null && pickingOrderSaleOrderList.Count > 0)
            {
                foreach (var pickingOrderSaleOrder in pickingOrderSaleOrderList)
                {
                    table.Rows.Add(
                        pickingOrderSaleOrder.PickingOrderSaleOrderId,
                        pickingOrderSaleOrder.PickingOrderId,
                        pickingOrderSaleOrder.SaleOrderId);
                }
            }

            return table;
        }

        /// <summary>
        /// Shared by PickingOrderListInsert and UpdateItemAmountPicked. The nine columns are filled
        /// by position and must match dbo.PickingOrderItemTableType in order and type. A null or
        /// empty list gives a table with no rows.
        /// </summary>
        DataTable CreatePickingOrderItemListParameter(List<PickingOrderItem> pickingOrderItemList)
        {
            var table = new DataTable();
            table.Columns.Add("PickingOrderItemId", typeof(int));
            table.Columns.Add("PickingOrderId", typeof(int));
            table.Columns.Add("ItemId", typeof(int));
            table.Columns.Add("ItemGridId", typeof(int));
            table.Columns.Add("ItemData", typeof(string));
            table.Columns.Add("ItemAmountRequested", typeof(decimal));
            table.Columns.Add("PickedDate", typeof(DateTime));
            table.Columns.Add("ItemAmountPicked", typeof(decimal));
            table.Columns.Add("UserId", typeof(int));

            if (pickingOrderItemList != null && pickingOrderItemList.Count > 0)
            {
                foreach (var pickingOrderItem in pickingOrderItemList)
                {
                    table.Rows.Add(
                        pickingOrderItem.PickingOrderItemId,
                        pickingOrderItem.PickingOrderId,
                        pickingOrderItem.ItemId,
                        pickingOrderItem.ItemGridId,
                        pickingOrderItem.ItemData,
                        pickingOrderItem.ItemAmountRequested,
                        pickingOrderItem.PickedDate,
                        pickingOrderItem.ItemAmountPicked,
                        pickingOrderItem.UserId);
                }
            }

            return table;
        }

        /// <summary>
        /// Returns null when the first result set has no row; otherwise the order with its own item
        /// list and its sale orders. The second and fourth sets are both item rows: the second
        /// holds items at picking-order level, the fourth holds items split out by sale order.
        /// </summary>
        public PickingOrder GetPickingOrder(int pickingOrderId)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("PickingOrderId", pickingOrderId);

            var results = Database.QueryMultiple<PickingOrder, PickingOrderItem, PickingOrderSaleOrder, PickingOrderItem>("PickingOrderGet", parameters, logger);
            var pickingOrder = results.Result1.FirstOrDefault();

            if (pickingOrder == null)
                return null;

            // Assigned as returned, without filtering, since the procedure is queried for this one
            // PickingOrderId.
            pickingOrder.PickingOrderItemList = results.Result2;
            pickingOrder.PickingOrderSaleOrderList = results.Result3;
            var pickingOrderSaleOrderItemList = results.Result4;

            pickingOrder.PickingOrderSaleOrderList.ForEach(pickingOrderSaleOrder =>
            {
                // Each sale order gets the fourth-set rows with its SaleOrderId. One with no rows
                // gets an empty list.
                pickingOrderSaleOrder.PickingOrderItemList = pickingOrderSaleOrderItemList.Where(aa => aa.SaleOrderId == pickingOrderSaleOrder.SaleOrderId).ToList();
            });

            return pickingOrder;
        }

        /// <summary>
        /// Sends every item in one table-valued parameter and one call. Any scalar the procedure
        /// returns is discarded.
        /// </summary>
        public void UpdateItemAmountPicked(List<PickingOrderItem> pickingOrderItemList)
        {
            var orderParam = CreatePickingOrderItemListParameter(pickingOrderItemList);

            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("PickingOrderItemList", Database.GetTableValueParameter(orderParam, "dbo.PickingOrderItemTableType"));

            Database.ExecuteScalar("PickingOrderItemAmountPickedUpdate", parameters, logger);
        }

        /// <summary>
        /// Sends the new status with a timestamp that depends on it. For example, SeparadoParcial
        /// sends StatusId and PickingDate, while Impresso sends only PrintingDate and no StatusId.
        /// Any status not listed in the switch sends StatusId alone. These timestamps come from
        /// DateTime.Now, not from installAttributes.GetNow.
        /// </summary>
        public void UpdatePickingOrderStatus(
            int pickingOrderId,
            PickingOrderStatusEnum pickingOrderStatusId,
            string invoiceHtml = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("PickingOrderId", pickingOrderId);

            // Impresso is the one status whose id is not passed; only its printing date is.
            if (pickingOrderStatusId != PickingOrderStatusEnum.Impresso)
                parameters.Add("StatusId", pickingOrderStatusId);

            switch (pickingOrderStatusId)
            {
                case PickingOrderStatusEnum.EmSeparacao:
                case PickingOrderStatusEnum.SeparadoParcial:
                    parameters.Add("PickingDate", DateTime.Now);
                    break;

                case PickingOrderStatusEnum.Checkpoint:
                    parameters.Add("CheckpointDate", DateTime.Now);
                    break;

                case PickingOrderStatusEnum.Impresso:
                    parameters.Add("PrintingDate", DateTime.Now);
                    break;

                case PickingOrderStatusEnum.Finalizado:
                    parameters.Add("CompletedDate", DateTime.Now);
                    break;
            }

            // A null or empty invoiceHtml is not sent at all, so the call cannot pass an empty
            // value for it.
            if (!string.IsNullOrEmpty(invoiceHtml))
                parameters.Add("InvoiceHtml", invoiceHtml);

            Database.ExecuteScalar("PickingOrderStatusUpdate", parameters, logger);
        }

        /// <summary>
        /// Returns null when no picking order id is found for the sale order; otherwise the full
        /// order as loaded by GetPickingOrder.
        /// </summary>
        public PickingOrder GetPickingOrderBySaleOrderId(int saleOrderId)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("SaleOrderId", saleOrderId);

            var pickingOrderId = Database.QueryFirstOrDefault<int?>("PickingOrderGetBySaleOrderId", parameters, logger);

            if (pickingOrderId != null)
            {
                return GetPickingOrder(pickingOrderId.Value);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Passes back whatever integer the procedure returns as its scalar.
        /// </summary>
        public int RemoveSaleOrder(PickingOrderSaleOrder pickingOrderSaleOrder)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("PickingOrderID", pickingOrderSaleOrder.PickingOrderId);
            parameters.Add("SaleOrderID", pickingOrderSaleOrder.SaleOrderId);
            
            return Database.ExecuteScalar("PickingOrderRemoveSaleOrder", parameters, logger);
        }

        /// <summary>
        /// Returns the first link row for the sale order, or the default when there is none.
        /// </summary>
        public PickingOrderSaleOrder GetPickingOrderSaleOrderBySaleOrderId(int saleOrderId)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("SaleOrderId", saleOrderId);

            return Database.QueryFirstOrDefault<PickingOrderSaleOrder>("PickingOrderSaleOrderGetBySaleOrderId", parameters, logger);
        }

        /// <summary>
        /// Records processing results for one sale order within a picking order. ProcessingDate and
        /// IsAvailable are always sent, and IsAvailable defaults to false when omitted. The
        /// invoice, label and message texts are sent only when non-empty.
        /// </summary>
        public void UpdatePickingOrderSaleOrderProcessInfo(
            int pickingOrderSaleOrderId,
            string invoiceHtml = null,
            string deliveryAddressLabelHtml = null,
            bool isAvailable = false,
            string invoiceIssueMessage = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("PickingOrderSaleOrderId", pickingOrderSaleOrderId);
            // Uses the install's clock from GetNow, not DateTime.Now as in
            // UpdatePickingOrderStatus.
            parameters.Add("ProcessingDate", installAttributes.GetNow());
            parameters.Add("IsAvailable", isAvailable);

            if (!string.IsNullOrEmpty(invoiceHtml))
                parameters.Add("InvoiceHtml", invoiceHtml);

            if (!string.IsNullOrEmpty(deliveryAddressLabelHtml))
                parameters.Add("DeliveryAddressLabelHtml", deliveryAddressLabelHtml);

            if (!string.IsNullOrEmpty(invoiceIssueMessage))
                parameters.Add("InvoiceIssueMessage", invoiceIssueMessage);

            Database.Execute("PickingOrderSaleOrderUpdateProcessInfo", parameters, logger);
        }

        /// <summary>
        /// Asks the procedure to move the order to Checkpoint, sending the status id and the
        /// install's current time, and returns the boolean it yields.
        /// </summary>
        public bool PickingOrderCheckPoint(int pickingOrderId)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("PickingOrderId", pickingOrderId);
            parameters.Add("CheckPointStatusId", PickingOrderStatusEnum.Checkpoint);
            parameters.Add("CheckpointDate", installAttributes.GetNow());

            return Database.QuerySingleOrDefault<bool>("PickingOrderCheckPoint", parameters, logger);
        }

        /// <summary>
        /// Returns the list of integers the procedure yields for this picking order.
        /// </summary>
        public List<int> InvoiceGetInquireCandidates(int pickingOrderId)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("PickingOrderId", pickingOrderId);

            return Database.Query<int>("InvoiceGetInquireCandidates", parameters, logger);
        }

        /// <summary>
        /// Returns the sale-order rows the procedure yields for this picking order. The install id
        /// is added here as InstallID, with different casing from the other methods.
        /// </summary>
        public List<PickingOrderSaleOrder> PickingOrderRemoveWithoutInvoice(int pickingOrderId)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PickingOrderId", pickingOrderId);

            return Database.Query<PickingOrderSaleOrder>("PickingOrderRemoveWithoutInvoice", parameters, logger);
        }
    }
}
