/*
 * Builds parameter sets for the stored procedures that read pending sale-order deliveries: one
 * paged and filtered, one unpaged. Both methods start with the install's ClientId, passed as
 * installID, and then add the filters the caller supplied. They pass the set and the logger to the
 * shared Database helper. The class keeps no state beyond the two values its constructor sets, so
 * the methods can be called in any order.
 */
namespace RalsaZo.DataAccess.Stock
{
    #region Using
    using Dapper;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Stock;
    using System;
    using System.Collections.Generic;
    using RalsaZo.Utils;
    #endregion

    public class PendingDeliveryDataAccess
    {
        #region Fields
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        #endregion

        #region Constructor
        public PendingDeliveryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region Methods
        /// <summary>
        /// A nullable filter is added only when it has a value, and a search string or bar code
        /// only when it is non-empty. For example, with only clientID = 5 the set holds installID,
        /// page, pageSize, clientID, itemID and saleOrderID.
        /// </summary>
        public PagedList<PendingDelivery> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, int? employeeID = null, int? clientID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, int? itemID = null, int? saleOrderId = null, string barCode = null)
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

            // Unlike the filters above, these two keys are always added and carry null when the
            // caller passes nothing.
            parameters.Add("itemID", itemID);
            parameters.Add("saleOrderID", saleOrderId);

            if (!string.IsNullOrEmpty(barCode))
            {
                parameters.Add("barCode", barCode);
            }

            // page and pageSize reach the helper twice: inside the parameter set and as separate
            // arguments.
            return Database.ExecutePagedList<PendingDelivery>("SaleOrderDeliveryPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// In this method 0 means no filter for the three ID arguments, but the dates and
        /// searchString are always sent, even when null. For example, clientID = 0 leaves out
        /// clientID, yet a null startDate still adds issueDateFrom.
        /// </summary>
        public List<PendingDelivery> List(DateTime? startDate, DateTime? endDate, int clientID, int itemID, int saleOrderID, string searchString)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("issueDateFrom", startDate);
            parameters.Add("issueDateTo", endDate);
            parameters.Add("searchString", searchString);
            if (clientID != 0)
            {
                parameters.Add("clientID", clientID);
            }
            if (itemID != 0)
            {
                parameters.Add("itemID", itemID);
            }
            if (saleOrderID != 0)
            {
                parameters.Add("saleOrderID", saleOrderID);
            }
            return Database.Query<PendingDelivery>("PendingDeliveryList", parameters, logger);
        }

        #endregion
    }
}
