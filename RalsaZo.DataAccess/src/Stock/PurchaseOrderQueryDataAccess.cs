/*
 * Reads purchase order queries through stored procedures: one query with its product lines, a
 * filtered page of queries, and an export over an issue-date range. Each method builds a Dapper
 * DynamicParameters set that starts with the install's ClientId as installID. It then adds the
 * page, ID or filter values and passes the set with the shared logger to the Database helper.
 * Nothing is kept between calls, so the methods can be used in any order.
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
    #endregion

    public class PurchaseOrderQueryDataAccess
    {
        #region Fields
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        #endregion

        #region Constructor
        public PurchaseOrderQueryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs one procedure that returns two result sets: the query header first, then its
        /// product lines.
        /// </summary>
        public PurchaseOrderQuery Get(int purchaseOrderQueryID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("purchaseOrderQueryID", purchaseOrderQueryID);

            // The extra argument 180 is passed only here and in the sale-order Get, not in the
            // paged or export calls.
            var result = Database.QueryMultiple<PurchaseOrderQuery, PurchaseOrderQueryProduct>("PurchaseOrderQueryGet", parameters, logger, 180);

            var purchaseOrderQuery = result.Result1.FirstOrDefault();
            // If no header row comes back, FirstOrDefault yields null and null is returned.
            if (purchaseOrderQuery == null)
                return null;
            // Product lines are assigned only after a header is found, so a missing header never
            // reaches this assignment.
            purchaseOrderQuery.PurchaseOrderQueryProducts = result.Result2;
            return purchaseOrderQuery;
        }

        /// <summary>
        /// A filter is added only when it is set, so nulls and empty search strings leave that key
        /// out. For example, supplierID = null with issueDateFrom set yields installID, page,
        /// pageSize and issueDateFrom.
        /// </summary>
        public PagedList<PurchaseOrderQuery> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, int? employeeID = null, int? supplierID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null)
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

            if (supplierID.HasValue)
            {
                parameters.Add("supplierID", supplierID);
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

            // page and pageSize go to the helper both in the parameter set and as separate
            // arguments.
            return Database.ExecutePagedList<PurchaseOrderQuery>("PurchaseOrderQueryPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Sends only the install and the optional issue-date bounds, with no paging. When both
        /// bounds are null, the set holds installID alone.
        /// </summary>
        public List<PurchaseOrderQuery> Export(DateTime? issueDateFrom = null, DateTime? issueDateTo = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            if (issueDateFrom.HasValue)
            {
                parameters.Add("issueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                parameters.Add("issueDateTo", issueDateTo);
            }

            return Database.Query<PurchaseOrderQuery>("PurchaseOrderQueryExport", parameters, logger);
        }

        #endregion
    }
}
