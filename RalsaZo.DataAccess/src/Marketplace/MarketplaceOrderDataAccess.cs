/*
 * Reads the install's marketplace orders through stored procedures run by the shared Database
 * helper. It offers a paged listing with optional filters and a full export. Both methods send
 * installAttributes.ClientId as installID, so each query is tied to the install this instance was
 * built with.
 */
using System;
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Marketplace
{
    /// <summary>
    /// The install's marketplace orders. Filters left null or empty are not sent, so the procedure
    /// lists without them.
    /// </summary>
    public class MarketplaceOrderDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public MarketplaceOrderDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// page and pageSize are sent twice: as procedure parameters and as ExecutePagedList
        /// arguments. Example: GetPagedList(2, 20, "", null, 0) sends installID, page 2, pageSize
        /// 20 and Status 0, because an empty string is skipped while a status of 0 still has a
        /// value.
        /// </summary>
        public PagedList<MarketplaceOrder> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, string officialName = null, int? status = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            // IsNullOrEmpty drops an empty search, but a whitespace-only term is still sent.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }

            if (!string.IsNullOrEmpty(officialName))
            {
                parameters.Add("OfficialName", officialName);
            }

            if (status.HasValue)
            {
                parameters.Add("Status", status);
            }

            // Each date bound is added on its own, so either one may be sent without the other.
            if (issueDateFrom.HasValue)
            {
                parameters.Add("IssueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                parameters.Add("IssueDateTo", issueDateTo);
            }

            return Database.ExecutePagedList<MarketplaceOrder>("MarketplaceOrderPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// One row per order item, for the export sheets.
        /// </summary>
        public List<MarketplaceOrderExport> GetList()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            // Nothing is filtered beyond the install and there is no paging; 180 is passed through
            // as Query's fourth argument.
            return Database.Query<MarketplaceOrderExport>("MarketplaceOrderExport", parameters, logger, 180);
        }
    }
}
