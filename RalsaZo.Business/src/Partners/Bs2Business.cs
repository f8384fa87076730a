/*
 * Connects the ERP to the BS2 banking API over REST. It reads the partner-wide API settings and
 * the company's login, obtains an OAuth password-grant token, and calls the account, balance,
 * statement and TED endpoints with it. The constructor loads both configs into fields that every
 * later call reads, so the token and request methods depend on that having run first. Statement
 * transactions are sorted by date, signed, prefixed and passed to data-access classes, which build
 * bank-statement or OFX results for the ERP financial account that CheckFinancialAccount creates
 * on first use.
 */
using System;
using RestSharp;
using RestSharp.Authenticators;
using MH = RalsaZo.Library.Security.RC4Helper;
using System.Net;
using System.Collections.Generic;
using System.Reflection;

using RalsaZo.Models;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Bs2;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Common;

using RalsaZo.Utils;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.DataAccess.Financial;
using System.Linq;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using RalsaZo.Business.Financial;

namespace RalsaZo.Business.Partners
{
    /// <summary>
    /// Each instance keeps its own cached configs. Every API method asks for a new token through
    /// AccessToken, so no token is stored between calls.
    /// </summary>
    public class Bs2Business
    {
        /// <summary>
        /// The ClientId on these attributes is the key for MH.Encrypt/MH.Decrypt of the stored
        /// credentials. The same attributes are also passed to every business and data-access
        /// object created here.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Holds the partner-wide settings (ApiUrl, ApiKey, ApiSecret). Once set by GetBs2Config,
        /// it is returned unchanged for the rest of the instance's life.
        /// </summary>
        private Bs2Config bs2Config;
        /// <summary>
        /// Holds the company's login with Username and Password already decrypted. HasAccount reads
        /// it, and AccessToken falls back to it.
        /// </summary>
        private Bs2UserConfig userConfig;

        private readonly ILogger logger;
        private readonly PartnersBusiness partnersBusiness;

        /// <summary>
        /// Selects the BS2 rows in partner config, financial accounts and banks.
        /// </summary>
        private readonly PartnersEnum partnerEnum = PartnersEnum.Bs2;

        /// <summary>
        /// The assignment order matters: partnersBusiness must exist before the two config loads,
        /// because both read through it.
        /// </summary>
        public Bs2Business(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            //... Partners
            partnersBusiness = new PartnersBusiness(installAttributes, logger);

            //... Get config
            GetBs2Config();
            GetUserConfig();
        }

        #region Config

        /// <summary>
        /// Returns the cached value when present. Otherwise it deserializes the stored JSON. When
        /// no row or blank JSON is found, an empty Bs2Config is cached instead, so a config saved
        /// later is not seen by this instance.
        /// </summary>
        public Bs2Config GetBs2Config()
        {
            //... Check cache
            if (bs2Config != null)
                return bs2Config;

            // This is the partner-level config, as opposed to the company-level one read in
            // GetUserConfig.
            var config = partnersBusiness.PartnerConfigGet(partnerEnum);
            if (config == null || string.IsNullOrWhiteSpace(config.ConfigJson))
            {
                //... Return empty config
                bs2Config = new Bs2Config();
                return bs2Config;
            }

            bs2Config = JsonHelper.Deserialize<Bs2Config>(config.ConfigJson);
            return bs2Config;
        }

        /// <summary>
        /// Follows the same cache-or-load pattern as GetBs2Config, but reads the company's own
        /// partner config.
        /// </summary>
        public Bs2UserConfig GetUserConfig()
        {
            if (userConfig != null)
                return userConfig;

            var config = partnersBusiness.CompanyPartnerConfigGet(partnerEnum);
            if (config == null || string.IsNullOrWhiteSpace(config.ConfigJson))
            {
                //... Return empty config
                userConfig = new Bs2UserConfig();
                return userConfig;
            }

            userConfig = JsonHelper.Deserialize<Bs2UserConfig>(config.ConfigJson);
            // Both fields were stored after MH.Encrypt with this same ClientId in SaveUserConfig,
            // so this decryption must use the identical key and argument order.
            userConfig.Username = MH.Decrypt(installAttributes.ClientId, userConfig.Username);
            userConfig.Password = MH.Decrypt(installAttributes.ClientId, userConfig.Password);
            return userConfig;
        }

        /// <summary>
        /// Validates the credentials by requesting a real token before anything is persisted. A
        /// failed login stores nothing and surfaces a fixed Portuguese message. The original
        /// exception is discarded.
        /// </summary>
        public void SaveUserConfig(Bs2UserConfig bs2UserConfig)
        {
            string configJson;

            Bs2AccessToken accessToken = null;
            try
            {
                // The username and password passed here are still plain text. Encryption happens
                // only after this check succeeds.
                accessToken = AccessToken(bs2UserConfig.Username, bs2UserConfig.Password);
            }
            catch (Exception)
            {
                throw new Exception("Credenciais inválidas. Verifique os dados informados e tente novamente.");
            }

            // This overwrites the caller's object in place, so after the call bs2UserConfig holds
            // encrypted values rather than plain text.
            bs2UserConfig.Username = MH.Encrypt(installAttributes.ClientId, bs2UserConfig.Username);
            bs2UserConfig.Password = MH.Encrypt(installAttributes.ClientId, bs2UserConfig.Password);
            configJson = JsonHelper.Serialize(bs2UserConfig);

            //! Save config
            partnersBusiness.CompanyPartnerConfigSave(partnerEnum, configJson);

            // The token already obtained is reused here, so creating the ERP account does not need
            // a second login. Any failure inside CheckFinancialAccount returns null rather than
            // throwing.
            CheckFinancialAccount(accessToken);
        }

        #endregion

        #region Sessao

        /// <summary>
        /// When username or password is null or empty, the cached userConfig value is used instead.
        /// The request is a form-encoded password grant with scope apibanking and Basic client
        /// authentication. A non-success response is logged and rethrown with the raw body as the
        /// message.
        /// </summary>
        public Bs2AccessToken AccessToken(string username = null, string password = null)
        {
            if (string.IsNullOrEmpty(username))
                username = userConfig.Username;
            if (string.IsNullOrEmpty(password))
                password = userConfig.Password;

            string endpoint = "/auth/oauth/v2/token";
            var client = new RestClient(bs2Config.ApiUrl);
            // The header value is "Basic " plus base64 of "ApiKey:ApiSecret", as built by
            // GetAuthorization.
            client.AddDefaultHeader("Authorization", "Basic " + this.GetAuthorization(bs2Config.ApiKey, bs2Config.ApiSecret));
            client.AddDefaultHeader("Content-Type", "application/x-www-form-urlencoded");

            var request = new RestRequest(endpoint, Method.Post);
            // The final true argument marks each value for URL encoding in the form body.
            request.AddParameter("grant_type", "password", true);
            request.AddParameter("scope", "apibanking", true);
            request.AddParameter("username", username, true);
            request.AddParameter("password", password, true);

            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                string dataJson = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "BS2: GetToken", dataJson, MethodBase.GetCurrentMethod(), null);

                throw new Exception(response.Content);
            }

            // Any caller can take token_type and access_token from this object to build the
            // Authorization header for later calls.
            var accessToken = JsonHelper.Deserialize<Bs2AccessToken>(response.Content);
            logger.WriteMessage("BS2: GetToken", "Token obtido com sucesso.", MethodBase.GetCurrentMethod(), null);

            return accessToken;
        }

        /// <summary>
        /// Exchanges accessToken.refresh_token for a new token using the same Basic client header
        /// and form encoding as AccessToken, but with scope forintegration. A non-success response
        /// throws with the response body.
        /// </summary>
        public Bs2AccessToken RefreshToken(Bs2AccessToken accessToken)
        {
            string endpoint = "/auth/oauth/v2/token";
            var client = new RestClient(bs2Config.ApiUrl);
            client.AddDefaultHeader("Authorization", "Basic " + this.GetAuthorization(bs2Config.ApiKey, bs2Config.ApiSecret));
            client.AddDefaultHeader("Content-Type", "application/x-www-form-urlencoded");

            var request = new RestRequest(endpoint, Method.Post);
            request.AddParameter("grant_type", "refresh_token", true);
            request.AddParameter("scope", "forintegration", true);
            request.AddParameter("refresh_token", accessToken.refresh_token, true);

            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                string dataJson = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "BS2: GetRefreshToken", dataJson, MethodBase.GetCurrentMethod(), null);
                throw new Exception(response.Content);
            }

            var accessTokenNew = JsonHelper.Deserialize<Bs2AccessToken>(response.Content);
            logger.WriteMessage("BS2: GetRefreshToken", "Token renovado com sucesso.", MethodBase.GetCurrentMethod(), null);
            return accessTokenNew;
        }

        #endregion

        #region Accounts

        /// <summary>
        /// When no token is supplied, one is fetched with the stored credentials. The header is
        /// token_type, a space and access_token, for example "Bearer abc". CheckFinancialAccount
        /// reads the agency and account number from the result.
        /// </summary>
        public Bs2AccountInfo GetAccountInfo(Bs2AccessToken accessToken = null)
        {
            if (accessToken == null)
                accessToken = AccessToken();

            string endpoint = "/pj/apibanking/forintegration/v1/contascorrentes/dados/autenticacao";
            var client = new RestClient(bs2Config.ApiUrl);
            client.AddDefaultHeader("Authorization", accessToken.token_type + " " + accessToken.access_token);

            var request = new RestRequest(endpoint, Method.Get);
            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                logger.WriteError(null, "BS2: GetAccountInfo", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod(), null);
                throw new Exception(response.Content);
            }

            var balance = JsonHelper.Deserialize<Bs2AccountInfo>(response.Content);
            logger.WriteMessage("BS2: GetAccountInfo", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod(), null);
            return balance;
        }

        #endregion

        #region Balance

        /// <summary>
        /// Follows the same token fallback and error handling as GetAccountInfo.
        /// LoadBankingBankStatement casts the returned valor to decimal for the current balance.
        /// </summary>
        public Bs2Balance GetBalance(Bs2AccessToken accessToken = null)
        {
            if (accessToken == null)
                accessToken = AccessToken();

            string endpoint = "/pj/apibanking/forintegration/v1/contascorrentes/saldo";
            var client = new RestClient(bs2Config.ApiUrl);
            client.AddDefaultHeader("Authorization", accessToken.token_type + " " + accessToken.access_token);

            var request = new RestRequest(endpoint, Method.Get);
            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                logger.WriteError(null, "BS2: GetBalance", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod(), null);
                throw new Exception(response.Content);
            }

            var balance = JsonHelper.Deserialize<Bs2Balance>(response.Content);
            logger.WriteMessage("BS2: GetBalance", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod(), null);
            return balance;
        }

        #endregion

        #region BankStatement

        /// <summary>
        /// Always requests a new token from the stored credentials. The two dates are sent as
        /// yyyy-MM-dd query values, so any time-of-day part is dropped.
        /// </summary>
        public Bs2BankStatement GetBankStatement(DateTime dateStart, DateTime dateEnd, int? start = 1, int? limit = 100)
        {
            var accessToken = AccessToken();

            // Both bounds are whole days. For example, dateStart and dateEnd on the same day give
            // movimentoInicial and movimentoFinal equal to that day.
            string endpoint = "/pj/apibanking/forintegration/v1/contascorrentes/extrato" + "?movimentoInicial=" + dateStart.ToString("yyyy-MM-dd") + "&movimentoFinal=" + dateEnd.ToString("yyyy-MM-dd");
            var client = new RestClient(bs2Config.ApiUrl);
            client.AddDefaultHeader("Authorization", accessToken.token_type + " " + accessToken.access_token);

            var request = new RestRequest(endpoint, Method.Get);
            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                logger.WriteError(null, "BS2: GetBankStatement", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod(), null);
                throw new Exception(response.Content);
            }

            var result = JsonHelper.Deserialize<Bs2BankStatement>(response.Content);
            logger.WriteMessage("BS2: GetBankStatement", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod(), null);
            return result;
        }

        #endregion

        #region TED

        /// <summary>
        /// Serializes the caller's request to JSON and posts it with a fresh token. A non-success
        /// response is logged and thrown with the body as the message. The parsed response is
        /// returned only on success.
        /// </summary>
        public Bs2TedResponse SendTed(Bs2TedRequest request)
        {
            var accessToken = AccessToken();

            string requestJson = JsonHelper.Serialize(request, true);

            string endpoint = "/pj/forintegration/banking/v1/contascorrentes/transferencias/teds/simplificado";
            var client = new RestClient(bs2Config.ApiUrl);
            client.AddDefaultHeader("Authorization", accessToken.token_type + " " + accessToken.access_token);
            client.AddDefaultHeader("Content-Type", "application/json");

            var httpRequest = new RestRequest(endpoint, Method.Post);
            // The body is the already-serialized string built above, so its shape comes from
            // JsonHelper.Serialize(request, true).
            httpRequest.AddJsonBody(requestJson);

            var response = client.Execute(httpRequest);
            if (!response.IsSuccessful)
            {
                string dataJson = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "BS2: SendTed", dataJson, MethodBase.GetCurrentMethod(), null);

                throw new Exception(response.Content);
            }

            var result = JsonHelper.Deserialize<Bs2TedResponse>(response.Content);
            logger.WriteMessage("BS2: SendTed", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod(), null);

            return result;
        }

        /// <summary>
        /// Looks up a single transfer by id. The tedId is concatenated straight into the path, so
        /// it must already be a valid path segment.
        /// </summary>
        public Bs2Ted GetTed(string tedId)
        {
            var accessToken = AccessToken();

            string endpoint = "/pj/forintegration/banking/v1/contascorrentes/transferencias/teds/" + tedId;
            var client = new RestClient(bs2Config.ApiUrl);
            client.AddDefaultHeader("Authorization", accessToken.token_type + " " + accessToken.access_token);

            var request = new RestRequest(endpoint, Method.Get);
            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                logger.WriteError(null, "BS2: GetTed", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod(), null);
                throw new Exception(response.Content);
            }

            var result = JsonHelper.Deserialize<Bs2Ted>(response.Content);
            logger.WriteMessage("BS2: GetTed", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod(), null);
            return result;
        }

        #endregion

        #region Utils

        /// <summary>
        /// Joins key and secret with a colon, takes the ASCII bytes and base64-encodes them. For
        /// example, "abc" and "xyz" give "YWJjOnh5eg==".
        /// </summary>
        public string GetAuthorization(string apiKey, string apiSecret)
        {
            return Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(apiKey + ":" + apiSecret));
        }

        /// <summary>
        /// This is prepended to each transaction protocolo to form the entry Code, so protocolo 987
        /// becomes "bs2-987".
        /// </summary>
        private const string bankingPrefix = "bs2-";

        #endregion

        #region Financial

        /// <summary>
        /// Returns true only when both decrypted credentials are non-empty. It checks nothing with
        /// the API.
        /// </summary>
        public bool HasAccount()
        {
            return !string.IsNullOrEmpty(userConfig.Password) && !string.IsNullOrEmpty(userConfig.Username);
        }

        /// <summary>
        /// Returns null without touching the API or the database when no credentials are stored.
        /// Otherwise it finds or creates the ERP account.
        /// </summary>
        public FinancialAccount GetFinancialAccount()
        {
            if (!HasAccount())
                return null;

            return CheckFinancialAccount();
        }

        /// <summary>
        /// Returns the first existing financial account for this partner when there is one.
        /// Otherwise it needs a bank row whose Partner is BS2. It then reads the account details
        /// from the API and saves a new, active, non-default account. A missing bank, or any
        /// exception from the API call or the save, returns null.
        /// </summary>
        public FinancialAccount CheckFinancialAccount(Bs2AccessToken accessToken = null)
        {
            var financialAccountBusiness = new FinancialAccountBusiness(installAttributes, logger);
            var accounts = financialAccountBusiness.List(null, partnerEnum);
            // If more than one account is listed for this partner, only the first is used.
            var account = accounts?.FirstOrDefault();
            if (account != null)
                return account;

            var banks = new BankBusiness(installAttributes, logger).List();
            var bank = banks.FirstOrDefault(b => b.Partner == partnerEnum);
            if (bank == null)
                return null;

            try
            {
                var info = GetAccountInfo(accessToken);

                account = new FinancialAccount
                {
                    Partner = partnerEnum,
                    Bank = bank,
                    BankID = bank.BankID,
                    BankName = bank.Name,
                    AgencyNumber = info.conta.agencia,
                    AgencyDigit = "",
                    AccountNumber = info.conta.numero,
                    AccountDigit = "",
                    Name = bank.Slug,
                    Active = true,
                    IsPreDefined = false,
                    IsInternal = false,
                    IsDefault = false,
                };

                return financialAccountBusiness.Save(account);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Bank Transaction

        /// <summary>
        /// Builds a statement for the range. When dates are omitted, dateTo is now and dateFrom is
        /// 30 days earlier. The current balance is always filled. Entries and the closing Balance
        /// are filled only when the API returns at least one transaction; otherwise the header is
        /// returned with just the current balance.
        /// </summary>
        public BankStatement LoadBankingBankStatement(FinancialAccount erpAccount, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            dateTo ??= DateTime.Now;
            dateFrom ??= dateTo.Value.AddDays(-30);

            var bankStatement = new BankStatement
            {
                Source = FinancialDataSourceEnum.Banking,
                StartDate = dateFrom.Value.ToString("dd/MM/yyyy"),
                EndDate = dateTo.Value.ToString("dd/MM/yyyy"),
                Bank = int.Parse(erpAccount.Bank.BankNumber),
                AccountID = erpAccount.AccountID,
                Agency = erpAccount.AgencyNumber + (string.IsNullOrEmpty(erpAccount.AgencyDigit) ? string.Empty : "-" + erpAccount.AgencyDigit),
                Account = erpAccount.AccountNumber + (string.IsNullOrEmpty(erpAccount.AccountDigit) ? string.Empty : "-" + erpAccount.AccountDigit)
            };

            var balance = GetBalance();
            bankStatement.CurrentBalance = (decimal)balance.valor;
            bankStatement.CurrentBalanceUpdate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            var response = GetBankStatement(dateFrom.Value, dateTo.Value);
            var transactions = response.movimentacoes;
            if (transactions == null || transactions.Count < 1)
                return bankStatement;

            // Set only on this path, so a range with no transactions leaves Balance at its
            // default.
            bankStatement.Balance = (decimal)response.saldo.final;

            // Sorts in ascending order by movimentadoEm. List.Sort is not stable, so transactions
            // with identical timestamps may come out in any order.
            transactions.Sort((Movimentacao x, Movimentacao y) =>
            {
                var dateX = x.movimentadoEm;
                var dateY = y.movimentadoEm;

                if (dateX == dateY)
                    return 0;

                if (dateX > dateY)
                    return 1;

                return -1;
            });

            var entries = new List<BankStatementEntry>();
            transactions.ForEach(t =>
            {
                entries.Add(new BankStatementEntry
                {
                    Code = bankingPrefix + t.protocolo,
                    Value = (decimal)(t.valor * (t.tipoMovimentacao == 1 ? -1 : 1)),
                    Description = t.descricao,
                    Date = t.movimentadoEm.ToString("yyyy-MM-dd"),
                    Checknum = t.documento,
                });
            });

            var financialDataAccess = new BankStatementDataAccess(installAttributes, logger);
            // The entry list passed to the data-access class is built from API data. The entries
            // that end up on the statement are whatever LoadBankStatetmentEntries returns for this
            // account.
            bankStatement.Entries = financialDataAccess.LoadBankStatetmentEntries(erpAccount.AccountID, entries);
            return bankStatement;
        }

        /// <summary>
        /// Uses the same default 30-day range as the statement method. Unlike it, this one throws
        /// when there are no transactions. The file's StartDate and EndDate come from the earliest
        /// and latest transaction, not from the requested range.
        /// </summary>
        public OfxFile LoadBankingOfxFile(FinancialAccount erpAccount, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            dateTo ??= DateTime.Now;
            dateFrom ??= dateTo.Value.AddDays(-30);

            var response = GetBankStatement(dateFrom.Value, dateTo.Value);
            var transactions = response.movimentacoes;
            if (transactions == null || !transactions.Any())
                throw new Exception("Conta Digital não possui transações.");

            // Sorting must come before First() and Last() below, so that they pick the earliest
            // and latest movimentadoEm.
            transactions.Sort((Movimentacao x, Movimentacao y) =>
            {
                var dateX = x.movimentadoEm;
                var dateY = y.movimentadoEm;

                if (dateX == dateY)
                    return 0;

                if (dateX > dateY)
                    return 1;

                return -1;
            });

            var startTransaction = transactions.First();
            var lastTransaction = transactions.Last();

            var currentFile = new OfxFile
            {
                Source = FinancialDataSourceEnum.Banking,
                StartDate = startTransaction.movimentadoEm.ToString("dd/MM/yyyy"),
                EndDate = lastTransaction.movimentadoEm.ToString("dd/MM/yyyy"),
                Bank = int.Parse(erpAccount.Bank.BankNumber),
                AccountID = erpAccount.AccountID,
                Agency = erpAccount.AgencyNumber + (string.IsNullOrEmpty(erpAccount.AgencyDigit) ? string.Empty : "-" + erpAccount.AgencyDigit),
                Account = erpAccount.AccountNumber + (string.IsNullOrEmpty(erpAccount.AccountDigit) ? string.Empty : "-" + erpAccount.AccountDigit),
            };

            var entries = new List<OfxFileEntry>();
            transactions.ForEach(t =>
            {
                entries.Add(new OfxFileEntry
                {
                    Code = bankingPrefix + t.protocolo,
                    Value = (decimal)(t.valor * (t.tipoMovimentacao == 1 ? -1 : 1)),
                    Description = t.descricao,
                    Date = t.movimentadoEm.ToString("yyyy-MM-dd"),
                    Checknum = t.documento,
                });
            });

            var ofxFileDataAccess = new OfxDataAccess(installAttributes, logger);
            currentFile.Entries = ofxFileDataAccess.LoadOfxEntriesFull(erpAccount.AccountID, entries);
            // Copies the header's account, bank, agency and account values onto each returned
            // entry. BankName falls back to "BS2" when the bank has no Slug.
            currentFile.Entries.ForEach(e =>
            {
                e.AccountID = currentFile.AccountID;
                e.BankID = currentFile.Bank;
                e.Agency = currentFile.Agency;
                e.Account = currentFile.Account;
                e.BankName = erpAccount.Bank.Slug ?? "BS2";
            });

            return currentFile;

        }

        #endregion
    }
}
