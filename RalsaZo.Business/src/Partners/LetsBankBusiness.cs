/*
 * Connects one ERP install to a banking partner's API. It covers onboarding webhooks, Pix keys, QR
 * codes, transfers and refunds, boleto registration and payment, and importing statements into the
 * financial module. Nearly every operation starts from GetConfig, which reads the install's
 * partner config from the cache or the database, repairs the linked financial account and Pix
 * payment type, and re-caches it; SaveConfig writes it back and refreshes that cache. API calls
 * get a fresh access token through GetAccessToken, which trades a refresh token that
 * SetRefreshToken obtains from the stored authorization code. Money-moving calls open a voucher,
 * send the request, close the step with Proxy2faEnd, and leave the client to confirm later through
 * Confirm2fa or PixQrCodeCancelConfirm.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Partners.LetsBank;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Person;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Financial;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.LetsBank;
using RalsaZo.Models.Partners.LetsBank.BankAccount;
using RalsaZo.Models.Partners.LetsBank.Billet;
using RalsaZo.Models.Partners.LetsBank.Pix;
using RalsaZo.Models.Partners.LetsBank.Proxy2fa;
using RalsaZo.Models.Partners.LetsBank.Slip;
using RalsaZo.Models.Partners.LetsBank.SignUp;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Client = RalsaZo.Models.Person.Client;
using Company = RalsaZo.Models.Person.Company;
using RalsaZo.Library;
using Beneficiary = RalsaZo.Models.Partners.LetsBank.Beneficiary;
using Payer = RalsaZo.Models.Partners.LetsBank.Slip.Payer;

namespace RalsaZo.Business.Partners
{
    /// <summary>
    /// Holds no install state of its own beyond the collaborators built in the constructor; the
    /// config lives in the cache and the database, so separate instances for the same ClientId
    /// share it through GetConfig and SaveConfig.
    /// </summary>
    public class LetsBankBusiness
    {
        /// <summary>
        /// Built once per instance with this instance's logger; the remote calls in the class go
        /// through it, each with an access token obtained just before the call or passed down by
        /// the caller.
        /// </summary>
        private readonly LetsBankApiClient apiClient;
        /// <summary>
        /// Reads and writes the per-company partner config that GetConfig deserializes and that
        /// SaveConfig and SaveJsonConfig persist.
        /// </summary>
        public readonly PartnersBusiness partnersBusiness;

        private const PartnersEnum partnerEnum = PartnersEnum.LetsBank;
        /// <summary>
        /// Prefix of the synthetic codes built here: bank statement Code and AlternativeCode, OFX
        /// entry codes, the paid-billet entry id and the stamp written on paid dynamic QR
        /// transactions, which uses the same layout as the statement AlternativeCode.
        /// </summary>
        private const string bankingPrefix = "letsbank-";
        /// <summary>
        /// EcfAlias that SavePaymentType uses to find the Pix payment type it manages; if it
        /// changes, the next save creates a new payment type instead of updating the existing one.
        /// </summary>
        private const string bankingPaymentTypeAlias = "FENNOVIO-PIX";

        public Models.Common.InstallAttributes installAttributes { get; set; }
        public RalsaZo.Erp.Interfaces.Logging.ILogger logger { get; set; }

        /// <summary>
        /// Each instance builds its own PartnersBusiness and API client from the given install and
        /// logger; later calls use installAttributes.ClientId in cache keys and the logger for
        /// diagnostics, so both are needed.
        /// </summary>
        public LetsBankBusiness(Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
            this.apiClient = new LetsBankApiClient(this.logger);
        }

        /// <summary>
        /// Returns the cached config when present, else loads and repairs it. A disabled partner or
        /// a config row with null ConfigJson yields a new empty UserConfig that is neither cached
        /// nor saved, so the database is read again on each call until the partner is set up. A
        /// loaded config gets a default PixConfig, a billet payment type when a beneficiary hash
        /// exists, a re-checked financial account and a Pix payment type; any repair is persisted
        /// through SaveConfig, otherwise the config is only cached for 60 minutes.
        /// </summary>
        public UserConfig GetConfig()
        {
            // Same key that CacheConfig writes, scoped by ClientId; both must change together or
            // reads miss the cached config.
            var cacheKey = $"letsbank-install-config-{installAttributes.ClientId.ToString()}";

            var userData = RedisHelper.GetCache<UserConfig>(logger, cacheKey);
            if (userData != null)
            {
                return userData;
            }
            if (!partnersBusiness.CompanyPartnerEnabled(PartnersEnum.LetsBank))
            {
                return new UserConfig();
            }
            var companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.LetsBank);
            if (companyPartnerConfig.ConfigJson == null)
            {
                return new UserConfig();
            }
            userData = JsonHelper.Deserialize<UserConfig>(companyPartnerConfig.ConfigJson);
            // Configs stored without pixConfig would break the later pixConfig checks and
            // SaveConfig, so a default is filled in before them.
            if (userData.pixConfig == null)
            {
                userData.pixConfig = new PixConfig();
            }
            // userData is passed in so HasBankSlip does not call GetConfig again and recurse.
            if (HasBankSlip(userData))
            {
                var billetBusiness = new BilletBusiness(installAttributes, logger);
                // The billet payment type is only created when GetPaymentType finds none, so
                // repeated loads do not duplicate it.
                var billetPaymentType = billetBusiness.GetPaymentType(PartnersEnum.LetsBank);
                if (billetPaymentType == null)
                {
                    billetBusiness.CreatePartnerPaymentType(PartnersEnum.LetsBank);
                }
            }
            // Set when a repair changes the config; it decides between a full save and a
            // cache-only write.
            var needSave = false;
            
            // verificar se tem erp_id para a conta financeira e conferir se o erp_id existe no erp
            if (userData.account != null && userData.financialAccount != null)
            {
                var financialAccount = new FinancialAccountBusiness(this.installAttributes, this.logger).Get(userData.financialAccount.AccountID);
                if (financialAccount == null)
                {
                    userData.financialAccount = null; // não encontrar no erp, libera parar reconferir tudo e recriar
                }
            }

            // Runs only once a bank account has arrived from the account webhook.
            // CheckFinancialAccount can return null (no partner bank registered, or a failure
            // while creating), and needSave is set anyway, so that null is saved and the lookup
            // repeats on the next uncached load.
            if (userData.account != null && userData.financialAccount == null)
            {
                userData.financialAccount = CheckFinancialAccount(userData);
                needSave = true;
            }
            // Active Pix without a linked payment type gets one created or updated by alias.
            if (userData.pixConfig.active && userData.pixConfig.paymentType == null)
            {
                userData.pixConfig.paymentType = SavePaymentType();
                needSave = true;
            }
            if (needSave)
            {
                // SaveConfig re-runs SavePaymentType and writes the cache itself, so the explicit
                // CacheConfig below is only reached when nothing changed.
                SaveConfig(userData, "GetConfig");
                return userData;
            }
            CacheConfig(userData);
            return userData;
        }

        /// <summary>
        /// True once an authorization code has been stored by WebHookParseAuthorizationCode; tokens
        /// and the bank account are not checked. With no argument the config is loaded through
        /// GetConfig.
        /// </summary>
        public bool HasAccount(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            return (userData.authorization != null && !string.IsNullOrEmpty(userData.authorization.code));
        }

        /// <summary>
        /// Requires both an authorization code and a beneficiary hash, the latter stored by the
        /// beneficiary webhook. BankSlipRegisterRequest reads userData.beneficiary.agreementId, so
        /// registering a boleto needs a beneficiary present.
        /// </summary>
        public bool HasBankSlip(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            return HasAccount(userData)
                && userData.beneficiary != null && !string.IsNullOrEmpty(userData.beneficiary.hash);
        }

        /// <summary>
        /// Prefers the redirectUri stored with the invite request, so the code exchange in
        /// SetRefreshToken sends the URI that SignupRequestLink registered. skipConfig forces the
        /// computed value, which SignupRequestLink uses because it is creating that stored value.
        /// The computed form is the API base URL for the current environment, source and client,
        /// followed by the ReceiveInvite route and the ClientId.
        /// </summary>
        public string GetRedirectUri(UserConfig userData = null, bool skipConfig = false)
        {
            userData = userData ?? GetConfig();
            if (!skipConfig && userData != null && userData.inviteRequest != null && !string.IsNullOrEmpty(userData.inviteRequest.redirectUri))
            {
                return userData.inviteRequest.redirectUri;
            }
            var env = Utils.Application.GetEnvironment();
            return $"{Utils.Application.GetApiUrl(env, installAttributes.SourceId, installAttributes.ClientId)}/v1/LetsBank/ReceiveInvite/{installAttributes.ClientId}";
        }

        /// <summary>
        /// Throws rather than returning null, so any token request fails before the authorization
        /// webhook has arrived.
        /// </summary>
        private string GetAuthorizationCode(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            if (userData != null && userData.authorization != null && !string.IsNullOrEmpty(userData.authorization.code))
            {
                return userData.authorization.code;
            }

            throw new Exception("Código de autorização inválido");
        }

        /// <summary>
        /// The account CNPJ arrives with the account webhook; balance and statement calls send it
        /// and throw here until that webhook has run.
        /// </summary>
        private string GetCpfCnpj(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            if (userData != null && userData.account != null && !string.IsNullOrEmpty(userData.account.cnpj))
            {
                return userData.account.cnpj;
            }

            throw new Exception("CNPJ inválido");
        }

        /// <summary>
        /// The cached refresh token is only consulted when the config already holds one. Otherwise,
        /// or once the 3000-second cache entry has expired, the stored authorization code is
        /// exchanged again through SetRefreshToken and the token that call wrote into userData is
        /// returned. SetRefreshToken logs and swallows its own errors, so a failed exchange shows
        /// up here as a missing token, and every failure path ends in the same exception message.
        /// </summary>
        private string GetRefreshToken(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            if (userData != null && userData.authorization != null && !string.IsNullOrEmpty(userData.authorization.refreshToken))
            {
                var refreshToken = GetRefreshTokenInCache();
                if (!string.IsNullOrEmpty(refreshToken))
                {
                    return refreshToken;
                }
            }
            try
            {
                // Throws when no authorization code is stored; caught below and replaced by the
                // generic exception.
                GetAuthorizationCode(userData);
                SetRefreshToken(userData);
                if (userData != null && userData.authorization != null && !string.IsNullOrEmpty(userData.authorization.refreshToken))
                {
                    return userData.authorization.refreshToken;
                }

                throw new Exception("RefreshToken inválido");
            }
            catch (Exception)
            {
                throw new Exception("RefreshToken inválido");
            }
        }

        /// <summary>
        /// Returns null on a cache miss; the key matches the one SetRefreshToken writes.
        /// </summary>
        public string GetRefreshTokenInCache()
        {
            var cacheKey = $"letsbank-refresh-token-{installAttributes.ClientId}";
            var refreshToken = RedisHelper.GetCache<string>(logger, cacheKey);
            return refreshToken;
        }

        /// <summary>
        /// Exchanges a refresh token for a new access token on every call; callers that make
        /// several API calls, such as PixQrCodeCancel, fetch one token and pass it along.
        /// </summary>
        private string GetAccessToken(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            var refreshToken = GetRefreshToken(userData);
            var result = apiClient.GetAccessTokenByRefreshToken(refreshToken);
            return result.access_token;
        }

        /// <summary>
        /// Throws until the beneficiary webhook has stored a hash.
        /// </summary>
        private string GetBeneficiaryHash(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            if (userData != null && userData.beneficiary != null && !string.IsNullOrEmpty(userData.beneficiary.hash))
            {
                return userData.beneficiary.hash;
            }

            throw new Exception("Beneficiario(Hash) inválido");
        }

        /// <summary>
        /// Trades the stored authorization code for tokens, records both with fixed scope labels,
        /// caches the refresh token for 3000 seconds and persists the config. Any failure,
        /// including a missing code or a null authorization, is only logged, so callers must check
        /// userData.authorization.refreshToken afterwards, as GetRefreshToken does.
        /// </summary>
        private void SetRefreshToken(UserConfig userData = null)
        {
            try
            {
                userData = userData ?? GetConfig();
                var code = GetAuthorizationCode(userData);
                var env = Utils.Application.GetEnvironment();
                var redirectUri = GetRedirectUri(userData);
                // GetRedirectUri is called with the config, so the redirect URI stored at signup
                // is the one sent with the code.
                var data = apiClient.RefreshToken(code, redirectUri);
                userData.authorization.refreshToken = data.refresh_token;
                userData.authorization.scopeBillet = "bankbillet";
                userData.authorization.accessToken = data.access_token;
                userData.authorization.scopeBank = "bank";

                var cacheKey = $"letsbank-refresh-token-{installAttributes.ClientId}";
                // 3000 seconds is 50 minutes, shorter than the 60-minute config cache; after
                // expiry GetRefreshToken finds a token in the config but none in the cache and
                // exchanges the code again.
                RedisHelper.SetCache<string>(logger, cacheKey, userData.authorization.refreshToken, TimeSpan.FromSeconds(3000));
                SaveConfig(userData, "SetRefreshToken");
            }
            catch (Exception e)
            {
                var message = "LetsBank: Erro no recebimento do Refresh_Token";
                logger.WriteError(e, message, e.Message, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Each save first re-runs SavePaymentType, which updates or creates the Pix payment type
        /// and its QR condition, then writes the whole config JSON, logs it and refreshes the
        /// 60-minute cache. userData.pixConfig must be non-null here; GetConfig fills it in for
        /// configs read from the database.
        /// </summary>
        private void SaveConfig(UserConfig userData, string logMessage)
        {
            userData.pixConfig.paymentType = SavePaymentType();
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.LetsBank, JsonHelper.Serialize(userData, false, false, false));
            logger.WriteMessage($"LetsBank: SaveConfig - {logMessage}", JsonHelper.Serialize(userData, false, false, false), MethodBase.GetCurrentMethod());
            CacheConfig(userData);
        }
        /// <summary>
        /// Changes only the entry named nameKey in the stored config JSON, putting a raw webhook
        /// body there instead of re-serializing the whole UserConfig. The cache is not touched, so
        /// the account and beneficiary handlers call CacheConfig themselves afterwards.
        /// </summary>
        private void SaveJsonConfig(string nameKey , string jsonValue,  string logMessage)
        {
            var companyPartnerConfig = partnersBusiness.ChangeConfigJsonSave(PartnersEnum.LetsBank, nameKey, jsonValue);
            logger.WriteMessage($"LetsBank: SaveConfig - {logMessage}", JsonHelper.Serialize(companyPartnerConfig, false, false, false), MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Within these 60 minutes GetConfig returns this object without re-reading the database or
        /// re-checking the ERP financial account.
        /// </summary>
        private void CacheConfig(UserConfig userData)
        {
            var cacheKey = $"letsbank-install-config-{installAttributes.ClientId.ToString()}";
            RedisHelper.SetCache<UserConfig>(logger, cacheKey, userData, TimeSpan.FromMinutes(60));
        }

        /// <summary>
        /// Looks the payment type up by alias among all payment types and overwrites its fields on
        /// every call, so edits to name, code, order or flags are reset by each SaveConfig. The
        /// result is a single active, online, predefined point-of-sale type linked to the partner;
        /// the instance returned by Save is what the config stores.
        /// </summary>
        private PaymentType SavePaymentType()
        {
            var paymentTypeBusiness = new PaymentTypeBusiness(installAttributes, logger);
            var paymentType = paymentTypeBusiness.ListAll().FirstOrDefault(currentPaymentType => bankingPaymentTypeAlias.Equals(currentPaymentType.EcfAlias));
            if (paymentType == null)
            {
                paymentType = new PaymentType();
            }
            paymentType.IsPdv = true;
            paymentType.Name = "PIX";
            paymentType.Order = 0;
            paymentType.IsPreDefined = true;
            paymentType.EcfAlias = bankingPaymentTypeAlias;
            paymentType.Code = "99";
            paymentType.IsOnline = true;
            paymentType.Active = true;
            paymentType.PartnerID = PartnersEnum.LetsBank;
            // A newly created type has no condition list yet, and SetPaymentCondition adds to it.
            if (paymentType.PaymentConditions == null)
            {
                paymentType.PaymentConditions = new List<PaymentCondition>();
            }

            SetPaymentCondition(paymentType);
            return paymentTypeBusiness.Save(paymentType);
        }

        /// <summary>
        /// Accepts either 'QR Code' or '(QR Code)' as the existing condition's name and normalises
        /// the first match in place; otherwise adds a new 'QR Code' condition. Either way the type
        /// ends with a sale-only, non-cash, predefined condition of one installment with zero
        /// first-day interval and zero receive days.
        /// </summary>
        private void SetPaymentCondition(PaymentType paymentType)
        {
            var paymentCondition = paymentType.PaymentConditions.FirstOrDefault(c => c.Name == "QR Code" || c.Name == "(QR Code)");
            if (paymentCondition != null)
            {
                paymentCondition.IsActiveSale = true;
                paymentCondition.IsCashCondition = false;
                paymentCondition.IsPreDefined = true;
                paymentCondition.IsActivePurchase = false;
                paymentCondition.InstallmentsQuantity = 1;
                paymentCondition.IntervalFirstDay = 0;
                paymentCondition.ReceiveDays = 0;
                return;
            }
            paymentType.PaymentConditions.Add(new PaymentCondition
            {
                Name = "QR Code",
                IsActiveSale = true,
                IsCashCondition = false,
                IsPreDefined = true,
                IsActivePurchase = false,
                InstallmentsQuantity = 1,
                IntervalFirstDay = 0,
                ReceiveDays = 0
            });
        }

        /// <summary>
        /// Routes an incoming webhook by plain substring tests on the raw body, not by a parsed
        /// type field. The four Pix event names are tested first, each split by whether
        /// 'payerAccountType' appears: present goes to the received handler, absent to the paid
        /// handler. Boleto events come next, recognised by 'barCode' together with 'digitalLine',
        /// and the onboarding words only after that. A body matching none returns a WebHookContent
        /// with default values.
        /// </summary>
        public WebHookContent WebHookParseBody(string body)
        {
            logger.WriteMessage($"Letsbank WebHookParseBody", $"Body: {body}", MethodBase.GetCurrentMethod());
            if (body.Contains("TRANSFER_KEY_PIX"))
            {
                if (body.Contains("payerAccountType"))
                {
                    return WebHookParseReceivedPixTransferByKey(body);
                }
                return WebHookParsePayedPixTransferByKey(body);
            }
            if (body.Contains("TRANSFER_BANK_DATA"))
            {
                if (body.Contains("payerAccountType"))
                {
                    return WebHookParseReceivedPixTransferByBankData(body);
                }
                return WebHookParsePayedPixTransferByBankData(body);
            }
            if (body.Contains("PAYMENT_DYNAMIC_QR_CODE"))
            {
                if (body.Contains("payerAccountType"))
                {
                    return WebHookParseReceivedPixDynamicQrCode(body);
                }
                return WebHookParsePayedPixDynamicQrCode(body);
            }
            if (body.Contains("PAYMENT_STATIC_QR_CODE"))
            {
                if (body.Contains("payerAccountType"))
                {
                    return WebHookParseReceivedPixStaticQrCode(body);
                }
                return WebHookParsePayedPixStaticQrCode(body);
            }
            // Tested before the onboarding words because boleto status text can be 'ACATADO',
            // which would otherwise reach the beneficiary handler.
            if (body.Contains("barCode") && body.Contains("digitalLine"))
            {
                return WebHookParseBilletStatusChanged(body);
            }
            // The three onboarding checks are independent ifs, so a body containing several of the
            // words runs several handlers; later ones only overwrite success, keeping any
            // errorMessage from the invite step.
            var result = new WebHookContent();
            if (body.Contains("APPROVED"))
            {
                result = WebHookParseInviteApproval(body);
            }
            if (body.Contains("CONCLUDED"))
            {
                result.success = WebHookParseAccountData(body);
            }
            if (body.Contains("ACATADO"))
            {
                result.success = WebHookParseBeneficiaryData(body);
            }
            return result;
        }

        /// <summary>
        /// Uses the first element of the JSON array in the body; an empty array makes First throw.
        /// It needs the inviteRequest stored by SignupRequestLink for email, mobile, CPF, CNPJ and
        /// name, and the company record for corporate name and billing address, and builds the
        /// co-partner, physical-person and legal-person blocks that SignupBatchProcess later sends.
        /// Unlike the other onboarding handlers, errors are logged, recorded as a failed
        /// transaction and rethrown.
        /// </summary>
        private WebHookContent WebHookParseInviteApproval(string body)
        {
            var result = new WebHookContent();
            try
            {
                var inviteReceiveRequest = JsonHelper.Deserialize<List<InviteReceiveRequest>>(body).First();
                // o request aqui vem como array, mas só vem 1 item
                // gravar info do seller
                this.SavePartnerTransaction(inviteReceiveRequest.cpf, inviteReceiveRequest.inviteCode, "WebHookParseInviteApproval", body, PartnerTransactionType.LetsBank_InviteApproval);
                var userData = GetConfig();
                userData.inviteReceiveRequest = inviteReceiveRequest;
                var company = new CompanyBusiness(this.installAttributes, this.logger).GetFull();
                userData.inviteCopartner = new InviteCopartner
                {
                    inviteCode = userData.inviteReceiveRequest.inviteCode,
                    email = userData.inviteRequest.email,
                    phoneNumber = userData.inviteRequest.mobile
                };
                userData.physicalPerson = new PhysicalPerson
                {
                    cpf = userData.inviteRequest.cpf,
                    fullName = userData.inviteRequest.name
                };
                userData.legalPerson = new LegalPerson
                {
                    corporateName = company.Name,
                    cnpj = userData.inviteRequest.cnpj,
                    phoneNumber = userData.inviteRequest.mobile,
                };
                // Without a billing address, the legal person is stored with no business address.
                if (company.BillingAddress != null)
                {
                    userData.legalPerson.businessAddress = new Address
                    {
                        street = company.BillingAddress.Address, // rua
                        streetNumber = company.BillingAddress.Number, // numero
                        additionalInfo = company.BillingAddress.Complement, // complemento
                        neighborhood = company.BillingAddress.Quarter, // bairro
                        city = company.BillingAddress.City, // cidade
                        zipCode = company.BillingAddress.Zipcode  // cep
                    };
                }
                this.SaveConfig(userData, "Invite processado com sucesso");
                result.success = true;
            }
            catch (Exception e)
            {
                result.success = false;
                result.errorMessage = e.Message;
                this.logger.WriteError(e, "LetsBank: Erro na aprovação do Invite", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                this.SavePartnerTransaction("WebHookParseInviteApproval Failed", body, PartnerTransactionType.LetsBank_InviteApproval);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Deserializes before the try, so malformed JSON escapes to WebHookParseBody's caller
        /// instead of returning false. Otherwise it refuses a second account, records the webhook,
        /// stores the raw body under 'account', caches the in-memory copy and finds or creates the
        /// ERP financial account. It returns false on any failure after writing a GUID-keyed
        /// failure record.
        /// </summary>
        private bool WebHookParseAccountData(string body)
        {
            var accountData = JsonHelper.Deserialize<Account>(body);
            try
            {
                // gravar info de conta
                UserConfig userData = GetConfig();
                // A second CONCLUDED webhook for an install that already has an account is
                // rejected, so this path never replaces the stored account.
                if (userData.account != null)
                {
                    throw new Exception($"LetsBank: conta bancária já cadastrada: {userData.account.bankAccountNumber}");
                }
                userData.account = new Account
                {
                    bankAccountNumber = accountData.bankAccountNumber,
                    branchNumber = accountData.branchNumber,
                    cnpj = accountData.cnpj,
                    corporateName = accountData.corporateName,
                    status = accountData.status
                };
                // The account number is used as both transaction id and external reference of the
                // record.
                this.SavePartnerTransaction(accountData.bankAccountNumber, accountData.bankAccountNumber, "WebHookParseAccountData", body, PartnerTransactionType.LetsBank_AccountData);
                var nameKey = "account";
                this.SaveJsonConfig(nameKey, body, "WebHookParseAccountData");
                // SaveJsonConfig leaves the cache alone, so the cached copy is replaced here;
                // without this, GetConfig would keep returning the config without an account for
                // up to 60 minutes.
                this.CacheConfig(userData);
                this.CheckFinancialAccount(userData);
                return true;
            }
            catch (Exception e)
            {
                this.logger.WriteError(e, "LetsBank: erro durante recebimento de conta", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                this.SavePartnerTransaction("WebHookParseAccountData Failed", body, PartnerTransactionType.LetsBank_AccountData);
                return false;
            }
        }

        /// <summary>
        /// Follows the account handler's pattern. It rejects a second beneficiary, records the
        /// webhook keyed by document and hash, stores the raw body under 'beneficiary', re-caches,
        /// then creates the billet payment type so boletos can be issued. Deserialization sits
        /// inside the try here, so bad JSON returns false.
        /// </summary>
        private bool WebHookParseBeneficiaryData(string body)
        {
            try
            {
                var beneficiaryData = JsonHelper.Deserialize<Beneficiary>(body);
                UserConfig userData = GetConfig();
                if (userData.beneficiary != null)
                {
                    throw new Exception($"LetsBank: dados de beneficiário já cadastrados: {userData.beneficiary.agreementId} - {userData.beneficiary.cnpjOrCpf} - {userData.beneficiary.corporateName}");
                }
                userData.beneficiary = new Beneficiary
                {
                    hash = beneficiaryData.hash,
                    status = beneficiaryData.status,
                    active = beneficiaryData.active,
                    name = beneficiaryData.name,
                    corporateName = beneficiaryData.corporateName,
                    fantasyName = beneficiaryData.fantasyName,
                    type = beneficiaryData.type,
                    cnpjOrCpf = beneficiaryData.cnpjOrCpf,
                    agreementId = beneficiaryData.agreementId,
                };
                this.SavePartnerTransaction(beneficiaryData.cnpjOrCpf, beneficiaryData.hash, "WebHookParseBeneficiaryData", body, PartnerTransactionType.LetsBank_BeneficiaryData);
                var nameKey = "beneficiary";
                this.SaveJsonConfig(nameKey, body, "WebHookParseBeneficiaryData");
                this.CacheConfig(userData);

                var billetBusiness = new BilletBusiness(installAttributes, logger);
                billetBusiness.CreatePartnerPaymentType(PartnersEnum.LetsBank);

                return true;
            }
            catch (Exception e)
            {
                logger.WriteError(e, "LetsBank: erro no recebimento dos dados de beneficiário", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                this.SavePartnerTransaction("WebHookParseBeneficiaryData Failed", body, PartnerTransactionType.LetsBank_BeneficiaryData);
                return false;
            }
        }

        /// <summary>
        /// The code is stored and saved first, so it is kept even if the token exchange in
        /// SetRefreshToken then fails; SetRefreshToken saves again with the tokens. Errors are
        /// logged and not rethrown, so the caller gets no failure signal.
        /// </summary>
        public void WebHookParseAuthorizationCode(string authCode)
        {
            try
            {
                UserConfig userData = GetConfig();
                if (userData.authorization == null)
                {
                    userData.authorization = new RalsaZo.Models.Partners.LetsBank.Authorization();
                }
                userData.authorization.code = authCode;
                SaveConfig(userData, "WebHookParseAuthorizationCode");
                SetRefreshToken(userData);
            }
            catch (Exception e)
            {
                logger.WriteError(e, "Erro no recebimento do Authorization Code", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Acknowledges a received Pix transfer by key. The body must deserialize as a received
        /// payload, otherwise the error is logged and rethrown to WebHookParseBody's caller;
        /// nothing is stored.
        /// </summary>
        private WebHookContent WebHookParseReceivedPixTransferByKey(string body)
        {
            try
            {
                var webHookContent = new WebHookContent();
                var pixTransferred = JsonHelper.Deserialize<PixReceivedWebHookPayload>(body);
                webHookContent.success = true;
                return webHookContent;
            }
            catch (Exception e)
            {
                logger.WriteError(e, "LetsBank: WebHook - Erro no processamento do Recebimento PixTransferByKey", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                throw;
            }

        }
        /// <summary>
        /// Paid-side counterpart, checked against the paid payload shape; a failure is logged and
        /// rethrown, and nothing is stored.
        /// </summary>
        private WebHookContent WebHookParsePayedPixTransferByKey(string body)
        {
            try
            {
                var webHookContent = new WebHookContent();
                var pixTransferred = JsonHelper.Deserialize<PixPayedWebHookPayload>(body);
                webHookContent.success = true;
                return webHookContent;
            }
            catch (Exception e)
            {
                logger.WriteError(e, "LetsBank: WebHook - Erro no processamento do Pagamento PixTransferByKey", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                throw;
            }
        }
        /// <summary>
        /// Same acknowledgement for a received transfer made with bank data instead of a key.
        /// </summary>
        private WebHookContent WebHookParseReceivedPixTransferByBankData(string body)
        {
            try
            {
                var webHookContent = new WebHookContent();
                var pixTransferred = JsonHelper.Deserialize<PixReceivedWebHookPayload>(body);
                webHookContent.success = true;
                return webHookContent;
            }
            catch (Exception e)
            {
                logger.WriteError(e, "LetsBank: WebHook - Erro no processamento do Recebimento PixTransferByBankData", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                throw;
            }
            
        }
        /// <summary>
        /// Paid-side acknowledgement for transfers made with bank data; only the deserialization is
        /// checked.
        /// </summary>
        private WebHookContent WebHookParsePayedPixTransferByBankData(string body)
        {
            try
            {
                var webHookContent = new WebHookContent();
                var pixTransferred = JsonHelper.Deserialize<PixPayedWebHookPayload>(body);
                webHookContent.success = true;
                return webHookContent;
            }
            catch (Exception e)
            {
                logger.WriteError(e, "LetsBank: WebHook - Erro no processamento do Pagamento PixTransferByBankData", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                throw;
            }
            
        }

        /// <summary>
        /// Records the raw webhook, then finds the QR transaction whose TransactionID equals
        /// receiverReconciliationId, the identifier saved by
        /// PixQrCodeDynamicCreatePartnerTransactionFromResponse. That transaction is marked paid,
        /// keeps the body, gets the payment's sourceId as ExternalReference and refreshes the
        /// 10-minute cache that PixQrCodeDynamicGetStatus reads. An unknown reconciliation id is
        /// not an error; the webhook still reports success.
        /// </summary>
        private WebHookContent WebHookParseReceivedPixDynamicQrCode(string body)
        {
            try
            {
                var webHookContent = new WebHookContent();
                var pixQrCodeDynamic = JsonHelper.Deserialize<PixReceivedWebHookPayload>(body);
                // originalSourceId is used as this record's transaction id when present, else
                // sourceId.
                this.SavePartnerTransaction(pixQrCodeDynamic.originalSourceId ?? pixQrCodeDynamic.sourceId, pixQrCodeDynamic.sourceId, "WebHookParseReceivedPixDynamicQrCode", body, PartnerTransactionType.LetsbankPixDynamicReceive);
                var partnerTransactionBusiness = new PartnerTransactionBusiness(this.installAttributes, this.logger);
                var partnerTransaction = partnerTransactionBusiness.GetPartnerTransactionByTransactionID(PartnersEnum.LetsBank, pixQrCodeDynamic.receiverReconciliationId);
                if (partnerTransaction != null)
                {
                    // Same four parts in the same order as AlternativeCode in
                    // LoadBankingBankStatement: prefix, payment time in ticks, the amount passed
                    // through GetNumericCharacters, then sourceId or an empty string when it is
                    // null.
                    partnerTransaction.TransactionCpfCnpj = $"{bankingPrefix}{pixQrCodeDynamic.paymentDate.Ticks}{Library.Text.GetNumericCharacters(pixQrCodeDynamic.amountPaid.ToString())}{(pixQrCodeDynamic.sourceId ?? string.Empty)}";
                    partnerTransaction.JsonResponse = body;
                    // After this, ExternalReference differs from TransactionID, which
                    // PixQrCodeCancel treats as paid at the bank and answers with a refund instead
                    // of a local cancel.
                    partnerTransaction.ExternalReference = pixQrCodeDynamic.sourceId;
                    partnerTransaction.IsPayed = true;
                    partnerTransaction = partnerTransactionBusiness.Save(partnerTransaction);
                    var cacheKey = $"letsbank-qrcode-dynamic-{partnerTransaction.TransactionID}";
                    RedisHelper.SetCache<PartnerTransaction>(logger, cacheKey, partnerTransaction, TimeSpan.FromMinutes(10));
                }
                webHookContent.success = true;
                return webHookContent;
            }
            catch (Exception e)
            {
                this.logger.WriteError(e, "LetsBank: WebHook - Erro no processamento do Recebimento PixDynamicQrCode", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                throw;
            }
        }

        /// <summary>
        /// Acknowledges a dynamic QR payment made by this account; only the deserialization is
        /// checked.
        /// </summary>
        private WebHookContent WebHookParsePayedPixDynamicQrCode(string body)
        {
            try
            {
                var webHookContent = new WebHookContent();
                var pixQrCode = JsonHelper.Deserialize<PixPayedWebHookPayload>(body);
                webHookContent.success = true;
                return webHookContent;
            }
            catch (Exception e)
            {
                logger.WriteError(e, "LetsBank: WebHook - Erro no processamento do Pagamento PixDynamicQrCode", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                throw;
            }
        }

        /// <summary>
        /// Static counterpart of the dynamic received handler: no raw-webhook record and no code
        /// stamp, only ExternalReference, IsPayed and the 10-minute static cache read by
        /// PixQrCodeStaticGetStatus.
        /// </summary>
        private WebHookContent WebHookParseReceivedPixStaticQrCode(string body)
        {
            try
            {
                var webHookContent = new WebHookContent();
                var pixQrCodeStatic = JsonHelper.Deserialize<PixReceivedWebHookPayload>(body);
                var partnerTransactionBusiness = new PartnerTransactionBusiness(this.installAttributes, this.logger);
                var partnerTransaction = partnerTransactionBusiness.GetPartnerTransactionByTransactionID(PartnersEnum.LetsBank, pixQrCodeStatic.receiverReconciliationId);
                if (partnerTransaction != null)
                {
                    partnerTransaction.ExternalReference = pixQrCodeStatic.sourceId;
                    partnerTransaction.IsPayed = true;
                    partnerTransactionBusiness.Save(partnerTransaction);
                    var cacheKey = $"letsbank-qrcode-static-{partnerTransaction.TransactionID}";
                    RedisHelper.SetCache<PartnerTransaction>(logger, cacheKey, partnerTransaction, TimeSpan.FromMinutes(10));
                }
                webHookContent.success = true;
                return webHookContent;
            }
            catch (Exception e)
            {
                this.logger.WriteError(e, "LetsBank: WebHook - Erro no processamento do Recebimento PixStaticQrCode", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                throw;
            }
        }

        /// <summary>
        /// Acknowledges a static QR payment made by this account; nothing is stored.
        /// </summary>
        private WebHookContent WebHookParsePayedPixStaticQrCode(string body)
        {
            try
            {
                var webHookContent = new WebHookContent();
                var pixQrCode = JsonHelper.Deserialize<PixPayedWebHookPayload>(body);
                webHookContent.success = true;
                return webHookContent;
            }
            catch (Exception e)
            {
                this.logger.WriteError(e, "LetsBank: WebHook - Erro no processamento do Pagamento PixStaticQrCode", $"Erro: [{e.Message}]", MethodBase.GetCurrentMethod());
                throw;
            }
        }

        /// <summary>
        /// A null deserialization or an unknown hash returns success false without throwing. Every
        /// event for a known billet is recorded. Only a LIQUIDADO status on a billet not yet PAID
        /// posts a settlement entry to the billet's financial event and marks the billet PAID, so
        /// repeated settlement webhooks do not post twice. Other statuses, CANCELADO included,
        /// leave the billet unchanged.
        /// </summary>
        private WebHookContent WebHookParseBilletStatusChanged(string body)
        {
            var result = new WebHookContent();
            var webhookPayload = JsonHelper.Deserialize<BilletWebHookPayload>(body);
            if (webhookPayload == null)
            {
                result.success = false;
                result.errorMessage = "Deserialization into BilletWebHookPayload failed.";
                return result;
            }
            var mappedStatus = MapLetsBankBilletStatus(webhookPayload.status);
            var billetBusiness = new BilletBusiness(installAttributes, logger);
            var billet = billetBusiness.GetByPartnerId(webhookPayload.hash, PartnersEnum.LetsBank);
            if (billet == null)
            {
                result.success = false;
                result.errorMessage = "Billet not found.";
                return result;
            }
            this.SavePartnerTransaction($"Billet {billet.BilletID}", webhookPayload.hash, "Evento de Boleto LetsBank",  body, PartnerTransactionType.LetsBank_Billet_Update);
            if (mappedStatus == BilletStatusEnum.PAID && billet.Status != BilletStatusEnum.PAID.ToString())
            {
                var financialEventBusiness = new FinancialEventBusiness(installAttributes, logger);
                var financialEvent = financialEventBusiness.Get(billet.EventID);
                // Example: amount 105.00, interest 3.00, fine 2.00 and null discounts give
                // Discount 0, Interest 5, and 105 for Value, TotalValue and Amortized. The entry's
                // OFX id is the prefix followed by the amount passed through GetNumericCharacters.
                var entryEvent = new FinancialEntryEvent
                {
                    EventID = financialEvent.EventID,
                    Balance = financialEvent.Balance,
                    Discount = (double)(webhookPayload.discounts?.Sum(d => d.amount) ?? 0),
                    Interest = (double)(webhookPayload.interest.amount + webhookPayload.fine.amount),
                    Value = (double)webhookPayload.amount,
                    TotalValue = (double)webhookPayload.amount,
                    Amortized = (double)webhookPayload.amount,
                    Entry =
                    {
                        OFXFileEntryID = $"{bankingPrefix}{Library.Text.GetNumericCharacters(webhookPayload.amount.ToString())}"
                    }
                };
                // Balance was copied from the event as loaded, before this entry was added.
                financialEvent.EntryEvents.Add(entryEvent);

                financialEventBusiness.Save(financialEvent);
                billet.Status = BilletStatusEnum.PAID.ToString();
                billetBusiness.Save(billet);
            }
            result.success = true;
            return result;
        }

        /// <summary>
        /// Forwards a webhook body to other endpoints, only when running in Production. Two
        /// fire-and-forget tasks start and the method returns at once; neither is awaited and all
        /// errors inside them are swallowed, so the caller never learns whether forwarding worked.
        /// </summary>
        public void WebHookRepost(int installID, string body, string code)
        {
            var env = Utils.Application.GetEnvironment();
            if (env != ApplicationEnvironmentEnum.Production)
            {
                return;
            }

            Task.Run(() =>
            {
                logger.WriteMessage($"Letsbank Repost Started", string.Empty, MethodBase.GetCurrentMethod());
                // A comma-separated list; each trimmed, non-empty entry gets '/' plus installID
                // appended, so 'host-a, host-b' with install 42 becomes 'host-a/42' and
                // 'host-b/42'. All entries share the one bearer token read next.
                var urls = Library.Configuration.GetString("LetsBank:RepostUrl");
                if (string.IsNullOrEmpty(urls))
                {
                    return;
                }
                logger.WriteMessage($"Letsbank Repost Urls Founded", urls, MethodBase.GetCurrentMethod());
                var token = Library.Configuration.GetString("LetsBank:RepostToken");
                if (string.IsNullOrEmpty(token))
                {
                    return;
                }
                logger.WriteMessage($"Letsbank Repost Token Founded", string.Empty, MethodBase.GetCurrentMethod());
                string[] repostUrls = urls.Split(',');
                logger.WriteMessage($"Letsbank Repost Urls Split Done", repostUrls.Length.ToString(), MethodBase.GetCurrentMethod());
                for (int i = 0; i < repostUrls.Length; i++)
                {
                    try
                    {
                        var repostUrl = repostUrls[i]?.Trim();
                        logger.WriteMessage($"Letsbank Repost Url({(i + 1).ToString()})", repostUrls[i]?.Trim(), MethodBase.GetCurrentMethod());
                        if (string.IsNullOrEmpty(repostUrl)) continue;
                        repostUrl = $"{repostUrl}/{installID.ToString()}";
                        logger.WriteMessage($"Letsbank Repost Final Url({(i + 1).ToString()})", repostUrl, MethodBase.GetCurrentMethod());
                        DoWebHookRepost(repostUrl, token, body);
                    }
                    catch
                    {
                    }
                }

            }).ConfigureAwait(false);

            // Reads a partner-wide config, cached for 10 minutes under a key without ClientId, and
            // forwards only when its InstallID equals this install. A missing database row is
            // replaced by an empty config that is cached too, so the database is not queried again
            // for 10 minutes.
            Task.Run(() =>
            {
                try
                {
                    var cacheKey = $"letsbank-repost-config";
                    var config = RedisHelper.GetCache<PartnerConfig>(logger, cacheKey);
                    if (config == null)
                    {
                        config = partnersBusiness.PartnerConfigGet(PartnersEnum.LetsBank);
                        if (config == null)
                        {
                            config = new PartnerConfig
                            {
                                ConfigJson = string.Empty,
                                PartnerID = PartnersEnum.LetsBank,
                                Name = "Letsbank"
                            };
                        }
                        RedisHelper.SetCache<PartnerConfig>(logger, cacheKey, config, TimeSpan.FromMinutes(10));
                    }
                    if (string.IsNullOrEmpty(config.ConfigJson))
                    {
                        return;
                    }
                    var repostConfig = JsonHelper.Deserialize<WebHookRepostConfig>(config.ConfigJson);
                    if (repostConfig == null)
                    {
                        return;
                    }
                    if (repostConfig.InstallID != installID || string.IsNullOrEmpty(repostConfig.RepostUrl) || string.IsNullOrEmpty(repostConfig.Token))
                    {
                        return;
                    }
                    // RepostUrl is a composite format string, so '{0}' in it becomes installID; a
                    // non-empty code is appended after '?' as the whole query string.
                    var url = string.Format(repostConfig.RepostUrl, installID);
                    if (!string.IsNullOrEmpty(code))
                    {
                        url = $"{url}?{code}";
                    }
                    DoWebHookRepost(url, repostConfig.Token, body);
                }
                catch
                {
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the body as JSON in an HTTP PUT with a bearer token. The response is not
        /// inspected, so any HTTP status is logged as done and only thrown exceptions are logged as
        /// errors.
        /// </summary>
        private void DoWebHookRepost(string repostUrl, string token, string body)
        {
            try
            {
                var restClientOptions = new RestClientOptions(repostUrl) { MaxTimeout = -1 };
                var restClient = new RestClient(restClientOptions);
                var request = new RestRequest("", Method.Put);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("Authorization", $"Bearer {token}");
                request.AddJsonBody(body, "application/json");
                var restResponse = restClient.Execute(request);
                this.logger.WriteMessage($"Letsbank Repost Done!", repostUrl, MethodBase.GetCurrentMethod());
            }
            catch (Exception e)
            {
                this.logger.WriteError(e, $"Letsbank Repost Error!", repostUrl, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// After GetNumericCharacters runs on CPF, CNPJ and mobile, a mobile is dropped unless it
        /// is 10 or 11 characters long, and an 11-character one also needs '9' as its third
        /// character: '11987654321' and '1187654321' are kept, '11887654321' and '119876543' become
        /// null. The redirect URI is always the computed one and is stored with the request as
        /// inviteRequest for the invite and token steps. A null result.data stores a fixed fallback
        /// URL instead of failing.
        /// </summary>
        public UserConfig SignupRequestLink(SignupLinkRequest request)
        {
            // limpando os campos
            request.cpf = Library.Text.GetNumericCharacters(request.cpf);
            request.cnpj = Library.Text.GetNumericCharacters(request.cnpj);
            request.mobile = Library.Text.GetNumericCharacters(request.mobile);

            if (request.mobile != null)
            {
                if (request.mobile.Length != 10 && request.mobile.Length != 11)
                {
                    request.mobile = null;
                }
                else if (request.mobile.Length == 11 && request.mobile[2] != '9')
                {
                    request.mobile = null;
                }
            }

            request.redirectUri = GetRedirectUri(null, true);
            var result = this.apiClient.SignupRequestLink(request);

            UserConfig userData = GetConfig();
            userData.inviteRequest = request;
            if (result.data != null)
            {
                userData.signupUrl = result.data.signupUrl;
            }
            else
            {
                userData.signupUrl = "https://signup.example/ea2a4abee345e89efd186d2a709c92a1";
            }
            this.SaveConfig(userData, "SignupRequestLink");

            // Get with forceClearCache rebuilds the install summary after the save.
            new InstallSummaryInfoBusiness(installAttributes, logger).Get(forceClearCache: true);

            return userData;
        }

        /// <summary>
        /// Sends the co-partner, legal-person and physical-person blocks built by
        /// WebHookParseInviteApproval; before that webhook has run they are null in the request.
        /// Any exception becomes IsSuccess false with its message and is not rethrown.
        /// </summary>
        public QueueProcessResponse SignupBatchProcess(string queueID)
        {
            var result = new QueueProcessResponse();
            try
            {
                var userData = GetConfig();
                var signupRequest = new SignupRequest
                {
                    inviteCopartner = userData.inviteCopartner,
                    legalPerson = userData.legalPerson,
                    physicalPerson = userData.physicalPerson
                };
                result.ResponseMessage = apiClient.SignupBatchProcess(signupRequest);
                result.IsSuccess = true;
                logger.WriteMessage(null, "WebApi/Partners/LetsBank/ReceiveInvite/batchsinglesignup -- " + result.ResponseMessage, MethodBase.GetCurrentMethod());
                return result;
            }
            catch (Exception e)
            {
                result.IsSuccess = false;
                result.ResponseMessage = e.Message;
                logger.WriteError(null, "WebApi/Partners/LetsBank/ReceiveInvite/batchsinglesignup -- " + result.ResponseMessage, null, MethodBase.GetCurrentMethod());
                return result;
            }
        }

        /// <summary>
        /// Writes the InstallationPartner attribute for person id 0 with this partner's option and
        /// the value '0'.
        /// </summary>
        public void SignupHideModal()
        {
            var personAttributeDataAccess = new PersonAttributeDataAccess(this.installAttributes, this.logger);
            personAttributeDataAccess.InsertUpdate(0, (int)PersonAttributeEnum.InstallationPartner, (int)PersonAttributeOption.Partner.Letsbank, 0.ToString());
        }

        /// <summary>
        /// Returns null until an authorization code exists. The config is loaded twice, by
        /// HasAccount and then by GetConfig, and normally comes from the cache. The account found
        /// or created is returned but not stored in the config.
        /// </summary>
        public FinancialAccount GetFinancialAccount()
        {
            if (!HasAccount())
            {
                return null;
            }
            var userData = GetConfig();
            var financialAccount = CheckFinancialAccount(userData);
            return financialAccount;
        }

        /// <summary>
        /// Resolution order: the account already in the config, then the first account
        /// FinancialAccountBusiness.List returns for the partner, then a new account on the first
        /// bank flagged for the partner; with no such bank, null. The new account takes the last
        /// character of bankAccountNumber as the digit, so '123456' becomes number '12345' and
        /// digit '6'. Any exception while building or saving, such as a missing account or an empty
        /// number, returns null.
        /// </summary>
        public FinancialAccount CheckFinancialAccount(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            if (userData.financialAccount != null)
            {
                return userData.financialAccount;
            }
            var financialAccountBusiness = new FinancialAccountBusiness(installAttributes, logger);
            var financialAccount = financialAccountBusiness.List(null, PartnersEnum.LetsBank)?.FirstOrDefault();
            if (financialAccount != null)
            {
                return financialAccount;
            }
            var banks = new BankBusiness(installAttributes, logger);
            var bank = banks.List(false).FirstOrDefault(b => b.Partner.HasValue && b.Partner.Value == PartnersEnum.LetsBank);
            if (bank == null)
            {
                return null;
            }
            try
            {
                var account = userData.account;
                financialAccount = new FinancialAccount
                {
                    Partner = PartnersEnum.LetsBank,
                    Bank = bank,
                    BankID = bank.BankID,
                    BankName = bank.Name,
                    AgencyNumber = account.branchNumber,
                    AgencyDigit = "",
                    AccountNumber = account.bankAccountNumber.Substring(0, account.bankAccountNumber.Length - 1),
                    AccountDigit = account.bankAccountNumber.Substring(account.bankAccountNumber.Length - 1),
                    Name = bank.Slug,
                    Active = true,
                    IsPreDefined = false,
                    IsInternal = false,
                    IsDefault = false
                };
                return financialAccountBusiness.Save(financialAccount);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The default range is the 30 days up to now. The current balance comes from the balance
        /// API, while Balance is the signed sum of the fetched period starting from zero, with
        /// DEBIT negative: a credit of 100 and a debit of 30 give 70. With no transactions the
        /// statement carries only the header and current balance.
        /// </summary>
        public BankStatement LoadBankingBankStatement(FinancialAccount erpAccount, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            dateTo = dateTo ?? DateTime.Now;
            dateFrom = dateFrom ?? dateTo.Value.AddDays(-30);
            var currentFile = new BankStatement
            {
                Source = FinancialDataSourceEnum.Banking,
                StartDate = dateFrom.Value.ToString("dd/MM/yyyy"),
                EndDate = dateTo.Value.ToString("dd/MM/yyyy"),
                Bank = int.Parse(erpAccount.Bank.BankNumber),
                AccountID = erpAccount.AccountID,
                Agency = erpAccount.AgencyNumber + (string.IsNullOrEmpty(erpAccount.AgencyDigit) ? string.Empty : $"-{ erpAccount.AgencyDigit}"),
                Account = erpAccount.AccountNumber + (string.IsNullOrEmpty(erpAccount.AccountDigit) ? string.Empty : $"-{erpAccount.AccountDigit}")
            };
            var balanceModel = AccountBalance();
            currentFile.CurrentBalance = balanceModel.availableValue;
            currentFile.CurrentBalanceUpdate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            var dados = AccountStatement(dateFrom.Value, dateTo.Value, true);
            if (dados == null || dados.Count < 1)
            {
                return currentFile;
            }
            currentFile.Balance = 0.0M;
            // List.Sort is not stable, so transactions with equal timestamps may come out in any
            // order.
            dados.Sort((x, y) =>
            {
                if (x.timeStamp == y.timeStamp) { return 0; }
                if (x.timeStamp > y.timeStamp) { return 1; }
                return -1;
            });
            var entries = new List<BankStatementEntry>();
            dados.ForEach(transaction =>
            {
                currentFile.Balance = currentFile.Balance + (transaction.value * (transaction.nature == "DEBIT" ? -1 : 1));
                // Code puts the historic value between the amount and sourceId. AlternativeCode
                // leaves it out and has the same layout as the stamp written on paid dynamic QR
                // transactions.
                entries.Add(new BankStatementEntry
                {
                    Code = $"{bankingPrefix}{transaction.timeStamp.Ticks}{Library.Text.GetNumericCharacters(transaction.value.ToString())}{transaction.historic.ToString()}{(transaction.sourceId ?? string.Empty)}",
                    AlternativeCode = $"{bankingPrefix}{transaction.timeStamp.Ticks}{Library.Text.GetNumericCharacters(transaction.value.ToString())}{(transaction.sourceId ?? string.Empty)}",
                    Value = transaction.value * (transaction.nature == "DEBIT" ? -1 : 1),
                    Description = transaction.description,
                    Date = transaction.timeStamp.ToString("yyyy-MM-dd"),
                    Checknum = transaction.sourceId ?? string.Empty
                });
            });
            // The list returned by the data-access call, not the one built above, becomes Entries.
            currentFile.Entries = new RalsaZo.DataAccess.Financial.BankStatementDataAccess(installAttributes, logger).LoadBankStatetmentEntries(erpAccount.AccountID, entries);
            return currentFile;
        }

        /// <summary>
        /// Unlike the statement loader, an empty period throws, and StartDate and EndDate come from
        /// the oldest and newest transaction rather than from the requested range. The returned
        /// entries are then filled in with account, bank and agency data, using the bank slug or a
        /// fixed name as BankName.
        /// </summary>
        public OfxFile LoadBankingOfxFile(FinancialAccount erpAccount, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            dateTo = dateTo ?? DateTime.Now;
            dateFrom = dateFrom ?? dateTo.Value.AddDays(-30);
            var dados = AccountStatement(dateFrom.Value, dateTo.Value, true);
            if (dados == null || !dados.Any())
            {
                throw new Exception("Conta Digital não possui transações.");
            }
            dados.Sort((x, y) =>
            {
                if (x.timeStamp == y.timeStamp) { return 0; }
                if (x.timeStamp > y.timeStamp) { return 1; }
                return -1;
            });
            var startDate = dados.First();
            var endDate = dados.Last();
            var currentFile = new OfxFile
            {
                Source = FinancialDataSourceEnum.Banking,
                StartDate = startDate.timeStamp.ToString("dd/MM/yyyy"),
                EndDate = endDate.timeStamp.ToString("dd/MM/yyyy"),
                Bank = int.Parse(erpAccount.Bank.BankNumber),
                AccountID = erpAccount.AccountID,
                Agency = erpAccount.AgencyNumber + (string.IsNullOrEmpty(erpAccount.AgencyDigit) ? string.Empty : $"-{ erpAccount.AgencyDigit}"),
                Account = erpAccount.AccountNumber + (string.IsNullOrEmpty(erpAccount.AccountDigit) ? string.Empty : $"-{erpAccount.AccountDigit}")
            };
            var entries = new List<OfxFileEntry>();
            dados.ForEach(transaction =>
            {
                // Keeps the timestamp down to whole seconds, so 10:15:30.250 becomes 10:15:30.000
                // and AlternativeCode here differs from the statement loader's whenever the
                // timestamp has a fractional second.
                var transactionDay = new DateTime(transaction.timeStamp.Year, transaction.timeStamp.Month, transaction.timeStamp.Day, transaction.timeStamp.Hour, transaction.timeStamp.Minute, transaction.timeStamp.Second);
                // Code is the prefix, the nature and sourceId; when sourceId is empty, the ticks,
                // amount and historic value take its place.
                entries.Add(new OfxFileEntry
                {
                    Code = $"{bankingPrefix}-{transaction.nature}-{(string.IsNullOrEmpty(transaction.sourceId) ? $"{transaction.timeStamp.Ticks}{Library.Text.GetNumericCharacters(transaction.value.ToString())}{transaction.historic.ToString()}" : transaction.sourceId)}",
                    AlternativeCode = $"{bankingPrefix}{transactionDay.Ticks}{Library.Text.GetNumericCharacters(transaction.value.ToString())}{(transaction.sourceId ?? string.Empty)}",
                    Value = transaction.value * (transaction.nature == "DEBIT" ? -1 : 1),
                    Description = transaction.description,
                    Date = transaction.timeStamp.ToString("yyyy-MM-dd"),
                    Checknum = transaction.sourceId ?? string.Empty
                });
            });
            currentFile.Entries = new RalsaZo.DataAccess.Financial.OfxDataAccess(installAttributes, logger).LoadOfxEntriesFull(erpAccount.AccountID, entries);
            currentFile.Entries.ForEach(e =>
            {
                e.AccountID = currentFile.AccountID;
                e.BankID = currentFile.Bank;
                e.Agency = currentFile.Agency;
                e.Account = currentFile.Account;
                e.BankName = erpAccount.Bank.Slug ?? "LetsBank";
            });
            return currentFile;
        }

        /// <summary>
        /// Throws until the account webhook has stored a CNPJ and a refresh token can be obtained;
        /// a new access token is fetched for this one call.
        /// </summary>
        public AccountBalance AccountBalance()
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var cpfCnpj = GetCpfCnpj(userData);
            var accessToken = GetAccessToken(userData);
            return apiClient.AccountBalance(accessToken, cpfCnpj);
        }

        /// <summary>
        /// Null dates default to the 30 days ending now, the same window the two loaders use;
        /// detailed is passed through to the API unchanged.
        /// </summary>
        public List<AccountStatement> AccountStatement(DateTime? dateFrom, DateTime? dateTo, bool detailed)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            dateTo = dateTo ?? DateTime.Now;
            dateFrom = dateFrom ?? dateTo.Value.AddDays(-30);
            var cpfCnpj = GetCpfCnpj(userData);
            var accessToken = GetAccessToken(userData);
            return apiClient.AccountStatement(accessToken, cpfCnpj, dateFrom.Value, dateTo.Value, detailed);
        }

        /// <summary>
        /// Needs both a usable refresh token and the beneficiary hash stored by the beneficiary
        /// webhook.
        /// </summary>
        public Beneficiary GetBeneficiaryByHash()
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var accessToken = GetAccessToken(userData);
            var hash = GetBeneficiaryHash(userData);
            return apiClient.GetBeneficiaryByHash(accessToken, hash);
        }

        /// <summary>
        /// Registers a new boleto only when the billet has no PartnerBilletID yet; for one already
        /// registered, the response is rebuilt from the billet's stored hash, status and line code.
        /// Either way the PDF is downloaded again and its upload result is returned in result.url,
        /// null when the download fails.
        /// </summary>
        public RegisterBankSlip BankSlipRegisterRequest(Billet billet)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var company = new CompanyBusiness(installAttributes, logger).GetFull();
            // Unix seconds plus ClientId plus EventID, whose last 10 characters become ourNumber:
            // 1700000000 + 15 + 300 gives '1700000315'. The same client and event in the same
            // second produce the same number.
            var yourNumber = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + installAttributes.ClientId + billet.EventID).ToString();
            RegisterBankSlip result = null;
            var accessToken = GetAccessToken(userData);
            if (string.IsNullOrEmpty(billet.PartnerBilletID))
            {
                // Payer type follows the formatted document's length, measured before punctuation
                // is removed: '000.000.000-00' (14 characters) gives 'F', '00.000.000/0000-00'
                // (18) gives 'J'. The fine is PercentFines rounded to two decimals after
                // DaysToFines days; when they are not positive, 0.01 after 1 day is sent.
                var request = new BankSlipRegisterRequest
                {
                    agreementId = userData.beneficiary.agreementId,
                    walletType = "SIMPLES",
                    ourNumber = yourNumber.Substring(yourNumber.Length - 10),
                    amount = billet.Value,
                    expireAt = billet.ExpireDate.ToString("dd/MM/yyyy"),
                    payer = new Payer
                    {
                        cnpjCpf = billet.Document.Replace(".", "").Replace("-", "").Replace("/", ""),
                        type = billet.Document.Length <= 14 ? "F" : "J",
                        name = billet.Name.ToUpper(),
                        zipcode = billet.Zipcode.Replace("-", ""),

                        address = billet.Street.ToUpper(),
                        city = billet.City?.ToUpper() ?? "",
                        state = billet.State.ToUpper(),
                        neighborhood = billet.District?.ToUpper() ?? "",
                        email = billet.Email?.ToLower(),
                        addressNumber = !string.IsNullOrEmpty(billet.Number) ? Utils.Application.OnlyNumbers(billet.Number) : string.Empty,
                        addressComplement = billet.Complement?.ToUpper().PadLeft(20) ?? "",
                        phone = string.Join("", Regex.Split(company.Phone, @"[^\d]")) ?? "",
                        bankSlipMarketingMessage = billet.Description?.ToUpper() ?? ""
                    },
                    notes = billet.Description.ToUpper(),
                    documentType = "DM",
                    yourNumber = billet.EventID.ToString(),
                    bankSlipMarketingMessage = "Emitido pelo LetsBank via RalsaZo",
                    fine = new DTO
                    {
                        amount = billet.PercentFines > 0 ? decimal.Parse(billet.PercentFines.Value.ToString("0.00")) : 0.01M,
                        daysFor = billet.DaysToFines > 0 ? billet.DaysToFines.Value : 1,
                    },
                };
                result = apiClient.BankSlipRegister(accessToken, request);
            }
            // Reached when registration was skipped, or when BankSlipRegister returned null; the
            // response is then rebuilt from the billet's stored values.
            if (result == null)
            {
                result = new RegisterBankSlip();
                result.hash = billet.PartnerBilletID;
                result.status = billet.Status;
                result.digitalLine = billet.Linecode;
            }
            result.url = DownloadPDF(accessToken, result.hash);
            return result;
        }

        /// <summary>
        /// The default name is ClientId, the current ticks and '_billet.pdf'; a given name just
        /// gets '.pdf'. The downloaded bytes are uploaded under the client in the accessory-files
        /// area and the upload helper's return value is passed back. Any error is logged as a
        /// message and yields null.
        /// </summary>
        public string DownloadPDF(string accessToken, string hash, string filename = null)
        {
            try
            {
                filename = string.IsNullOrEmpty(filename) ? $"{installAttributes.ClientId.ToString()}_{DateTime.Now.Ticks.ToString()}_billet.pdf" : $"{filename}.pdf";
                var stream = apiClient.DownloadAsync(accessToken, hash);
                return RalsaZo.Utils.AmazonHelper.UploadByteArray(AmazonHelper.S3Places.AccessoryFiles, installAttributes.ClientId, filename, stream);

            }
            catch (Exception e)
            {
                logger.WriteMessage("LetsBank: Não foi possível fazer o download do arquivo", e.Message, MethodBase.GetCurrentMethod());
                return null;
            }
        }

        /// <summary>
        /// Every failure, including a missing config or token, is logged and returned as null, so
        /// callers must handle a null ServiceResult as well as an unsuccessful one.
        /// </summary>
        public ServiceResult<BankSlipData> GetBankSlipData(string barCode, string barCodeOrDigitableLine, string digitableLine)
        {
            try
            {
                var userData = GetConfig();
                if (userData == null)
                {
                    throw new Exception("Conta referenciada inexistente");
                }
                var accessToken = GetAccessToken(userData);
                return apiClient.GetBankSlipData(accessToken, barCode, barCodeOrDigitableLine, digitableLine);
            }
            catch (Exception e)
            {
                logger.WriteError(e, $"LetsBank: Não foi possível consultar o boleto barCode: {barCode} barCodeOrDigitableLine: {barCodeOrDigitableLine} digitableLine: {digitableLine}", e.Message, MethodBase.GetCurrentMethod());
                return null;
            }
        }

        /// <summary>
        /// Same null-on-failure contract as GetBankSlipData, for utility-company slips looked up by
        /// a single barcode or digitable line.
        /// </summary>
        public ServiceResult<UtilityCompanySlipData> GetUtilityCompanySlipData(string barCodeOrDigitableLine)
        {
            try
            {
                var userData = GetConfig();
                if (userData == null)
                {
                    throw new Exception("Conta referenciada inexistente");
                }
                var accessToken = GetAccessToken(userData);
                return apiClient.GetUtilityCompanySlipData(accessToken, barCodeOrDigitableLine);
            }
            catch (Exception e)
            {
                logger.WriteError(e, $"LetsBank: Não foi possível consultar o boleto  barCodeOrDigitableLine: {barCodeOrDigitableLine}", e.Message, MethodBase.GetCurrentMethod());
                return null;
            }
        }

        /// <summary>
        /// Requires active Pix through GetPixConfig, which may create a Pix key first. It opens a
        /// voucher and submits the payment with it. Only on reported success does it close the
        /// voucher step and record a PartnerTransaction keyed by the digitable line, or by the
        /// barcode when that is null, with the API transaction id as ExternalReference; the client
        /// then confirms through Confirm2fa. An unsuccessful result is returned as is, without
        /// closing the step; exceptions yield null.
        /// </summary>
        public ServiceResult<PaidBankSlip> RequestBankSlipPayment(string barCode, string digitableLine, decimal paymentValue)
        {
            try
            {
                var userData = GetPixConfig();
                if (userData == null)
                {
                    throw new Exception("Conta referenciada inexistente");
                }
                var accessToken = GetAccessToken(userData);
                var voucher = Proxy2faGetVoucher(accessToken);//Proxy with 2FA is default
                ServiceResult<PaidBankSlip> result = apiClient.RequestBankSlipPayment(accessToken, barCode, digitableLine, paymentValue, voucher);
                if (!result.Success)
                {
                    return result;
                }
                Proxy2faVoucherSendSMS(voucher, accessToken);
                var partnerTransaction = new PartnerTransaction
                {
                    PartnerID = PartnersEnum.LetsBank,
                    TransactionID = digitableLine ?? barCode,
                    ExternalReference = result.Result.transactionId,
                    Document = $"Pagamento de boleto valor: {paymentValue}"
                };
                var partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
                partnerTransactionDataAccess.Save(partnerTransaction);
                return result;
            }
            catch (Exception e)
            {
                logger.WriteError(e, $"LetsBank: Não foi possível pagar o boleto barCode: {barCode} digitableLine: {digitableLine} paymentValue: {paymentValue}", e.Message, MethodBase.GetCurrentMethod());
                return null;
            }
        }

        /// <summary>
        /// Same voucher flow as RequestBankSlipPayment, for utility-company slips; the recorded
        /// Document text is the same.
        /// </summary>
        public ServiceResult<PaidUtilityCompanySlip> RequestUtilityCompanySlipPayment(string barCode, string digitableLine, decimal paymentValue)
        {
            try
            {
                var userData = GetPixConfig();
                if (userData == null)
                {
                    throw new Exception("Conta referenciada inexistente");
                }
                var accessToken = GetAccessToken(userData);
                var voucher = Proxy2faGetVoucher(accessToken);//Proxy with 2FA is default
                ServiceResult<PaidUtilityCompanySlip> result = apiClient.RequestUtilityCompanySlipPayment(accessToken, barCode, digitableLine, paymentValue, voucher);
                if (!result.Success)
                {
                    return result;
                }
                Proxy2faVoucherSendSMS(voucher,accessToken);
                var partnerTransaction = new PartnerTransaction
                {
                    PartnerID = PartnersEnum.LetsBank,
                    TransactionID = digitableLine ?? barCode,
                    ExternalReference = result.Result.transactionId,
                    Document = $"Pagamento de boleto valor: {paymentValue}"
                };
                var partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
                partnerTransactionDataAccess.Save(partnerTransaction);
                return result;
            }
            catch (Exception e)
            {
                logger.WriteError(e, $"LetsBank: Não foi possível pagar o boleto barCode: {barCode} digitableLine: {digitableLine} paymentValue: {paymentValue}", e.Message, MethodBase.GetCurrentMethod());
                return null;
            }
        }

        /// <summary>
        /// Downloads a boleto PDF again under a chosen base name with a fresh access token;
        /// DownloadPDF logs and swallows download errors.
        /// </summary>
        public void ReprocessDownloadPDF(string hash, string filename)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var accessToken = GetAccessToken(userData);
            DownloadPDF(accessToken, hash, filename);
        }

        /// <summary>
        /// Same, with DownloadPDF's default file name built from ClientId and ticks.
        /// </summary>
        public void ReprocessDownloadPDF(string hash)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var accessToken = GetAccessToken(userData);
            DownloadPDF(accessToken, hash);
        }

        /// <summary>
        /// Creates a financial event and a billet, links them, and registers the billet through
        /// BankSlipRegisterRequest, which also downloads the PDF. It then copies hash, status, line
        /// code, URL and the serialized response onto the billet, saves it and returns the PDF URL,
        /// null if the download failed. The event is created before registration, so a failure
        /// while registering leaves it without a saved partner billet.
        /// </summary>
        public string IndependentBankSlipRegisterRequest(DateTime dueDate, decimal value, Client client, ClientAddress clientAddress)
        {
            var financialEvent = CreateEvent(dueDate, value, client);
            var billet = CreateBillet(dueDate, value, client, clientAddress);
            billet.Description = financialEvent.Description;
            billet.EventID = financialEvent.EventID;
            var bankSlipRegister = this.BankSlipRegisterRequest(billet);
            billet.PartnerID = (int)PartnersEnum.LetsBank;
            billet.PartnerBilletID = bankSlipRegister.hash;
            billet.Status = bankSlipRegister.status;
            billet.Linecode = bankSlipRegister.digitalLine;
            billet.Url = bankSlipRegister.url;
            billet.Json = JsonHelper.Serialize(bankSlipRegister, false, false, false);
            SaveBillet(billet);
            return billet.Url;
        }

        /// <summary>
        /// The description includes the partner enum value; it is copied onto the billet and sent
        /// in the boleto's notes and payer message.
        /// </summary>
        private FinancialEvent CreateEvent(DateTime dueDate, decimal value, Client client)
        {
            var description = $"Boleto Avulso - { Models.Partners.PartnersEnum.LetsBank}";
            var financialEventBusiness = new FinancialEventBusiness(installAttributes, logger);
            return financialEventBusiness.CreateIndependentEvent(dueDate, value, client, description);
        }

        private Billet CreateBillet(DateTime dueDate, decimal value, Client client, ClientAddress clientAddress)
        {
            var billetBusiness = new BilletBusiness(installAttributes, logger);
            return billetBusiness.CreateBilletIndependent(dueDate, value, client, clientAddress);
        }

        private void SaveBillet(Billet billet)
        {
            var billetBusiness = new BilletBusiness(installAttributes, logger);
            billetBusiness.Save(billet);
        }

        /// <summary>
        /// Gate for Pix operations: throws when Pix is off. When Pix is on but no key is stored, it
        /// runs PixActivate(true) and reloads, so the returned config has a key unless activation
        /// threw.
        /// </summary>
        private UserConfig GetPixConfig()
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            if (userData.pixConfig == null || !userData.pixConfig.active)
            {
                throw new Exception("PIX inátivo para esta conta, verifique as configurações");
            }
            if (userData.pixConfig.key == null)
            {
                PixActivate(true);
                userData = GetConfig();
            }
            return userData;
        }

        /// <summary>
        /// Deactivation only clears the flag and saves; the bank is not called. Activation joins
        /// Pix at the bank when the flag is off and ensures the payment type. When no key is
        /// stored, or recreatePixKey is set, it also chooses the key to use. The config is saved
        /// only if something changed.
        /// </summary>
        public void PixActivate(bool active, bool recreatePixKey = false)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var accessToken = GetAccessToken(userData);
            var changed = false;
            if (userData.pixConfig == null)
            {
                userData.pixConfig = new PixConfig();
            }
            if (!active)
            {
                userData.pixConfig.active = false;
                SaveConfig(userData, "PixDeactivate");
                return;
            }
            if (!userData.pixConfig.active)
            {
                LetsBankApiBaseResponse result = apiClient.PixAdhered(accessToken);
                if (result.code != "200")
                {
                    throw new Exception(result.message);
                }
                userData.pixConfig.active = true;
                changed = true;
            }

            if (userData.pixConfig.paymentType == null)
            {
                userData.pixConfig.paymentType = SavePaymentType();
                changed = true;
            }

            // lastKeyId is the id of the last listed key whose pixKeyType id is 4, or 0, and then
            // a new key is requested. If creation fails, the old key is reused, or it throws when
            // there was none. If it succeeds, the list is read again and the last type-4 key with
            // a larger id is taken, falling back to the old one. With type-4 keys 5 and 9,
            // lastKeyId is 9; a new key 12 is chosen, and a failed create keeps 9.
            if (userData.pixConfig.key == null || recreatePixKey)
            {
                var lastKeyId = 0;
                PixKeyListResponse pixKeyListResponse = apiClient.PixKeyList(accessToken, true);
                if (pixKeyListResponse.pixKeys != null && pixKeyListResponse.pixKeys.Count > 0)
                {
                    if (pixKeyListResponse.pixKeys.Where(k => k.pixKeyType.id == 4).ToList().Count > 0)
                    {
                        lastKeyId = pixKeyListResponse.pixKeys.Where(k => k.pixKeyType.id == 4).Last().id;
                    }
                }

                var result = apiClient.PixKeyCreate(accessToken);
                if (result.code != "200")
                {
                    if (lastKeyId == 0)
                    {
                        throw new Exception("Problemas ao criar Chave Pix para as transações RalsaZo");
                    }
                    userData.pixConfig.key = pixKeyListResponse.pixKeys.First(k => k.id == lastKeyId);
                    changed = true;
                }
                else
                {
                    pixKeyListResponse = null;
                    pixKeyListResponse = apiClient.PixKeyList(accessToken, true);
                    if (pixKeyListResponse.pixKeys == null || pixKeyListResponse.pixKeys.Count < 1 || pixKeyListResponse.pixKeys.Where(k => k.pixKeyType.id == 4).ToList().Count < 1)
                    {
                        throw new Exception("Chave Pix nova ou pre-existente para as transações RalsaZo não encontrada");
                    }
                    if (pixKeyListResponse.pixKeys.Where(k => k.pixKeyType.id == 4 && k.id > lastKeyId).ToList().Count < 1)
                    {
                        if (lastKeyId == 0)
                        {
                            throw new Exception("Chave Pix nova para as transações RalsaZo não encontrada");
                        }
                        userData.pixConfig.key = pixKeyListResponse.pixKeys.First(k => k.id == lastKeyId);
                        changed = true;
                    }
                    else
                    {
                        userData.pixConfig.key = pixKeyListResponse.pixKeys.Last(k => k.pixKeyType.id == 4 && k.id > lastKeyId); //deve retornar a ultima inserida
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                SaveConfig(userData, "PixActivate");
            }
        }

        /// <summary>
        /// The voucher opened here goes with the delete request, the step is then closed, and the
        /// returned transaction id and voucher are what the client passes to Confirm2fa. The key
        /// text is not compared with the key stored in pixConfig.
        /// </summary>
        public LetsBank2faResponse PixKeyDelete(string keyText)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var accessToken = GetAccessToken(userData);
            var voucher = Proxy2faGetVoucher(accessToken);//Proxy with 2FA is default
            var result = apiClient.PixKeyDelete(accessToken, voucher, keyText);
            var transactionId = result.transactionId.ToString();
            Proxy2faVoucherSendSMS(voucher, accessToken);
            return new LetsBank2faResponse
            {
                transactionId = transactionId,
                voucher = voucher,
            };
        }
        /// <summary>
        /// A non-empty code in the response is treated as an error. The key stored for this
        /// install's QR codes is left out of the result: keys 5, 9 and 12 with current key 12
        /// return 5 and 9; with no current key, only a key with id 0 would be left out.
        /// </summary>
        public List<Pixkey> PixKeyList()
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var accessToken = GetAccessToken(userData);
            var result = apiClient.PixKeyList(accessToken, true);
            if (!string.IsNullOrEmpty(result.code))
            {
                throw new Exception(apiClient.GetErrorMessage(result));
            }
            var pixKeyList = result.pixKeys;
            if (pixKeyList == null)
            {
                pixKeyList = new List<Pixkey>();
            }
            var currentKey = userData.pixConfig?.key?.id ?? 0;
            return pixKeyList.Where(k => k.id != currentKey).ToList();
        }

        /// <summary>
        /// Uses the stored key and the given amount; a response code means failure. The EMV text
        /// becomes a 250 by 250 QR image in base64, or an empty string when no EMV comes back.
        /// Nothing is recorded here; PixQrCodeStaticCreatePartnerTransactionFromResponse does that.
        /// </summary>
        public PixStaticQRCodeResponse PixQrCodeStatic(decimal documentValue, string additionalInformations = null)
        {
            var userData = GetPixConfig();
            var pixQrCodeStaticRequest = new PixStaticQRCodeRequest();
            pixQrCodeStaticRequest.pixKey = userData.pixConfig.key;
            pixQrCodeStaticRequest.documentValue = documentValue;
            pixQrCodeStaticRequest.additionalInformations = additionalInformations;
            var accessToken = GetAccessToken(userData);
            var result = apiClient.PixQrCodeStatic(accessToken, pixQrCodeStaticRequest);
            if (!string.IsNullOrEmpty(result.code))
            {
                throw new Exception(apiClient.GetErrorMessage(result));
            }
            result.QrCodeBase64 = !string.IsNullOrEmpty(result.emv) ? BarcodeHelper.GetBase64QRcode(result.emv, 250, 250) : string.Empty;
            return result;
        }

        /// <summary>
        /// transactionID is parsed as an int, 0 when empty or not numeric, and stored in one of
        /// three origin columns: Pos, WorkOrder, or SaleOrder for SaleOrder and any other origin.
        /// TransactionID and ExternalReference both start as the bank's identifier; the payment
        /// webhook later changes ExternalReference, which is how PixQrCodeCancel tells paid from
        /// unpaid. The saved row is also cached for 10 minutes for status polling.
        /// </summary>
        public PartnerTransaction PixQrCodeStaticCreatePartnerTransactionFromResponse(PixStaticQRCodeResponse pixResponse, string transactionID, PartnerTransactionOriginEnum originID)
        {
            var sourceID = 0;
            if (!string.IsNullOrEmpty(transactionID))
            {
                int.TryParse(transactionID, out sourceID);
            }
            var partnerTransaction = new PartnerTransaction();
            partnerTransaction.PartnerID = PartnersEnum.LetsBank;
            partnerTransaction.TransactionID = pixResponse.identifier;
            partnerTransaction.ExternalReference = pixResponse.identifier;
            partnerTransaction.PosInstallmentID = 0;
            partnerTransaction.SaleOrderPaymentID = 0;
            partnerTransaction.WorkOrderInstallmentID = 0;
            switch (originID)
            {
                case PartnerTransactionOriginEnum.Pos:
                    partnerTransaction.PosInstallmentID = sourceID;
                    break;
                case PartnerTransactionOriginEnum.WorkOrder:
                    partnerTransaction.WorkOrderInstallmentID = sourceID;
                    break;
                case PartnerTransactionOriginEnum.SaleOrder:
                default:
                    partnerTransaction.SaleOrderPaymentID = sourceID;
                    break;
            }
            partnerTransaction.QRCode = pixResponse.QrCodeBase64;
            var partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
            partnerTransactionDataAccess.Save(partnerTransaction);
            var cacheKey = $"letsbank-qrcode-static-{partnerTransaction.TransactionID}";
            RedisHelper.SetCache<PartnerTransaction>(logger, cacheKey, partnerTransaction, TimeSpan.FromMinutes(10));
            return partnerTransaction;
        }

        /// <summary>
        /// Reads only the cache: null before the transaction is created, and null again 10 minutes
        /// after the last write, even when it was paid.
        /// </summary>
        public PartnerTransaction PixQrCodeStaticGetStatus(string transactionID)
        {
            var cacheKey = $"letsbank-qrcode-static-{transactionID}";
            return RedisHelper.GetCache<PartnerTransaction>(logger, cacheKey);
        }

        /// <summary>
        /// Fills the QR image into an HTML template and toggles two credit blocks by rewriting
        /// their exact style attribute text. Free-tool signatures hide the 'by-free' block and show
        /// the 'by' block; a white-label install hides both, and that rule runs last so it wins.
        /// With returnHtml the HTML is returned. Otherwise it is rendered to PDF in the company's
        /// default paper size and uploaded to documents, and the upload helper's result is
        /// returned.
        /// </summary>
        public string PixQrCodeStaticGetPrintable(string QrCodeBase64, bool returnHtml)
        {
            var template = Utils.Application.GetHtmlTemplate("StaticQrCode.html", installAttributes.SourceId);
            template = template.Replace("[QrCodeBase64]", QrCodeBase64);
            var ralsazoToolPdvFree = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(Models.UpStore.UpStoreEnum.RalsazoToolPdvFree);
            var ralsazoToolPdvProFree = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(Models.UpStore.UpStoreEnum.RalsazoToolPdvProFree);
            var isWhiteLabel = installAttributes.IsWhiteLabel;
            if (ralsazoToolPdvFree || ralsazoToolPdvProFree)
            {
                template = template.Replace($"class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                template = template.Replace($"class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }
            if (isWhiteLabel)
            {
                template = template.Replace($"class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                template = template.Replace($"class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }

            if (returnHtml)
            {
                return template;
            }
            var companyConfiguration = new RalsaZo.DataAccess.Configuration.CompanyConfigurationDataAccess(this.installAttributes, this.logger).Get();
            var fileName = "QRCODE Estatico " + DateTime.Now.Ticks.ToString();
            var pdfFile = Utils.PDF.HtmlToPdf(template, fileName, null, 14, 14, 3.5, 3.5, (PaperSizeEnum)companyConfiguration.DefaultPrintFormat);
            var pdfExtension = "pdf";
            fileName = fileName.ToLower().Replace(' ', '-');
            return RalsaZo.Utils.AmazonHelper.UploadByteArray(AmazonHelper.S3Places.Documents, this.installAttributes.ClientId, $"{fileName}-{DateTime.Now.Ticks}.{pdfExtension}", pdfFile);
        }

        /// <summary>
        /// Dates are sent as UTC ISO strings with milliseconds; expiration defaults to 5 minutes
        /// from now and dueDate is optional. A 400 whose detail contains 'Pix key not found' forces
        /// a new key through PixActivate(true, true) and one retry with the same access token; any
        /// error code left after that throws.
        /// </summary>
        public PixDynamicQRCodeResponse PixQrCodeDynamic(decimal documentValue, string additionalInformations = null, DateTime? dueDate = null, DateTime? expirationDate = null)
        {
            var userData = GetPixConfig();
            var pixQrCodeDynamicRequest = new PixDynamicQRCodeRequest();
            pixQrCodeDynamicRequest.pixKey = userData.pixConfig.key;
            if (dueDate.HasValue)
            {
                pixQrCodeDynamicRequest.dueDate = dueDate.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            }
            expirationDate = expirationDate ?? DateTime.UtcNow.AddMinutes(5);
            pixQrCodeDynamicRequest.expirationDate = expirationDate.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            pixQrCodeDynamicRequest.documentValue = documentValue;
            pixQrCodeDynamicRequest.additionalInformations = additionalInformations;
            var accessToken = GetAccessToken(userData);
            var result = apiClient.PixQrCodeDynamic(accessToken, pixQrCodeDynamicRequest);
            if (result.status == 400 && result.detail.Contains("Pix key not found"))
            {
                PixActivate(true, true);
                userData = GetPixConfig();
                pixQrCodeDynamicRequest.pixKey = userData.pixConfig.key;
                result = apiClient.PixQrCodeDynamic(accessToken, pixQrCodeDynamicRequest);
            }
            if (!string.IsNullOrEmpty(result.code))
            {
                throw new Exception(apiClient.GetErrorMessage(result));
            }
            result.QrCodeBase64 = !string.IsNullOrEmpty(result.emv) ? BarcodeHelper.GetBase64QRcode(result.emv, 250, 250) : string.Empty;
            return result;
        }

        /// <summary>
        /// Same as the static version, except that the origin columns are set by conditional
        /// expressions and the 10-minute cache uses the dynamic key that
        /// WebHookParseReceivedPixDynamicQrCode rewrites on payment.
        /// </summary>
        public PartnerTransaction PixQrCodeDynamicCreatePartnerTransactionFromResponse(PixDynamicQRCodeResponse pixResponse, string transactionID, PartnerTransactionOriginEnum originID)
        {
            var sourceID = 0;
            if (!string.IsNullOrEmpty(transactionID))
            {
                int.TryParse(transactionID, out sourceID);
            }
            var partnerTransaction = new PartnerTransaction();
            partnerTransaction.PartnerID = PartnersEnum.LetsBank;
            partnerTransaction.TransactionID = pixResponse.identifier;
            partnerTransaction.ExternalReference = pixResponse.identifier;
            partnerTransaction.PosInstallmentID = originID == PartnerTransactionOriginEnum.Pos ? sourceID : 0;
            partnerTransaction.WorkOrderInstallmentID = originID == PartnerTransactionOriginEnum.WorkOrder ? sourceID : 0;
            partnerTransaction.SaleOrderPaymentID = originID != PartnerTransactionOriginEnum.Pos && originID != PartnerTransactionOriginEnum.WorkOrder ? sourceID : 0;
            partnerTransaction.QRCode = pixResponse.QrCodeBase64;
            var partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
            partnerTransactionDataAccess.Save(partnerTransaction);
            var cacheKey = $"letsbank-qrcode-dynamic-{partnerTransaction.TransactionID}";
            RedisHelper.SetCache<PartnerTransaction>(logger, cacheKey, partnerTransaction, TimeSpan.FromMinutes(10));
            return partnerTransaction;
        }

        /// <summary>
        /// Cache-only like the static status; after payment the webhook's entry has IsPayed set.
        /// </summary>
        public PartnerTransaction PixQrCodeDynamicGetStatus(string transactionID)
        {
            var cacheKey = $"letsbank-qrcode-dynamic-{transactionID}";
            return RedisHelper.GetCache<PartnerTransaction>(logger, cacheKey);
        }

        /// <summary>
        /// Cancels a batch of QR transactions under one voucher opened up front. Unknown ids add an
        /// error. Unpaid ones, and paid ones whose ExternalReference still equals TransactionID,
        /// are cancelled locally only. Paid ones are refunded by the amount the bank still allows
        /// and tagged with the refund id and the voucher, but not yet cancelled locally. Inside the
        /// ForEach, return only skips to the next id.
        /// </summary>
        public PartnerTransaction PixQrCodeCancel(List<string> transactionIdList)
        {
            var confirmResponseList = new List<string>();
            var cancelResponseList = new List<PartnerTransaction>();
            var errorMessages = new List<string>();
            var finalResult = string.Empty;
            var partnerTransactionBusiness = new PartnerTransactionBusiness(this.installAttributes, this.logger);
            var userData = GetPixConfig();
            var accessToken = GetAccessToken(userData);
            var additionalInformations = string.Empty;
            var voucher = Proxy2faGetVoucher(accessToken);
            transactionIdList.ForEach(transactionID =>
            {
                var partnerTransaction = partnerTransactionBusiness.GetPartnerTransactionByTransactionID(PartnersEnum.LetsBank, transactionID);
                if (partnerTransaction == null)
                {
                    errorMessages.Add($"Transação não encontrada - {transactionID}");
                    return;
                }
                if (!partnerTransaction.IsPayed || partnerTransaction.TransactionID == partnerTransaction.ExternalReference)
                {
                    cancelResponseList.Add(partnerTransactionBusiness.Cancel(partnerTransaction));
                    return;
                }
                var pixReimbursementLimitResponse = apiClient.PixReimbursementLimit(accessToken, partnerTransaction.ExternalReference);
                if (!string.IsNullOrEmpty(pixReimbursementLimitResponse.code))
                {
                    errorMessages.Add($"{apiClient.GetErrorMessage(pixReimbursementLimitResponse)} - {transactionID}");
                    return;
                }
                // Parsed with the invariant culture, so '12.50' reads as 12.50 whatever the server
                // culture; zero or less means nothing can be refunded.
                if (decimal.Parse(pixReimbursementLimitResponse.maxValueAvailableReimbursement, CultureInfo.InvariantCulture) <= 0)
                {
                    errorMessages.Add($"Não foi possível realizar o cancelamento.Limite de cancelamento indisponível. - {transactionID}");
                    return;
                }
                additionalInformations = $"Transação RalsaZo: {transactionID}";
                // The refund amount is the full maxValueAvailableReimbursement, not the original
                // payment value.
                var letsbankTransactionResult = apiClient.PixReimbursement(accessToken, voucher, decimal.Parse(pixReimbursementLimitResponse.maxValueAvailableReimbursement, CultureInfo.InvariantCulture), partnerTransaction.ExternalReference, additionalInformations);
                partnerTransaction.CancellationID = letsbankTransactionResult.transactionId.ToString();
                partnerTransaction.PaymentExternalCode = voucher;
                // Stays not cancelled until PixQrCodeCancelConfirm has confirmed the voucher for
                // its refund.
                partnerTransaction.IsCanceled = false;
                cancelResponseList.Add(partnerTransaction);
                confirmResponseList.Add(partnerTransaction.CancellationID);
            });

            if (errorMessages.Count > 0)
            {
                finalResult = $"Algumas transações não foram canceladas. Verifique seu extrato.\r\n{string.Join(",", errorMessages.ToArray())}";
            }
            // With at least one refund, the voucher step is closed once for the whole batch. The
            // first refunded transaction is returned carrying every refund id joined by commas and
            // the error summary, the shape PixQrCodeCancelConfirm reads. Example: A unpaid and B
            // paid with 50 available give A cancelled locally, B refunded 50, and B returned with
            // its refund id in CancellationID.
            if (confirmResponseList.Count > 0)
            {
                Proxy2faVoucherSendSMS(voucher, accessToken);
                var firstPartnerTransactionCanceled = cancelResponseList.First(x => x.PaymentExternalCode == voucher);
                firstPartnerTransactionCanceled.CancellationID = string.Join(",", confirmResponseList.ToArray());
                firstPartnerTransactionCanceled.Document = finalResult;
                return firstPartnerTransactionCanceled;
            }
            // With no refunds, the first entry flagged IsCanceled is returned; if there is none,
            // the collected errors are thrown as one message.
            var partnerTransaction = cancelResponseList.FirstOrDefault(x => x.IsCanceled);
            if (partnerTransaction != null)
            {
                partnerTransaction.Document = finalResult;
                return partnerTransaction;
            }
            throw new Exception(string.IsNullOrEmpty(finalResult) ? "Problemas ao realizar cancelamento." : finalResult);
        }

        /// <summary>
        /// Splits the comma-joined refund ids from PixQrCodeCancel and confirms each with the same
        /// voucher and the client's token. The first failing confirmation throws, leaving earlier
        /// ones confirmed and the transaction not cancelled locally. Once all succeed, the voucher
        /// is cleared and the transaction cancelled through PartnerTransactionBusiness.
        /// </summary>
        public PartnerTransaction PixQrCodeCancelConfirm(PartnerTransaction partnerTransaction, string clientToken)
        {
            var partnerTransactionIDList = partnerTransaction.CancellationID.Split(',').ToList();
            partnerTransactionIDList.ForEach(transactionID =>
            {
                Proxy2faConfirmVoucher(partnerTransaction.PaymentExternalCode, transactionID, clientToken);
            });
            partnerTransaction.PaymentExternalCode = null;
            return new PartnerTransactionBusiness(this.installAttributes, this.logger).Cancel(partnerTransaction);
        }

        /// <summary>
        /// Looks up who owns a Pix key; requires active Pix and treats a response code as failure.
        /// </summary>
        public PixReceiverKeyResponse PixCheckReceiverKey(string pixKeyType, string textPixKey)
        {
            var userData = GetPixConfig();
            var accessToken = GetAccessToken(userData);
            var result = apiClient.PixCheckReceiverKey(accessToken, pixKeyType, textPixKey);
            if (!string.IsNullOrEmpty(result.code))
            {
                throw new Exception(apiClient.GetErrorMessage(result));
            }
            return result;
        }

        /// <summary>
        /// An optional transferDate is sent as a UTC ISO string, null otherwise. The transfer goes
        /// out with a fresh voucher and the step is then closed. The transaction id and voucher are
        /// returned so the client can confirm through Confirm2fa or abandon through Cancel2fa.
        /// </summary>
        public LetsBank2faResponse PixTransferRequest(string keyTypePix, string textPixKey, decimal documentValue, string additionalInformations = null, DateTime? transferDate = null)
        {
            string transferIsoDate = transferDate != null ? transferDate.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") : null;
            var userData = GetPixConfig();
            var accessToken = GetAccessToken(userData);
            var voucher = Proxy2faGetVoucher(accessToken);//Proxy with 2FA is default
            var result = apiClient.PixTransferByKey(accessToken, voucher, documentValue, keyTypePix, textPixKey, additionalInformations, transferIsoDate);
            var transactionId = result.transactionId.ToString();
            Proxy2faVoucherSendSMS(voucher, accessToken);
            return new LetsBank2faResponse
            {
                transactionId = transactionId,
                voucher = voucher,
            };
        }

        public void PixStatements()
        {
            var userData = GetPixConfig();
            var accessToken = GetAccessToken(userData);
            var  result = apiClient.PixTransactionStatementList(accessToken, beginDate: DateTime.UtcNow.AddMinutes(-120).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), endDate: DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
        }

        public void PixStatus(string sourceId, int historyCode = 9202)
        {
            var userData = GetPixConfig();
            var accessToken = GetAccessToken(userData);
            var result = apiClient.PixTransactionDetail(accessToken, historyCode, sourceId);//caso responda 404, nao encontrado
        }

        public void PixTranslate(string txEmv)
        {
            var userData = GetPixConfig();
            var accessToken = GetAccessToken(userData);
            var result = apiClient.PixQrCodeTranslate(accessToken, txEmv);
        }

        /// <summary>
        /// Completes a pending voucher operation with the code the user received; an error code
        /// from the API throws.
        /// </summary>
        public void Confirm2fa(LetsBank2faRequest request)
        {
            Proxy2faConfirmVoucher(request.voucher, request.transactionId, request.clientToken);
        }

        /// <summary>
        /// Abandons a pending voucher operation opened by any of the two-step calls.
        /// </summary>
        public void Cancel2fa(LetsBank2faRequest request)
        {
            Proxy2CancelVoucher(request.voucher);
        }

        /// <summary>
        /// Asks for the confirmation of a pending voucher to be sent again.
        /// </summary>
        public void Resend2fa(LetsBank2faRequest request)
        {
            Proxy2faResendSMS(request.voucher);
        }

        /// <summary>
        /// First step of the voucher-protected operations in this class. An access token can be
        /// passed in to avoid a second token exchange; a response code throws.
        /// </summary>
        private string Proxy2faGetVoucher(string accessToken = null)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            if (string.IsNullOrEmpty(accessToken))
            {
                accessToken = GetAccessToken(userData);
            }
            Proxy2faResponse result = apiClient.Proxy2faBegin(accessToken);
            if (!string.IsNullOrEmpty(result.code))
            {
                throw new Exception(apiClient.GetErrorMessage(result));
            }
            return result.voucher;
        }

        /// <summary>
        /// Loads the config even when a token is supplied and exchanges a new token only when none
        /// is; a response code throws.
        /// </summary>
        private void Proxy2CancelVoucher(string voucher, string accessToken = null)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            if (string.IsNullOrEmpty(accessToken))
            {
                accessToken = GetAccessToken(userData);
            }
            Proxy2faResponse result = apiClient.Proxy2faCancel(accessToken, voucher);
            if (!string.IsNullOrEmpty(result.code))
            {
                throw new Exception(apiClient.GetErrorMessage(result));
            }
        }

        /// <summary>
        /// Fetches its own access token on each call, so PixQrCodeCancelConfirm does one token
        /// exchange per refund id.
        /// </summary>
        private void Proxy2faConfirmVoucher(string voucher, string transactionId, string clientToken)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var accessToken = GetAccessToken(userData);
            Proxy2faResponse result = apiClient.Proxy2faConfirmTransaction(accessToken, voucher, transactionId, clientToken);
            if (!string.IsNullOrEmpty(result.code))
            {
                throw new Exception(apiClient.GetErrorMessage(result));
            }
        }

        /// <summary>
        /// Closes the voucher step with Proxy2faEnd after the protected request was sent;
        /// PixQrCodeCancel calls it once per batch, the other callers once per request.
        /// </summary>
        private void Proxy2faVoucherSendSMS(string voucher, string accessToken = null)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            if (string.IsNullOrEmpty(accessToken))
            {
                accessToken = GetAccessToken(userData);
            }
            Proxy2faResponse result = apiClient.Proxy2faEnd(accessToken, voucher);
            if (!string.IsNullOrEmpty(result.code))
            {
                throw new Exception(apiClient.GetErrorMessage(result));
            }
        }

        /// <summary>
        /// Fetches a fresh token and asks the API to resend; the response is not read, so a failed
        /// resend is not reported.
        /// </summary>
        private void Proxy2faResendSMS(string voucher)
        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new Exception("Conta referenciada inexistente");
            }
            var accessToken = GetAccessToken(userData);
            apiClient.Proxy2faResendSMS(accessToken, voucher);
        }

        /// <summary>
        /// Writes one PartnerTransaction record for a webhook or event. The document argument is
        /// stored in TransactionCpfCnpj, and the handlers pass a label or method name there.
        /// </summary>
        private void SavePartnerTransaction(string transactionID, string externalReference, string document, string jsonResponse, PartnerTransactionType partnerTransactionType)
        {
            var partnerTransaction = new PartnerTransaction();
            partnerTransaction.PartnerID = PartnersEnum.LetsBank;
            partnerTransaction.TransactionID = transactionID;
            partnerTransaction.ExternalReference = externalReference;
            partnerTransaction.JsonResponse = jsonResponse;
            partnerTransaction.TransactionCpfCnpj = document;
            partnerTransaction.TransactionType = partnerTransactionType;
            var partnerTransactionBusiness = new PartnerTransactionBusiness(this.installAttributes, this.logger);
            partnerTransactionBusiness.Save(partnerTransaction);
        }

        /// <summary>
        /// Failure-record variant: a new GUID serves as both ids, and any exception while saving is
        /// swallowed, so recording a failure cannot replace the error being handled.
        /// </summary>
        private void SavePartnerTransaction(string message, string body,  PartnerTransactionType partnerTransactionType)
        {
            try
            {
                var transactionId = Guid.NewGuid().ToString();
                this.SavePartnerTransaction(transactionId, transactionId, message, body, partnerTransactionType);
            }
                catch (Exception)
            {
            }
        }


        /// <summary>
        /// Maps the partner's boleto status text; any other value, null included, becomes ABERTO.
        /// WebHookParseBilletStatusChanged acts only on PAID.
        /// </summary>
        private BilletStatusEnum MapLetsBankBilletStatus(string status)
        {
            switch (status)
            {
                case "LIQUIDADO":
                    return BilletStatusEnum.PAID;
                case "CANCELADO":
                    return BilletStatusEnum.CANCELED;
                case "ACATADO":
                    return BilletStatusEnum.REGISTERED;
                default:
                    return BilletStatusEnum.ABERTO;
            }
        }
        /// <summary>
        /// Resends the stored invite request unchanged, including the redirectUri captured when
        /// SignupRequestLink ran, and updates signupUrl with the same fixed fallback when no data
        /// comes back. A missing config or invite raises ArgumentException, and the save is logged
        /// under the SignupRequestLink label.
        /// </summary>
        public void ReSendInviteRequest()

        {
            var userData = GetConfig();
            if (userData == null)
            {
                throw new ArgumentException("ConfigJson inexistente");
            }
            if (userData.inviteRequest == null)
            {
                throw new ArgumentException("inviteRequest inexistente");
            }

            var result = this.apiClient.SignupRequestLink(userData.inviteRequest);
                if (result.data != null)
                {
                    userData.signupUrl = result.data.signupUrl;
                }
                else
                {
                    userData.signupUrl = "https://signup.example/ea2a4abee345e89efd186d2a709c92a1";
                }
            this.SaveConfig(userData, "SignupRequestLink");
            new InstallSummaryInfoBusiness(this.installAttributes, this.logger).Get(forceClearCache: true); 
        }
    }
}
