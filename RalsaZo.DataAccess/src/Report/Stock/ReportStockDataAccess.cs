/*
 * Builds stock report rows. Each public method packs its arguments into a Dapper DynamicParameters
 * set and adds the install's ClientId as the install ID parameter. It then passes a query name,
 * those parameters and the injected logger to Database.Query, returning that list unchanged. The
 * class keeps no state beyond its two constructor fields, so its methods can be called in any
 * order.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using System.Collections.Generic;
using RalsaZo.Utils;
using System;

namespace RalsaZo.DataAccess.Report.Stock
{
    public class ReportStockDataAccess
    {
        #region Private Attributes

        /// <summary>
        /// Holds the reference whose ClientId is read on every call, scoping each query to one
        /// install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Never used here directly; each method forwards it to Database.Query.
        /// </summary>
        private readonly ILogger logger;

        #endregion

        #region Public Methods

        // Constructor
        public ReportStockDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        /// <summary>
        /// Both dates are passed as given, with no time trimming, so whether endDate is inclusive
        /// is decided by the query.
        /// </summary>
        public List<ReportStockKardex> ListReportStockKardex(DateTime startDate, DateTime endDate)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("startDate", startDate);
            parameters.Add("endDate", endDate);
            return Database.Query<ReportStockKardex>("ReportStockKardexList", parameters, logger);
        }

        /// <summary>
        /// A null stockLocationID is sent as a database null rather than left out. What null
        /// selects is up to the query.
        /// </summary>
        public List<ReportStockLocationStatus> ListReportStockLocationStatus(int? stockLocationID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("stockLocationID", stockLocationID);
            return Database.Query<ReportStockLocationStatus>("ReportStockLocationStatusList", parameters, logger);
        }

        /// <summary>
        /// belowZero is forwarded as a plain int with no range check.
        /// </summary>
        public List<ReportStockLowStockItems> ListReportStockLowStockItems(int belowZero)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("belowZero", belowZero);
            return Database.Query<ReportStockLowStockItems>("ReportStockLowStockItemsList", parameters, logger);
        }

        /// <summary>
        /// Takes no filter, so the install ID is the only parameter sent.
        /// </summary>
        public List<ReportStockCatalogInStockAbcCurve> ListReportStockCatalogInStockAbcCurve()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            return Database.Query<ReportStockCatalogInStockAbcCurve>("ReportStockCatalogInStockAbcCurveList", parameters, logger);
        }

        /// <summary>
        /// The query name here has no List suffix, unlike the other methods in this class.
        /// </summary>
        public List<ReportStockDivergence> ListReportStockDivergence(DateTime startDate, DateTime endDate, int? stockLocationID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("startDate", startDate);
            parameters.Add("endDate", endDate);
            parameters.Add("stockLocationID", stockLocationID);
            return Database.Query<ReportStockDivergence>("ReportStockDivergence", parameters, logger);
        }

        /// <summary>
        /// All ten arguments are forwarded without validation. The three bool flags are always
        /// sent, while the five nullable IDs go out as database nulls when absent.
        /// </summary>
        public List<ReportStockKardexCostRow> ListReportStockKardexCost(DateTime startDate,DateTime endDate ,int? categoryID, int? subcategoryID, int? itemID, int? supplierID, int? stockLocation, bool pdv, bool erp, bool ecommerce)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("StartDate", startDate);
            parameters.Add("EndDate", endDate);
            parameters.Add("Pdv", pdv);
            parameters.Add("Erp", erp);
            parameters.Add("Ecommerce", ecommerce);
            parameters.Add("CategoryID", categoryID);
            parameters.Add("SubcategoryID", subcategoryID);
            parameters.Add("ItemID", itemID);
            parameters.Add("SupplierID", supplierID);
            parameters.Add("StockLocationID", stockLocation);
            return Database.Query<ReportStockKardexCostRow>("ReportStockKardexCostList", parameters, logger);
        }
        #endregion
    }
}
