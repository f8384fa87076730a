using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.UpStore;

namespace RalsaZo.Business.UpStore
{
    /// <summary>
    /// UpStore (the product store): subscriptions the install bought.
    /// </summary>
    public class UpStoreBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public UpStoreBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The install's signature order of that UpStore product, as the data access reads it.
        /// </summary>
        public UpStoreOrder UpStoreOrderGetSignature(int upStoreID)
        {
            return new UpStoreDataAccess(installAttributes, logger).UpStoreOrderGetSignature(upStoreID);
        }
    }
}
