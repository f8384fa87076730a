/*
 * Reads one page of Unilever partner data by passing page, page size and an optional start date to
 * a paged database command that names DatabaseEnum.Unilever as its target.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Unilever;
using RalsaZo.Utils;
using System;

namespace RalsaZo.DataAccess.Partners
{
    public class UnileverDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public UnileverDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public PagedList<UnileverData> GetPagedList(int page = 1, int pageSize = 100, DateTime? startDate = null)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            sqlParams.Add("Page", page);
            sqlParams.Add("PageSize", pageSize);
            // StartDate is left out entirely when null, so no null value reaches the command.
            if (startDate.HasValue)
            {
                sqlParams.Add("StartDate", startDate.Value);
            }

            // Page and pageSize go into the parameters and are also passed to QueryPagedList
            // itself.
            return Database.QueryPagedList<UnileverData>(DatabaseEnum.Unilever, "UnileverDataPagedList", page, pageSize, sqlParams, logger, 180);
        }
    }
}
