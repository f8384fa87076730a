/*
 * Reads and writes financial accounts of the current install, each call sending the install's
 * ClientId with its own arguments to a named database command. Insert and Update copy the
 * account's fields into parameters, and Insert writes the new id back onto the passed object. Get
 * and GetByBankNumber read an account row and its bank as two result sets and join them in memory.
 * The open finance link is written by Insert and SetOpenFinanceLink, but Update leaves it out.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess.Financial
{
    public class FinancialAccountDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialAccountDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// page and pageSize go both into the query parameters and to ExecutePagedList; a null or
        /// empty searchString is left out rather than sent blank.
        /// </summary>
        public PagedList<FinancialAccount> GetPagedList(int page = 1, int pageSize = 20, String searchString = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(searchString))
            {
                parameters.Add("searchString", searchString);
            }

            return Database.ExecutePagedList<FinancialAccount>("AccountPagedList", page, pageSize, parameters, logger);
        }

        public List<FinancialAccount> List(int? accountID = null, PartnersEnum? partnersEnum = null, bool hasOpenFinance = false)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            // HasOpenFinance is always sent, so the default false is passed as a real value rather
            // than left out.
            parameters.Add("HasOpenFinance", hasOpenFinance);

            if (accountID.HasValue)
            {
                parameters.Add("AccountID", accountID);
            }

            // The enum is sent as its integer value under PartnerID.
            if (partnersEnum != null)
            {
                parameters.Add("PartnerID", (int)partnersEnum);
            }

            return Database.Query<FinancialAccount>("AccountList", parameters, logger);
        }

        public void Insert(FinancialAccount account)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Name", account.Name);
            parameters.Add("Active", account.Active);
            parameters.Add("IsDefault", account.IsDefault);
            parameters.Add("IsInternal", account.IsInternal);
            parameters.Add("BankID", account.BankID);
            parameters.Add("AgencyNumber", account.AgencyNumber);
            parameters.Add("AgencyDigit", account.AgencyDigit);
            parameters.Add("AccountNumber", account.AccountNumber);
            parameters.Add("AccountDigit", account.AccountDigit);
            parameters.Add("BankAgreementWallet", account.BankAgreementWallet);
            parameters.Add("OpenFinanceLink", account.OpenFinanceLink);

            // PartnerID is added only when the account has a partner; without one, no PartnerID
            // parameter is sent.
            if (account.Partner.HasValue)
            {
                parameters.Add("PartnerID", account.Partner);
            }

            // The scalar the command returns becomes the account's AccountID, so the caller's
            // object holds its new id after the call.
            account.AccountID = Database.ExecuteScalar("AccountInsert", parameters, logger);
        }

        /// <summary>
        /// Sends the same fields as Insert plus AccountID to select the row, but no
        /// OpenFinanceLink; SetOpenFinanceLink writes that value.
        /// </summary>
        public void Update(FinancialAccount account)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("AccountID", account.AccountID);
            parameters.Add("Name", account.Name);
            parameters.Add("Active", account.Active);
            parameters.Add("IsDefault", account.IsDefault);
            parameters.Add("IsInternal", account.IsInternal);
            parameters.Add("BankID", account.BankID);
            parameters.Add("AgencyNumber", account.AgencyNumber);
            parameters.Add("AgencyDigit", account.AgencyDigit);
            parameters.Add("AccountNumber", account.AccountNumber);
            parameters.Add("AccountDigit", account.AccountDigit);
            parameters.Add("BankAgreementWallet", account.BankAgreementWallet);

            if (account.Partner.HasValue)
            {
                parameters.Add("PartnerID", account.Partner);
            }

            Database.Execute("AccountUpdate", parameters, logger);
        }

        /// <summary>
        /// Scopes the delete by the install's ClientId as well as by the account id.
        /// </summary>
        public void Delete(int accountID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("AccountID", accountID);
            Database.Execute("AccountDelete", parameters, logger);
        }

        public FinancialAccount Get(int accountID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("AccountID", accountID);

            // The first result set holds the account and the second its bank; the bank is attached
            // only when an account came back.
            var result = Database.QueryMultiple<FinancialAccount, Bank>("AccountGet", parameters, logger);

            var account = result.Result1.FirstOrDefault();
            if (account != null)
            {
                account.Bank = result.Result2.FirstOrDefault();
            }                       

            // Returns null when no account matches the id for this install.
            return account;
        }

        /// <summary>
        /// Finds an account by bank number and account reference, joining its bank the same way as
        /// Get; returns null when no row matches.
        /// </summary>
        public FinancialAccount GetByBankNumber(int bankNumber, string accountReference)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("bankNumber", bankNumber);
            parameters.Add("accountReference", accountReference);

            var result = Database.QueryMultiple<FinancialAccount, Bank>("AccountGetByBankNumber", parameters, logger);

            var account = result.Result1.FirstOrDefault();
            if (account != null)
            {
                account.Bank = result.Result2.FirstOrDefault();
            }

            return account;
        }

        /// <summary>
        /// Records a partner's open finance link for an account; the partner id is always sent,
        /// while the link is sent only when non-empty and the person type only when not null.
        /// </summary>
        public void SetOpenFinanceLink(int accountID, PartnersEnum partnerEnum, string openFinanceLink = null, bool? openFinancePersonType = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("AccountID", accountID);
            parameters.Add("PartnerID", (int)partnerEnum);

            if (!string.IsNullOrEmpty(openFinanceLink))
            {
                parameters.Add("OpenFinanceLink", openFinanceLink);
            }

            if (openFinancePersonType != null)
            {
                parameters.Add("OpenFinancePersonType", openFinancePersonType);
            }

            Database.Execute("AccountSetOpenFinanceLink", parameters, logger);
        }
    }
}
