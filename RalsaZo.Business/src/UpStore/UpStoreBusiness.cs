using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Tokeen;
using System.Collections.Generic;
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

        /// <summary>
        /// Whether the install holds an active signature of that UpStore product. Nothing is
        /// cached here, so every call (forceClearCache or not) asks the database.
        /// </summary>
        public bool GetSignatureActive(UpStoreEnum upStore, bool forceClearCache = false)
        {
            return new UpStoreDataAccess(installAttributes, logger).UPStoreGetSignatureActive((int)upStore);
        }

        /// <summary>
        /// The UpStore menu items of the install's signatures, read afresh from the database.
        /// </summary>
        public List<TokeenMenuItem> UpstoreSignatureMenuItemGet(bool forceClearCache = false)
        {
            return new UpStoreDataAccess(installAttributes, logger).UpstoreMenuItemGet(isSignature: true);
        }

        public Models.UpStore.UpStore UpStoreGetByLink(string link)
        {
            return new UpStoreDataAccess(installAttributes, logger).UpStoreGetByLink(link);
        }

        /// <summary>
        /// Stores a partner lead (the partner's sign-up data as JSON).
        /// </summary>
        public bool SaveUpStoreLead(PartnersEnum partnerID, string contentJson)
        {
            return new UpStoreDataAccess(installAttributes, logger).SaveUpStoreLead(partnerID, contentJson);
        }

        /// <summary>
        /// After a gateway confirms the payment of an order: an order of a signature plan becomes
        /// the install's signature.
        /// </summary>
        public void UpstorePaymentAfterConfirm(string signaturePlanID, int orderID)
        {
            if (!string.IsNullOrEmpty(signaturePlanID))
                new UpStoreDataAccess(installAttributes, logger).UPStoreOrderSetSignature(orderID);
        }

        /// <summary>
        /// An UpStore product (package), with the coupon's price when one is given.
        /// </summary>
        public UpStoreProduct ProductGet(int productID, int? couponID)
        {
            return new UpStoreDataAccess(installAttributes, logger).UpStoreProductGet(productID, couponID);
        }

        public int CertificateSeedGet()
        {
            return new UpStoreDataAccess(installAttributes, logger).CertificateSeedGet();
        }

        /// <summary>
        /// The transaction ID of the install's last order in that e-shop.
        /// </summary>
        public string LastOrderTransactionIDGet(int upStoreID)
        {
            return new UpStoreDataAccess(installAttributes, logger).LastOrderTransactionIDGet(upStoreID);
        }

        public enum UpstoreEshop
        {
            HealthEshop = 1,
        }
    }
}
