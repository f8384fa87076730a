/*
 * Returns CRM entries by passing every filter unchanged to a new CRMDataAccess built from the
 * install attributes and logger stored at construction. No filtering or checking happens at this
 * layer.
 */
using System;
using System.Collections.Generic;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;

namespace RalsaZo.Business.Sale
{
    public class CRMBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public CRMBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Most filters come in Start/End pairs per measure, with an optional last-action type. All
        /// are nullable and default to null, so callers name only the bounds they need.
        /// </summary>
        public List<CRMEntry> List(
                                string SearchTerm = null,
                                decimal? ExpiredStart = null,
                                decimal? ExpiredEnd = null,
                                decimal? ToExpireStart = null,
                                decimal? ToExpireEnd = null,
                                decimal? ExpireTotalStart = null,
                                decimal? ExpireTotalEnd = null,
                                decimal? PaidStart = null,
                                decimal? PaidEnd = null,
                                decimal? ToPayStart = null,
                                decimal? ToPayEnd = null,
                                decimal? PayTotalStart = null,
                                decimal? PayTotalEnd = null,
                                decimal? CreditLimitStart = null,
                                decimal? CreditLimitEnd = null,
                                decimal? UsedCreditStart = null,
                                decimal? UsedCreditEnd = null,
                                decimal? AvailableCreditStart = null,
                                decimal? AvailableCreditEnd = null,
                                DateTime? LastActionStart = null,
                                DateTime? LastActionEnd = null,
                                int? LastActionType = null)
        {
            // Arguments are positional and mostly decimal?, so a swapped pair would still compile.
            // The order here must match the CRMDataAccess.List parameter order exactly.
            return new CRMDataAccess(installAttributes, logger).List(SearchTerm, ExpiredStart, ExpiredEnd, ToExpireStart, ToExpireEnd, ExpireTotalStart, ExpireTotalEnd, PaidStart, PaidEnd, ToPayStart, ToPayEnd, PayTotalStart, PayTotalEnd, CreditLimitStart, CreditLimitEnd, UsedCreditStart, UsedCreditEnd, AvailableCreditStart, AvailableCreditEnd, LastActionStart, LastActionEnd, LastActionType);
        }


    }
}
