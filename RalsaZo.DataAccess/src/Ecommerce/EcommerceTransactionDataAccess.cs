/*
 * Reads and updates the e-commerce payment transaction tied to a sale order, scoping both
 * procedure calls by the install's ClientId.
 */
using System.Data.SqlClient;
using Dapper;
using RalsaZo.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Ecommerce
{
    public class EcommerceTransactionDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommerceTransactionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Looks up the transaction by sale order ID alone, whereas UpdateTransaction sends both
        /// TransactionID and SaleOrderID.
        /// </summary>
        public EcommerceTransactionResult GetTransaction(int saleOrderID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SaleOrderID", saleOrderID);

            return Database.QuerySingleOrDefault<EcommerceTransactionResult>("EcommerceTransactionGet", parameters, logger);
        }

        /// <summary>
        /// Writes the token, payment link and status for the transaction, then returns the same
        /// object it was given, unchanged. Nothing is read back from the database, so any value the
        /// procedure sets does not appear in the result.
        /// </summary>
        public EcommerceTransactionResult UpdateTransaction(EcommerceTransactionResult transactionResult)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("TransactionID", transactionResult.TransactionID);
            parameters.Add("Token", transactionResult.Token);
            parameters.Add("PaymentLink", transactionResult.PaymentLink);
            parameters.Add("Status", transactionResult.Status);
            parameters.Add("SaleOrderID", transactionResult.SaleOrderID);

            Database.Execute("EcommerceTransactionUpdate", parameters, logger, 180);

            return transactionResult;
        }
    }
}
