/*
 * Reads and saves the marketplace payment settings of the current install. Get attaches the
 * payment types that may be offered. Save writes the settings only after the gateway token and
 * e-mail pass validation, and on updates it also writes the marketplace flags of the payment
 * conditions.
 */
using RalsaZo.Business.Financial;
using RalsaZo.Business.Partners.PaymentGateway;
using RalsaZo.DataAccess.Marketplace;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using System;
using System.Linq;
using System.Collections.Generic;

namespace RalsaZo.Business.Marketplace
{
    public class MarketplaceConfigurationPaymentBusiness
    {
        #region Atributos
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        #endregion

        #region .:: Construtor ::.
        public MarketplaceConfigurationPaymentBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region Métodos
        public MarketplaceConfigurationPayment Get()
        {
            MarketplaceConfigurationPayment item = new MarketplaceConfigurationPaymentDataAccess(installAttributes, logger).Get();

            // A missing record yields an empty settings object, so the caller always receives the
            // filtered payment type list.
            if (item == null) item = new MarketplaceConfigurationPayment();

            item.paymentTypes = new PaymentTypeBusiness(installAttributes, logger).ListAll();

            // Only the two payment types with these aliases are offered; a type with no EcfAlias
            // is left out.
            item.paymentTypes = item.paymentTypes.Where(x => "CREDITPAYFASTER".Equals(x.EcfAlias) || "BOLETOPAYFASTER".Equals(x.EcfAlias)).ToList();

            return item;
        }

        public MarketplaceConfigurationPayment Save(MarketplaceConfigurationPayment item)
        {
            bool valid = false;
            // Only payment type ID 1 gets a token check. Any other value leaves valid false, so
            // nothing is stored and the token error is returned.
            if (item.MarketplaceConfigurationPaymentTypeID == 1)
            {
                valid = new PayFasterBusiness(installAttributes, logger).ValidAccountTokenPayFaster(item.Token, item.Email);
            }

            if (valid)
            {
                // An ID of 0 means a new record, and payment conditions are written only on the
                // update path.
                if (item.MarketplaceConfigurationPaymentID == 0)
                {
                    new MarketplaceConfigurationPaymentDataAccess(installAttributes, logger).Insert(item);
                }
                else
                {
                    new MarketplaceConfigurationPaymentDataAccess(installAttributes, logger).Update(item);

                    if (item.paymentTypes != null)
                    {
                        foreach (RalsaZo.Models.Financial.PaymentType pt in item.paymentTypes)
                        {
                            // Inactive settings switch off every condition of each type before it
                            // is written, while active settings write the flags exactly as the
                            // caller sent them.
                            if (!item.Active)
                            {
                                pt.PaymentConditions.ForEach(pc => pc.IsMarketplaceActive = false);
                            }

                            new MarketplaceConfigurationPaymentDataAccess(installAttributes, logger)
                                .EnableDisablePaymentCondition(pt.PaymentConditions);
                        }
                    }
                }
            }
            else
            {
                // Any earlier ErrorList content is replaced by this single message.
                item.ErrorList = new List<string>();
                item.ErrorList.Add("Token ou Email inválido");
            }

            return item;
        }
        #endregion
    }
}
