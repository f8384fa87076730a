/*
 * Lists tax item types through ItemTypeDataAccess from the catalog data namespace, not a tax one,
 * constructing it on each call from the stored install attributes and logger and returning its
 * list unchanged.
 */
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using System.Collections.Generic;

namespace RalsaZo.Business.Tax
{
    public class TaxItemTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TaxItemTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<TaxItemType> List()
        {
            return new ItemTypeDataAccess(installAttributes, logger).List();
        }
    }
}
