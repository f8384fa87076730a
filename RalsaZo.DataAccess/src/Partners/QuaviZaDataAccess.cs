/*
 * Runs two report procedures for the current install over a date range, each with a 180-second
 * timeout. Both get the same installID, StartDate and EndDate from ReportParameters.
 * GetSalesReport reads two result sets into one SalesResport, and GetSalesNSUReport returns a
 * single list.
 */
using System;
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.QuaviZa;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Partners
{
    /// <summary>
    /// The install's sales between two dates, in the layouts of the QuaviZa reports.
    /// </summary>
    public class QuaviZaDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public QuaviZaDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Result sets in order: the payment lines, then the product lines.
        /// </summary>
        public SalesResport GetSalesReport(DateTime startDate, DateTime endDate)
        {
            // The result sets map to PGTO and PROD by position. If the procedure changes the order
            // of its SELECTs, the rows are read into the wrong type.
            var result = Database.QueryMultiple<PGTO, PROD>("QuaviZaSalesReport", ReportParameters(startDate, endDate), logger, 180);

            return new SalesResport { pgtoList = result.Result1, prodList = result.Result2 };
        }

        public List<SaleNSUReport> GetSalesNSUReport(DateTime startDate, DateTime endDate)
        {
            return Database.Query<SaleNSUReport>("QuaviZaSalesNSUReport", ReportParameters(startDate, endDate), logger, 180);
        }

        /// <summary>
        /// A new parameter set is built on every call, so the two reports never share one instance.
        /// The dates are passed as given, and whether EndDate is inclusive is up to the procedures.
        /// </summary>
        private DynamicParameters ReportParameters(DateTime startDate, DateTime endDate)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("StartDate", startDate);
            parameters.Add("EndDate", endDate);
            return parameters;
        }
    }
}
