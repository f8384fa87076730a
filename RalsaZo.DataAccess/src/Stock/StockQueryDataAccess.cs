/*
 * Reads and adjusts stock balances for the installation identified by InstallAttributes.ClientId,
 * which every method sends as installID. Each method builds a DynamicParameters set, adds optional
 * filters only when they carry a value, and passes the set with the logger to the static Database
 * helper. The paged query is the only one that reworks its results: it attaches the per-location
 * rows from a second result set to each stock row.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Stock
{
    public class StockQueryDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public StockQueryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// All three filters are optional. An empty searchString, or a null stockLocationID or
        /// itemActive, is left out of the parameter set rather than sent as null.
        /// </summary>
        public PagedList<StockQuery> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, int? stockLocationID = null, bool? itemActive = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            if (!String.IsNullOrEmpty(searchString))
            {
                parameters.Add("searchString", searchString);
            }
            if (stockLocationID.HasValue)
            {
                parameters.Add("stockLocationID", stockLocationID);
            }
            if (itemActive.HasValue)
            {
                parameters.Add("itemActive", itemActive);
            }

            // The call returns two results. Result1 holds the paged stock rows and Result2 holds
            // the StockQueryLocation rows.
            var pagedObjListAndResultList = Database.QueryPagedList<StockQuery, StockQueryLocation>("StockQueryPagedList", page, pageSize, parameters, this.logger);

            PagedList<StockQuery> paged = pagedObjListAndResultList.Result1;
            var locations = pagedObjListAndResultList.Result2;
            if (locations.Count > 0)
            {
                // Each stock row gets the locations that have the same StockQueryID and GridID. A
                // location whose GridID is null is compared as 0, so a location with StockQueryID
                // 5 and GridID null goes to the row with StockQueryID 5 and GridID 0. When no
                // locations come back, the rows' lists are left as returned.
                paged.Items.ForEach(it => it.StockQueryLocationList = locations.Where(x => x.StockQueryID == it.StockQueryID && x.GridID.GetValueOrDefault() == it.GridID).ToList());
            }

            return paged;


        }

        /// <summary>
        /// This method differs from GetPagedList in two ways: the active filter is an int? sent
        /// under the name active, and no page or pageSize parameter is sent.
        /// </summary>
        public List<StockQueryXls> ExportData(string searchString, int? stockLocationID = null, int? active = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            if (!String.IsNullOrEmpty(searchString))
            {
                parameters.Add("searchString", searchString);
            }
            if (stockLocationID.HasValue)
            {
                parameters.Add("stockLocationID", stockLocationID);
            }
            if (active.HasValue)
            {
                parameters.Add("active", active);
            }

            return Database.Query<StockQueryXls>("StockQueryExportXls", parameters, this.logger);
        }

        public List<ItemLowStockToPurchase> ListItemsLowStockToPurchase()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);

            return Database.Query<ItemLowStockToPurchase>("sp_build_purchase_order_from_stock_low_itens", parameters, this.logger);
        }

        /// <summary>
        /// stockLocationID and currentStockValue are always sent. itemGridID, stockPositionID and
        /// destinationStockPositionID are added only when they have a value.
        /// </summary>
        public void StockQueryAmountUpdate(int itemID, int? itemGridID, int stockLocationID, double currentStockValue, int? stockPositionID = null, int? destinationStockPositionID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("itemID", itemID);
            if (itemGridID.HasValue)
            {
                parameters.Add("itemGridID", itemGridID.Value);
            }
            if (stockPositionID.HasValue)
            {
                parameters.Add("stockPositionID", stockPositionID.Value);
            }
            if (destinationStockPositionID.HasValue)
            {
                parameters.Add("DestinationStockPositionID", destinationStockPositionID.Value);
            }
            parameters.Add("stockLocationID", stockLocationID);
            parameters.Add("currentStockValue", currentStockValue);

            Database.Execute("StockQueryAmountUpdate", parameters, this.logger);
        }

    }
}
