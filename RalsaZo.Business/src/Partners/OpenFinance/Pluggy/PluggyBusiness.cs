/*
 * Connects an install to the open finance aggregator. It obtains an API key and the client's item
 * ID, calls PluggyApiClient with them, and turns the results into the application's account, OFX
 * and bank statement models. Both values are shared through Redis: the key comes from Auth, and
 * the item ID comes from the stored partner configuration when the cache misses. Transactions are
 * fetched, sorted and de-duplicated in TransactionList, then turned into OFX entries by
 * LoadOpenFinance or into statement entries by LoadOpenFinanceBankStatement. Local account records
 * and bank lookups go through FinancialAccountBusiness and BankBusiness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalsaZo.Business.Financial;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Pluggy;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.OpenFinance.Pluggy
{
    /// <summary>
    /// Business layer for the aggregator. The API key and the item ID (per client) are cached in
    /// Redis for two hours, so a new key or item is picked up at most that long after it
    /// changes unless one of the setters runs.
    /// </summary>
    public class PluggyBusiness : IOpenFinanceBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PluggyApiClient pluggyApiClient;

        /// <summary>
        /// The API key cache key carries no install or client part, so every install that uses this
        /// cache shares it; the item ID key is scoped to the client in the constructor.
        /// </summary>
        private readonly string API_KEY = "PluggyApiKey";
        /// <summary>
        /// The constructor appends ':' and the client ID, so for client 42 this becomes
        /// PluggyItemID:42.
        /// </summary>
        private readonly string ITEM_ID = "PluggyItemID";

        public PluggyBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.ITEM_ID = this.ITEM_ID + ":" + installAttributes.ClientId;

            pluggyApiClient = new PluggyApiClient(logger);
        }

        /// <summary>
        /// Maps only the first BANK account of the item and combines it with the item's connector
        /// name; the result is returned unsaved, and AccountSave is the separate step that stores
        /// it.
        /// </summary>
        public FinancialAccount AccountGet()
        {
            BankAccount account = OpenFinanceAccountGet();

            if (account == null)
                throw new Exception("Nenhuma contra encontrada!");

            var retrievedResult = AccountRetrieve();

            return BankAccountParseFinancialAccount(account, retrievedResult);
        }

        private Item AccountRetrieve()
        {
            string apiKey = Auth();
            string itemID = getItemID();
            return pluggyApiClient.AccountRetrieve(apiKey, itemID);
        }

        /// <summary>
        /// With a non-empty account ID, the single-account endpoint is used. With null or empty,
        /// the first account of the item's list is returned, or null when that list is empty.
        /// </summary>
        public BankAccount OpenFinanceAccountGet(string openFinanceAccountID = null)
        {
            string apiKey = Auth();
            string itemID = getItemID();

            if (!string.IsNullOrEmpty(openFinanceAccountID))
            {
                return pluggyApiClient.AccountGet(apiKey, itemID, openFinanceAccountID);
            }

            return pluggyApiClient.AccountGet(apiKey, itemID).FirstOrDefault();
        }

        /// <summary>
        /// Reads the locally stored open finance accounts; no aggregator call is made.
        /// </summary>
        public List<FinancialAccount> AccountList()
        {
            FinancialAccountBusiness financialAccountBusiness = new FinancialAccountBusiness(installAttributes, logger);
            return financialAccountBusiness.ListOpenFinanceAccounts();
        }

        public FinancialAccount AccountSave(FinancialAccount account)
        {
            FinancialAccountBusiness financialAccountBusiness = new FinancialAccountBusiness(installAttributes, logger);
            return financialAccountBusiness.Save(account);
        }

        /// <summary>
        /// An empty cached string counts as a miss, which triggers a new key request whose result
        /// overwrites the shared cache entry.
        /// </summary>
        public string Auth()
        {
            string apiKey = RedisHelper.GetCache<string>(logger, this.API_KEY);
            if (!string.IsNullOrEmpty(apiKey))
            {
                return apiKey;
            }

            apiKey = pluggyApiClient.Auth();
            RedisHelper.SetCache<string>(logger, this.API_KEY, apiKey, TimeSpan.FromHours(2));

            return apiKey;
        }

        /// <summary>
        /// Saves the configuration through PartnersBusiness and caches the id from the ConfigJson
        /// it returns, so getItemID sees the new item at once instead of after the old entry
        /// expires.
        /// </summary>
        public void UserConfigurationSave(string userConfiguration)
        {
            var item = JsonHelper.Deserialize<Item>(new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigSave(PartnersEnum.Pluggy, userConfiguration, null, true).ConfigJson);
            RedisHelper.SetCache(logger, this.ITEM_ID, item.id, TimeSpan.FromHours(2));
        }

        public string WidgetConnectionTokenGet()
        {
            string apiKey = Auth();
            string itemID = getItemID();
            // The numeric client ID becomes the clientUserId of the connect token.
            return pluggyApiClient.ConnectTokenGet(apiKey, installAttributes.ClientId, itemID);
        }

        /// <summary>
        /// Reads the cache first and then the stored partner configuration. With no configuration
        /// or an empty ConfigJson, it returns an empty string and caches nothing, so every later
        /// call reads the configuration again until one exists.
        /// </summary>
        private string getItemID()
        {
            string itemID = RedisHelper.GetCache<string>(logger, this.ITEM_ID);
            if (!string.IsNullOrEmpty(itemID))
            {
                return itemID;
            }

            var cfg = new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigGet(PartnersEnum.Pluggy);
            if (cfg == null || string.IsNullOrEmpty(cfg.ConfigJson))
                return string.Empty;

            var item = JsonHelper.Deserialize<Item>(cfg.ConfigJson);
            setItemID(item.id);

            return item.id;
        }

        private void setItemID(string id)
        {
            RedisHelper.SetCache(logger, this.ITEM_ID, id, TimeSpan.FromHours(2));
        }

        /// <summary>
        /// Name and BankName both receive the upper-cased connector name, and OpenFinanceLink keeps
        /// the aggregator's account ID.
        /// </summary>
        private FinancialAccount BankAccountParseFinancialAccount(BankAccount account, Item accountRetrieve)
        {
            FinancialAccount financialAccount = new FinancialAccount();
            financialAccount.Active = true;
            financialAccount.Name = accountRetrieve.connector.name.ToUpper();
            financialAccount.BankName = accountRetrieve.connector.name.ToUpper();
            financialAccount.OpenFinanceLink = account.Id;
            financialAccount.Partner = PartnersEnum.Pluggy;
            financialAccount.Active = true;
            financialAccount.IsDefault = false;
            financialAccount.IsInternal = false;

            // The bank number must parse as an integer and match a known bank; otherwise the
            // mapping throws before any account number is read.
            int bankNumber = 0;
            if (!int.TryParse(GetBankNumber(account), out bankNumber))
                throw new Exception("Número do banco não encontrado no payload");

            financialAccount.Bank = new BankBusiness(installAttributes, logger).GetByBankNumber(bankNumber);
            if (financialAccount.Bank == null)
                throw new Exception("Banco não encontrado!");

            financialAccount.BankID = financialAccount.Bank.BankID;
            financialAccount.AccountNumber = GetAccountNumber(account);
            financialAccount.AccountDigit = GetAccountDigit(account);

            return financialAccount;
        }

        private string GetBankNumber(BankAccount account)
        {
             // Takes the text before the first '/', so "123/4567" gives "123". A TransferNumber
             // with no '/' makes IndexOf return -1, and Substring then throws
             // ArgumentOutOfRangeException.
             return account.BankData.TransferNumber.Substring(0, account.BankData.TransferNumber.IndexOf("/"));
        }

        private string GetAccountNumber(BankAccount account)
        {
            // Keeps the leading run of digits, so "12345-6" gives "12345"; a number that starts
            // with a non-digit throws.
            Regex regex = new Regex(@"^\d+");
            var match = regex.Match(account.Number);

            if (match.Success)
            {
                return match.Value;
            }
            else
            {
                throw new ArgumentException("Formato de conta inválido.");
            }
        }

        private string GetAccountDigit(BankAccount account)
        {
            // Requires a dash followed by exactly one final digit: "12345-6" gives "6", while both
            // "12345" and "1234-56" throw.
            Regex regex = new Regex(@"-(\d)$");
            var match = regex.Match(account.Number);

            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            else
            {
                throw new ArgumentException("Formato de conta inválido.");
            }
        }

        /// <summary>
        /// Fetches every page for the account and sorts the transactions by CreatedAt, ascending.
        /// It keeps the first occurrence of each transaction whose ID, type, date, amount, balance
        /// and description all match. An empty result throws instead of returning an empty list.
        /// </summary>
        public List<Transaction> TransactionList(string openFinanceAccountID, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            string apiKey = Auth();
            var response = pluggyApiClient.TransactionList(apiKey, openFinanceAccountID, dateFrom, dateTo);
            if (response == null || !response.Any())
                throw new Exception("Conta Open Finance não possui transações.");
            
            if (response.Count == 0)
                return response;

            // List.Sort is not stable, so transactions with equal CreatedAt have no guaranteed
            // relative order afterwards.
            response.Sort(new Comparison<Transaction>((x, y) =>
            {
                if (x.CreatedAt == y.CreatedAt)
                    return 0;
                if (x.CreatedAt > y.CreatedAt)
                    return 1;
                return -1;
            }));
            
            List<Transaction> distinctList = new List<Transaction>();
            response.ForEach(t =>
            {
                // Each transaction is compared against every one already kept; two entries with
                // the same ID but a different amount, for example, are both kept.
                if (distinctList.FirstOrDefault(x =>
                    x.Id == t.Id &&
                    x.Type == t.Type &&
                    x.Date == t.Date &&
                    x.Amount == t.Amount &&
                    x.Balance == t.Balance &&
                    x.Description == t.Description
                ) == null)
                    distinctList.Add(t);
            });
            return distinctList;
        }

        /// <summary>
        /// Builds an OFX-style file from the account's transactions. They are re-sorted by Date,
        /// since TransactionList ordered them by CreatedAt, so the first and last entries give
        /// StartDate and EndDate.
        /// </summary>
        public OfxFile LoadOpenFinance(int accountID, string openFinanceLink, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var transactions = TransactionList(openFinanceLink, dateFrom, dateTo);

            if (transactions == null || !transactions.Any())
                throw new Exception("Conta Open Finance não possui transações.");

            //Sort transactions
            transactions.Sort(new Comparison<Transaction>((x, y) =>
            {
                if (x.Date == y.Date)
                    return 0;
                if (x.Date > y.Date)
                    return 1;
                return -1;
            }));
            //Buscar dados da conta.
            FinancialAccount ralsazoAccount = new FinancialAccountBusiness(installAttributes, logger).Get(accountID);
            // The local account supplies the bank, agency and account number; int.Parse below
            // throws if the stored bank number is not numeric.
            if (ralsazoAccount == null)
                throw new Exception("Conta Open Finance referenciada inexistente");
            //Montar arquivo OFX
            Transaction t_first = transactions.First();
            Transaction t_last = transactions.Last();
            // Agency and account get a dash and digit only when a digit exists: number 1234 with
            // digit 5 gives "1234-5", and without a digit it gives just "1234".
            OfxFile currentFile = new OfxFile()
            {
                Source = FinancialDataSourceEnum.OpenFinance,
                StartDate = t_first.Date.ToString("yyyy-MM-dd HH:mm:ss"),
                EndDate = t_last.Date.ToString("yyyy-MM-dd HH:mm:ss"),
                Bank = int.Parse(ralsazoAccount.Bank.BankNumber),
                AccountID = ralsazoAccount.AccountID,
                Agency = ralsazoAccount.AgencyNumber + (string.IsNullOrEmpty(ralsazoAccount.AgencyDigit) ? string.Empty : "-" + ralsazoAccount.AgencyDigit),
                Account = ralsazoAccount.AccountNumber + (string.IsNullOrEmpty(ralsazoAccount.AccountDigit) ? string.Empty : "-" + ralsazoAccount.AccountDigit),
            };

            var entries = new List<OfxFileEntry>();
            transactions.ForEach((t) =>
            {
                // The aggregator's transaction ID serves as both Checknum and Code.
                entries.Add(new OfxFileEntry()
                {
                    Value = (decimal)t.Amount,
                    Description = t.Description,
                    Date = t.Date.ToString("yyyy-MM-dd HH:mm:ss"), //2021-09-08T09:00:00.000Z
                    Checknum = t.Id,
                    Code = t.Id
                });
            });

            // The data layer receives the built entries and returns the list stored on the file;
            // SetAccountEntries then stamps the account, agency and account ID onto each entry.
            currentFile.Entries = new OfxDataAccess(installAttributes, logger).LoadOfxEntriesFull(accountID, entries);
            SetAccountEntries(currentFile);

            return currentFile;
        }

        /// <summary>
        /// Unlike LoadOpenFinance, a lack of transactions does not throw here. Any exception from
        /// TransactionList, including its empty-result one, is swallowed and leaves a statement
        /// that carries only the current balance.
        /// </summary>
        public BankStatement LoadOpenFinanceBankStatement(int accountID, string openFinanceLink, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            //Buscar dados da conta.
            FinancialAccount ralsazoAccount = new FinancialAccountBusiness(installAttributes, logger).Get(accountID);
            if (ralsazoAccount == null)
                throw new Exception("Conta Open Finance referenciada inexistente");

            // Missing bounds default to the 30 days ending now; with only dateTo given, dateFrom
            // is 30 days before it at the same time of day. The API still receives only the date
            // part of each bound.
            if (!dateTo.HasValue)
                dateTo = DateTime.Now;

            if (!dateFrom.HasValue)
                dateFrom = dateTo.Value.AddDays(-30);

            //Montar Extrato
            var bankStatement = new BankStatement()
            {
                Source = FinancialDataSourceEnum.OpenFinanceBankStatement,
                StartDate = dateFrom.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                EndDate = dateTo.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                Bank = int.Parse(ralsazoAccount.Bank.BankNumber),
                AccountID = ralsazoAccount.AccountID,
                Agency = ralsazoAccount.AgencyNumber + (string.IsNullOrEmpty(ralsazoAccount.AgencyDigit) ? string.Empty : "-" + ralsazoAccount.AgencyDigit),
                Account = ralsazoAccount.AccountNumber + (string.IsNullOrEmpty(ralsazoAccount.AccountDigit) ? string.Empty : "-" + ralsazoAccount.AccountDigit),
            };

            // get account info for the current balance
            var account = OpenFinanceAccountGet(openFinanceLink);
            // A null or empty openFinanceLink falls back to the item's first account. The balance
            // is read before the transactions, so the statement carries it even when no
            // transactions are found.
            bankStatement.CurrentBalance = (decimal)account.Balance;
            bankStatement.CurrentBalanceUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // get transactions statements 
            List<Transaction> transactions = null;
            try
            {
                transactions = TransactionList(openFinanceLink, dateFrom, dateTo);
            }
            catch (Exception)
            {
                transactions = new List<Transaction>();
            }

            if (transactions == null || transactions.Count < 1)
                return bankStatement;

            //Sort transactions
            transactions.Sort(new Comparison<Transaction>((x, y) =>
            {
                if (x.Date == y.Date)
                    return 0;
                if (x.Date > y.Date)
                    return 1;
                return -1;
            }));          

            // Balance is set only on this path, to the same current balance, so a statement
            // returned early leaves Balance at its default.
            bankStatement.Balance = (decimal)account.Balance;
            var entries = new List<BankStatementEntry>();
            transactions.ForEach((t) =>
            {
                entries.Add(new BankStatementEntry()
                {
                    Code = t.Id,
                    Value = (decimal)t.Amount,
                    Description = t.Description,
                    Date = t.Date.ToString("yyyy-MM-dd HH:mm:ss"), //2021-09-08T09:00:00.000Z
                    Checknum = t.Id
                });
            });

            bankStatement.Entries = new DataAccess.Financial.BankStatementDataAccess(installAttributes, logger).LoadBankStatetmentEntries(accountID, entries);
            return bankStatement;
        }

        /// <summary>
        /// Copies the file's formatted account and agency and its account ID onto each stored
        /// entry; a null entry list is left as it is.
        /// </summary>
        private void SetAccountEntries(OfxFile currentFile)
        {
            if (currentFile.Entries == null)
                return;

            currentFile.Entries.ForEach(entries =>
            {
                entries.Account = currentFile.Account;
                entries.Agency = currentFile.Agency;
                entries.AccountID = currentFile.AccountID;
            });
        }
    }
}
