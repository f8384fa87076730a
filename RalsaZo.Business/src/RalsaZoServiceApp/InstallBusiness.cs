/*
 * Thin business layer for app installs and store purchases that forwards each call to a
 * data-access class. Each method creates a new data-access object from the shared
 * installAttributes and logger and delegates to it, so no state is kept between calls. The
 * purchase method turns raw integer codes into enums before delegating, while the order method
 * passes its integers through unchanged.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.UpStore;
using Company = RalsaZo.Models.RalsaZoServiceApp.Company;
using User = RalsaZo.Models.RalsaZoServiceApp.User;

namespace RalsaZo.Business.RalsaZoServiceApp
{
    public class InstallBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public InstallBusiness(InstallAttributes installAttributes , ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public int? AppServiceInstallInsert(Company company, User user)
        {
            // Returns the data layer's nullable result as is.
            return new RalsaZoMainDataAccess(this.installAttributes, this.logger).AppServiceInstallInsert(company,user);
        }

        /// <summary>
        /// active is passed through to record the monitor status for this company and user.
        /// </summary>
        public int? AppServiceInstallInsertMonitorStatus(Company company, User user, bool active)
        {
            return new RalsaZoMonitorDataAccess(installAttributes, logger).InstallInsertMonitorStatus(company, user, active);
        }

        /// <summary>
        /// Records a store purchase notification under the fixed store value RalsaZoBusiness.
        /// </summary>
        public void AppServiceUpStoreAppTransaction(int paymentProvider,  string packageName, string subscriptionPlanId, string purchaseToken, long purchaseTimestamp, string notificationType, string notificationName, int status)
        {
            UpStoreEnum ecommerceID = UpStoreEnum.RalsaZoBusiness;

            // Plain casts from int to enum do not check the value, so a number with no matching
            // member is passed on unchanged.
            var paymentProviderEnum = (UpStorePaymentProvidersEnum)paymentProvider;
            var ecommerce = ecommerceID;
            var ecommerceEnum = (UpStoreTransactionStatusEnum)status;

            UpStoreDataAccess upStoreDataAccess = new UpStoreDataAccess(installAttributes, logger);
            upStoreDataAccess.UpStoreAppTransaction(paymentProviderEnum, packageName, subscriptionPlanId, purchaseToken, purchaseTimestamp, notificationType, notificationName, ecommerce, ecommerceEnum);
        }

        public void UpStoreAppOrderFromDomain(string companyId, string reference, long timestamp, string subscriptionPlanId, int paymentProvider, int status)
        {
            UpStoreDataAccess upStoreDataAccess = new UpStoreDataAccess(installAttributes, logger);
            upStoreDataAccess.LegacyAppOrder(companyId, reference, timestamp, subscriptionPlanId, paymentProvider, status);
        }

    }
}
