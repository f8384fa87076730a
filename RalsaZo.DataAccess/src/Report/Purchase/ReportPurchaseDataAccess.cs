/*
 * Fetches the consigned-purchase report rows for a date range, limited to the current
 * installation. The constructor stores the installation attributes and the logger. The one list
 * method packs the client id and both dates into Dapper parameters and passes them, with the
 * logger, to the static Query helper.
 */
namespace RalsaZo.DataAccess.Report.Purchase
{
    using System;
    using System.Collections.Generic;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Report;
    using RalsaZo.Utils;
    using static RalsaZo.Utils.Database;

    public class ReportPurchaseDataAccess
    {
        #region Attributes

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #endregion

        public ReportPurchaseDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ReportPurchaseConsigned> ListReportPurchaseConsigned(DateTime startDate, DateTime endDate)
        {
            var param = new Dapper.DynamicParameters();

            // The installation's ClientId goes under the name InstallId, so only that
            // installation's rows are requested.
            param.Add("InstallId", this.installAttributes.ClientId);
            param.Add("StartDate", startDate);
            param.Add("EndDate", endDate);

            return Query<ReportPurchaseConsigned>("ReportPurchaseConsignedList", param, logger);
        }
    }
}
