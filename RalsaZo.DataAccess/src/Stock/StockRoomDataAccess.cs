/*
 * Lists, exports and measures stock movements for the installation in InstallAttributes.ClientId.
 * The paged list and the export send optional filters only when they hold a usable value. The
 * availability lookup runs a parameterized SQL statement against a database function instead of
 * calling a stored procedure.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;

namespace RalsaZo.DataAccess.Stock
{
    public class StockRoomDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public StockRoomDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public PagedList<StockMovementRoom> GetPagedList(int page = 1, int pageSize = 20, int? type = null, string itemName = null, int? locationID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            // A type of 0 counts as no filter, so both 0 and null leave type out. Any other value
            // is sent, including a negative one.
            if (type.HasValue && type != 0)
            {
                parameters.Add("type", type.Value);
            }
            if (!String.IsNullOrEmpty(itemName))
            {
                parameters.Add("itemName", itemName);
            }
            // Only positive location IDs act as a filter, so a locationID of 0 or -1 is dropped.
            // This differs from type, where negative values are sent.
            if (locationID.HasValue && locationID > 0)
            {
                parameters.Add("locationID", locationID.Value);
            }

            return Database.ExecutePagedList<StockMovementRoom>("StockMovementRoomPagedList", page, pageSize, parameters, this.logger);
        }

        /// <summary>
        /// Each filter is independent, so the date range may be open at either end. The parameter
        /// names here are PascalCase, unlike those in the paged list.
        /// </summary>
        public List<StockRoomExport> Export(string searchTerm = null, int? itemID = null,
            int? movementTypeID = null,
            int? stockLocationID = null,
            DateTime? movementDateFrom = null,
            DateTime? movementDateTo = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);

            if (!String.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }
            if (itemID.HasValue)
            {
                parameters.Add("ItemID", itemID);
            }
            if (movementTypeID.HasValue)
            {
                parameters.Add("MovementTypeID", movementTypeID);
            }
            if (stockLocationID.HasValue)
            {
                parameters.Add("StockLocationID", stockLocationID);
            }
            if (movementDateFrom.HasValue)
            {
                parameters.Add("MovementDateFrom", movementDateFrom);
            }
            if (movementDateTo.HasValue)
            {
                parameters.Add("MovementDateTo", movementDateTo);
            }

            return Database.Query<StockRoomExport>("StockRoomExport", parameters, this.logger);
        }

        public decimal GetItemAvailableStockByLocation(int itemID, int? itemGridID, int stockLocationID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("ItemID", itemID);
            parameters.Add("StockLocationID", stockLocationID);
            // GridID is added even when it is null, because the SQL text always names @GridID and
            // every placeholder needs a bound value.
            parameters.Add("GridID", itemGridID);

            // The interpolated string has no holes, so the four values reach the function only as
            // bound parameters. CommandType.Text marks the string as a statement rather than a
            // procedure name.
            return Database.QueryFirstOrDefault<decimal>($"SELECT dbo.GetItemAvailableStockByLocation(@InstallID, @ItemID, @StockLocationID, @GridID)", parameters, this.logger, CommandType.Text);
        }
    }
}
