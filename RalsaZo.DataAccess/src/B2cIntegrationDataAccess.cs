/*
 * Reads and writes the records that pair local items, clients and sales orders with their
 * e-commerce counterparts, by calling named stored procedures through the static Database helper
 * with Dapper DynamicParameters. Every call is scoped by two values held from construction, the
 * B2C configuration id and the install's ClientId, so one instance serves one configuration of one
 * install. Item reads that find a record flagged HasGrid make a second query to attach its grid
 * rows. Bulk item sync flattens items and their grids into two DataTables sent as table-valued
 * parameters in a single call. Every insert method, and B2cItemSave, writes the value returned by
 * the procedure back onto the object passed in.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess
{
    public class B2cIntegrationDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which is sent as InstallID on every call in this class.
        /// </summary>
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;
        /// <summary>
        /// Supplies B2cConfigurationID, the other key sent on every call. Both fields are fixed
        /// after construction, so working with another configuration needs a new instance.
        /// </summary>
        readonly B2cConfiguration b2cConfiguration;

        /// <summary>
        /// Stores the three references as given, with no null checks. A null configuration or null
        /// install attributes would only show up as a NullReferenceException on the first data call
        /// that reads it.
        /// </summary>
        public B2cIntegrationDataAccess(InstallAttributes installAttributes, ILogger logger, B2cConfiguration b2cConfiguration)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.b2cConfiguration = b2cConfiguration;
        }

        /// <summary>
        /// Fetches every item link for this configuration and install. Unlike B2cItemGet, it does
        /// not attach grid rows; B2cItemGridList fetches grids separately.
        /// </summary>
        public List<B2cItem> B2cItemList()
        {
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);            

            return Database.Query<B2cItem>("b2cItemGetList", parms, logger);
        }

        /// <summary>
        /// Fetches gift lines for one order. The origin argument is sent as OrderNumber together
        /// with the order date, so callers pass the order's number here.
        /// </summary>
        public List<B2cItemGift> B2cItemGiftList(string origin, DateTime orderDate)
        {
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("OrderNumber", origin);
            parms.Add("OrderDate", orderDate);

            return Database.Query<B2cItemGift>("b2cItemGiftGetList", parms, logger);
        }

        public B2cItem B2cItemGet(string b2cItemRefId)
        {
            var parms = new DynamicParameters();
            parms.Add("B2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("B2cItemRefId", b2cItemRefId);

            // The null check below covers the case where no row matches, and the method then
            // returns null to the caller.
            var b2cItem = Database.QueryFirstOrDefault<B2cItem>("b2cItemGet", parms, logger, commandType: CommandType.StoredProcedure);

            // Grids are loaded only for an item that was found and is flagged HasGrid. For
            // example, an item with B2cItemID 7 and HasGrid true triggers a second query with
            // B2cItemId 7, and its result replaces B2cItemGridList.
            if (b2cItem != null)
                if (b2cItem.HasGrid)
                    b2cItem.B2cItemGridList = B2cItemGridGetByB2cItemId(b2cItem.B2cItemID);

            return b2cItem;
        }

        /// <summary>
        /// Returns the grid rows of one item link, keyed by the internal B2cItemID rather than the
        /// external ref id. B2cItemGet and B2cItemGetByItemId both use it to fill B2cItemGridList.
        /// </summary>
        public List<B2cItemGrid> B2cItemGridGetByB2cItemId(int b2cItemId)
        {
            var parms = new DynamicParameters();
            parms.Add("B2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("B2cItemId", b2cItemId);

            return Database.Query<B2cItemGrid>("B2cItemGridGetByB2cItemId", parms, logger);
        }

        /// <summary>
        /// Returns a list, so a single local ItemID may yield several item links, each with its
        /// grids attached when flagged.
        /// </summary>
        public List<B2cItem> B2cItemGetByItemId(int itemId)
        {
            var parms = new DynamicParameters();
            parms.Add("B2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("ItemID", itemId);

            var b2cItemList = Database.Query<B2cItem>("B2cItemGetByItemId", parms, logger);
            
            // The null and empty guard skips the loop entirely. Each HasGrid link costs one more
            // query, so three links of which two have grids make three database calls in total.
            if (b2cItemList != null && b2cItemList.Count > 0)
                foreach (var b2cItem in b2cItemList.Where(aa => aa.HasGrid))
                    b2cItem.B2cItemGridList = B2cItemGridGetByB2cItemId(b2cItem.B2cItemID);

            return b2cItemList;
        }

        /// <summary>
        /// Fetches all grid links for the configuration in one call, not attached to any item
        /// object.
        /// </summary>
        public List<B2cItemGrid> B2cItemGridList()
        {
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);

            return Database.Query<B2cItemGrid>("b2cItemGridGetList", parms, logger);
        }

        /// <summary>
        /// Looks up a single grid link by the local ItemGridID. As with B2cItemGet, the caller must
        /// allow for no match.
        /// </summary>
        public B2cItemGrid B2cItemGridGetByItemGridId(int itemGridId)
        {
            var parms = new DynamicParameters();
            parms.Add("B2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("ItemGridID", itemGridId);

            return Database.QueryFirstOrDefault<B2cItemGrid>("B2cItemGridGetByItemGridId", parms, logger, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Sends a whole batch in one procedure call: the items and all of their grids go as two
        /// table-valued parameters. The DataTable columns must match dbo.b2cItemTableType and
        /// dbo.b2cItemGridTableType. An empty list still sends both tables, each with no rows.
        /// </summary>
        public void B2cItemInsertUpdateList(List<B2cItem> b2cItemList)
        {           
            var b2cItemParameter = CreateB2cItemListParameter(b2cItemList);
            var b2cItemGridParameter = CreateB2cItemGridListParameter(b2cItemList);

            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("B2cItemList", Database.GetTableValueParameter(b2cItemParameter, "dbo.b2cItemTableType"));
            parms.Add("B2cItemGridList", Database.GetTableValueParameter(b2cItemGridParameter, "dbo.b2cItemGridTableType"));

            Database.ExecuteScalar("b2cItemUpdateLocalInfo", parms, logger);
        }        

        /// <summary>
        /// Sends only the link id and ItemID. The value returned by the procedure replaces
        /// B2cItemID, so after the call the object carries whatever id the procedure returns.
        /// </summary>
        public void B2cItemSave(B2cItem b2cItem)
        {
            var parms = new DynamicParameters();
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("b2cItemID", b2cItem.B2cItemID);
            parms.Add("ItemID", b2cItem.ItemID);

            b2cItem.B2cItemID = Database.ExecuteScalar("b2cItemSave", parms, logger);
        }

        /// <summary>
        /// Unlike B2cItemSave, this discards the procedure's result, so B2cItemGridID on the object
        /// is left unchanged by this call.
        /// </summary>
        public void B2cItemGridSave(B2cItemGrid b2cItemGrid)
        {
            var parms = new DynamicParameters();
            parms.Add("B2cItemGridID", b2cItemGrid.B2cItemGridID);
            parms.Add("B2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("B2cItemID", b2cItemGrid.B2cItemID);
            parms.Add("ItemGridID", b2cItemGrid.ItemGridID);

            Database.ExecuteScalar("b2cItemGridSave", parms, logger);
        }

        /// <summary>
        /// Rows.Add fills columns by position, so the argument order below must follow the
        /// Columns.Add order. Adding or moving a column means changing both lists and the table
        /// type together.
        /// </summary>
        private DataTable CreateB2cItemListParameter(List<B2cItem> b2cItemList)
        {

            var dt = new DataTable();

            dt.Columns.Add("B2cItemID", typeof(int));
            dt.Columns.Add("B2cItemRefId", typeof(string));
            dt.Columns.Add("ItemB2cBarCode", typeof(string));
            dt.Columns.Add("ItemB2cName", typeof(string));
            dt.Columns.Add("ItemB2cCurrentStock", typeof(decimal));
            dt.Columns.Add("ItemB2cValue", typeof(decimal));
            dt.Columns.Add("CategoryB2cRefId", typeof(int));
            dt.Columns.Add("SubCategoryB2cRefId", typeof(int));
            dt.Columns.Add("ItemID", typeof(int));
            dt.Columns.Add("HasGrid", typeof(bool));
            dt.Columns.Add("IsEnabled", typeof(bool));

            foreach (var item in b2cItemList)
            {
                dt.Rows.Add(
                    item.B2cItemID,
                    item.B2cItemRefId,
                    item.ItemB2cBarCode,
                    item.ItemB2cName,
                    item.ItemB2cCurrentStock,
                    item.ItemB2cValue,
                    item.CategoryB2cRefId,
                    item.SubCategoryB2cRefId,
                    item.ItemID,
                    item.HasGrid,
                    item.IsEnabled
                );
            }

            return dt;
        }

        /// <summary>
        /// Flattens the grid lists of all items into one table, and items whose list is null or
        /// empty add no rows. For example, two items with 3 and 0 grids give a table of 3 rows.
        /// Each row carries its own B2cItemID column, which ties it to its item inside the
        /// parameter.
        /// </summary>
        private DataTable CreateB2cItemGridListParameter(List<B2cItem> b2cItemList)
        {
            var b2cItemGridList = new List<B2cItemGrid>();

            foreach (var itemB2c in b2cItemList)
            {
                if (itemB2c.B2cItemGridList != null && itemB2c.B2cItemGridList.Count > 0)
                    b2cItemGridList.AddRange(itemB2c.B2cItemGridList);
            }


            var dt = new DataTable();

            dt.Columns.Add("B2cItemGridID", typeof(int));
            dt.Columns.Add("B2cItemID", typeof(int));
            dt.Columns.Add("B2cItemGridRefId", typeof(string));
            dt.Columns.Add("ItemGridB2cName", typeof(string));
            dt.Columns.Add("ItemGridB2cCurrentStock", typeof(decimal));
            dt.Columns.Add("ItemGridID", typeof(int));

            foreach (var item in b2cItemGridList)
            {
                // The same positional rule applies here: the six values must follow the column
                // order above.
                dt.Rows.Add(
                    item.B2cItemGridID,
                    item.B2cItemID,
                    item.B2cItemGridRefId,
                    item.ItemGridB2cName,
                    item.ItemGridB2cCurrentStock,
                    item.ItemGridID
                );
            }

            return dt;
        }

        /// <summary>
        /// Pushes only the current stock of one item link, found by B2cItemID; no other field of
        /// the object is sent. Being internal, it can only be called from within this assembly.
        /// </summary>
        internal void B2cItemStockSave(B2cItem b2cItem)
        {
            var parms = new DynamicParameters();
            parms.Add("B2cItemID", b2cItem.B2cItemID);
            parms.Add("B2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("ItemB2cCurrentStock", b2cItem.ItemB2cCurrentStock);

            Database.ExecuteScalar("B2cItemStockSave", parms, logger);
        }
        
        /// <summary>
        /// Grid-level counterpart of B2cItemStockSave, sending only ItemGridB2cCurrentStock for the
        /// given B2cItemGridID.
        /// </summary>
        internal void B2cItemGridStockSave(B2cItemGrid b2cItemGrid)
        {
            var parms = new DynamicParameters();
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("B2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("B2cItemGridID", b2cItemGrid.B2cItemGridID);
            parms.Add("ItemGridB2cCurrentStock", b2cItemGrid.ItemGridB2cCurrentStock);

            Database.ExecuteScalar("B2cItemGridStockSave", parms, logger);
        }

        //Cliente ECommerce
        public B2cClient B2cClientGet(int clientEcommerceID)
        {
            // Looks up a client link by the e-commerce side's client id.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("clientEcommerceID", clientEcommerceID);

            var b2cClient = Database.QueryFirstOrDefault<B2cClient>("b2cClientGet", parms, logger, commandType: CommandType.StoredProcedure);

            return b2cClient;
        }

        public B2cClient B2cClientGetByClientId(int clientId)
        {
            // The same lookup from the app side: the local clientId is sent under the name
            // clientAppID.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("clientAppID", clientId);

            var b2cClient = Database.QueryFirstOrDefault<B2cClient>("B2cClientGetByClientId", parms, logger, commandType: CommandType.StoredProcedure);

            return b2cClient;
        }

        public void B2cClientInsert(B2cClient client)
        {
            // Records a pairing of e-commerce and app client ids. The returned value becomes
            // B2cClientID on the passed object.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("clientEcommerceID", client.ClientEcommerceID);
            parms.Add("clientAppID", client.ClientAppID);

            client.B2cClientID = Database.ExecuteScalar("b2cClientInsert", parms, logger);
        }

        //Pedido ECommerce
        public B2cSaleOrder B2cSaleOrderGetByB2cID(int orderEcommerceID)
        {
            // Looks up an order link by the e-commerce order id.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("orderEcommerceID", orderEcommerceID);

            return Database.QueryFirstOrDefault<B2cSaleOrder>("B2cSaleOrderGetByB2cID", parms, logger, commandType: CommandType.StoredProcedure);
        }

        //Pedido ECommerce
        public B2cSaleOrder B2cSaleOrderGetByOrderNumber(string orderNumber)
        {
            // Looks up an order link by its order number, the same key that B2cItemGiftList sends
            // as OrderNumber.
            var parms = new DynamicParameters();
            parms.Add("B2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("OrderNumber", orderNumber);

            return Database.QueryFirstOrDefault<B2cSaleOrder>("B2cSaleOrderGetByOrderNumber", parms, logger, commandType: CommandType.StoredProcedure);
        }

        //Pedido APP
        public B2cSaleOrder B2cSaleOrderGetByAppId(int orderAppID)
        {
            // Looks up an order link by the app-side order id.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("orderAppID", orderAppID);

            return Database.QueryFirstOrDefault<B2cSaleOrder>("B2cSaleOrderGetByAppID", parms, logger, commandType: CommandType.StoredProcedure);
        }

        public List<B2cSaleOrder> B2cSaleOrderList(bool isError = false)
        {
            // isError defaults to false, so a bare call sends IsError false; pass true to send
            // IsError true instead.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("IsError", isError);

            return Database.Query<B2cSaleOrder>("B2cSaleOrderGetList", parms, logger);
        }
        
        public PagedList<B2cSaleOrder> B2cSaleOrderPagedList(int page, int pageSize)
        {
            // page and pageSize go both into the procedure's parameters and to QueryPagedList
            // itself, so both sides work from the same values.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("Page", page);
            parms.Add("PageSize", pageSize);

            return Database.QueryPagedList<B2cSaleOrder>("B2cSaleOrderPagedList", page, pageSize, parms, logger, 180);
        }

        public void B2cSaleOrderInsert(B2cSaleOrder saleOrder)
        {
            // Error and Message on the order are sent as IsError and ErrorMessage, alongside the
            // raw JSON request and response. The returned value becomes B2cSaleOrderID.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("orderEcommerceID", saleOrder.OrderEcommerceID);
            parms.Add("orderAppID", saleOrder.OrderAppID);
            parms.Add("OrderNumber", saleOrder.OrderNumber);
            parms.Add("JsonRequest", saleOrder.JsonRequest);
            parms.Add("JsonResponse", saleOrder.JsonResponse);
            parms.Add("CarrierPersonId", saleOrder.CarrierPersonId);
            parms.Add("IsError", saleOrder.Error);
            parms.Add("ErrorMessage", saleOrder.Message);

            saleOrder.B2cSaleOrderID = Database.ExecuteScalar("b2cSaleOrderInsert", parms, logger);
        }

        public void B2cSaleOrderUpdate(B2cSaleOrder saleOrder)
        {
            // Sends the same fields as the insert, plus b2cSaleOrderID to identify the row. The
            // procedure's return value is then written back into B2cSaleOrderID.
            var parms = new DynamicParameters();
            parms.Add("b2cSaleOrderID", saleOrder.B2cSaleOrderID);
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("orderEcommerceID", saleOrder.OrderEcommerceID);
            parms.Add("orderAppID", saleOrder.OrderAppID);
            parms.Add("OrderNumber", saleOrder.OrderNumber);
            parms.Add("JsonRequest", saleOrder.JsonRequest);
            parms.Add("JsonResponse", saleOrder.JsonResponse);
            parms.Add("CarrierPersonId", saleOrder.CarrierPersonId);
            parms.Add("IsError", saleOrder.Error);
            parms.Add("ErrorMessage", saleOrder.Message);

            saleOrder.B2cSaleOrderID = Database.ExecuteScalar("b2cSaleOrderUpdate", parms, logger);
        }

        public void B2cSaleOrderItemInsert(B2cSaleOrderItem saleOrderItem)
        {
            // Links one order line to an item by its external B2cItemRefId and to the local
            // SaleOrderItemId. Its B2cSaleOrderID ties it to a saved order, such as the id that
            // B2cSaleOrderInsert writes back.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("b2cSaleOrderID", saleOrderItem.B2cSaleOrderID);
            parms.Add("B2cItemRefId", saleOrderItem.B2cItemRefId);
            parms.Add("SaleOrderItemId", saleOrderItem.SaleOrderItemId);

            saleOrderItem.B2cSaleOrderItemID = Database.ExecuteScalar("b2cSaleOrderItemInsert", parms, logger);
        }

        public void B2cSaleOrderAddressInsert(B2cSaleOrderAddress saleOrderAddress)
        {
            // Pairs the order's e-commerce and app address ids under the order's B2cSaleOrderID.
            // The returned value becomes B2cSaleOrderAddressID.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("b2cSaleOrderID", saleOrderAddress.B2cSaleOrderID);
            parms.Add("b2cEccomerceSaleOrderAddressID", saleOrderAddress.B2cEcommerceSaleOrderAddressID);
            parms.Add("b2cAppSaleOrderAddressID", saleOrderAddress.B2cAppSaleOrderAddressID);

            saleOrderAddress.B2cSaleOrderAddressID = Database.ExecuteScalar("b2cSaleOrderAddressInsert", parms, logger);
        }

        public void B2cSaleOrderPaymentInsert(B2cSaleOrderPayment saleOrderPayment)
        {
            // Pairs the order's e-commerce and app payment ids under the order's B2cSaleOrderID.
            // The returned value becomes B2cSaleOrderPaymentID.
            var parms = new DynamicParameters();
            parms.Add("b2cConfigurationID", b2cConfiguration.B2cConfigurationID);
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("b2cSaleOrderID", saleOrderPayment.B2cSaleOrderID);
            parms.Add("b2cEccomerceSaleOrderPaymentID", saleOrderPayment.B2cEcommerceSaleOrderPaymentID);
            parms.Add("b2cAppSaleOrderPaymentID", saleOrderPayment.B2cAppSaleOrderPaymentID);

            saleOrderPayment.B2cSaleOrderPaymentID = Database.ExecuteScalar("b2cSaleOrderPaymentInsert", parms, logger);
        }
    }
}
