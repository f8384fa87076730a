/*
 * Lists tax exemptions by building a TaxExemptionDataAccess from the stored install attributes and
 * logger on each call and returning its result unchanged, with no filtering or caching added here.
 */
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using System.Collections.Generic;

namespace RalsaZo.Business.Tax
{
    public class TaxExemptionBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TaxExemptionBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<TaxExemption> List()
        {
            return new TaxExemptionDataAccess(installAttributes, logger).List();
        }
    }
}
