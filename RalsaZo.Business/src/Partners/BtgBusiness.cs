/*
 * Connects one install's ERP to the BTG Pactual banking API. It exchanges an authorization code
 * for tokens, reads accounts, balances, statements and DDA debits, and turns them into
 * bank-statement and OFX entries for an ERP financial account. The per-install state is a
 * UserConfig holding tokens, the bank account and the linked financial account. It is stored as
 * partner config JSON and mirrored in Redis for 60 minutes under a key built from the client id.
 * Most data calls load that config through GetConfig, refresh the token with UpdateToken, and then
 * call BtgApiClient with the new access token, so GetAccessToken must have stored a refresh token
 * and account first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Partners.Btg;
using RalsaZo.Business.UpStore;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Financial;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Btg;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using Microsoft.IdentityModel.Tokens;

namespace RalsaZo.Business.Partners
{
    public class BtgBusiness
    {

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public readonly PartnersBusiness partnersBusiness;
        private readonly BtgApiClient apiClient;
        private readonly BtgDataAccess btgDataAccess;
        /// <summary>
        /// Set once in the constructor from the UpStore signature state and not re-read afterwards.
        /// </summary>
        private bool btgActive;
        const PartnersEnum partnerEnum = PartnersEnum.BtgPactual;
        /// <summary>
        /// Prefixes entry codes in bank-statement entries and DDA OFX entries, but not in OFX
        /// entries built from account transactions.
        /// </summary>
        const string bankingPrefix = "btg-";
        const UpStoreEnum upStoreEnum = UpStoreEnum.BtgBanking;
        /// <summary>
        /// Written by GetAccessToken from the CNPJ lookup and read by SaveConfig when ClientId is
        /// 0, so it must be set before that save.
        /// </summary>
        public int installIDBtg;

        public BtgBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
            this.btgDataAccess = new BtgDataAccess(installAttributes, logger);
            // Asks UpStore whether the BtgBanking signature is active for this install.
            this.btgActive = this.GetBtgActive();

            this.apiClient = this.btgActive ? new BtgApiClient(this.logger) : null;
            this.apiClient = new BtgApiClient(this.logger);
        }

        public bool GetBtgActive()
        {
            return new UpStoreBusiness(installAttributes, logger).GetSignatureActive(upStoreEnum, true);
        }

        /* AUTENTICAÇÃO */
        /* 
        Endpoint para autenticação
        Necessita do código contido na "authorization_code_url"
        Retorna as "scopes (Escopos)" e informações sobre a Autenticação do Cliente.
        Permite a comunicação com outras rotas da API.
        * */
        public GetTokenResponse GetAccessToken(string code)
        {
            if (this.apiClient == null) return null;
            var userData = new UserConfig();
            
            // Exchanges the authorization code for a token response; the account lookup on the
            // next line runs whether or not this response carries an error.
            userData.tokenResponse = this.apiClient.TokenGet(code);
            // Uses the freshly issued access token directly, without a refresh, to find the
            // account whose taxId identifies the install.
            userData.account = this.GetAccountsWithAccess(userData.tokenResponse.access_token);
            // Resolves the install that registered this CNPJ.
            installIDBtg = new BtgDataAccess(installAttributes, logger).BtgGetInstallFromCnpj(userData.account.taxId);
            new BtgDataAccess(this.installAttributes, this.logger).BtgInstallUpdateData();
            // Tokens are persisted only when the exchange reported no error.
            if (userData.tokenResponse.error == null)
                this.SaveConfig(userData, $"btg-GetAccessToken-{this.installAttributes.ClientId.ToString()}");

            // Copies only the status and metadata fields to the caller; the access and refresh
            // tokens stay in the stored config.
            var result = new GetTokenResponse();

            result.error = userData.tokenResponse.error;
            result.error_description = userData.tokenResponse.error_description;
            result.error_uri = userData.tokenResponse.error_uri;
            result.expires_in = userData.tokenResponse.expires_in;
            result.session_id = userData.tokenResponse.session_id;
            result.token_type = userData.tokenResponse.token_type;
            result.scope = userData.tokenResponse.scope;

            // Reads the previously stored config for this install; CheckFinancialAccount returns
            // its financial account when one is set, otherwise finds or creates one, and the
            // config is then saved again with it.
            var oldUserData = JsonHelper.Deserialize<UserConfig>(this.partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.BtgPactual).ConfigJson);
            userData.financialAccount = CheckFinancialAccount(oldUserData);
            SaveConfig(userData, "GetConfig");
            result.financialAccount = userData.financialAccount;
            return result;
        }

        /// <summary>
        /// Refreshes the token on the given object itself, so the caller's reference carries the
        /// new access token after the call, and the new token is saved. Without a stored refresh
        /// token nothing changes and the existing access token is used. Any failure, including an
        /// error reply, is rethrown as the same generic exception, and the inner exception is not
        /// kept.
        /// </summary>
        private void UpdateToken(UserConfig userData)
        {
            userData = userData ?? GetConfig();

            try
            {
                if (userData != null && userData.tokenResponse != null && !string.IsNullOrEmpty(userData.tokenResponse.refresh_token))
                {
                    userData.tokenResponse = this.apiClient.TokenRefresh(userData.tokenResponse.refresh_token);

                    if (userData.tokenResponse.error != null) throw new Exception(@"RefreshToken inválido");

                    this.SaveConfig(userData, $"btg-RefreshToken-{this.installAttributes.ClientId.ToString()}");
                }
            }
            catch (Exception)
            {
                throw new Exception(@"RefreshToken inválido");
            }
        }

        /* CONTAS */
        /* 
        Endpoint para listar as contas que o cliente concedeu acesso
        Obtém as informações referentes aos recursos das contas
        O token de autenticação tem que ser gerado com escopos contidos em: "Account Service"
        * */
        public Account GetAccountsWithAccess(string access_token = null)
        {
            // Passes the given token, or null, straight to the client with no refresh; an empty
            // result becomes an exception.
            var account = this.apiClient.ListAccountWithAccess(access_token);
            if (account == null) throw new Exception(@"Conta não encontrada");
            return account;
        }

        /* 
        Endpoint para obter detalhes da conta
        Obtém as informações referentes aos recursos das contas
        O token de autenticação tem que ser gerado com escopos contidos em: "Account Service"
        * */
        public Account GetAccountById(string accountId, UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            // The format is checked before refreshing, so a malformed id fails without any API
            // call.
            if (!this.ValidateAccountId(accountId)) throw new Exception(@"Conta não encontrada");
            this.UpdateToken(userData);

            var account = this.apiClient.GetAccountById(userData.tokenResponse.access_token, accountId);
            if (account == null) throw new Exception(@"Conta não encontrada");
            // Storing the returned account updates the data that HasAccount and the statement
            // loaders read later.
            userData.account = account;
            SaveConfig(userData, $"btg-GetAccountById-{this.installAttributes.ClientId.ToString()}");

            return account;
        }

        public FinancialAccount GetFinancialAccount(UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();
            // The stored financial account is returned only while the BTG account is complete and
            // active.
            return this.HasAccount(userConfig) ? userConfig.financialAccount : null;
        }

        public bool HasAccount(UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();

            // The account counts only with a taxId, an accountId and a status of exactly "ACTIVE";
            // the comparison is case-sensitive.
            if (userConfig.account == null
                || string.IsNullOrEmpty(userConfig.account.taxId)
                || string.IsNullOrEmpty(userConfig.account.accountId)
                || !userConfig.account.status.Equals("ACTIVE"))
                return false;

            return true;
        }

        /* SALDOS */
        /* 
        Endpoint para listar todos os saldos das contas que possui acesso
        Obtém as informações referentes aos resursos do saldo da conta
        O token de autenticação tem que ser gerado com escopos contidos em: "Balance Service"
        * */
        public List<AccountBalance> GetBalancesWithAccess(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            this.UpdateToken(userData);

            var balance = this.apiClient.GetBalancesWithAccess(userData.tokenResponse.access_token);
            // An empty list is reported the same way as a missing account.
            if (balance == null || !balance.Any()) throw new Exception(@"Conta não encontrada");
            return balance;
        }

        /* 
        Endpoint para listar os Saldos da conta
        Obtém as informações referentes aos resursos do saldo da conta
        O token de autenticação tem que ser gerado com escopos contidos em: "Balance Service"
        * */
        public AccountBalance GetBalanceById(string accountId, UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            if (!this.ValidateAccountId(accountId)) throw new Exception(@"Conta não encontrada");
            this.UpdateToken(userData);

            var balance = this.apiClient.GetBalanceById(userData.tokenResponse.access_token, accountId);
            if (balance == null) throw new Exception(@"Conta não encontrada");
            return balance;
        }

        /* EXTRATOS */
        /* 
        Endpoint para listar os extratos de todas as contas que possui acesso
        Obtém as informações referentes aos resursos do extrato de uma conta
        O token de autenticação tem que ser gerado com escopos contidos em: "Statement Service"
        * */
        public List<AccountStatement> GetStatementsWithAccess(string startDate = null, string endDate = null, UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            // Dates must be yyyy-MM-dd in invariant culture; when both are empty, the call goes
            // ahead without a date range.
            if (!this.ValidateDate(startDate,endDate)) throw new Exception(@"Data incorreta");
            this.UpdateToken(userData);

            var statement = this.apiClient.GetStatementsWithAccess(userData.tokenResponse.access_token, startDate, endDate);
            if (statement == null || !statement.Any()) throw new Exception(@"Conta não encontrada");
            return statement;
        }

        /* 
        Endpoint para obter as informações do extrato de uma determinada conta
        Obtém as informações referentes aos resursos do extrato de uma conta
        O token de autenticação tem que ser gerado com escopos contidos em: "Statement Service"
        * */
        public AccountStatement GetStatementById(string accountId, string startDate = null, string endDate = null, UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            if (!this.ValidateAccountId(accountId)) throw new Exception(@"Conta não encontrada");
            this.UpdateToken(userData);

            var statement = this.apiClient.GetStatementById(userData.tokenResponse.access_token, accountId, startDate, endDate);
            if (statement == null) throw new Exception(@"Conta não encontrada");
            return statement;
        }

        /* DDA */
        /* 
        Endpoint para listar os DDA's de uma empresa
        Obtém as informações referentes aos DDA's de uma conta
        O token de autenticação tem que ser gerado com escopos contidos em: "DDA - Débito Direto Autorizado - Service"
        * */
        public DDA GetDDAByCompanyId(string status = null, UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            if (!this.ValidateStatus(status)) throw new Exception(@"Status inválido");
            this.UpdateToken(userData);

            // The company is identified by the stored account's taxId, so an account must already
            // be in the config.
            return this.apiClient.GetDDAByCompanyId(userData.tokenResponse.access_token, userData.account.taxId, status);
        }

        /* 
        Endpoint para listar os DDA's DEBIT de um DDA
        Obtém as informações referentes aos DDA DEBIT de um DDA
        O token de autenticação tem que ser gerado com escopos contidos em: "DDA - Débito Direto Autorizado - Service"
        * */
        public List<DDADebit> GetDDADebitList(string authorizedDirectDebitId, UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            this.UpdateToken(userData);

            // Lists the debits under one authorized direct debit, again keyed by the stored
            // account's taxId.
            return this.apiClient.GetDDADebit(userData.tokenResponse.access_token, userData.account.taxId, authorizedDirectDebitId);
        }

        string GetCNPJ()
        {
            // Reads the CNPJ from the company configuration.
            return new CompanyConfigurationDataAccess(installAttributes, logger).Get().Cnpj;
        }

        bool ValidateDate(string startDate, string endDate)
        {
            if (string.IsNullOrEmpty(startDate) && string.IsNullOrEmpty(endDate))
            {
                return true;
            }

            if (string.IsNullOrEmpty(startDate.Trim()))
            {
                return DateTime.TryParseExact(startDate, "yyyy-MM-dd",
                                      System.Globalization.CultureInfo.InvariantCulture,
                                      System.Globalization.DateTimeStyles.None, out DateTime dateTime);
            }

            if (string.IsNullOrEmpty(endDate.Trim()))
            {
                return DateTime.TryParseExact(endDate, "yyyy-MM-dd",
                                      System.Globalization.CultureInfo.InvariantCulture,
                                      System.Globalization.DateTimeStyles.None, out DateTime dateTime);
            }

            return DateTime.TryParseExact(startDate, "yyyy-MM-dd",
                                      System.Globalization.CultureInfo.InvariantCulture,
                                      System.Globalization.DateTimeStyles.None, out DateTime date1)
                    && DateTime.TryParseExact(endDate, "yyyy-MM-dd",
                                      System.Globalization.CultureInfo.InvariantCulture,
                                      System.Globalization.DateTimeStyles.None, out DateTime date2);
        }

        bool ValidateAccountId(string accountId)
        {
            // Expects taxId (14 or 11 digits), 3-digit bank code, branch digits and number digits
            // joined by dashes, e.g. "12345678901-001-0001-98765". Regex.IsMatch throws on a null
            // id.
            return Regex.IsMatch(accountId, @"^(?<taxId>([0-9]{14})|([0-9]{11}))[-](?<bankCode>[0-9]{3})-(?<branchCode>[0-9]+)-(?<number>[0-9]+)$");
        }

        bool ValidateStatus(string status)
        {
            // Trimming and upper-casing make " enabled " pass as "ENABLED".
            status = status?.Trim();
            status = status?.ToUpper();
            // Null is accepted and passed on to the client.
            if (!( status == "ENABLED" || status == "DISABLED" || status is null)) return false;
            return true;
        }

        public UserConfig GetConfig()
        {
            var cacheKey = $"btg-install-config-{this.installAttributes.ClientId}";
            // A cached config is returned as is, without checking its financial account.
            var hasCache = RedisHelper.GetCache<UserConfig>(this.logger, cacheKey, null);
            if (hasCache != null) return hasCache;

            var partnerEnabled = partnersBusiness.CompanyPartnerEnabled(partnerEnum);

            if (!partnerEnabled)
            {
                // A disabled partner or an empty ConfigJson yields a fresh empty UserConfig, which
                // is not cached.
                return new UserConfig();
            }

            CompanyPartnerConfig partnerConfig = this.partnersBusiness.CompanyPartnerConfigGet(partnerEnum);

            if (partnerConfig.ConfigJson == null)
            {
                return new UserConfig();
            }

            UserConfig userData = JsonHelper.Deserialize<UserConfig>(partnerConfig.ConfigJson);

            var willSaveConfig = false;

            // Clears a linked financial account whose AccountID no longer exists in the ERP, so it
            // can be relinked below.
            if (userData.account != null && userData.financialAccount != null && new FinancialAccountBusiness(installAttributes, logger).Get(userData.financialAccount.AccountID) == null)
                userData.financialAccount = null;

            // An account without a financial link gets one found or created, and the result is
            // saved.
            if (userData.account != null && userData.financialAccount == null)
            {
                userData.financialAccount = CheckFinancialAccount(userData);
                willSaveConfig = true;
            }

            if (willSaveConfig)
            {
                // SaveConfig also caches, so this branch returns without calling CacheConfig.
                SaveConfig(userData, "GetConfig");
                return userData;
            }

            // Unchanged configs are only cached.
            CacheConfig(userData);

            return userData;
        }

        void SaveConfig(UserConfig userData, string logMessage)
        {
            // With ClientId 0, the save goes to the install found by CNPJ during GetAccessToken
            // via a fake InstallAttributes; the cache key uses that install as well.
            if (installAttributes.ClientId == 0) {
                new PartnersBusiness(InstallAttributes.CreateFake(installIDBtg, ""), logger).CompanyPartnerConfigSave(partnerEnum, JsonHelper.Serialize(userData), null, true);
                this.logger.WriteMessage($"Btg: SaveConfig - {logMessage}", JsonHelper.Serialize(new { userData.account, userData.financialAccount }), System.Reflection.MethodBase.GetCurrentMethod());
                RedisHelper.SetCache(this.logger, $"btg-install-config-{installIDBtg}", userData, TimeSpan.FromMinutes(60));
                return;
            }
            // Persists the whole config as JSON for this install, logs only the account and
            // financial account, and refreshes the cache under the same key.
            this.partnersBusiness.CompanyPartnerConfigSave(partnerEnum, JsonHelper.Serialize(userData), null, true);
            this.logger.WriteMessage($"Btg: SaveConfig - {logMessage}", JsonHelper.Serialize(new { userData.account, userData.financialAccount }), System.Reflection.MethodBase.GetCurrentMethod());
            this.CacheConfig(userData);
        }

        void CacheConfig(UserConfig userData)
        {
            // Same key that GetConfig reads; entries live 60 minutes.
            var cacheKey = $"btg-install-config-{this.installAttributes.ClientId}";
            RedisHelper.SetCache(this.logger, cacheKey, userData, TimeSpan.FromMinutes(60));
        }

        /// <summary>
        /// Resolution order: the financial account already in the config, then the first existing
        /// BtgPactual financial account, then a new one built on the first bank flagged with the
        /// BtgPactual partner. Returns null when no such bank exists.
        /// </summary>
        public FinancialAccount CheckFinancialAccount(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            if (userData.financialAccount != null)
                return userData.financialAccount;

            var financialBusiness = new FinancialAccountBusiness(installAttributes, logger);
            var account = financialBusiness.List(null, PartnersEnum.BtgPactual, false)?.FirstOrDefault();

            if (account != null)
                return account;

            var bank = new BankBusiness(installAttributes, logger).List(false).FirstOrDefault(b => b.Partner.HasValue && b.Partner.Value == PartnersEnum.BtgPactual);
            if (bank == null)
                return null;

            try
            {
                var userAccount = userData.account;
                // The last digit of the account number becomes AccountDigit: number 123456 gives
                // AccountNumber "12345" and AccountDigit "6". The agency has no digit.
                account = new FinancialAccount
                {
                    Partner = PartnersEnum.BtgPactual,
                    Bank = bank,
                    BankID = bank.BankID,
                    BankName = bank.Name,

                    AgencyNumber = userAccount.branchCode,
                    AgencyDigit = "",

                    AccountNumber = userAccount.number.ToString().Substring(0, userAccount.number.ToString().Length - 1),
                    AccountDigit = userAccount.number.ToString().Substring(userAccount.number.ToString().Length - 1),

                    Name = bank.Slug,
                    Active = true,
                    IsPreDefined = false,
                    IsInternal = false,
                    IsDefault = false

                };

                return financialBusiness.Save(account);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public BankStatement LoadBankingBankStatement(FinancialAccount erpAccount, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var userConfig = this.GetConfig();
            if (userConfig == null) throw new Exception("Conta referenciada inexistente");

            // A missing or MinValue end date becomes now, and the start date defaults to 30 days
            // before the end date.
            if (!dateTo.HasValue || dateTo == DateTime.MinValue)
                dateTo = DateTime.Now;
            if (!dateFrom.HasValue || dateFrom == DateTime.MinValue)
                dateFrom = dateTo.Value.AddDays(-30);

            var currentBankStatement = new BankStatement
            {
                Source = FinancialDataSourceEnum.BankBalance,
                StartDate = dateFrom.Value.ToString("dd/MM/yyyy"),
                EndDate = dateTo.Value.ToString("dd/MM/yyyy"),
                Bank = int.Parse(erpAccount.Bank.BankNumber),
                AccountID = erpAccount.AccountID,
                Agency = erpAccount.AgencyNumber + (string.IsNullOrEmpty(erpAccount.AgencyDigit) ? string.Empty : "-" + erpAccount.AgencyDigit),
                Account = erpAccount.AccountNumber + (string.IsNullOrEmpty(erpAccount.AccountDigit) ? string.Empty : "-" + erpAccount.AccountDigit)
            };

            // The current balance is the available amount at call time, independent of the
            // requested range.
            AccountBalance balanceResponse = this.GetBalanceById(userConfig.account.accountId);
            currentBankStatement.CurrentBalance = (decimal)balanceResponse.available.amount;
            currentBankStatement.CurrentBalanceUpdate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            // Both dates always have a value at this point, so both are formatted as yyyy-MM-dd
            // for the API.
            string responseDateFrom = dateFrom.HasValue ? dateFrom.GetValueOrDefault().ToString("yyyy-MM-dd") : null;
            string responseDateTo = dateTo.HasValue ? dateTo.GetValueOrDefault().ToString("yyyy-MM-dd") : null;
            AccountStatement response = this.GetStatementById(userConfig.account.accountId, responseDateFrom, responseDateTo);

            // With no transactions, the statement carries only the balance and has no entries.
            if (response.transactions == null || response.transactions.Count < 1)
                return currentBankStatement;

            // Sorts in place by date ascending; each dateTime must be exactly yyyy-MM-dd, or
            // ParseExact throws.
            response.transactions.Sort((x, y) => {
                var x_dateTime = DateTime.ParseExact(x.dateTime, "yyyy-MM-dd", null);
                var y_dateTime = DateTime.ParseExact(y.dateTime, "yyyy-MM-dd", null);

                if (x_dateTime == y_dateTime) return 0;
                else if (x_dateTime > y_dateTime) return 1;
                else return -1;
            });

            currentBankStatement.Balance = currentBankStatement.CurrentBalance;

            List<BankStatementEntry> entries = new List<BankStatementEntry>();
            response.transactions.ForEach(t => {
                entries.Add(new BankStatementEntry
                {
                    Code = bankingPrefix + t.transactionId,
                    Value = (decimal)t.amount * (t.creditDebitIndicator == "DEBIT" ? -1 : 1),
                    Description = t.description,
                    Date = t.dateTime
                });
            });

            // The stored entries returned by data access replace the built list.
            currentBankStatement.Entries = new BankStatementDataAccess(installAttributes, logger).LoadBankStatetmentEntries(erpAccount.AccountID, entries);

            return currentBankStatement;
        }

        public InsertDataResponse BtgInstallInsertData(string cnpj, int installID)
        {
            var response = new InsertDataResponse();

            // Rejects an empty or invalid CNPJ, and one that already has an active BTG install,
            // before inserting.
            if (cnpj.IsNullOrEmpty())
                throw new Exception("Cnpj não encontrado");

            if (!Validation.IsCnpj(cnpj))
                throw new Exception("CNPJ inválido, verifique as configurações da empresa.");

            var btgDataAccess = new BtgDataAccess(installAttributes, logger);
            if (btgDataAccess.BtgGetActiveInstallFromCnpj(cnpj) > 0)
                throw new Exception("Empresa já possuiu conta conciliada com Banco Btg");
            btgDataAccess.BtgInstallInsertData(cnpj);

            var client = new BtgApiClient(this.logger);
            // The caller receives the authorization URL in linkSandbox to start the code flow that
            // GetAccessToken completes.
            response.linkSandbox = client.GetAuthorizationUrl();

            return response;
        }

        public OfxFile LoadBankingOfxFile(FinancialAccount erpAccount, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var userConfig = this.GetConfig();
            // Requires a complete, active account, unlike the bank-statement loader, which only
            // checks for a config.
            if (!HasAccount(userConfig)) throw new Exception("Conta referenciada inexistente");
            // Here MinValue is not treated as missing; only null dates get the now and 30-days
            // defaults.
            if (!dateTo.HasValue) dateTo = DateTime.Now;
            if (!dateFrom.HasValue) dateFrom = dateTo.Value.AddDays(-30);

            var responseDateFrom = dateFrom.HasValue  ? dateFrom.GetValueOrDefault().ToString("yyyy-MM-dd")  : null;
            var responseDateTo   = dateTo.HasValue    ? dateTo.GetValueOrDefault().ToString("yyyy-MM-dd")   : null;
            
            // Imvoca serviço que obtém dados do extrato bancário
            var response = this.GetStatementById(userConfig.account.accountId, responseDateFrom, responseDateTo);
            if (response == null)
                throw new Exception("Falha ao obter transações.");

            var transactions = response.transactions;
            if (transactions == null || transactions.Count < 1)
                throw new Exception("Conta Digital não possui transações.");

            // Start and end dates come from the first and last transactions in the order the API
            // returned them; CreateEntries sorts the same list afterwards.
            var firstTransaction  = transactions.First();
            var lastTransaction   = transactions.Last(); 

            var currentFile = new OfxFile()
            {
                Source      = FinancialDataSourceEnum.BankBalance,
                StartDate   = DateTime.Parse(firstTransaction.dateTime).ToString("dd/MM/yyyy"),
                EndDate     = DateTime.Parse(lastTransaction.dateTime).ToString("dd/MM/yyyy"),
                Bank        = int.Parse(erpAccount.Bank.BankNumber),
                AccountID   = erpAccount.AccountID,
                Agency      = erpAccount.AgencyNumber + (string.IsNullOrEmpty(erpAccount.AgencyDigit) ? string.Empty : "-" + erpAccount.AgencyDigit),
                Account     = erpAccount.AccountNumber + (string.IsNullOrEmpty(erpAccount.AccountDigit) ? string.Empty : "-" + erpAccount.AccountDigit)
            };

            var ofxEntries = CreateEntries(transactions);

            // Invoca serviço que obtém dados do DDA
            var ddaResponse = this.GetDDAByCompanyId("ENABLED");
            if (ddaResponse != null && ddaResponse.data != null && ddaResponse.data.Any())
            {
                var ddaDebitListResponse = this.GetDDADebitList(ddaResponse.data[0].authorizedDirectDebitId);

                if (ddaDebitListResponse != null && ddaDebitListResponse.Any())
                {
                    ofxEntries.AddRange(CreateEntries(ddaDebitListResponse));
                }
            }

            // Data access stores and returns the entries; each one is then stamped with this
            // file's account, bank and agency data.
            currentFile.Entries = new OfxDataAccess(installAttributes, logger).LoadOfxEntriesFull(erpAccount.AccountID, ofxEntries);

            currentFile.Entries.ForEach(e =>
            {
                e.AccountID = currentFile.AccountID;
                e.BankID = currentFile.Bank;
                e.Agency = currentFile.Agency;
                e.Account = currentFile.Account;
                e.BankName = "BTG";
            });

            return currentFile;
        }

        List<OfxFileEntry> CreateEntries(List<DDADebit> ddaDebitList)
        {
            // Sorts in place by expiration date ascending using culture-dependent DateTime.Parse.
            ddaDebitList.Sort((x, y) =>
            {
                var x_expirationDate = DateTime.Parse(x.expirationDate);
                var y_expirationDate = DateTime.Parse(y.expirationDate);

                if (x_expirationDate == y_expirationDate) return 0;
                if (x_expirationDate > y_expirationDate) return 1;
                return -1;
            });

            List<OfxFileEntry> entries = new List<OfxFileEntry>();
            ddaDebitList.ForEach(t =>
            {
                entries.Add(new OfxFileEntry()
                {
                    Code = $"{bankingPrefix}{t.authorizedDirectDebitId}",
                    Value = t.amount,
                    Description = "DDA",
                    Date = t.expirationDate.ToString()
                });
            });

            return entries;
        }

        List<OfxFileEntry> CreateEntries(List<Transactions> transactions)
        {
            // Sorts the API's list in place, so the caller's list is reordered too.
            transactions.Sort((x, y) =>
            {
                var x_dateTime = DateTime.Parse(x.dateTime);
                var y_dateTime = DateTime.Parse(y.dateTime);

                if (x_dateTime == y_dateTime) return 0;
                if (x_dateTime > y_dateTime) return 1;
                return -1;
            });

            List<OfxFileEntry> entries = new List<OfxFileEntry>();
            transactions.ForEach(t => {
                entries.Add(new OfxFileEntry
                {
                    Code = t.transactionId,
                    Value = (decimal)t.amount * (t.creditDebitIndicator == "DEBIT" ? -1 : 1),
                    Description = t.description,
                    Date = t.dateTime,
                    Checknum = t.transactionId
                });
            });
            return entries;
        }
    }
}
