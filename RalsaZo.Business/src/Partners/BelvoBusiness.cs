using RalsaZo.Business.Financial;
using RalsaZo.Business.Partners.Belvo;
using RalsaZo.Business.UpStore;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Belvo;
using RalsaZo.Models.UpStore;
using System;
using System.Collections.Generic;
using System.Linq;
using Threading = System.Threading.Tasks;
namespace RalsaZo.Business.Partners
{
    public class BelvoBusiness
    {
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;
        readonly BelvoApiClient apiClient;
        bool belvoActive;

        const string openFinancePrefix = "belvo-";
        const PartnersEnum partnerEnum = PartnersEnum.Belvo;
        const UpStoreEnum upStoreEnum = UpStoreEnum.Belvo;

        public BelvoBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            // The subscription is checked once, at construction. The client exists only when it is
            // active, so later calls that use apiClient directly require CheckApiIsActive or an
            // active subscription.
            belvoActive = GetBelvoActive();
            apiClient = belvoActive ? new BelvoApiClient(this.logger) : null;
        }

        /// <summary>
        /// Accepts either a bare id or a prefixed stored link and returns the bare id. For example,
        /// "abc" becomes "belvo-abc" and then "abc", and "belvo-abc" becomes "abc". Replace removes
        /// every occurrence of the prefix, not only a leading one.
        /// </summary>
        private string GetLinkId(string openFinanceLink)
        {
            if (string.IsNullOrEmpty(openFinanceLink))
                return null;

            if (openFinanceLink.IndexOf(openFinancePrefix) < 0)
                openFinanceLink = GetOpenFinanceLink(openFinanceLink);

            return openFinanceLink.Replace(openFinancePrefix, "");
        }
        /// <summary>
        /// Inverse of GetLinkId: prefixes a bare id, and leaves a value that already contains the
        /// prefix anywhere unchanged. Null or empty input gives null.
        /// </summary>
        private string GetOpenFinanceLink(string linkId)
        {
            if (string.IsNullOrEmpty(linkId))
                return null;

            if (linkId.IndexOf(openFinancePrefix) < 0)
                return openFinancePrefix + linkId;

            return linkId;
        }

        public bool GetBelvoActive()
        {
            return new UpStoreBusiness(installAttributes, logger).GetSignatureActive(UpStoreEnum.Belvo, true);
        }

        public void CheckApiIsActive()
        {
            if (!belvoActive || apiClient == null)
                throw new Exception("Integração com a Belvo inativa, acesse a UPStore verifique sua assinatura.");
        }

        public void SetOpenFinanceLink(int accountID, string openFinanceLink = null, bool? openFinancePersonType = null)
        {
            new FinancialAccountBusiness(installAttributes, logger).SetOpenFinanceLink(accountID, PartnersEnum.Belvo, GetOpenFinanceLink(openFinanceLink), openFinancePersonType);
        }
        /// <summary>
        /// The remote link is deleted before the local reference is cleared. If the delete throws,
        /// the account stays linked locally.
        /// </summary>
        public void RemoveOpenFinanceLink(int accountID, string openFinanceLink)
        {
            apiClient.LinkDelete(GetLinkId(openFinanceLink));
            new FinancialAccountBusiness(installAttributes, logger).SetOpenFinanceLink(accountID, PartnersEnum.Belvo);
        }
        public List<FinancialAccount> ListFinancialAccounts(bool linked = false)
        {
            var linksToDelete = new List<string>();
            var accountsToClear = new List<int>();

            List<FinancialAccount> accountList = new FinancialAccountBusiness(installAttributes, logger).ListOpenFinanceAccounts(linked);
            List<Bank> bankList = ListFinancialBanks();
            List<FinancialReceivableAccount> receivableAccountList = new FinancialReceivableAccountBusiness(installAttributes, logger).ListOpenFinanceReceivableAccount();

            // Every link returned for this client that no local bank or receivable account points
            // to is queued for deletion at the aggregator. An account whose link is not in the
            // returned list keeps an empty status and is cleared below. If GetLinks fails, it
            // returns null and nothing is compared or cleared.
            var links = GetLinks(installAttributes.ClientId);
            links?.ForEach(l =>
            {
                var account = accountList.FirstOrDefault(x => x.OpenFinanceLink == GetOpenFinanceLink(l.id));
                if (account == null)
                {
                    if (receivableAccountList?.Any(x => x.OpenFinanceLink == GetOpenFinanceLink(l.id)) != true)
                        linksToDelete.Add(l.id);
                }
                else
                    account.OpenFinanceStatus = l.status;
            });

            accountList.ForEach(a =>
            {
                // A stored link with no status means the aggregator did not return that link, so
                // the local reference is dropped. It is blanked in memory at once so this response
                // already shows the account as unlinked, before the background clear has run.
                if (links != null && !string.IsNullOrEmpty(a.OpenFinanceLink) && string.IsNullOrEmpty(a.OpenFinanceStatus))
                {
                    accountsToClear.Add(a.AccountID);
                    a.OpenFinanceLink = string.Empty;
                }
                a.Bank = bankList.FirstOrDefault(b => b.BankID == a.BankID);
            });

            // Runs in the background and is not awaited. The list is returned before the remote
            // deletes and local updates finish, and any exception thrown inside them is not seen
            // by this caller.
            ClearDataAsync(linksToDelete, accountsToClear);

            // With linked = true the list is narrowed to accounts whose stored link still starts
            // with the prefix, so accounts cleared above (link set to empty) drop out of the
            // result.
            if (linked == false)
                return accountList;
            else
                return accountList.Where(a => !string.IsNullOrEmpty(a.OpenFinanceLink) && a.OpenFinanceLink.IndexOf(openFinancePrefix) == 0).ToList();
        }
        public FinancialAccount GetFinancialAccount(int accountID)
        {
            var linksToDelete = new List<string>();
            var accountsToClear = new List<int>();

            FinancialAccount account = new FinancialAccountBusiness(installAttributes, logger).Get(accountID);

            if (account == null)
                return null;

            if (string.IsNullOrEmpty(account.OpenFinanceLink))
                return account;

            var link = apiClient.LinkGet(GetLinkId(account.OpenFinanceLink));

            // A missing link or one that returns errors is cleared in the background, but the
            // account is returned as it stands, with its stale link and an empty status.
            if (link == null || link.errors != null && link.errors.Any())
            {
                accountsToClear.Add(account.AccountID);
                ClearDataAsync(linksToDelete, accountsToClear);
                return account;
            }

            account.OpenFinanceStatus = link.status;
            
            return account;
        }

        public List<Bank> ListFinancialBanks()
        {
            return new BankBusiness(installAttributes, logger).List(true)
                .Where(b => (!string.IsNullOrEmpty(b.OpenFinanceLink) && b.OpenFinanceLink.IndexOf(openFinancePrefix) == 0) ||
                            (!string.IsNullOrEmpty(b.OpenFinancePersonLink) && b.OpenFinancePersonLink.IndexOf(openFinancePrefix) == 0)).ToList();
        }

        private void ClearDataAsync(List<string> links, List<int> accounts, List<int> receivableAccounts = null)
        {
            // This is fire-and-forget. ConfigureAwait on a task nobody awaits has no effect, and
            // the lambda reads apiClient, which is null when the integration is inactive.
            Threading.Task.Run(() =>
            {
                links?.ForEach(l => { apiClient.LinkDelete(GetLinkId(l)); });
                // Calls SetOpenFinanceLink with only the account id, so the link is stored as
                // null. This is how an account is unlinked locally.
                accounts?.ForEach(a => { SetOpenFinanceLink(a); });
                // A receivable account is unlinked by saving it back with a null link.
                receivableAccounts?.ForEach(r =>
                {
                    var receivableBusiness = new FinancialReceivableAccountBusiness(installAttributes, logger);
                    var receivableAccount = receivableBusiness.Get(r);
                    receivableAccount.OpenFinanceLink = null;
                    receivableBusiness.Save(receivableAccount);
                });
            }).ConfigureAwait(false);
        }
        private List<Link> GetLinks(int installId)
        {
            List<Link> links = new List<Link>();
            LinkListResponse response = null;
            int page = 0;
            try
            {
                // Pages start at 1 and continue while the response reports a next page. A
                // response that is null ends in the catch, which returns null.
                while (response == null || response.next != null)
                {
                    page++;
                    response = apiClient.LinkList(installId, page);
                    response.results?.ForEach(l => { links.Add(l); });
                }
            }
            catch
            {
                // Any API failure is swallowed here and null is returned, so callers can tell an
                // incomplete read apart from a complete list and skip clearing accounts.
                return null;
            }
            return links;
        }
        public List<Account> GetOpenFinanceAccount(string openFinanceLink, string accountCategory = "CHECKING_ACCOUNT")
        {
            var account = apiClient.AccountList(GetLinkId(openFinanceLink), accountCategory);
            if (account == null || !account.Any())
                throw new Exception("Conta não encontrada");

            return account;
        }

        private List<Transaction> GetTransactions(string openFinanceLink, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var linkId = GetLinkId(openFinanceLink);
            if (string.IsNullOrEmpty(linkId))
                throw new Exception("Link Open Finance inválido");

            var result = apiClient.TransactionList(linkId, dateFrom, dateTo);
            if (result == null || !result.Any())
                throw new Exception("Conta Open Finance não possui transações.");

            // This branch is never reached, because an empty result has already thrown above.
            if (result.Count == 0)
                return result;

            // Ordering by creation time makes the first of each duplicate group the one that is
            // kept in the loop below.
            result.Sort((Transaction x, Transaction y) =>
            {
                if (x.created_at == y.created_at)
                    return 0;

                return x.created_at > y.created_at ? 1 : -1;
            });

            var distinctList = new List<Transaction>();
            result.ForEach(t =>
            {
                // Records count as duplicates only when all six fields match. The check is a
                // linear search, so the cost is quadratic in the number of transactions.
                if (distinctList.FirstOrDefault(x => x.internal_identification == t.internal_identification &&
                                                    x.type == t.type &&
                                                    x.value_date == t.value_date &&
                                                    x.amount == t.amount &&
                                                    x.balance == t.balance &&
                                                    x.description == t.description) == null)
                    distinctList.Add(t);
            });

            return distinctList;
        }
        private List<ReceivableTransaction> GetReceivablesTransactions(string openFinanceLink, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var linkId = GetLinkId(openFinanceLink);
            if (string.IsNullOrEmpty(linkId))
                throw new Exception("Link Open Finance inválido");

            // The 15-day default applies only when both dates are missing. If just one is given,
            // the other is passed on as null.
            if (!dateFrom.HasValue && !dateTo.HasValue)
            {
                var now = DateTime.Now;
                dateFrom = now.AddDays(-15);
                dateTo = now;
            }

            var result = apiClient.ReceivableTransactionList(linkId, dateFrom, dateTo);
            if (result == null || !result.Any())
                throw new Exception("Conta Open Finance não possui transações.");

            if (result.Count == 0)
                return result;

            result.Sort((ReceivableTransaction x, ReceivableTransaction y) =>
            {
                if (x.created_at == y.created_at)
                    return 0;

                return x.created_at > y.created_at ? 1 : -1;
            });

            var distinctList = new List<ReceivableTransaction>();
            result.ForEach(t =>
            {
                // number_of_installments is dereferenced on both records, so a transaction without
                // it throws here.
                if (distinctList.FirstOrDefault(x => x.institution_transaction_id == t.institution_transaction_id &&
                                                     x.type == t.type &&
                                                     x.value_date == t.value_date &&
                                                     x.gross_amount == t.gross_amount &&
                                                     x.net_amount == t.net_amount &&
                                                     x.number_of_installments.total == t.number_of_installments.total) == null)
                    distinctList.Add(t);
            });

            return distinctList;
        }

        public OfxFile LoadOpenFinanceOfxFile(int accountID, string openFinanceLink, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var transactions = GetTransactions(openFinanceLink, dateFrom, dateTo);

            // Entries without an id are dropped because the id becomes the entry Code. Sorting
            // then uses value_date, which must be parseable by DateTime.Parse under the current
            // culture.
            transactions = transactions.Where(x => !string.IsNullOrEmpty(x.id)).ToList();

            if (transactions == null || !transactions.Any())
                throw new Exception("Conta Open Finance não possui transações.");

            transactions.Sort((Transaction x, Transaction y) =>
            {
                var xDate = DateTime.Parse(x.value_date);
                var yDate = DateTime.Parse(y.value_date);

                if (xDate == yDate)
                    return 0;

                return xDate > yDate ? 1 : -1;
            });

            FinancialAccount account = new FinancialAccountBusiness(installAttributes, logger).Get(accountID);

            if (account == null)
                throw new Exception("Conta Open Finance referenciada inexistente");

            var first = transactions.First();
            var last = transactions.Last();

            OfxFile currentFile = new OfxFile
            {
                Source = FinancialDataSourceEnum.OpenFinance,
                StartDate = DateTime.Parse(first.value_date).ToString("dd/MM/yyyy"),
                EndDate = DateTime.Parse(last.value_date).ToString("dd/MM/yyyy"),
                Bank = int.Parse(account.Bank.BankNumber),
                AccountID = account.AccountID,
                Agency = $"{account.AgencyNumber}{(string.IsNullOrEmpty(account.AgencyDigit) ? string.Empty : "-" + account.AgencyDigit)}",
                Account = $"{account.AccountNumber}{(string.IsNullOrEmpty(account.AccountDigit) ? string.Empty : "-" + account.AccountDigit)}",
            };

            var entries = new List<OfxFileEntry>();
            transactions.ForEach(t =>
            {
                entries.Add(new OfxFileEntry
                {
                    Code = openFinancePrefix + t.id,
                    Value = (t.amount * (t.type == "INFLOW" ? 1 : -1)),
                    Description = t.description,
                    Date = t.value_date,
                    Checknum = t.internal_identification
                });
            });

            // The data access layer receives the built entries and returns the list stored on the
            // file. SetAccountEntries then copies account and agency onto each of them.
            currentFile.Entries = new OfxDataAccess(installAttributes, logger).LoadOfxEntriesFull(accountID, entries);

            SetAccountEntries(currentFile);

            return currentFile;
        }

        public OfxFile LoadReceivableReconciliationOfxFile(int receivableAccountID, string openFinanceLink, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var transactions = GetReceivablesTransactions(openFinanceLink, dateFrom, dateTo);

            transactions = transactions.Where(x => !string.IsNullOrEmpty(x.id)).ToList();

            if (transactions == null || !transactions.Any())
                throw new Exception("Conta Open Finance não possui transações.");

            transactions.Sort((ReceivableTransaction x, ReceivableTransaction y) =>
            {
                var xDate = DateTime.Parse(x.value_date);
                var yDate = DateTime.Parse(y.value_date);

                if (xDate == yDate)
                    return 0;

                return xDate > yDate ? 1 : -1;
            });

            FinancialReceivableAccount account = new FinancialReceivableAccountBusiness(installAttributes, logger).Get(receivableAccountID);

            if (account == null)
                throw new Exception("Conta Open Finance referenciada inexistente");

            var first = transactions.First();
            var last = transactions.Last();

            OfxFile currentFile = new OfxFile
            {
                Source = FinancialDataSourceEnum.OpenFinance,
                StartDate = DateTime.Parse(first.value_date).ToString("dd/MM/yyyy"),
                EndDate = DateTime.Parse(last.value_date).ToString("dd/MM/yyyy"),
            };

            var entries = new List<ReceivableReconciliationEntry>();
            transactions.ForEach(t =>
            {
                entries.Add(new ReceivableReconciliationEntry
                {
                    Code = openFinancePrefix + t.id,
                    Value = (t.gross_amount * 1),
                    Description = t.type,
                    NumberInstallments = t.number_of_installments.total,
                    FeeValue = (decimal)t.fees.Sum(x => x.value),
                    Date = t.value_date,
                    Checknum = t.institution_transaction_id,
                    PaymentTypeID = t.type.IndexOf("CREDIT") == -1 ? 5 : 3 // Debito | Crédito
                });
            });

            currentFile.ReceivableEntries = new ReceivableReconciliationDataAccess(installAttributes, logger).LoadReceivableReconciliationEntriesFull(account.AccountID, entries);

            return currentFile;
        }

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
        public BankStatement LoadOpenFinanceBankStatement(int accountID, string openFinanceLink, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            FinancialAccount account = new FinancialAccountBusiness(installAttributes, logger).Get(accountID);

            if (account == null)
                throw new Exception("Conta Open Finance referenciada inexistente");

            // Defaults to a window of 30 days ending now. For example, with no dates given on the
            // 31st, the window starts on the 1st.
            if (!dateTo.HasValue)
                dateTo = DateTime.Now;

            if (!dateFrom.HasValue)
                dateFrom = dateTo.Value.AddDays(-30);

            BankStatement currentFile = new BankStatement
            {
                Source = FinancialDataSourceEnum.OpenFinanceBankStatement,
                StartDate = dateFrom.Value.ToString("dd/MM/yyyy"),
                EndDate = dateTo.Value.ToString("dd/MM/yyyy"),
                Bank = int.Parse(account.Bank.BankNumber),
                AccountID = account.AccountID,
                Agency = $"{account.AgencyNumber}{(string.IsNullOrEmpty(account.AgencyDigit) ? string.Empty : "-" + account.AgencyDigit)}",
                Account = $"{account.AccountNumber}{(string.IsNullOrEmpty(account.AccountDigit) ? string.Empty : "-" + account.AccountDigit)}",
            };

            Account apiAccount = null;
            List<Account> apiAccountList = GetOpenFinanceAccount(openFinanceLink);

            // Prefers the aggregator account whose number matches the local account number before
            // the dash. Otherwise it falls back to the first checking account, and if none exists,
            // apiAccount is null and the next line throws.
            if (!TryGetAccountExisting(apiAccountList, currentFile, out Account apiAccountExisting))
                apiAccount = apiAccountList.FirstOrDefault(x => x.category == "CHECKING_ACCOUNT");
            else
                apiAccount = apiAccountExisting;

            currentFile.CurrentBalance = (decimal)apiAccount.balance.current.Value;
            currentFile.CurrentBalanceUpdate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            // A failure fetching transactions, including the "no transactions" exception, yields a
            // statement that has the balance but no entries.
            List<Transaction> transactions = null;
            try
            {
                transactions = GetTransactions(openFinanceLink, dateFrom, dateTo);
            }
            catch
            {
                transactions = new List<Transaction>();
            }

            if (transactions != null && transactions.Count >= 1)
            {
                transactions.Sort((Transaction x, Transaction y) =>
                {
                    var xDate = DateTime.Parse(x.value_date);
                    var yDate = DateTime.Parse(y.value_date);

                    if (xDate == yDate)
                        return 0;

                    return xDate > yDate ? 1 : -1;
                });

                var lastTransaction = transactions.Last();
                // The closing balance is taken from the running balance of the latest transaction
                // by value_date. Transactions sharing that date keep their creation order from the
                // earlier sort only as far as List.Sort allows, because List.Sort is not stable.
                currentFile.Balance = lastTransaction.balance.Value;

                var entries = new List<BankStatementEntry>();
                transactions.ForEach(t =>
                {
                    entries.Add(new BankStatementEntry
                    {
                        Code = openFinancePrefix + t.id,
                        Value = (t.amount * (t.type == "INFLOW" ? 1 : -1)),
                        Description = t.description,
                        Date = t.value_date,
                        Checknum = t.internal_identification
                    });
                });

                currentFile.Entries = new BankStatementDataAccess(installAttributes, logger).LoadBankStatetmentEntries(accountID, entries);
            }
            return currentFile;
        }
        private bool TryGetAccountExisting(List<Account> accountList, BankStatement currentFile, out Account account)
        {
            try
            {
                // Both numbers must contain a dash. If either lacks one, Substring throws and the
                // catch reports no match.
                account = accountList.Find(x => x.number.Substring(0, x.number.IndexOf("-")) == currentFile.Account.Substring(0, currentFile.Account.IndexOf("-")));
                return account != null;
            }
            catch
            {
                account = null;
                return false;
            }
        }
        public TokenResponse WidgetGetAccessToken(string openFinanceLink = null)
        {
            // Returns null rather than throwing when the integration is inactive. A null link
            // requests a token for a new link.
            if (apiClient == null)
                return null;

            return apiClient.TokenGet(GetLinkId(openFinanceLink));
        }

        /// <summary>
        /// Each known webhook type and code is recognised, but no action is taken for any of them
        /// yet. Unknown values are ignored.
        /// </summary>
        public void ProcessWebHook(WebhookRequest request)
        {
            switch (request.webhook_type)
            {
                case "ACCOUNTS":
                    switch (request.webhook_code)
                    {
                        case "historical_update": // webhook initiated when a historical update is complete (specific for the Brazilian Open Finance ecosystem)
                            break;
                        case "new_accounts_available": // webhook initiated when a new account is available
                            break;
                    }
                    break;
                case "BALANCES":
                    switch (request.webhook_code)
                    {
                        case "historical_update": // webhook initiated when a historical data fetching is complete (specific for the Brazilian Open Finance ecosystem)
                            break;
                        case "new_balances_available": // webhook initiated when new balance is available
                            break;
                    }
                    break;
                case "INVESTMENTS_PORTFOLIOS":
                    switch (request.webhook_code)
                    {
                        case "historical_update": // webhook initiated when a historical update is complete (specific for the Brazilian Open Finance ecosystem)
                            break;
                        case "new_investment_potfolios_available": // webhook initiated when a new portfolios is available
                            break;
                    }
                    break;
                case "INVOICES":
                    switch (request.webhook_code)
                    {
                        case "initial_inflow_update": // webhook initiated when a initial credit card invoice data fetch is complete
                            break;

                        case "initial_outflow_update": // webhook initiated when a initial debit card invoice data fetch is complete
                            break;

                        case "historical_inflow_update": // webhook initiated when a historical credit card invoice data fetch is complete
                            break;

                        case "historical_outflow_update": // webhook initiated when a historical debit card invoice data fetch is complete
                            break;

                        case "new_invoices_available": // webhook initiated when a new invoices update is available
                            break;

                        case "invoices_cancelled": // webhook initiated when invoices are cancelled under embedded finance scenarios (specific for the Brazilian Open Finance ecosystem)
                            break;
                    }
                    break;
                case "LINK":
                    switch (request.webhook_code)
                    {
                        case "invalid_credentials": // webhook initiated when credential token is invalid.This is mainly used when  processing background updates for links (used for refresh)
                            break;

                        case "token_required": // webhook initiated when you need to ask the user for a widget token for continuing the update process (specific for the Brazilian Open Finance ecosystem)
                            break;
                    }
                    break;
                case "OWNERS":
                    switch (request.webhook_code)
                    {
                        case "historical_update": // webhook initiated when a historical update is complete (specific for the Brazilian Open Finance ecosystem)
                            break;
                        case "new_owners_available": // webhook initiated when a new owners is available
                            break;
                    }
                    break;
                case "TAX_COMPLIANCE_STATUS":
                    switch (request.webhook_code)
                    {
                        case "historical_update": // webhook initiated when a historical update is complete (available only in brazil)
                            break;
                    }
                    break;
                case "TAX_RETURNS":
                    switch (request.webhook_code)
                    {
                        case "historical_update": // webhook initiated when a historical update is complete (available only in brazil)
                            break;

                        case "new_tax_returns_available": // webhook initiated when a new tax return is available
                            break;
                    }
                    break;
                case "TAX_STATUS":
                    switch (request.webhook_code)
                    {
                        case "historical_update": // webhook initiated when a historical update is complete (available only in brazil)
                            break;
                    }
                    break;
                case "TRANSACTIONS":
                    switch (request.webhook_code)
                    {
                        case "historical_update": // webhook initiated when a historical update is complete
                            break;

                        case "new_transactions_available": // webhook initiated when a new transaction update is available
                            break;

                        case "transaction_updated": // webhook initiated when a transaction update is available
                            break;

                        case "historical_enrichment": // webhook initiated when the historical enrichment is complete
                            break;

                        case "transactions_deleted": // webhook initiated when the transactions are deleted from source (only meant for brazilian open finance ecosystem)
                            break;
                    }
                    break;
            }
        }
        public void ProcessInstitutionStatusWebHook(InstitutionStatusWebhook response)
        {
            /*  
                Belvo podera enviar uma nofificação webhook do tipo Institution Operations alertando sobre o Status da API Belvo ou do status de qualquer Instituição (Ex.: Caixa).
                
                Monitore esse tipo de webhook para ter consciência de qualquer mudança. Normalmente, ocorre em alterações operacionais de qualquer uma das instituições financeiras. Elas disparam uma notificação sempre que a instituição entra em modo de resiliência operacional ou retorna para o estado completo.

                Vale lembrar:

                    Se a instituição entra em resiliência operacional, a Belvo realiza um aumento de SLA automático para evitar falhas de chamada. Recomendamos que acompanhe esse webhook para configurar ReTry em suas chamadas à API para contornar o problema.
            */
        }

        /// <summary>
        /// Same reconciliation as ListFinancialAccounts, applied to card-receivable accounts. Both
        /// share the client's link list, so a link owned by a bank account is kept and not queued
        /// for deletion.
        /// </summary>
        public List<FinancialReceivableAccount> ListFinancialReceivableAccount()
        {
            var linksToDelete = new List<string>();
            var accountsToClear = new List<int>();

            List<FinancialReceivableAccount> financialReceivableAccountList = new FinancialReceivableAccountBusiness(installAttributes, logger).ListOpenFinanceReceivableAccount();
            List<InstitutionReceivableAccount> institutionList = new InstitutionReceivableAccountBusiness(installAttributes, logger).List();
            List<FinancialAccount> bankAccountList = new FinancialAccountBusiness(installAttributes, logger).ListOpenFinanceAccounts(false);

            var links = GetLinks(installAttributes.ClientId);
            links?.ForEach(l =>
            {
                var account = financialReceivableAccountList.FirstOrDefault(x => x.OpenFinanceLink == GetOpenFinanceLink(l.id));
                if (account == null)
                {
                    if (bankAccountList?.Any(x => x.OpenFinanceLink == GetOpenFinanceLink(l.id)) != true)
                        linksToDelete.Add(l.id);
                }
                else
                    account.OpenFinanceStatus = l.status;
            });

            financialReceivableAccountList.ForEach(financialReceivableAccount =>
            {
                if (links != null && !string.IsNullOrEmpty(financialReceivableAccount.OpenFinanceLink) && string.IsNullOrEmpty(financialReceivableAccount.OpenFinanceStatus))
                {
                    accountsToClear.Add(financialReceivableAccount.ReceivableAccountID);
                    financialReceivableAccount.OpenFinanceLink = string.Empty;
                }
                financialReceivableAccount.InstitutionReceivableAccount = institutionList.FirstOrDefault(b => b.InstitutionAccountID == financialReceivableAccount.InstitutionAccountID);
            });

            ClearDataAsync(linksToDelete, null, accountsToClear);

            return financialReceivableAccountList;
        }
    }
}
