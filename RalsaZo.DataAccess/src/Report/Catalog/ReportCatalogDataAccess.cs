/*
 * Builds Dapper parameter sets for four catalog reports and runs each one through Database.Query
 * by its command name, returning the rows as a typed list. Every query is scoped to the install by
 * the ClientId of the InstallAttributes given to the constructor. The same logger is handed to
 * each call.
 */
namespace RalsaZo.DataAccess.Report.Catalog
{
    using Dapper;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Report;
    using RalsaZo.Utils;
    using System.Collections.Generic;
    using System;

    public class ReportCatalogDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ReportCatalogDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The name and item filters are optional: personName is added only when non-empty, and
        /// itemID only when above zero. So an empty name or an itemID of 0 sends no such parameter
        /// at all, while limitSearch is always sent.
        /// </summary>
        public List<ReportCatalogByPerson> ListReportCatalogByPerson(DateTime startDate, DateTime endDate, string personName, bool limitSearch, int itemID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("startDate", startDate);
            parameters.Add("endDate", endDate);
            if (!string.IsNullOrEmpty(personName))
            {
                parameters.Add("personName", personName);
            }

            parameters.Add("limitSearch", limitSearch);

            if (itemID > 0)
            {
                parameters.Add("itemID", itemID);
            }

            return Database.Query<ReportCatalogByPerson>("ReportCatalogByPersonList", parameters, logger);
        }

        /// <summary>
        /// Takes no filters; installID is the only parameter sent.
        /// </summary>
        public List<ReportCatalogPrices> ListReportCatalogPrices() 
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            return Database.Query<ReportCatalogPrices>("ReportCatalogPricesList", parameters, logger);
        }
        /// <summary>
        /// Unlike the by-person report, every filter is added even when it is null. The command
        /// therefore always receives all eight parameters, with null for any filter the caller left
        /// out.
        /// </summary>
        public List<ReportCatalogPurchase> ListReportCatalogPurchase(DateTime startDate, DateTime endDate, int? itemID = null, int? supplierID = null, int? employeeID = null, int? categoryID = null, int? subcategoryID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("startDate", startDate);
            parameters.Add("endDate", endDate);
            parameters.Add("itemID", itemID);
            parameters.Add("supplierID", supplierID);
            parameters.Add("employeeID", employeeID);
            parameters.Add("categoryID", categoryID);
            parameters.Add("subcategoryID", subcategoryID);
            return Database.Query<ReportCatalogPurchase>("ReportCatalogPurchaseList", parameters, logger);
        }

        /// <summary>
        /// Category and subcategory are passed on as given, including null, so the command always
        /// receives both.
        /// </summary>
        public List<ReportCatalogSoldAbcCurve> ListReportCatalogSoldAbcCurve(DateTime startDate, DateTime endDate, int? CategoryID, int? SubcategoryID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("startDate", startDate);
            parameters.Add("endDate", endDate);
            parameters.Add("categoryID", CategoryID);
            parameters.Add("subcategoryID", SubcategoryID);
            return Database.Query<ReportCatalogSoldAbcCurve>("ReportCatalogSoldAbcCurveList", parameters, logger);
        }

    }

}
