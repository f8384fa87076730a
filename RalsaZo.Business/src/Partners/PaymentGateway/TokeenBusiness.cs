/*
 * Connects store orders to the Tokeen payment gateway. It registers the company and user accounts
 * with Tokeen and issues bank-slip obligations for orders. The constructor loads the partner
 * settings into _configAuth and _userAccount, and every later call reads and updates these two
 * fields. Each gateway call first runs Auth to renew an expired token, then calls the API client.
 * After the call it saves the updated account through TokeenCompanyConfig and writes a
 * PartnerTransaction row holding the raw request and response.
 */
using RalsaZo.Business.Partners.Tokeen;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Financial;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Tokeen;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RalsaZo.Business.Partners.PaymentGateway
{
    public class TokeenBusiness
    {
        /// <summary>
        /// Gateway status strings. CreateTransaction only ever assigns WAITING, and
        /// ConvertTransactionStatusToUpStoreOrderStatus maps all three to store order statuses.
        /// </summary>
        private const string TOKEEN_STATUS_WAITING = "WAITING";
        private const string TOKEEN_STATUS_PAID = "PAID";
        private const string TOKEEN_STATUS_CANCELED = "CANCELED";
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersBusiness _partnersBusiness;

        /// <summary>
        /// Backing field for tokeenApiClient. The client is built on first access and reused by
        /// every later call on this instance.
        /// </summary>
        private ITokeenApiClient _tokeenApiClientx;
        ITokeenApiClient tokeenApiClient
        {
            get
            {
                if (_tokeenApiClientx != null) return _tokeenApiClientx;

                try
                {
                    _tokeenApiClientx = new TokeenApiClient(this.installAttributes, this.logger);
                }
                catch (Exception ex)
                {
                    // After logging the failure, construction is tried once more, and an exception
                    // from that second attempt reaches the caller.
                    logger.WriteError(ex, $"TokeenBusiness tokeenApiClient: fail to resolve ITokeenApiClient", $"Error message: {ex.Message}",
                        MethodBase.GetCurrentMethod());
                    _tokeenApiClientx = new TokeenApiClient(this.installAttributes, this.logger);
                }
                return _tokeenApiClientx;
            }
        }
        /// <summary>
        /// Account state loaded in AccountLoad and replaced by RequestCompanyService and
        /// RequestUserService; CreateTransaction reads its CPF and CNPJ.
        /// </summary>
        private UserAccount _userAccount;
        /// <summary>
        /// Gateway credentials, token and settings. Auth refreshes the token in place, and the due
        /// period and anchor are read from here.
        /// </summary>
        private ConfigAuth _configAuth;

        /// <summary>
        /// A PartnersBusiness is created when none is passed. Because AccountLoad runs here,
        /// construction throws when the partner has no auth configuration.
        /// </summary>
        public TokeenBusiness(InstallAttributes installAttributes, ILogger logger, PartnersBusiness partnersBusiness = null)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this._partnersBusiness = partnersBusiness ?? new PartnersBusiness(installAttributes, logger);
            AccountLoad();
        }

        /// <summary>
        /// The account comes from the company-level ConfigJson and the credentials from the nested
        /// PartnerConfig.ConfigJson; either one is skipped when its JSON is null or empty.
        /// </summary>
        private void AccountLoad()
        {
            var companyPartnerConfig = this._partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Tokeen);

            if (!string.IsNullOrEmpty(companyPartnerConfig?.ConfigJson))
            {
                _userAccount = TokeenCompanyConfig.GetUserAccountTokeenCompanyConfig(companyPartnerConfig);
            }

            if (!string.IsNullOrEmpty(companyPartnerConfig?.PartnerConfig?.ConfigJson))
            {
                _configAuth = TokeenCompanyConfig.GetConfigAuthTokeenConfig(companyPartnerConfig.PartnerConfig);
            }

            // Without credentials no gateway call can authenticate, so construction stops here.
            if (_configAuth == null)
            {
                throw new Exception("Esse parceiro nao existe");
            }

            // A missing anchor is taken to mean the settings were never initialised, so the
            // defaults are filled in and persisted straight away. The saved result replaces
            // PartnerConfig on the loaded object.
            if (string.IsNullOrEmpty(_configAuth.cnpjAncora))
            {
                SetTokeenConfiguration(_configAuth);
                companyPartnerConfig.PartnerConfig = TokeenCompanyConfig.SaveConfigAuthTokeenConfig(_partnersBusiness, _configAuth);
            }

            // Ensures callers of AccountGet and CreateTransaction never see a null account, even
            // when no company config was stored.
            if (_userAccount == null) _userAccount = new UserAccount();
        }

        /// <summary>
        /// Reads menu items straight from UpStoreDataAccess on each call; the flag argument is not
        /// read here.
        /// </summary>
        public List<TokeenMenuItem> TokeenMenuItemGet(bool forceClearCache = true)
        {
            UpStoreDataAccess upStoreDataAccess = new UpStoreDataAccess(installAttributes, logger);
            return upStoreDataAccess.TokeenMenuItemGet();
        }

        public UserAccount AccountGet()
        {
            return _userAccount;
        }

        /// <summary>
        /// Serializes the user and stores it as the Tokeen company configuration.
        /// </summary>
        private void Save(TokeenUser propagoUser)
        {
            _partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Tokeen, JsonHelper.Serialize(propagoUser, true, false, false));
        }

        /// <summary>
        /// Registers the company with the gateway and keeps the returned code. For example, a
        /// response with an empty codigoExterno and a protocolo of "P1" sets CompanyTokeenCode to
        /// "P1".
        /// </summary>
        public UserAccount RequestCompanyService(UserAccount account)
        {
            Auth();
            // A new GUID is generated only when the caller supplied no code, so repeating a call
            // with the same account keeps its code.
            account.CompanyRalsaZoCode = account.CompanyRalsaZoCode ?? Guid.NewGuid().ToString();

            logger.WriteMessage("Tokeen Business RequestCompanyService", $"UserAccount {JsonHelper.Serialize(account, false, false, false)}", MethodBase.GetCurrentMethod());
            var serviceResponse = tokeenApiClient.RequestCompanyService(account, this._configAuth);
            account.CompanyTokeenCode = !string.IsNullOrEmpty(serviceResponse.Response.codigoExterno) ? serviceResponse.Response.codigoExterno : serviceResponse.Response.protocolo;
            // The passed account object itself becomes the cached account, so later changes by the
            // caller are visible here.
            _userAccount = account;
            TokeenCompanyConfig.SaveUserAccountTokeenCompanyConfig(_partnersBusiness, _userAccount);
            PartnerTransaction partnerTransaction = new PartnerTransaction();
            partnerTransaction.TransactionID = account.CompanyRalsaZoCode;
            partnerTransaction.ExternalReference = account.CompanyTokeenCode;
            partnerTransaction.PartnerID = PartnersEnum.Tokeen;
            partnerTransaction.JsonResponse = BuildRequestAndResponseToSave(serviceResponse.JsonRequest, serviceResponse.JsonResponse);
            // The PartnerTransaction links the local code to the gateway code and keeps the
            // combined request and response for tracing.
            new PartnerTransactionDataAccess(installAttributes, logger).Save(partnerTransaction);

            return _userAccount;
        }

        /// <summary>
        /// Same flow as RequestCompanyService, but it fills the user codes and calls the gateway's
        /// user endpoint.
        /// </summary>
        public UserAccount RequestUserService(UserAccount account)
        {
            Auth();
            account.UserRalsaZoCode = account.UserRalsaZoCode ?? Guid.NewGuid().ToString();
            logger.WriteMessage("Tokeen Business RequestUserService", $"UserAccount {JsonHelper.Serialize(account, false, false, false)}", MethodBase.GetCurrentMethod());
            var serviceResponse = tokeenApiClient.RequestUserService(account, this._configAuth);
            account.UserTokeenCode = !string.IsNullOrEmpty(serviceResponse.Response.codigoExterno) ? serviceResponse.Response.codigoExterno : serviceResponse.Response.protocolo;
            _userAccount = account;
            TokeenCompanyConfig.SaveUserAccountTokeenCompanyConfig(_partnersBusiness, _userAccount);
            PartnerTransaction partnerTransaction = new PartnerTransaction();
            partnerTransaction.TransactionID = account.UserRalsaZoCode;
            partnerTransaction.ExternalReference = account.UserTokeenCode;
            partnerTransaction.PartnerID = PartnersEnum.Tokeen;
            partnerTransaction.JsonResponse = BuildRequestAndResponseToSave(serviceResponse.JsonRequest, serviceResponse.JsonResponse);
            new PartnerTransactionDataAccess(installAttributes, logger).Save(partnerTransaction);

            return _userAccount;
        }

        /// <summary>
        /// Wraps CreateTransaction for store checkout and turns any exception into a result with
        /// Status Error and a message. In that case order.Status is left unchanged.
        /// </summary>
        public UpStoreTransactionResult CreateUpStoreTransaction(UpStoreOrder order, UpStorePaymentInformation paymentInformation)
        {
            try
            {
                var createTransaction = CreateTransaction(order, paymentInformation);
                var result = new UpStoreTransactionResult
                {
                    OrderID = order.OrderID,
                    PaymentProvider = UpStorePaymentProvidersEnum.TOKEEN,
                    PaymentMethod = (UpStorePaymentMethodsEnum)paymentInformation.PaymentMethodID,
                };

                // Reached when the gateway returned neither codigoExterno nor protocolo. The catch
                // below turns it into an Error result.
                if (string.IsNullOrEmpty(createTransaction.GatewayTransactionID))
                {
                    throw new Exception("Transação inválida");
                }

                // CreateTransaction always sets WAITING, so a successful call yields
                // WaitingPayment here.
                result.OrderStatus = ConvertTransactionStatusToUpStoreOrderStatus(createTransaction.GatewayTransactionStatusID);
                result.TransactionID = createTransaction.GatewayTransactionID;
                result.Status = createTransaction.Status;
                result.PaymentLink = createTransaction.PaymentLink ?? string.Empty;
                result.Installments = paymentInformation.Installments;
                result.Transactions = result.Transactions ?? new List<UpStorePaymentTransaction>();
                result.Transactions.Add(createTransaction);
                order.Status = result.OrderStatus.ToString();

                return result;
            }
            catch (Exception e)
            {
                var upStorePaymentTransactionResult = new UpStoreTransactionResult
                {
                    OrderID = order.OrderID,
                    ErrorMessage = $"Erro ao enviar transação para Tokeen: {e.Message}",
                    Status = UpStoreTransactionStatusEnum.Error
                };

                return upStorePaymentTransactionResult;
            }
        }

        public UpStorePaymentTransaction CreateTransaction(UpStoreOrder order, UpStorePaymentInformation paymentInformation)
        {
            // Runs before the try, so a failed token refresh reaches the caller without the
            // wrapping applied below.
            Auth();
            try
            {
                if (order.Payment.Transactions == null)
                {
                    order.Payment.Transactions = new List<UpStorePaymentTransaction>();
                }

                // Bank slip is the only method accepted. Any other PaymentMethodID fails before
                // any gateway call.
                if (paymentInformation.PaymentMethodID != (int)UpStorePaymentMethodsEnum.BANK_SLIP)
                {
                    throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
                }

                order.Payment.PaymentMethod = UpStorePaymentMethodsEnum.BANK_SLIP;
                // The new GUID is the local transaction key. It is sent as the obligation's
                // ExternalCode and saved as the PartnerTransaction ID.
                var upStorePaymentTransaction = new UpStorePaymentTransaction
                {
                    Transaction = Guid.NewGuid().ToString(),
                    OrderID = order.OrderID,
                    Date = this.installAttributes.GetNow(),
                    Installments = paymentInformation.Installments,
                    PaymentMethod = paymentInformation.PaymentMethodID,
                };


                var bankHolidaysDataAccess = new BankHolidaysDataAccess(logger);
                // The due date is the business day reached by counting GetDuePeriod() steps from
                // the transaction date with getNthBusinessDay. The payment date is that due date
                // moved back two business days. For example, with duePeriod 7 the slip falls due
                // seven counted days out and is marked for payment two counted days earlier.
                var dueDate = bankHolidaysDataAccess.getNthBusinessDay(upStorePaymentTransaction.Date, GetDuePeriod());
                var paymentDate = bankHolidaysDataAccess.getNthBusinessDay(dueDate, -2);

                Obligation obligation = new Obligation()
                {
                    ExternalCode = upStorePaymentTransaction.Transaction,
                    PurchaseIdentifierCode = upStorePaymentTransaction.OrderID.ToString(),
                    Type = "Boleto",
                    DueDate = dueDate,
                    TotalValue = (float)order.Total,
                    Description = "Assinatura pacote RalsaZo",
                    Identification = upStorePaymentTransaction.OrderID.ToString(),
                    PurchateDate = order.Date,
                    PaymentDate = paymentDate,
                    CPF = _userAccount.CPF,
                    CNPJ = _userAccount.CNPJ
                };

                logger.WriteMessage("Tokeen Business CreateTransaction", $"Obligation {JsonHelper.Serialize(obligation, false, false, false)}", MethodBase.GetCurrentMethod());

                var serviceResponse = tokeenApiClient.RequestServiceObligation(obligation, this.GetCNPJancora(), this._configAuth);
                // Same fallback as the account requests: codigoExterno, or protocolo when
                // codigoExterno is empty.
                upStorePaymentTransaction.GatewayTransactionID = !string.IsNullOrEmpty(serviceResponse.Response.codigoExterno) ? serviceResponse.Response.codigoExterno : serviceResponse.Response.protocolo;
                upStorePaymentTransaction.GatewayTransactionDate = obligation.PurchateDate;
                upStorePaymentTransaction.GatewayTransactionStatusID = TOKEEN_STATUS_WAITING;

                // The obligation code is kept on the shared account and persisted below, so it
                // survives across instances.
                _userAccount.ObligationTokeenCode = !string.IsNullOrEmpty(serviceResponse.Response.codigoExterno) ? serviceResponse.Response.codigoExterno : serviceResponse.Response.protocolo;

                order.Payment.Transactions.Add(upStorePaymentTransaction);
                TokeenCompanyConfig.SaveUserAccountTokeenCompanyConfig(_partnersBusiness, _userAccount);
                PartnerTransaction partnerTransaction = new PartnerTransaction();
                partnerTransaction.TransactionID = upStorePaymentTransaction.Transaction;
                partnerTransaction.ExternalReference = upStorePaymentTransaction.GatewayTransactionID;
                partnerTransaction.PartnerID = PartnersEnum.Tokeen;
                partnerTransaction.JsonResponse = BuildRequestAndResponseToSave(serviceResponse.JsonRequest, serviceResponse.JsonResponse);
                // Unlike the account requests, this row is tied to the order through
                // SaleOrderPaymentID.
                partnerTransaction.SaleOrderPaymentID = order.OrderID;
                new PartnerTransactionDataAccess(installAttributes, logger).Save(partnerTransaction);

                return upStorePaymentTransaction;
            }
            catch (Exception e)
            {
                // Pauses only when a debugger is attached. The error is then logged and rethrown
                // with the original as its inner exception.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                logger.WriteError(e, "Tokeen CreateTransaction", null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Erro na integração -- método: {"TOKEEN"} -- erro: {e.Message}", e);
            }
        }

        /// <summary>
        /// Reads the credentials again through PartnersBusiness instead of returning the cached
        /// _configAuth, so it reflects what was last saved.
        /// </summary>
        public ConfigAuth GetAuthConfig()
        {
            return TokeenCompanyConfig.GetConfigAuthTokeenConfig(this._partnersBusiness);
        }

        /// <summary>
        /// Any status other than WAITING or PAID, including null or an unknown value, maps to
        /// Canceled.
        /// </summary>
        private UpStoreOrderStatusEnum ConvertTransactionStatusToUpStoreOrderStatus(string transactionStatus)
        {
            switch (transactionStatus)
            {
                case TOKEEN_STATUS_WAITING:
                    return UpStoreOrderStatusEnum.WaitingPayment;
                case TOKEEN_STATUS_PAID:
                    return UpStoreOrderStatusEnum.Paid;
                case TOKEEN_STATUS_CANCELED:
                default:
                    return UpStoreOrderStatusEnum.Canceled;
            }
        }

        /// <summary>
        /// Fetches a token only when the cached one has expired. The new token and its expiry are
        /// saved so other instances can reuse it.
        /// </summary>
        private void Auth()
        {
            if (_configAuth.IsTokenExpired)
            {
                var authResponse = tokeenApiClient.Auth(_configAuth.email, _configAuth.password);
                _configAuth.accessToken = authResponse.accessToken;
                _configAuth.expiresIn = authResponse.expiresIn;
                TokeenCompanyConfig.SaveConfigAuthTokeenConfig(this._partnersBusiness, this._configAuth);
            }
        }

        /// <summary>
        /// Joins the two strings as raw text without escaping, so the result is valid JSON only
        /// when both inputs already are. For example, {"a":1} and {"b":2} give {"request":{"a":1},
        /// "response":{"b":2}}.
        /// </summary>
        private string BuildRequestAndResponseToSave(string request, string response)
        {

            return $"{{\"request\":{request}, \"response\":{response}}}";
        }

        /// <summary>
        /// Default settings applied by AccountLoad when no anchor is stored. duePeriod is the count
        /// passed to getNthBusinessDay when setting due dates.
        /// </summary>
        private void SetTokeenConfiguration(ConfigAuth configAuth)
        {
            configAuth.cnpjAncora = "11222333000181";
            configAuth.duePeriod = 7;
        }

        private int GetDuePeriod()
        {
            return this._configAuth.duePeriod;
        }

        private string GetCNPJancora()
        {
            return this._configAuth.cnpjAncora;
        }
    }
}
