/*
 * Stores and reads JSON transaction text for a sale order, with each call keyed by the install's
 * ClientId, the fixed PartnerId 9 and the sale order ID. Cart-order and purchase responses go to
 * two different save commands, and GetPartnerTransaction reads one string back through
 * EcommerceCarrierPartnerTransactionGet.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Partners
{
    public class MelhorEnvioDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public MelhorEnvioDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The JSON is passed on as given, with no parsing or checking here. The value 9 is written
        /// out separately in all three methods, so all three must change together for reads to keep
        /// matching saves.
        /// </summary>
        public void SaveCartOrderResponse(int saleOrderId, string jsonCartOrderResponse)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PartnerId", 9);
            parameters.Add("SaleOrderId", saleOrderId);
            parameters.Add("JsonTransaction", jsonCartOrderResponse);

            Database.Execute("EcommerceCarrierPartnerTransactionSave", parameters, logger, 180);
        }

        public void SavePurchaseResponse(int saleOrderId, string jsonPurchaseResponse)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PartnerId", 9);
            parameters.Add("SaleOrderId", saleOrderId);
            parameters.Add("JsonTransaction", jsonPurchaseResponse);

            Database.Execute("EcommerceCarrierPartnerPurchaseSave", parameters, logger, 180);
        }

        /// <summary>
        /// Uses the same three keys as SaveCartOrderResponse and returns one string through
        /// QuerySingleOrDefault.
        /// </summary>
        public string GetPartnerTransaction(int saleOrderId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PartnerId", 9);
            parameters.Add("SaleOrderId", saleOrderId);

            return Database.QuerySingleOrDefault<string>("EcommerceCarrierPartnerTransactionGet", parameters, logger);
        }
    }
}
