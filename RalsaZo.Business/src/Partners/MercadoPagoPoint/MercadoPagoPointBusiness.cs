/*
 * Connects the ERP to the Mercado Pago Point card-terminal API. It stores the partner account,
 * handles OAuth tokens, creates, queries, cancels and refunds payment intentions, manages terminal
 * modes per point of sale, and caches webhook results. Each instance loads the account and builds
 * an ApiConfig in its constructor, and both are mutable state shared by every method. Each public
 * API method first calls Authenticate, which refreshes and persists the token when it is expired.
 * It then calls the API client and records the raw JSON through SavePartnerTransaction. Account
 * changes reach storage only through SaveAccount, which serializes the clientAccount field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Partners.MercadoPagoPoint.ApiTypes;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.MercadoPagoPoint;
using RalsaZo.Utils;
using RalsaZo.Library;

namespace RalsaZo.Business.Partners.MercadoPagoPoint
{
    using Configuration = RalsaZo.Library.Configuration;
    public class MercadoPagoPointBusiness
    {
        private readonly Models.Common.InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;
        private readonly PartnersBusiness partnersBusiness;
        private readonly PartnerTransactionBusiness partnerTransactionBusiness;
        private readonly IMercadoPagoPointApiClient mercadoPagoPointApiClient;
        /// <summary>
        /// Account loaded in the constructor and mutated in place by authentication, device-list
        /// refreshes and CheckAccessTokenAndSaveAccount. After UpdateAccount it holds the same
        /// ApiToken instance as apiConfig.
        /// </summary>
        private MercadoPagoPointAccount clientAccount;
        /// <summary>
        /// Request settings built once from configuration plus the account's auth code and token.
        /// UpdateAccount replaces only its ApiToken, so the ClientCode captured here stays fixed
        /// for the life of the instance.
        /// </summary>
        private ApiConfig apiConfig;

        public MercadoPagoPointBusiness(Models.Common.InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
            mercadoPagoPointApiClient = new MercadoPagoPointApiClient(logger);

            // Must run after partnersBusiness is assigned, because GetAccount reads the stored
            // partner config through it. BuildApiConfig in turn needs the account's auth code and
            // token.
            clientAccount = GetAccount();
            apiConfig = BuildApiConfig(clientAccount.ClientAuthCode, clientAccount.ApiToken);
        }

        public MercadoPagoPointAccount GetAccount()
        {
            // Loads at most once per instance because of ??=. When no stored config exists, it
            // falls back to a fresh account that has the configured redirect URL and an empty
            // ApiToken, so callers always receive a non-null account.
            clientAccount ??= partnersBusiness.CompanyPartnerConfigGetEx<MercadoPagoPointAccount>(PartnersEnum.MercadoPagoPoint).Config ?? new MercadoPagoPointAccount
            {
                RedirectUrl = Configuration.GetString("MercadoPagoPoint:RedirectUrl"),
                ApiToken = new RalsaZo.Models.Partners.MercadoPagoPoint.ApiToken(),
            };
            return clientAccount;
        }

        /// <summary>
        /// Activates or deactivates the integration from the submitted account. Whatever the
        /// outcome, including an exception, it syncs the payment type's Active flag to
        /// clientAccount.IsActive, marks the account IsAlreadyAuthorized and persists it. That flag
        /// is passed to every later Auth call.
        /// </summary>
        public ServiceResult<MercadoPagoPointAccount> CheckAccessTokenAndSaveAccount(MercadoPagoPointAccount mercadoPagoPointAccount)
        {
            ServiceResult<MercadoPagoPointAccount> serviceResult = null;

            try
            {
                // A missing in-memory account is replaced by the submitted one and forced active,
                // so the branch below always attempts authentication in that case.
                if (clientAccount == null) { clientAccount = mercadoPagoPointAccount; mercadoPagoPointAccount.IsActive = true; }

                if (mercadoPagoPointAccount.IsActive)
                {
                    serviceResult = TryAuthenticate(mercadoPagoPointAccount);
                    // On success TryAuthenticate has already set IsActive and the new tokens.
                    // These two lines also cover the failure path, clearing the stored auth code
                    // so a rejected code is not kept.
                    clientAccount.IsActive = serviceResult.Success;
                    clientAccount.ClientAuthCode = serviceResult.Success ? mercadoPagoPointAccount.ClientAuthCode : null;
                }
                else
                {
                    clientAccount.IsActive = false;
                    clientAccount.ClientAuthCode = null;

                    // Deactivation counts as success. It returns the account with IsActive false
                    // and no auth code, and the payment type is then deactivated below.
                    serviceResult = ServiceResult<MercadoPagoPointAccount>.BuildSuccess(clientAccount);
                }
            }
            catch (Exception ex)
            {
                // Any exception from authentication leaves the account inactive, so the payment
                // type is deactivated and the inactive state is saved.
                clientAccount.IsActive = false;
                serviceResult = ServiceResult<MercadoPagoPointAccount>.BuildFail($"Falha na tentativa de autenticação", ex);
            }
            if (clientAccount.IsActive)
            {
                ActivatePaymentType();
            }
            else
            {
                DeactivatePaymentType();
            }
            clientAccount.IsAlreadyAuthorized = true;
            SaveAccount(clientAccount);

            return serviceResult;
        }

        /// <summary>
        /// Exchanges the submitted auth code, or the refresh token, for new tokens. It reads the
        /// code, refresh token and redirect URL from the argument but writes the result into the
        /// clientAccount field. It does not persist; the caller saves.
        /// </summary>
        private ServiceResult<MercadoPagoPointAccount> TryAuthenticate(MercadoPagoPointAccount mercadoPagoPointAccount)
        {
            // A null or empty code fails immediately without any API call.
            if (string.IsNullOrEmpty(mercadoPagoPointAccount.ClientAuthCode))
            {
                return ServiceResult<MercadoPagoPointAccount>.BuildFail("Código de acesso é necessário para esta forma de pagamento.");
            }

            var authResult = mercadoPagoPointApiClient.Auth(
                apiConfig.ClientId,
                apiConfig.ClientSecret,
                mercadoPagoPointAccount.ClientAuthCode,
                mercadoPagoPointAccount.ApiToken.RefreshToken,
                mercadoPagoPointAccount.RedirectUrl,
                apiConfig.IsTestToken,
                Configuration.GetString("MercadoPagoPoint:AuthUrl"),
                mercadoPagoPointAccount.IsAlreadyAuthorized
                );

            if (!authResult.Success)
            {
                // The API failure detail is dropped, and the caller only sees this fixed message.
                return ServiceResult<MercadoPagoPointAccount>.BuildFail("UNATHORIZED");
            }

            clientAccount.IsActive = true;
            UpdateAccount(authResult.Result);

            return ServiceResult<MercadoPagoPointAccount>.BuildSuccess(clientAccount);
        }

        /// <summary>
        /// Removes the stored partner config and deactivates the payment type. The in-memory
        /// clientAccount and apiConfig of this instance are left as they were.
        /// </summary>
        public void DisableAccount()
        {
            partnersBusiness.CompanyPartnerConfigDelete(PartnersEnum.MercadoPagoPoint);
            DeactivatePaymentType();
        }
        /// <summary>
        /// Refreshes the token only when apiConfig has no token or its token reports IsExpired;
        /// otherwise it succeeds without a call. After a refresh, UpdateAccount and SaveAccount
        /// make the new token visible to this instance and to later ones that load the stored
        /// account.
        /// </summary>
        private ServiceResult Authenticate()
        {
            if (apiConfig.ApiToken?.IsExpired ?? true)
            {
                var authResult = mercadoPagoPointApiClient.Auth(
                    apiConfig.ClientId,
                    apiConfig.ClientSecret,
                    apiConfig.ClientCode,
                    clientAccount.ApiToken.RefreshToken,
                    clientAccount.RedirectUrl,
                    apiConfig.IsTestToken,
                    Configuration.GetString("MercadoPagoPoint:AuthUrl"),
                    clientAccount.IsAlreadyAuthorized
                );

                if (!authResult.Success)
                {
                    // The failed auth result is returned as is, and callers wrap it into their own
                    // typed failure.
                    return authResult;
                }

                UpdateAccount(authResult.Result);
                SaveAccount(clientAccount);
                return authResult;
            }

            return ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// Builds the payment type used when none exists yet. ActivatePaymentType fills in Active
        /// before saving. EcfAlias is the key GetPaymentType looks it up by, so changing it here
        /// without changing the lookup would create a duplicate on each activation.
        /// </summary>
        private PaymentType CreatePaymentType()
        {
            var newPaymentType = new RalsaZo.Models.Financial.PaymentType
            {
                IsPdv = true,
                Name = "MERCADO PAGO POINT",
                Order = 999,
                IsPreDefined = true,
                EcfAlias = "FENNOVIO-MPPOINT",
                Code = "99",
                IsOnline = true,
                PartnerID = PartnersEnum.MercadoPagoPoint,
                PaymentConditions = new List<PaymentCondition>
                {
                    new PaymentCondition
                    {
                        // Debit is received after 1 day, and the credit, Alelo and Sodexo
                        // conditions after 30. Installment counts are 1, 1, 2, 3, 1 and 1
                        // respectively.
                        Name = "Débito",
                        IsActiveSale = true,
                        IsCashCondition = false,
                        IsPreDefined = true,
                        IsActivePurchase = false,
                        InstallmentsQuantity = 1,
                        IntervalFirstDay = 1,
                        ReceiveDays = 1
                    },
                    new PaymentCondition
                    {
                        Name = "Crédito 1x",
                        IsActiveSale = true,
                        IsCashCondition = false,
                        IsPreDefined = true,
                        IsActivePurchase = false,
                        InstallmentsQuantity = 1,
                        IntervalFirstDay = 30,
                        ReceiveDays = 30
                    },
                    new PaymentCondition
                    {
                        Name = "Crédito 2x SEM JUROS",
                        IsActiveSale = true,
                        IsCashCondition = false,
                        IsPreDefined = true,
                        IsActivePurchase = false,
                        InstallmentsQuantity = 2,
                        IntervalFirstDay = 30,
                        ReceiveDays = 30
                    },
                    new PaymentCondition
                    {
                        Name = "Crédito 3x SEM JUROS",
                        IsActiveSale = true,
                        IsCashCondition = false,
                        IsPreDefined = true,
                        IsActivePurchase = false,
                        InstallmentsQuantity = 3,
                        IntervalFirstDay = 30,
                        ReceiveDays = 30
                    },
                    new PaymentCondition
                    {
                        Name = "Alelo",
                        IsActiveSale = true,
                        IsCashCondition = false,
                        IsPreDefined = true,
                        IsActivePurchase = false,
                        InstallmentsQuantity = 1,
                        IntervalFirstDay = 30,
                        ReceiveDays = 30
                    },
                    new PaymentCondition
                    {
                        Name = "Sodexo",
                        IsActiveSale = true,
                        IsCashCondition = false,
                        IsPreDefined = true,
                        IsActivePurchase = false,
                        InstallmentsQuantity = 1,
                        IntervalFirstDay = 30,
                        ReceiveDays = 30
                    }
                }
            };
            return newPaymentType;
        }

        private PaymentType GetPaymentType()
        {
            // Loads every payment type and returns the first whose EcfAlias matches, or null when
            // none does.
            return new RalsaZo.Business.Financial.PaymentTypeBusiness(installAttributes, logger).ListAll()
                .Where(currentPaymentType => "FENNOVIO-MPPOINT".Equals(currentPaymentType.EcfAlias))
                .FirstOrDefault();
        }

        private PaymentType ActivatePaymentType()
        {
            var paymentType = GetPaymentType();
            // Creates the payment type only on activation, so the first successful activation
            // inserts it and later ones just flip Active back on.
            paymentType ??= CreatePaymentType();
            paymentType.Active = true;
            return new RalsaZo.Business.Financial.PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }

        private PaymentType DeactivatePaymentType()
        {
            var paymentType = GetPaymentType();
            // Deactivating never creates a payment type; with none stored it does nothing and
            // returns null.
            if (paymentType == null) return null;
            paymentType.Active = false;
            return new RalsaZo.Business.Financial.PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }

        /// <summary>
        /// Sends a payment intention to a terminal. The local intention Id and COO go along with
        /// it, plus the install's ClientId as a string. On success it logs a transaction that pairs
        /// the local Id with the Id the API returned.
        /// </summary>
        public ServiceResult<PaymentIntention> RequestPaymentIntention(PaymentIntention paymentIntention)
        {
            //AUTHENTICATE
            var authResult = Authenticate();
            if (!authResult.Success)
            {
                return ServiceResult<PaymentIntention>.BuildFail(authResult);
            }

            var requestResult = mercadoPagoPointApiClient.RequestPaymentIntention(
                paymentIntention.Id,
                paymentIntention.DeviceId,
                paymentIntention.Amount,
                paymentIntention.Description,
                paymentIntention.PointPaymentType,
                paymentIntention.Installments,
                paymentIntention.InstallmentCostPayer,
                paymentIntention.VoucherType,
                paymentIntention.PrintOnTerminal,
                installAttributes.ClientId.ToString(),
                apiConfig, paymentIntention.COO
            );

            if (!requestResult.Success)
            {
                return ServiceResult<PaymentIntention>.BuildFail(requestResult);
            }

            SavePartnerTransaction(
                paymentIntention.Id,
                requestResult.Result.Id,
                requestResult.Json,
                "Payment Intention Request",
                PartnerTransactionType.MercadoPagoPoint_Create_Payment_Intention
            );
            return requestResult;
        }
        /// <summary>
        /// Cancels an intention on a terminal. When the API answers with the client's not-found
        /// message, it treats the intention as already processed and refunds it instead. Any other
        /// failure is returned unchanged.
        /// </summary>
        public ServiceResult<string> CancelPaymentIntention(string deviceId, string paymentintentId)
        {
            //AUTHENTICATE
            var authResult = Authenticate();
            if (!authResult.Success)
            {
                return ServiceResult<string>.BuildFail(authResult);
            }
            var cancelResult = mercadoPagoPointApiClient.CancelPaymentIntention(deviceId, paymentintentId, apiConfig);

            if (!cancelResult.Success)
            {
                if (cancelResult.ErrorMessage != RalsaZo.Business.Partners.MercadoPagoPoint.MercadoPagoPointApiClient.NOTFOUND_MESSAGE)
                {
                    return ServiceResult<string>.BuildFail(cancelResult);
                }

                // This overload looks up the intention again to find its payment and amount, so it
                // fails when the payment is not confirmed yet or is already canceled.
                var refundResult = this.RequestPaymentRefund(paymentintentId);
                if (!refundResult.Success)
                {
                    return ServiceResult<string>.BuildFail(refundResult);
                }
                // After a successful refund the cancel result becomes a plain success holding
                // "Ok", and that text is what the transaction below stores as its external
                // reference.
                cancelResult = ServiceResult<string>.BuildSuccess("Ok");
            }

            SavePartnerTransaction(
                paymentintentId,
                cancelResult.Result,
                cancelResult.Json,
                "Payment Intention Cancellation",
                PartnerTransactionType.MercadoPagoPoint_Cancel_Payment_Intention
            );
            return cancelResult;
        }

        /// <summary>
        /// Fetches the full intention, including its payment id once paid, and logs the response
        /// with the returned status in the message.
        /// </summary>
        public ServiceResult<PaymentIntentionQueryResponse> GetPaymentIntention(string paymentIntentId)
        {
            //AUTHENTICATE
            var authResult = Authenticate();
            if (!authResult.Success)
            {
                return ServiceResult<PaymentIntentionQueryResponse>.BuildFail(authResult);
            }

            var getPaymentIntentionResult = mercadoPagoPointApiClient.GetPaymentIntention(paymentIntentId, apiConfig);

            if (!getPaymentIntentionResult.Success)
            {
                return ServiceResult<PaymentIntentionQueryResponse>.BuildFail(getPaymentIntentionResult);
            }

            SavePartnerTransaction(
                paymentIntentId,
                getPaymentIntentionResult.Result.Id,
                getPaymentIntentionResult.Json,
                $"Get Payment Intention: {getPaymentIntentionResult.Result.Status}",
                PartnerTransactionType.MercadoPagoPoint_Get_Payment_Intention_Status
            );
            return getPaymentIntentionResult;
        }

        /// <summary>
        /// Polls an intention's status. When it is FINISHED, it also loads the intention and the
        /// payment behind it and attaches the payment as PaymentResponse. Because
        /// GetPaymentIntention and GetPayment log their own transactions, one FINISHED poll can
        /// write three transaction records.
        /// </summary>
        public ServiceResult<PaymentStatus> GetPaymentIntentionStatus(string paymentIntentId)
        {
            //AUTHENTICATE
            var authResult = Authenticate();
            if (!authResult.Success)
            {
                return ServiceResult<PaymentStatus>.BuildFail(authResult);
            }

            var getPaymentIntentionStatusResult = mercadoPagoPointApiClient.GetPaymentIntentionStatus(paymentIntentId, apiConfig);

            if (!getPaymentIntentionStatusResult.Success)
            {
                return ServiceResult<PaymentStatus>.BuildFail(getPaymentIntentionStatusResult);
            }

            if (getPaymentIntentionStatusResult.Result.StatusEnum == PaymentIntentionStatus.FINISHED)
            {
                var paymentIntentionResult = GetPaymentIntention(paymentIntentId);
                // Failures while enriching are ignored: the status result is still returned, only
                // without PaymentResponse.
                if (paymentIntentionResult.Success)
                    if (paymentIntentionResult.Result.PaymentId != null)  {

                var paymentResult = GetPayment(paymentIntentionResult.Result.PaymentId.Value);
                        if (paymentResult.Success)
                            getPaymentIntentionStatusResult.Result.PaymentResponse = paymentResult.Result;
                }
            }

            if (getPaymentIntentionStatusResult.Result != null)
            {
                // Only FINISHED and PENDING polls are logged; a CANCELED or ERROR status is
                // returned without a transaction record.
                if(getPaymentIntentionStatusResult.Result.StatusEnum == PaymentIntentionStatus.FINISHED || getPaymentIntentionStatusResult.Result.StatusEnum == PaymentIntentionStatus.PENDING)
                {
                    SavePartnerTransaction(
                        paymentIntentId,
                        getPaymentIntentionStatusResult.Result.Id,
                        getPaymentIntentionStatusResult.Json,
                        "Get Payment Intention Status: " + getPaymentIntentionStatusResult.Result.Status,
                        PartnerTransactionType.MercadoPagoPoint_Get_Payment_Intention_Status
                    );
                }
            }

            return getPaymentIntentionStatusResult;
        }

        /// <summary>
        /// Loads a payment by its numeric id and logs it with the status and status detail in the
        /// message, keyed by the requested id.
        /// </summary>
        public ServiceResult<Payment> GetPayment(long paymentId)
        {
            //AUTHENTICATE
            var authResult = Authenticate();
            if (!authResult.Success)
            {
                return ServiceResult<Payment>.BuildFail(authResult);
            }

            var getPaymentIntentionStatusResult = mercadoPagoPointApiClient.GetPayment(paymentId, apiConfig);

            if (!getPaymentIntentionStatusResult.Success)
            {
                return ServiceResult<Payment>.BuildFail(getPaymentIntentionStatusResult);
            }

            SavePartnerTransaction(
                paymentId.ToString(),
                getPaymentIntentionStatusResult.Result.PaymentId.ToString(),
                getPaymentIntentionStatusResult.Json,
                $"Get Payment : {getPaymentIntentionStatusResult.Result.Status}, {getPaymentIntentionStatusResult.Result.StatusDetail}",
                PartnerTransactionType.MercadoPagoPoint_Get_Payment
            );

            return getPaymentIntentionStatusResult;
        }

        /// <summary>
        /// Refunds through the intention id. It looks up the intention to find its payment id and
        /// amount and refuses unconfirmed or canceled intentions. For example, with value null and
        /// an intention Amount of 50.00, the refund is requested for 50.00.
        /// </summary>
        public ServiceResult<PaymentRefund> RequestPaymentRefund(string paymentIntentId, decimal? value = null, string refundKey = null)
        {
            //AUTHENTICATE
            var authResult = Authenticate();
            if (!authResult.Success)
            {
                return ServiceResult<PaymentRefund>.BuildFail(authResult);
            }

            //GET PAYMENTINTENTIONID
            var paymentIntentionResult = GetPaymentIntention(paymentIntentId);
            if (!paymentIntentionResult.Success)
            {
                return ServiceResult<PaymentRefund>.BuildFail(paymentIntentionResult);
            }


            // A null PaymentId means the terminal has not produced a payment yet, so there is
            // nothing to refund.
            if (paymentIntentionResult.Result.PaymentId == null)
            {
                return ServiceResult<PaymentRefund>.BuildFail("Pagamento ainda não foi confirmado.");
            }
            if (paymentIntentionResult.Result.Status == PaymentIntentionStatus.CANCELED)
            {
                return ServiceResult<PaymentRefund>.BuildFail("Pagamento já foi cancelado.");
            }

            //REQUEST REFUND
            var requestPaymentRefundResult = mercadoPagoPointApiClient.RequestPaymentRefund(
                paymentIntentionResult.Result.PaymentId.Value,
                value ?? paymentIntentionResult.Result.Amount,
                refundKey,
                apiConfig
            );

            if (!requestPaymentRefundResult.Success)
            {
                return requestPaymentRefundResult;
            }

            // The transaction is keyed by the payment id, not by the intention id passed in.
            SavePartnerTransaction(
                paymentIntentionResult.Result.PaymentId.Value.ToString(),
                requestPaymentRefundResult.Result.Id.ToString(),
                requestPaymentRefundResult.Json,
                "Payment Refund Request",
                PartnerTransactionType.MercadoPagoPoint_Request_Payment_Refund
            );

            return requestPaymentRefundResult;
        }
        /// <summary>
        /// Refunds a known payment id directly, with an explicit amount and no check of the
        /// intention's state.
        /// </summary>
        public ServiceResult<PaymentRefund> RequestPaymentRefund(long paymentId, decimal value, string refundKey = null)
        {
            //AUTHENTICATE
            var authResult = Authenticate();
            if (!authResult.Success)
            {
                return ServiceResult<PaymentRefund>.BuildFail(authResult);
            }
            //REQUEST REFUND
            var requestPaymentRefundResult = mercadoPagoPointApiClient.RequestPaymentRefund(
                paymentId,
                value,
                refundKey,
                apiConfig
            );

            if (!requestPaymentRefundResult.Success)
            {
                return requestPaymentRefundResult;
            }

            SavePartnerTransaction(
                paymentId.ToString(),
                requestPaymentRefundResult.Result.Id.ToString(),
                requestPaymentRefundResult.Json,
                "Payment Refund Request",
                PartnerTransactionType.MercadoPagoPoint_Request_Payment_Refund
            );

            return requestPaymentRefundResult;
        }

        /// <summary>
        /// Reads one refund of a payment. The refund's own Id is used both as the transaction id
        /// and as the external reference.
        /// </summary>
        public ServiceResult<PaymentRefund> GetPaymentRefund(long refundId, long paymentId)
        {
            //AUTHENTICATE
            var authResult = Authenticate();
            if (!authResult.Success)
            {
                return ServiceResult<PaymentRefund>.BuildFail(authResult);
            }

            var getPaymentRefundResult = mercadoPagoPointApiClient.GetPaymentRefund(
                refundId,
                paymentId,
                apiConfig
            );

            if (!getPaymentRefundResult.Success)
            {
                return getPaymentRefundResult;
            }

            SavePartnerTransaction(
                getPaymentRefundResult.Result.Id.ToString(),
                getPaymentRefundResult.Result.Id.ToString(),
                getPaymentRefundResult.Json,
                "Get payment Refund",
                PartnerTransactionType.MercadoPagoPoint_Get_Payment_Refund
            );

            return getPaymentRefundResult;
        }

        /// <summary>
        /// Returns the terminal list cached on the account. It calls the API only when forceRefresh
        /// is set or the cache is null or empty, then stores the result on the account and persists
        /// it. storeId, posId, pageSize and page only take effect on such a fetch; a cached answer
        /// ignores them.
        /// </summary>
        public ServiceResult<List<Device>> GetDeviceList(bool forceRefresh, string storeId, string posId, int? pageSize, int? page)
        {
            var account = GetAccount();

            if (forceRefresh || account.DeviceList == null || !account.DeviceList.Any())
            {
                //AUTHENTICATE
                var authResult = Authenticate();
                if (!authResult.Success)
                {
                    return ServiceResult<List<Device>>.BuildFail(authResult);
                }

                var getDeviceListResult = mercadoPagoPointApiClient.GetDeviceList(storeId, posId, pageSize, page, apiConfig);

                if (!getDeviceListResult.Success)
                {
                    return ServiceResult<List<Device>>.BuildFail(getDeviceListResult);
                }

                SavePartnerTransaction(
                    $"{DateTime.Now.ToString("yyyyMMdd-hhmmss")}-getDeviceList{storeId}",
                    storeId ?? "",
                    getDeviceListResult.Json,
                    "Get Device List",
                    PartnerTransactionType.MercadoPagoPoint_Get_Device_List
                );

                account.DeviceList = getDeviceListResult.Result;
                SaveAccount(account);
            }

            return ServiceResult<List<Device>>.BuildSuccess(account.DeviceList);
        }

        /// <summary>
        /// Replaces the cached list on the in-memory account only. Nothing is persisted unless a
        /// later SaveAccount call runs on this instance.
        /// </summary>
        public ServiceResult<List<Device>> SetDeviceList(List<Device> deviceList)
        {
            var account = GetAccount();
            account.DeviceList = deviceList;
            return ServiceResult<List<Device>>.BuildSuccess(account.DeviceList);
        }

        /// <summary>
        /// Switches one terminal's operating mode through the API and logs the response, using the
        /// device id as both transaction id and reference.
        /// </summary>
        public ServiceResult<Device> ChangeDeviceOperationgMode(string deviceId, DeviceOperatingMode newMode)
        {
            //AUTHENTICATE
            var authResult = Authenticate();
            if (!authResult.Success)
            {
                return ServiceResult<Device>.BuildFail(authResult);
            }

            var changeDeviceOperationgModeResult = mercadoPagoPointApiClient.ChangeDeviceOperationgMode(deviceId, newMode, apiConfig);

            if (!changeDeviceOperationgModeResult.Success)
            {
                return ServiceResult<Device>.BuildFail(changeDeviceOperationgModeResult);
            }

            SavePartnerTransaction(
                deviceId,
                deviceId,
                changeDeviceOperationgModeResult.Json,
                $"Change Device Operationg Mode: {changeDeviceOperationgModeResult.Result.DeviceOperatingMode}",
                PartnerTransactionType.MercadoPagoPoint_Change_Device_Mode
            );

            return changeDeviceOperationgModeResult;
        }

        /// <summary>
        /// Assigns terminals to points of sale in two passes over a freshly fetched list. First
        /// every terminal not in STANDALONE is switched to it. Then each terminal named in a POS
        /// config is switched to PDV. Failed switches are only logged, and the POS configs are
        /// saved in every case, even when the first fetch fails.
        /// </summary>
        public void SetPosDeviceList(List<MercadoPagoPointPosConfig> items)
        {
            //se a maquina estiver funcionando em PDV é necessario altera-la para STAND ALONE
            //Caso contrario na hora de realizar a venda o device nao aparece
            var resultMppDevices = GetDeviceList(true, null, null, null, null);
            if (resultMppDevices.Success)
            {
                resultMppDevices.Result.ForEach(mpdev =>
                {
                    if (mpdev.DeviceOperatingMode != DeviceOperatingMode.STANDALONE)
                    {
                        var changeResult = ChangeDeviceOperationgMode(mpdev.deviceId, DeviceOperatingMode.STANDALONE);
                        if (!changeResult.Success)
                        {
                            logger.WriteError(changeResult.Exception, $"SetPosDeviceList - ChangeDeviceOperationgMode failed", $"DeviceId {mpdev.deviceId} to STANDALONE MODE -> {changeResult.ErrorMessage}", MethodBase.GetCurrentMethod());
                        }
                        else
                        {
                            // Updating the local copy lets the second pass see STANDALONE. Every
                            // terminal that is also named in a POS config is therefore switched to
                            // PDV there.
                            mpdev.DeviceOperatingMode = DeviceOperatingMode.STANDALONE;
                        }
                    }
                });

                items.ForEach(m =>
                {
                    m.Devices.ForEach(d =>
                    {
                        var mppDevice = resultMppDevices.Result.Find(dev => dev.deviceId == d.DeviceId);
                        if (mppDevice != null)
                        {
                            if (mppDevice.DeviceOperatingMode != DeviceOperatingMode.PDV)
                            {
                                var changeResult = ChangeDeviceOperationgMode(mppDevice.deviceId, DeviceOperatingMode.PDV);
                                if (!changeResult.Success)
                                {
                                    logger.WriteError(changeResult.Exception, $"SetPosDeviceList - ChangeDeviceOperationgMode failed", $"DeviceId {mppDevice.deviceId} to PDV MODE -> {changeResult.ErrorMessage}", MethodBase.GetCurrentMethod());

                                }
                            }
                            // Removing the matched terminal means one that appears under several
                            // POS configs is only matched, and switched, for the first.
                            resultMppDevices.Result.Remove(mppDevice);
                        }
                    });
                });
            }

            // A forced refresh also re-saves the account's cached device list with the modes the
            // API reports after the changes above.
            resultMppDevices = GetDeviceList(true, null, null, null, null);

            items.ForEach(m =>
            {
                // Each POS config is loaded, its device list replaced with the submitted one, and
                // saved as active.
                var config = partnersBusiness.CompanyPosPartnerConfigGet<List<MercadoPagoPointPosDevice>>(PartnersEnum.MercadoPagoPoint, m.PosID);
                config.Config = m.Devices;
                config.Active = true;

                partnersBusiness.CompanyPosPartnerConfigSave(config);
            });
        }

        /// <summary>
        /// Lists the stored per-POS terminal assignments for every point of sale that has one.
        /// </summary>
        public List<MercadoPagoPointPosConfig> GetDeviceListAllPos()
        {
            var deviceList = partnersBusiness.CompanyPosPartnerConfigList<List<MercadoPagoPointPosDevice>>(PartnersEnum.MercadoPagoPoint);
            return deviceList.Select(c => new MercadoPagoPointPosConfig(c.PosID, c.Config)).ToList();
        }

        /// <summary>
        /// Reads the terminal assignment of a single point of sale.
        /// </summary>
        public MercadoPagoPointPosConfig GetPosDeviceList(int posId)
        {
            var deviceList = partnersBusiness.CompanyPosPartnerConfigGet<List<MercadoPagoPointPosDevice>>(PartnersEnum.MercadoPagoPoint, posId);
            return new MercadoPagoPointPosConfig(posId, deviceList.Config);
        }

        /// <summary>
        /// Turns a webhook notification into a PaymentStatus and caches it in Redis for 10 minutes.
        /// The cache key comes from the partner transaction's external reference. For a FINISHED
        /// state with a payment id, it loads the payment first and downgrades the status to ERROR
        /// if that load fails.
        /// </summary>
        public void HandleWebhookRequest(string id, string state, DateTime createdat, long? paymentId, string paymentState, PartnerTransaction partnerTransaction)
        {
            var status = MapWebHookStateToPaymentIntetionStatus(state);
            Payment paymentResponse = null;
            if (status == PaymentIntentionStatus.FINISHED && paymentId != null)
            {
                var paymentResult = this.GetPayment(paymentId.Value);
                paymentResponse = paymentResult.Result;

                status = !paymentResult.Success ? PaymentIntentionStatus.ERROR : status;
            }

            var paymentStatus = new PaymentStatus(id, createdat, status, paymentResponse);
            var key = this.BuildRedisKey(partnerTransaction.ExternalReference);

            RedisHelper.SetCache(logger, key, paymentStatus, TimeSpan.FromMinutes(10));
        }

        /// <summary>
        /// Case-insensitive mapping, so "finished" gives FINISHED. Any state other than canceled,
        /// error or finished, for example "open", maps to PENDING.
        /// </summary>
        private PaymentIntentionStatus MapWebHookStateToPaymentIntetionStatus(string webhookState)
        {
            var status = webhookState.ToUpper() switch
            {
                "CANCELED" => PaymentIntentionStatus.CANCELED,
                "ERROR" => PaymentIntentionStatus.ERROR,
                "FINISHED" => PaymentIntentionStatus.FINISHED,
                _ => PaymentIntentionStatus.PENDING,
            };
            return status;
        }

        /// <summary>
        /// Combines the configured API URL, application client id and secret, and test flag with
        /// the account's auth code. A null token becomes an empty ApiToken, so apiConfig.ApiToken
        /// starts out non-null.
        /// </summary>
        private ApiConfig BuildApiConfig(string ClientAuthCode, ApiToken apiToken)
        {
            return new ApiConfig(
                Configuration.GetString("MercadoPagoPoint:ApiUrl"),
                Configuration.GetString("MercadoPagoPoint:ApplicationClientID"),
                Configuration.GetString("MercadoPagoPoint:ApplicationClientSecret"),
                ClientAuthCode,
                Configuration.GetBool("MercadoPagoPoint:TestToken"),
                apiToken ?? new RalsaZo.Models.Partners.MercadoPagoPoint.ApiToken()
            );
        }

        /// <summary>
        /// Writes one audit record of a partner API call. The descriptive message goes into the
        /// TransactionCpfCnpj field, and the raw JSON response into JsonResponse.
        /// </summary>
        private void SavePartnerTransaction(string transactionId, string externalReferenceId, string json, string message, PartnerTransactionType? transactionType)
        {
            var partnerTransaction = new PartnerTransaction();
            partnerTransaction.TransactionID = transactionId;
            partnerTransaction.ExternalReference = externalReferenceId;
            partnerTransaction.PartnerID = PartnersEnum.MercadoPagoPoint;
            partnerTransaction.JsonResponse = json;
            partnerTransaction.TransactionCpfCnpj = message;
            partnerTransaction.TransactionType = transactionType;
            var partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
            partnerTransactionBusiness.Save(partnerTransaction);
        }

        /// <summary>
        /// Copies a new auth response into apiConfig and clientAccount. Both end up pointing at the
        /// same ApiToken instance, and expires_in is passed to the token unchanged. The scope and
        /// user id are stored on the account; nothing is persisted here.
        /// </summary>
        private void UpdateAccount(AuthResponse newAuthResponse)
        {
            this.apiConfig.ApiToken = new RalsaZo.Models.Partners.MercadoPagoPoint.ApiToken(
                newAuthResponse.access_token,
                newAuthResponse.refresh_token,
                newAuthResponse.expires_in
            );

            this.clientAccount.ApiToken = this.apiConfig.ApiToken;
            this.clientAccount.AuthScope = newAuthResponse.scope;
            this.clientAccount.MercadoPagoUserID = newAuthResponse.user_id.ToString();
        }

        /// <summary>
        /// Stores the serialized clientAccount field as the partner config, whatever account object
        /// is passed in.
        /// </summary>
        private void SaveAccount(MercadoPagoPointAccount mercadoPagoPointAccount)
        {
            var partnersBusiness = new PartnersBusiness(installAttributes, logger);

            partnersBusiness
                .CompanyPartnerConfigSave(
                    PartnersEnum.MercadoPagoPoint,
                    JsonHelper.Serialize(this.clientAccount)
                );
        }

        /// <summary>
        /// For example, ClientId 42 and external reference "abc" give
        /// "mercadopagopoint-payment-response-42-abc". The ClientId part keeps entries from
        /// different installs apart in the cache.
        /// </summary>
        private string BuildRedisKey(string externalReference)
        {
            var key = $"mercadopagopoint-payment-response-{installAttributes.ClientId}-{externalReference}";
            return key;
        }
    }
}
