/*
 * Builds the supplier consigned-purchase report for one install and date range. It fetches the
 * matching supplier ids through Database.Query, then loads each supplier with
 * SupplierDataAccess.Get and wraps it in a report item.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RalsaZo.DataAccess.Report.Supplier
{
    public class ReportSupplierDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ReportSupplierDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns one report item per supplier id the query yields, in the same order, and only
        /// Supplier is filled on each item. An empty id list gives an empty list. Each id costs a
        /// separate Get call, so three ids mean one id query plus three supplier lookups.
        /// </summary>
        public List<ReportSupplierPurchaseConsigned> ListReportSupplierPurchaseConsigned(DateTime startDate, DateTime endDate)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("StartDate", startDate);
            parameters.Add("EndDate", endDate);

            var supplierIdList = Database.Query<int>("SupplierPurchaseConsignedIdList", parameters, logger);
            var supplierDataAccess = new DataAccess.Person.SupplierDataAccess(installAttributes, logger);
            var reportSupplierPurchaseConsignedList = new List<ReportSupplierPurchaseConsigned>();
            foreach (var supplierId in supplierIdList)
            {
                reportSupplierPurchaseConsignedList.Add(new ReportSupplierPurchaseConsigned
                {
                    Supplier = supplierDataAccess.Get(supplierId)
                });
            }
            return reportSupplierPurchaseConsignedList;
        }
    }
}
