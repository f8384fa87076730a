/*
 * Builds filtered queries over cash movements for one install and turns their results into typed
 * objects. Both methods start from the install's ClientId and a date range. They then add each
 * optional filter only when it carries a value, so an absent parameter leaves that filter off.
 * GetByInterval reads three result sets, the movement rows and two balances, while ExportData
 * reads a single set of rows for spreadsheet export.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Financial
{
    public class CashMovementDataAccess
    {
        /// <summary>
        /// Supplies the ClientId that scopes every query in this class to the current install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CashMovementDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public FinancialCashMovementIntervalResult GetByInterval(DateTime startDate, DateTime endDate, int? accountID = null,int? managementAccountID=null, int? paymentTypeID = null, double? valueFrom = null, double? valueTo = null, int? type = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("StartDate", startDate);
            parameters.Add("EndDate", endDate);

            if (accountID.HasValue)
            {
                parameters.Add("AccountID", accountID.ForeignKeyValue());
            }
            if (managementAccountID.HasValue)
            {
                parameters.Add("managementAccountID", managementAccountID.ForeignKeyValue());
            }

            if (paymentTypeID.HasValue)
            {
                parameters.Add("PaymentTypeID", paymentTypeID.ForeignKeyValue());
            }

            // Zero or negative bounds count as no bound: with valueFrom 0 and valueTo 500, only
            // ValueTo is sent.
            if (valueFrom != null && valueFrom > 0)
            {
                parameters.Add("ValueFrom", valueFrom);
            }

            if (valueTo != null && valueTo > 0)
            {
                parameters.Add("ValueTo", valueTo);
            }

            // A type of 0 works like null and sends no Type filter.
            if (type != null && type != 0)
            {
                parameters.Add("Type", type);
            }


            // Result sets come back in order: movement rows, then the period balance, then the
            // current balance; FirstOrDefault turns an empty balance set into 0.
            var result = Database.QueryMultiple<CashMovement, decimal, decimal>("CashMovementGetList", parameters, logger);
            return new FinancialCashMovementIntervalResult()
            {
                DataResult = result.Result1,
                PeriodBalance = result.Result2.FirstOrDefault(),
                CurrentBalance=result.Result3.FirstOrDefault()
            };
        }

        /// <summary>
        /// Takes managementAccountID last, unlike GetByInterval, so positional callers must keep
        /// each method's own argument order.
        /// </summary>
        public List<CashMovementXls> ExportData(DateTime startDate, DateTime endDate, int? accountID = null,int? paymentTypeID=null, double? valueFrom = null, double? valueTo = null, int? managementAccountID=null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("StartDate", startDate);
            parameters.Add("EndDate", endDate);

            if (accountID != null)
            {
                parameters.Add("AccountID", accountID.ForeignKeyValue());
            }
            if (paymentTypeID != null)
            {
                parameters.Add("PaymentTypeID", paymentTypeID.ForeignKeyValue());
            }
            if (valueFrom != null && valueFrom>0)
            {
                parameters.Add("ValueFrom", valueFrom);
            }
            if (valueTo!=null && valueTo > 0)
            {
                parameters.Add("ValueTo", valueTo);
            }
            // Unlike the other ids, ManagementAccountID is sent only when above zero and is passed
            // without ForeignKeyValue.
            if (managementAccountID != null && managementAccountID.Value > 0)
            {
                parameters.Add("ManagementAccountID", managementAccountID);
            }

            return Database.Query<CashMovementXls>("CashMovementExportXls", parameters, logger);
        }
    }
}
