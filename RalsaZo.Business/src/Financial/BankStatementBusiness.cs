/*
 * Routes digital-account statement and OFX requests to the banking partner linked to a financial
 * account. GetBankStatement and GetOfxFile both load the account through FinancialAccountBusiness
 * first. They then switch on its Partner to pick the Bs2, FitBank or BtgPactual business class,
 * which builds the result, and any other partner ends in an exception. Every partner class is
 * created per call from the stored install attributes and logger, so nothing is kept between
 * calls.
 */
using System;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;

namespace RalsaZo.Business.Financial
{
    public class BankStatementBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BankStatementBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Only Bs2 is checked: if the install has a Bs2 account the result is Bs2, otherwise null,
        /// even when other partners are set up.
        /// </summary>
        public PartnersEnum? GetBankingPartner()
        {
            if (new Business.Partners.Bs2Business(this.installAttributes, logger).HasAccount())
            {
                return PartnersEnum.Bs2;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The account always comes from FitBank, whatever partner GetBankingPartner reports.
        /// </summary>
        public FinancialAccount GetBankingAccount()
        {
            return new Business.Partners.FitBank.FitBankBusiness(this.installAttributes, logger).GetFinancialAccount();
        }
        /// <summary>
        /// Extrato de conta
        /// </summary>
        public BankStatement GetBankStatement(int accountID, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var account = new FinancialAccountBusiness(this.installAttributes, logger).Get(accountID);

            if (account == null)
            {
                throw new Exception("Conta Digital referenciada inexistente");
            }

            // An account with no Partner is rejected here, before the switch, so the caller gets
            // the support message rather than the generic not-implemented one.
            if (!account.Partner.HasValue)
            {
                throw new Exception("Conta Digital não vinculda. Contate o Suporte.");
            }
            switch (account.Partner)
            {
                case PartnersEnum.Bs2:
                    return new Business.Partners.Bs2Business(this.installAttributes, logger).LoadBankingBankStatement(account, dateFrom, dateTo);
                case PartnersEnum.FitBank:
                    return new Business.Partners.FitBank.FitBankBusiness(this.installAttributes, logger).LoadBankingBankStatement(account, dateFrom, dateTo);
                case PartnersEnum.BtgPactual:
                    return new Business.Partners.BtgBusiness(this.installAttributes, logger).LoadBankingBankStatement(account, dateFrom, dateTo);
            }
            throw new Exception("Conta digital não implementada");
        }
        /// <summary>
        /// Baixa arquivo OFX para ser importador pelo usuário no ERP
        /// </summary>
        public OfxFile GetOfxFile(int accountID, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var account = new FinancialAccountBusiness(this.installAttributes, logger).Get(accountID);

            if (account == null)
            {
                throw new Exception("Conta Digital referenciada inexistente");
            }
            // Unlike GetBankStatement there is no HasValue check, so an account with no Partner
            // falls through the switch and throws the not-implemented exception.
            switch (account.Partner)
            {
                case PartnersEnum.Bs2:
                    return new Business.Partners.Bs2Business(this.installAttributes, logger).LoadBankingOfxFile(account, dateFrom, dateTo);
                case PartnersEnum.FitBank:
                    return new Business.Partners.FitBank.FitBankBusiness(this.installAttributes, logger).LoadBankingOfxFile(account, dateFrom, dateTo);
                case PartnersEnum.BtgPactual:
                    return new Business.Partners.BtgBusiness(this.installAttributes, logger).LoadBankingOfxFile(account, dateFrom, dateTo);
            }
            throw new Exception("Conta digital não implementada");
        }
    }
}
