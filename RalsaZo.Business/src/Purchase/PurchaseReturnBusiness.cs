/*
 * Gives paged access to purchase returns by forwarding each request to PurchaseReturnDataAccess
 * with the stored install settings and logger.
 */
using System;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Purchase;

namespace RalsaZo.Business.Purchase
{
    public class PurchaseReturnBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PurchaseReturnBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The defaults request the first page of 20 rows. Null start or end dates are passed
        /// through as they are, and the data layer decides how they filter.
        /// </summary>
        public PagedList<PurchaseReturn> GetPagedList(int page = 1,
                                                      int pageSize = 20,
                                                      DateTime? startDate = null,
                                                      DateTime? endDate = null)
        {
            return new PurchaseReturnDataAccess(installAttributes, logger).GetPagedList(page, pageSize, startDate, endDate);
        }
    }
}
