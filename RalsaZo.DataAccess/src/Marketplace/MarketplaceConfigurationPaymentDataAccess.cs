/*
 * Reads and writes the payment configuration of the current install, and switches payment
 * conditions on or off for the marketplace, all through the shared Database helper. Each public
 * method builds a fresh DynamicParameters set whose first entry is the install's ClientId as
 * installID, so every command runs for that install. Insert writes the returned key back onto the
 * model it was given. The payment-condition toggle sends its whole list as one table-valued
 * parameter built by the private helper.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;

namespace RalsaZo.DataAccess.Marketplace
{
    public class MarketplaceConfigurationPaymentDataAccess
    {
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public MarketplaceConfigurationPaymentDataAccess(RalsaZo.Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Runs the stored procedure with only installID and maps the first row returned to the
        /// model. What comes back when there is no row is decided by Database.QueryFirstOrDefault.
        /// </summary>
        public MarketplaceConfigurationPayment Get()
        {
            var p = new DynamicParameters();

            p.Add("installID", installAttributes.ClientId);

            var marketplaceConfigurationPayment = Database.QueryFirstOrDefault<MarketplaceConfigurationPayment>
                ("MarketplaceConfigurationPaymentGet", p, logger, CommandType.StoredProcedure);

            return marketplaceConfigurationPayment;
        }

        /// <summary>
        /// Sends every field except the ID, then stores the command's scalar result as the ID on
        /// paymentConfig, so callers read the new key from the object they passed in.
        /// </summary>
        public void Insert(RalsaZo.Models.Marketplace.MarketplaceConfigurationPayment paymentConfig)
        {
            var p = new DynamicParameters();

            p.Add("installID", installAttributes.ClientId);
            p.Add("MarketplaceConfigurationPaymentTypeID", paymentConfig.MarketplaceConfigurationPaymentTypeID);
            p.Add("Email", paymentConfig.Email);
            p.Add("Token", paymentConfig.Token);
            p.Add("Active", paymentConfig.Active);

            var paymentConfigurationID = Database.ExecuteScalar("MarketplaceConfigurationPaymentInsert", p, logger);

            paymentConfig.MarketplaceConfigurationPaymentID = paymentConfigurationID;
        }

        /// <summary>
        /// Takes the same parameters as Insert plus MarketplaceConfigurationPaymentID, which picks
        /// the row to change. The scalar result is not read.
        /// </summary>
        public void Update(RalsaZo.Models.Marketplace.MarketplaceConfigurationPayment paymentConfig)
        {
            var p = new DynamicParameters();

            p.Add("installID", installAttributes.ClientId);
            p.Add("MarketplaceConfigurationPaymentID", paymentConfig.MarketplaceConfigurationPaymentID);
            p.Add("MarketplaceConfigurationPaymentTypeID", paymentConfig.MarketplaceConfigurationPaymentTypeID);
            p.Add("Email", paymentConfig.Email);
            p.Add("Token", paymentConfig.Token);
            p.Add("Active", paymentConfig.Active);

            Database.ExecuteScalar("MarketplaceConfigurationPaymentUpdate", p, logger);
        }

        /// <summary>
        /// Sends the whole list in one command as a table-valued parameter of the named SQL type,
        /// so every flag is applied in a single call.
        /// </summary>
        public void EnableDisablePaymentCondition(List<RalsaZo.Models.Financial.PaymentCondition> paymentConditionList)
        {
            var tableValue = CreateMarketplacePaymentConditionParameter(paymentConditionList);

            var p = new DynamicParameters();

            p.Add("installID", installAttributes.ClientId);
            p.Add("MarketplacePaymentCondition", Database.GetTableValueParameter(tableValue, "dbo.MarketplacePaymentConditionTableType"));

            Database.Execute("EnableDisableMarketplacePaymentCondition", p, logger);
        }

        #region Private Methods
        /// <summary>
        /// Column order and types must match dbo.MarketplacePaymentConditionTableType, because
        /// table-valued parameter columns are matched by position. A null list yields an empty
        /// table that still has both columns, so the command runs with zero rows. For example,
        /// conditions 3 (active) and 5 (inactive) become rows (3, true) and (5, false).
        /// </summary>
        private DataTable CreateMarketplacePaymentConditionParameter(List<RalsaZo.Models.Financial.PaymentCondition> paymentConditionList)
        {
            var tableValue = new DataTable();

            tableValue.Columns.Add("id_payment_condition", typeof(int));
            tableValue.Columns.Add("in_active_marketplace", typeof(bool));

            if (paymentConditionList != null)
            {
                foreach (var item in paymentConditionList)
                {
                    tableValue.Rows.Add(item.PaymentConditionID, item.IsMarketplaceActive);
                }
            }

            return tableValue;
        }
        #endregion
    }
}
