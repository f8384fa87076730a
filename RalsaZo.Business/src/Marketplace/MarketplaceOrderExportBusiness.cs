/*
 * Lists marketplace order exports by creating a MarketplaceOrderDataAccess with the install
 * attributes and logger on each call and returning its list as is, with no filtering or caching
 * here.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Marketplace;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;

namespace RalsaZo.Business.Marketplace
{
    public class MarketplaceOrderExportBusiness
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;
        public MarketplaceOrderExportBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public List<MarketplaceOrderExport> GetList()
        {
            return new MarketplaceOrderDataAccess(this.installAttributes, logger).GetList();
        }
    }
}
