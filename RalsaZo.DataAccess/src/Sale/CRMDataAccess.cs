/*
 * Fetches a filtered list of CRM entries for the current install by querying "ReportCRMList"
 * through Database.Query. The install's client id is always sent as InstallID. Each optional
 * search term or Start/End bound is sent only when the caller supplies it, so an unset filter is
 * absent from the parameter set rather than sent as null. The constructor's InstallAttributes and
 * ILogger are held for every call.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Sale
{
    /// <summary>
    /// Each List call builds its own parameter set and holds no state between calls besides the two
    /// injected dependencies.
    /// </summary>
    public class CRMDataAccess
    {

        /// <summary>
        /// Provides the ClientId that scopes every query to one install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed through to Database.Query on each call.
        /// </summary>
        private readonly ILogger logger;

        public CRMDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Each Start/End pair is handled on its own, so one bound can be given without the other,
        /// and the two are not compared. For example, List(PaidStart: 100m) sends only InstallID
        /// and PaidStart, two parameters in all.
        /// </summary>
        public List<CRMEntry> List(string SearchTerm = null, decimal? ExpiredStart = null, decimal? ExpiredEnd = null, decimal? ToExpireStart = null, decimal? ToExpireEnd = null, decimal? ExpireTotalStart = null, decimal? ExpireTotalEnd = null, decimal? PaidStart = null, decimal? PaidEnd = null, decimal? ToPayStart = null, decimal? ToPayEnd = null, decimal? PayTotalStart = null, decimal? PayTotalEnd = null, decimal? CreditLimitStart = null, decimal? CreditLimitEnd = null, decimal? UsedCreditStart = null, decimal? UsedCreditEnd = null, decimal? AvailableCreditStart = null, decimal? AvailableCreditEnd = null, DateTime? LastActionStart = null, DateTime? LastActionEnd = null, int? LastActionType = null)
        {
            // A fresh DynamicParameters object per call keeps filters from one call out of the
            // next.
            DynamicParameters parameters = new DynamicParameters();
            // Added before any filter and regardless of the other arguments, so even a call with
            // no arguments is limited to this install.
            parameters.Add("InstallID", installAttributes.ClientId);
            // Both null and "" count as no search term, but a string of only spaces is still sent.
            if (!string.IsNullOrEmpty(SearchTerm))
            {
                parameters.Add("SearchTerm", SearchTerm);
            }
            // Only HasValue is tested, so zero or negative bounds are sent as given.
            if (ExpiredStart.HasValue)
            {
                parameters.Add("ExpiredStart", ExpiredStart.Value);
            }
            if (ExpiredEnd.HasValue)
            {
                parameters.Add("ExpiredEnd", ExpiredEnd.Value);
            }
            if (ToExpireStart.HasValue)
            {
                parameters.Add("ToExpireStart", ToExpireStart.Value);
            }
            if (ToExpireEnd.HasValue)
            {
                parameters.Add("ToExpireEnd", ToExpireEnd.Value);
            }
            if (ExpireTotalStart.HasValue)
            {
                parameters.Add("ExpireTotalStart", ExpireTotalStart.Value);
            }
            if (ExpireTotalEnd.HasValue)
            {
                parameters.Add("ExpireTotalEnd", ExpireTotalEnd.Value);
            }
            if (PaidStart.HasValue)
            {
                parameters.Add("PaidStart", PaidStart.Value);
            }
            if (PaidEnd.HasValue)
            {
                parameters.Add("PaidEnd", PaidEnd.Value);
            }
            if (ToPayStart.HasValue)
            {
                parameters.Add("ToPayStart", ToPayStart.Value);
            }
            if (ToPayEnd.HasValue)
            {
                parameters.Add("ToPayEnd", ToPayEnd.Value);
            }
            if (PayTotalStart.HasValue)
            {
                parameters.Add("PayTotalStart", PayTotalStart.Value);
            }
            if (PayTotalEnd.HasValue)
            {
                parameters.Add("PayTotalEnd", PayTotalEnd.Value);
            }
            if (CreditLimitStart.HasValue)
            {
                parameters.Add("CreditLimitStart", CreditLimitStart.Value);
            }
            if (CreditLimitEnd.HasValue)
            {
                parameters.Add("CreditLimitEnd", CreditLimitEnd.Value);
            }
            if (UsedCreditStart.HasValue)
            {
                parameters.Add("UsedCreditStart", UsedCreditStart.Value);
            }
            if (UsedCreditEnd.HasValue)
            {
                parameters.Add("UsedCreditEnd", UsedCreditEnd.Value);
            }
            if (AvailableCreditStart.HasValue)
            {
                parameters.Add("AvailableCreditStart", AvailableCreditStart.Value);
            }
            if (AvailableCreditEnd.HasValue)
            {
                parameters.Add("AvailableCreditEnd", AvailableCreditEnd.Value);
            }
            // These are DateTime bounds, unlike the decimal amount bounds above.
            if (LastActionStart.HasValue)
            {
                parameters.Add("LastActionStart", LastActionStart.Value);
            }
            if (LastActionEnd.HasValue)
            {
                parameters.Add("LastActionEnd", LastActionEnd.Value);
            }
            // Sent as a plain int with no check against any set of allowed values.
            if (LastActionType.HasValue)
            {
                parameters.Add("LastActionType", LastActionType.Value);
            }
            // The parameter names added above must match the names "ReportCRMList" expects. A
            // renamed key is not caught here.
            return Database.Query<CRMEntry>("ReportCRMList", parameters, logger);
        }

    }
}
