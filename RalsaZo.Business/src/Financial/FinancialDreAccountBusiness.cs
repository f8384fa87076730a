/*
 * Exposes the DRE account list by forwarding to a DreAccountDataAccess created on each call from
 * the stored install attributes and logger.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;

namespace RalsaZo.Business.Financial
{
    public class FinancialDreAccountBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialDreAccountBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Both filters pass through unchanged, so a null isCredit or dreAccountID reaches the data
        /// layer as null.
        /// </summary>
        public List<FinancialDreAccount> List(bool? isCredit, int? dreAccountID = null)
        {
            var dataAccess = new DreAccountDataAccess(this.installAttributes, this.logger);
            return dataAccess.List(isCredit, dreAccountID);
        }
    }
}
