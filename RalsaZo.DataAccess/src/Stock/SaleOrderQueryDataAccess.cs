/*
 * Reads sale order queries through stored procedures: one query with its product lines, a filtered
 * page of queries, and a flat export of SaleOrderExport rows. Every method seeds a Dapper
 * DynamicParameters set with the install's ClientId as installID. It then adds only the values
 * supplied and calls the shared Database helper with the logger. The paged and export methods
 * accept the same filters, but the export has no paging and sends its text filter under a
 * different key.
 */
namespace RalsaZo.DataAccess.Stock
{
    #region Using
    using Dapper;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Stock;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Utils;
    using RalsaZo.Models.Sale;

    #endregion

    public class SaleOrderQueryDataAccess
    {
        #region Fields
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        #endregion

        #region Constructor
        public SaleOrderQueryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Works like the purchase-order Get: one procedure returns header rows first and product
        /// lines second. The lines are assigned to the header only when a header exists.
        /// </summary>
        public SaleOrderQuery Get(int saleOrderQueryID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("saleOrderQueryID", saleOrderQueryID);

            var result = Database.QueryMultiple<SaleOrderQuery, SaleOrderQueryProduct>("SaleOrderQueryGet", parameters, logger, 180);

            var saleOrderQuery = result.Result1.FirstOrDefault();
            // If the ID matches nothing, FirstOrDefault gives null and null is returned.
            if (saleOrderQuery == null)
                return null;
            saleOrderQuery.SaleOrderQueryProducts = result.Result2;
            return saleOrderQuery;
        }

        /// <summary>
        /// A filter is sent only when the caller supplies it, and an empty search string counts as
        /// none. For example, searchString = "" and clientID = 7 send installID, page, pageSize and
        /// clientID.
        /// </summary>
        public PagedList<SaleOrderQuery> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, int? employeeID = null, int? clientID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(searchString))
            {
                parameters.Add("searchString", searchString);
            }

            if (employeeID.HasValue)
            {
                parameters.Add("employeeID", employeeID);
            }

            if (clientID.HasValue)
            {
                parameters.Add("clientID", clientID);
            }

            if (issueDateFrom.HasValue)
            {
                parameters.Add("issueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                parameters.Add("issueDateTo", issueDateTo);
            }

            if (deliveryDateFrom.HasValue)
            {
                parameters.Add("deliveryDateFrom", deliveryDateFrom);
            }

            if (deliveryDateTo.HasValue)
            {
                parameters.Add("deliveryDateTo", deliveryDateTo);
            }

            // page and pageSize are passed both in the set and as separate helper arguments.
            return Database.ExecutePagedList<SaleOrderQuery>("SaleOrderQueryPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Returns the SaleOrderExport model from the Sale namespace, not SaleOrderQuery, and sends
        /// no page or pageSize.
        /// </summary>
        public List<SaleOrderExport> Export(string searchTerm = null, int? employeeID = null, int? clientID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                // The text filter goes out as SearchTerm, not searchString as in GetPagedList.
                // Renaming either key changes which procedure parameter receives the value.
                parameters.Add("SearchTerm", searchTerm);
            }

            if (employeeID.HasValue)
            {
                // The ID filters send the unwrapped int through Value, while the date filters
                // below send the nullable itself. Both kinds are added only after HasValue is
                // checked.
                parameters.Add("employeeID", employeeID.Value);
            }

            if (clientID.HasValue)
            {
                parameters.Add("clientID", clientID.Value);
            }

            if (issueDateFrom.HasValue)
            {
                parameters.Add("issueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                parameters.Add("issueDateTo", issueDateTo);
            }

            if (deliveryDateFrom.HasValue)
            {
                parameters.Add("deliveryDateFrom", deliveryDateFrom);
            }

            if (deliveryDateTo.HasValue)
            {
                parameters.Add("deliveryDateTo", deliveryDateTo);
            }

            // Uses Database.Query rather than ExecutePagedList, so rows come back as a plain list
            // with no paging arguments.
            return Database.Query<SaleOrderExport>("SaleOrderQueryExport", parameters, logger);
        }
        #endregion
    }
}
