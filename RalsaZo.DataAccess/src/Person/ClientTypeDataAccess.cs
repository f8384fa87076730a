/*
 * Reads and writes client types and their per-item price lists through named database commands,
 * and each call sends the install id from installAttributes. Insert, Update, Delete, Get, List and
 * GetPagedList handle the name only. The PriceList methods also send the general discounts and a
 * table of per-item discounts built by CreateItemDiscountListParameter. PriceListGet reads three
 * result sets and joins them into one ClientType. Both insert methods write the scalar the command
 * returns into ClientTypeID on the caller's own object, so the caller reads the id from that
 * object afterwards.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Person
{
    public class ClientTypeDataAccess
    {
        /// <summary>
        /// Its ClientId is sent as the install id with every command, so results depend on which
        /// install this instance was built for.
        /// </summary>
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        /// <summary>
        /// Passed to every Database helper call; this class writes no log entries itself.
        /// </summary>
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public ClientTypeDataAccess(RalsaZo.Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void PriceListInsert(ClientType clientType)
        {
            // The table is built before the other parameters. A null or empty list still gives a
            // table with the five columns and no rows, so the command always receives this
            // parameter.
            var itemDiscountDT = CreateItemDiscountListParameter(clientType.ClientTypeItemDiscountList);

            var parameter = new DynamicParameters();
            parameter.Add("InstallID", installAttributes.ClientId);
            parameter.Add("Name", clientType.Name);
            parameter.Add("Discount", clientType.Discount);
            parameter.Add("WholesaleDiscount", clientType.WholesaleDiscount);
            // The DataTable is tagged with the type name dbo.ClientTypeItemDiscountTableType, so
            // the column order set in CreateItemDiscountListParameter has to match that table
            // type.
            parameter.Add("ClientTypeItemDiscountList", RalsaZo.Utils.Database.GetTableValueParameter(itemDiscountDT, "dbo.ClientTypeItemDiscountTableType"));

            // The scalar result overwrites clientType.ClientTypeID. The discount rows were already
            // built with whatever ClientTypeID each entry held before this call.
            clientType.ClientTypeID = RalsaZo.Utils.Database.ExecuteScalar("ClientTypePriceListInsert", parameter, logger);
        }

        public void PriceListUpdate(ClientType clientType)
        {
            // Built the same way as in PriceListInsert, so each entry's existing
            // ClientTypeItemDiscountID is sent along with its discounts.
            var itemDiscountDT = CreateItemDiscountListParameter(clientType.ClientTypeItemDiscountList);

            var parameter = new DynamicParameters();
            parameter.Add("InstallID", installAttributes.ClientId);
            parameter.Add("ClientTypeID", clientType.ClientTypeID);
            parameter.Add("Name", clientType.Name);
            parameter.Add("Discount", clientType.Discount);
            parameter.Add("WholesaleDiscount", clientType.WholesaleDiscount);
            parameter.Add("ClientTypeItemDiscountList", RalsaZo.Utils.Database.GetTableValueParameter(itemDiscountDT, "dbo.ClientTypeItemDiscountTableType"));

            RalsaZo.Utils.Database.Execute("ClientTypePriceListUpdate", parameter, logger, 180);
        }

        public ClientType PriceListGet(int clientTypeID)
        {
            var parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("clientTypeID", clientTypeID);

            // Expects three result sets in this order: the client type, its item discounts, and
            // the items that those discounts refer to.
            var resultMultiple = RalsaZo.Utils.Database.QueryMultiple<ClientType, ClientTypeItemDiscount, Item>("ClientTypePriceListGet", parameter, logger, 180);
            // If the first set is empty, ct is null, so an unknown id returns null.
            var ct = resultMultiple.Result1.FirstOrDefault();
            if (ct == null)
                return null;
            ct.ClientTypeItemDiscountList = resultMultiple.Result2;
            var itemList = resultMultiple.Result3;

            // Each discount is matched to its Item by ItemID with a linear search over itemList. A
            // discount whose item is missing from the third set gets a null Item. Example: with
            // discounts for items 5 and 9 and only item 5 returned, the second discount's Item
            // stays null.
            foreach (var cid in ct.ClientTypeItemDiscountList)
                cid.Item = itemList.FirstOrDefault(x => x.ItemID == cid.ItemID);

            return ct;
        }

        public void Insert(ClientType clientType)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("name", clientType.Name);

            // Only the name is sent, so any per-item discounts on the object are ignored. The
            // returned scalar becomes ClientTypeID.
            clientType.ClientTypeID = RalsaZo.Utils.Database.ExecuteScalar("ClientTypeInsert", parameter, logger);
        }

        public void Update(ClientType clientType)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("clientTypeID", clientType.ClientTypeID);
            parameter.Add("name", clientType.Name);

            RalsaZo.Utils.Database.Execute("ClientTypeUpdate", parameter, logger, 180);
        }

        public void Delete(int clientTypeID)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("clientTypeID", clientTypeID);

            RalsaZo.Utils.Database.Execute("ClientTypeDelete", parameter, logger, 180);
        }

        public ClientType Get(int clientTypeID)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("clientTypeID", clientTypeID);

            return RalsaZo.Utils.Database.QuerySingleOrDefault<ClientType>("ClientTypeGet", parameter, logger);
        }

        public List<ClientType> List()
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);

            return RalsaZo.Utils.Database.Query<ClientType>("ClientTypeList", parameter, logger);
        }

        /// <summary>
        /// page and pageSize are added to the parameters and are also passed separately to
        /// ExecutePagedList.
        /// </summary>
        public PagedList<ClientType> GetPagedList(int page = 1, int pageSize = 20, string serachTerm = null)
        {
            var parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("page", page);
            parameter.Add("pageSize", pageSize);

            // A null or empty serachTerm leaves the searchTerm parameter out entirely, rather than
            // sending an empty string or null.
            if (!string.IsNullOrEmpty(serachTerm))
                parameter.Add("searchTerm", serachTerm);

            return RalsaZo.Utils.Database.ExecutePagedList<ClientType>("ClientTypeGetPagedList", page, pageSize, parameter, logger);
        }

        /// <summary>
        /// Rows follow the list's order. Rows.Add fills columns by position, so reordering either
        /// the Columns.Add calls or the arguments moves values into the wrong columns.
        /// </summary>
        private DataTable CreateItemDiscountListParameter(List<ClientTypeItemDiscount> itemDiscountList)
        {
            DataTable itemDiscounDT = new DataTable();
            itemDiscounDT.Columns.Add("ClientTypeItemDiscountID", typeof(int));
            itemDiscounDT.Columns.Add("ClientTypeID", typeof(int));
            itemDiscounDT.Columns.Add("ItemID", typeof(int));
            itemDiscounDT.Columns.Add("Discount", typeof(decimal));
            itemDiscounDT.Columns.Add("WholesaleDiscount", typeof(decimal));

            if (itemDiscountList != null && itemDiscountList.Count > 0)
            {
                foreach (var itemd in itemDiscountList)
                {
                    itemDiscounDT.Rows.Add
                    (
                        itemd.ClientTypeItemDiscountID,
                        itemd.ClientTypeID,
                        itemd.ItemID,
                        itemd.Discount,
                        itemd.WholesaleDiscount
                    );
                }
            }

            return itemDiscounDT;
        }
    }
}
