/*
 * Lists institution receivable accounts by forwarding to an InstitutionReceivableAccountDataAccess
 * created on each call from the stored install attributes and logger, adding no filter or state.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;

namespace RalsaZo.Business.Financial
{
    public class InstitutionReceivableAccountBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public InstitutionReceivableAccountBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the data layer's List result unchanged.
        /// </summary>
        public List<InstitutionReceivableAccount> List()
        {
            var dataAccess = new InstitutionReceivableAccountDataAccess(this.installAttributes, this.logger);
            return dataAccess.List();
        }
    }
}
