/*
 * Reads and writes one configuration record and a contact email for the current installation, and
 * reads a list of email-forward exclusions, by passing named commands and Dapper parameter sets to
 * the shared Database helper. Every method except GetEmailFowardBlackList binds
 * installAttributes.ClientId as installID, so its results belong to the installation this instance
 * was built for. Beyond the two injected dependencies no state is kept between calls, so the
 * methods can be called in any order.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using System.Collections.Generic;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.DataAccess.Configuration
{
    public class CompanyConfigurationDataAccess
    {

        /// <summary>
        /// Supplies ClientId, sent as installID on each installation-scoped call; ClientId is read
        /// at the time of each call, not copied here.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CompanyConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        /// <summary>
        /// Maps the result of CompanyConfigurationGet for this installation onto the fiscal model;
        /// because this is an OrDefault read, callers should be ready for a default result when
        /// nothing matches.
        /// </summary>
        public CompanyConfiguration Get()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);

            return Database.QuerySingleOrDefault<CompanyConfiguration>("CompanyConfigurationGet", dynamicParameters
                , this.logger);

        }

        /// <summary>
        /// Reads a single string value instead of loading the whole configuration, for callers that
        /// need only the company email.
        /// </summary>
        public string CompanyGetEmail()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);

            return Database.QuerySingleOrDefault<string>("CompanyGetEmail", dynamicParameters
                , this.logger);
        }

        /// <summary>
        /// Sends every editable field of config in one command, so the caller must pass a fully
        /// populated object: a property left at its default is sent as that default, not skipped.
        /// WorkOrderTitle is the only exception. config must not be null, since each of its
        /// properties is read.
        /// </summary>
        public void Update(CompanyConfiguration config)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);
            dynamicParameters.Add("officialName", config.OfficialName);
            dynamicParameters.Add("alternativeName", config.AlternativeName);
            dynamicParameters.Add("cnpj", config.Cnpj);
            dynamicParameters.Add("cpf", config.Cpf);
            dynamicParameters.Add("ie", config.Ie);
            dynamicParameters.Add("im", config.Im);
            dynamicParameters.Add("email", config.Email);
            dynamicParameters.Add("phone", config.Phone);
            dynamicParameters.Add("whatsapp", config.Whatsapp);
            // The four delivery times and the two validity values are kept separate for purchase
            // and sale, and for orders and budgets, so each pair must be set on its own.
            dynamicParameters.Add("deliveryTimePurchaseOrder", config.DeliveryTimePurchaseOrder);
            dynamicParameters.Add("deliveryTimeSaleOrder", config.DeliveryTimeSaleOrder);
            dynamicParameters.Add("deliveryTimePurchaseBudget", config.DeliveryTimePurchaseBudget);
            dynamicParameters.Add("deliveryTimeSaleBudget", config.DeliveryTimeSaleBudget);
            dynamicParameters.Add("validityPurchaseBudget", config.ValidityPurchaseBudget);
            dynamicParameters.Add("validitySaleBudget", config.ValiditySaleBudget);
            dynamicParameters.Add("useClientCreditLimit", config.UseClientCreditLimit);
            dynamicParameters.Add("clientCreditLimit", config.ClientCreditLimit);
            dynamicParameters.Add("maximumDiscountPDV", config.MaximumDiscountPDV);
            dynamicParameters.Add("maximumDiscountOrder", config.MaximumDiscountOrder);
            dynamicParameters.Add("blockSaleWithNegativeStock", config.BlockSaleWithNegativeStock);
            dynamicParameters.Add("blockProductionWithNegativeStock", config.BlockProductionWithNegativeStock);
            dynamicParameters.Add("importXmlInStockMoves", config.ImportXmlInStockMoves);
            dynamicParameters.Add("createItemFromPurchaseStockMoves", config.CreateItemFromPurchaseStockMoves);
            dynamicParameters.Add("createItemFromSaleStockMoves", config.CreateItemFromSaleStockMoves);
            dynamicParameters.Add("receiveStockExpirationNotifications", config.ReceiveStockExpirationNotifications);
            dynamicParameters.Add("useDaylightSaving", config.UseDaylightSaving);
            dynamicParameters.Add("timeZone", config.TimeZone);
            dynamicParameters.Add("useBillet", config.UseBillet);
            dynamicParameters.Add("billetAccount", config.BilletAccount);
            dynamicParameters.Add("billetWallet", config.BilletWallet);
            dynamicParameters.Add("billetTransferor", config.BilletTransferor);
            dynamicParameters.Add("billetInstructions", config.BilletInstructions);
            dynamicParameters.Add("useBartab", config.UseBartab);
            dynamicParameters.Add("useBartabServer", config.UseBartabServer);
            dynamicParameters.Add("useKitchenPrinter", config.UseKitchenPrinter);
            dynamicParameters.Add("defaultFatState", config.DefaultFatState);
            dynamicParameters.Add("pdvDeliveryMinimumTime", config.PdvDeliveryMinimumTime);
            dynamicParameters.Add("pdvDeliveryMaximumTime", config.PdvDeliveryMaximumTime);
            dynamicParameters.Add("usePdvDelivery", config.UsePdvDelivery);
            dynamicParameters.Add("enableExchangeCoupon", config.EnableExchangeCoupon);
            dynamicParameters.Add("EnableStockPdv", config.EnableStockPdv);
            dynamicParameters.Add("validityExchangeCoupon", config.ValidityExchangeCoupon);
            dynamicParameters.Add("isCnpjActive", config.IsCnpjActive);
            dynamicParameters.Add("RuralProducer", config.RuralProducer);
            dynamicParameters.Add("useWaiterServiceTip", config.UseWaiterServiceTip);
            dynamicParameters.Add("UseHiddenCloseOperation", config.UseHiddenCloseOperation);
            dynamicParameters.Add("StockValorizationMethod", config.StockValorizationMethod);
            dynamicParameters.Add("CashFreeLimit", config.CashFreeLimit);
            dynamicParameters.Add("defaultPrintFormat", config.DefaultPrintFormat);
            dynamicParameters.Add("UseIpiInImportXml", config.UseIpiInImportXml);
            // WorkOrderTitle is bound only when it has text; for null or "" the parameter is left
            // out entirely, so the command gets no WorkOrderTitle value at all rather than an
            // empty one.
            if (!string.IsNullOrEmpty(config.WorkOrderTitle))
                dynamicParameters.Add("WorkOrderTitle", config.WorkOrderTitle);

            Database.Execute("CompanyConfigurationUpdate", dynamicParameters, this.logger, 180);
        }

        /// <summary>
        /// The parameter set is empty, so unlike the other methods here nothing
        /// installation-specific is sent to EmailFowardBlackListGet.
        /// </summary>
        public List<string> GetEmailFowardBlackList()
        {
            var dynamicParameters = new DynamicParameters();
            return Database.Query<string>("EmailFowardBlackListGet", dynamicParameters
                , this.logger);
        }
    }
}
