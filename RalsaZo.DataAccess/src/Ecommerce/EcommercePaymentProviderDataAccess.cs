/*
 * Reads and writes payment provider settings for the current install through two stored
 * procedures. List returns the rows that the list procedure yields for the install's ClientId.
 * Save takes any number of providers and runs the save procedure once for each non-null entry. It
 * builds the parameter set anew for each entry, always sending the identifying and account fields
 * and adding the optional settings only when they carry a value.
 */
using System.Collections.Generic;
using Dapper;
using RalsaZo.Models;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Erp;
using RalsaZo.Utils;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.DataAccess.Ecommerce
{
	public class EcommercePaymentProviderDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommercePaymentProviderDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the providers for this install only, because the procedure receives ClientId.
        /// </summary>
        public List<EcommercePaymentProvider> List()
        {
            //Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<EcommercePaymentProvider>("EcommercePaymentProviderList", parameters, logger);
        }

        /// <summary>
        /// Salva os registros
        /// </summary>
        /// <param name="payments"></param>
        public void Save(params EcommercePaymentProvider[] payments)
        {
            // With no arguments the loop never runs; with Save(a, null, b) only a and b are
            // written, each in its own procedure call, in the order given.
            foreach (EcommercePaymentProvider paymentProvider in payments)
            {
                if (paymentProvider != null)
                {
                    // Cria os parâmetros do Procedure
                    DynamicParameters parameters = new DynamicParameters();
                    parameters.Add("installID", installAttributes.ClientId);
                    parameters.Add("paymentProviderID", paymentProvider.PaymentProviderID);
                    // Any value other than false is sent as true. If the property is nullable,
                    // null therefore counts as active.
                    parameters.Add("isActive", paymentProvider.IsActive != false ? true : false);

                    // Authorized is sent only when it has a value, and then as that value; when it
                    // is null the parameter is left out.
                    if (paymentProvider.Authorized != null)
                        parameters.Add("authorized", paymentProvider.Authorized != null && paymentProvider.Authorized.Value != false ? true : false);

                    // Account, inquireKey and token are always sent, even when they are null.
                    parameters.Add("account", paymentProvider.Account);
                    parameters.Add("inquireKey", paymentProvider.InquireKey);
                    parameters.Add("token", paymentProvider.Token);

                    // The remaining settings are added only when they are non-null, so an unset
                    // value is omitted instead of being passed as null.
                    if (paymentProvider.Wallet != null)
                        parameters.Add("Wallet", paymentProvider.Wallet);

                    if (paymentProvider.InstallmentsWithNoInterest != null)
                        parameters.Add("installmentsWithNoInterest", paymentProvider.InstallmentsWithNoInterest);

                    if (paymentProvider.InstallmentsWithInterest != null)
                        parameters.Add("installmentsWithInterest", paymentProvider.InstallmentsWithInterest);

                    if (paymentProvider.MinimumInstallmentValue != null)
                        parameters.Add("minimumInstallmentValue", paymentProvider.MinimumInstallmentValue);

                    if (paymentProvider.InterestRate != null)
                        parameters.Add("interestRate", paymentProvider.InterestRate);

                    // AccountAPI is skipped when it is empty as well as when it is null.
                    if (!string.IsNullOrEmpty(paymentProvider.AccountAPI))
                        parameters.Add("AccountAPI", paymentProvider.AccountAPI);

                    // Executa o Procedure
                    Database.Execute("EcommercePaymentProviderSave", parameters, logger);
                }
            }
        }

    }
}
