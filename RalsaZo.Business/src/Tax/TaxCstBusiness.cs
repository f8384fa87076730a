/*
 * Forwards CST queries to TaxCstDataAccess, creating a new data-access object on each call from
 * the install attributes and logger stored by the constructor and returning its list unchanged.
 */
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using System.Collections.Generic;

namespace RalsaZo.Business.Tax
{
    public class TaxCstBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TaxCstBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<TaxCst> List()
        {
            return new TaxCstDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Returns a list rather than a single record, and both arguments reach the data layer
        /// without checks.
        /// </summary>
        public List<TaxCst> Get(int taxTributeID, string taxCst)
        {
            return new TaxCstDataAccess(installAttributes, logger).Get(taxTributeID, taxCst);
        }
    }
}
