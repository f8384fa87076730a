/*
 * Pages through partner data records. Each call builds a fresh UnileverDataAccess from the stored
 * install attributes and logger, and returns its result unchanged.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Unilever;
using System;

namespace RalsaZo.Business.Partners
{
    public class UnileverBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public UnileverBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The defaults ask for the first page of 100 rows. A null startDate is passed on as is.
        /// </summary>
        public PagedList<UnileverData> GetPagedList(int page = 1, int pageSize = 100, DateTime? startDate = null)
        {
            return new UnileverDataAccess(installAttributes, logger).GetPagedList(page, pageSize, startDate);
        }
    }
}
