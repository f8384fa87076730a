/*
 * Lists financial origins by creating a FinancialOriginDataAccess from the stored install
 * attributes and logger and returning its List result, with no filter and no other state.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;

namespace RalsaZo.Business.Financial
{
    public class FinancialOriginBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialOriginBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<FinancialOrigin> List()
        {
            var dataAccess = new FinancialOriginDataAccess(this.installAttributes, this.logger);
            return dataAccess.List();
        }
    }
}
