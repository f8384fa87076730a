/*
 * Reads and updates the online-store transaction result of a sale order. Each request goes to a
 * data-access object created per call with the install attributes and logger set at construction.
 */
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;

namespace RalsaZo.Business.Ecommerce
{
    public class EcommerceTransactionBusiness
    {
        #region Constructors

        public EcommerceTransactionBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Looks up by sale order id, not by transaction id.
        /// </summary>
        public EcommerceTransactionResult GetTransaction(int saleOrderID)
        {
            return new EcommerceTransactionDataAccess(installAttributes, logger).GetTransaction(saleOrderID);
        }

        public EcommerceTransactionResult UpdateTransaction(EcommerceTransactionResult transactionResult)
        {
            // The value returned comes from data access and is not necessarily the instance passed
            // in, so callers should use the return value.
            return new EcommerceTransactionDataAccess(installAttributes, logger).UpdateTransaction(transactionResult);
        }

        #endregion

        #region Fields

        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        #endregion        
    }
}
