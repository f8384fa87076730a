/*
 * Runs the point-of-sale operational audit query for one installation, always sending
 * installAttributes.ClientId as installID with the date range and adding the optional filters only
 * when they are given.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Report.PDV
{
    public class ReportPDVDataAccess
    {
        private InstallAttributes installAttributes;
        private ILogger logger;

        public ReportPDVDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ReportPDVOperationalAudit> ListReportPDVOperationalAudit(DateTime startDate, DateTime endDate, bool? CancellationReasons, bool? TransferReasons, int? operatorId)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);
            // A null filter is left out rather than sent as null, so each one reaches
            // ReportPosOperationalAuditList only when the caller sets it; operatorId goes out
            // under the name OperatorID.
            if (CancellationReasons.HasValue)
            {
                param.Add("CancellationReasons", CancellationReasons);
            }
            if (TransferReasons.HasValue)
            {
                param.Add("TransferReasons", TransferReasons);
            }
            if (operatorId.HasValue)
            {
                param.Add("OperatorID", operatorId);
            }

            return Database.Query<ReportPDVOperationalAudit>("ReportPosOperationalAuditList", param, logger);
        }
    }
}
