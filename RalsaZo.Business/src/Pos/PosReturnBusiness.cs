/*
 * Returns a paged list of point-of-sale returns. Page, page size and an optional start and end
 * date go to a new PosReturnDataAccess on every call, with no checks or changes here. Page 1 and a
 * page size of 20 are the defaults.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using System;

namespace RalsaZo.Business.Pos
{
    public class PosReturnBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PosReturnBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public PagedList<PosReturn> GetPagedList(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
        {
            PosReturnDataAccess posReturnDataAccess = new PosReturnDataAccess(installAttributes, logger);

            return posReturnDataAccess.GetPagedList(page, pageSize, startDate, endDate);
        }
    }
}
