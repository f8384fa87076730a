/*
 * Runs a company's Sicredi PIX integration. It keeps a per-company UserConfig as partner config
 * JSON, cached in Redis for 60 minutes, and it finds or creates a Sicredi PIX payment type by its
 * EcfAlias. It creates dynamic QR-code charges and tracks them as PartnerTransaction records.
 * GetConfig is the starting point for the PIX methods: it checks the cache first, falls back to
 * the stored config, and fills in pixConfig and its payment type. A charge is created by
 * PixQrCodeDynamic, then persisted and cached for 10 minutes by
 * PixQrCodeDynamicCreatePartnerTransactionFromResponse; the status-query and cancel methods update
 * and re-cache it. The account methods read the same Sicredi ConfigJson as a RegisterAccount
 * instead.
 */
using RalsaZo.Business.Financial;
using RalsaZo.Business.Partners.Sicredi;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Sicredi;
using RalsaZo.Models.Partners.Sicredi.Pix;
using RalsaZo.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Business.Partners
{
    public class SicrediBusiness
    {
        public readonly PartnersBusiness partnersBusiness;
        public InstallAttributes installAttributes { get; set; }
        public ILogger logger { get; set; }
        private readonly SicrediApiClient apiClient;
        /// <summary>
        /// Every config read, save and payment type written by this class uses this partner value.
        /// </summary>
        private const PartnersEnum partnerEnum = PartnersEnum.Sicredi;
        /// <summary>
        /// SavePaymentType matches this alias with string.Equals, which is exact and
        /// case-sensitive: a payment type whose alias differs only in letter case is not found, and
        /// a new one is created.
        /// </summary>
        private const string bankingPaymentTypeAlias = "FENNOVIO-SICREDI-PIX";
        /// <summary>
        /// Filled lazily by GetAccount and then reused for the lifetime of this instance;
        /// SaveAccount writes only the stored config, not this field.
        /// </summary>
        private RegisterAccount inviteRequest;

        public SicrediBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            apiClient = new SicrediApiClient(this.logger);
        }

        /// <summary>
        /// Never returns null when it returns normally: a cache hit, a disabled partner and a
        /// missing ConfigJson each yield an object. A present config is completed and cached.
        /// </summary>
        public UserConfig GetConfig()
        {
            // The key is per ClientId, so ClientId 42 gives "sicredi-install-config-42";
            // CacheConfig builds the same string, and the two must stay identical.
            string cacheKey = $"sicredi-install-config-{installAttributes.ClientId}";
            var cacheData = RedisHelper.GetCache<UserConfig>(logger, cacheKey);
            // A cache hit is returned without checking whether the partner is still enabled.
            if (cacheData != null)
                return cacheData;

            if (!partnersBusiness.CompanyPartnerEnabled(partnerEnum))
                return new UserConfig();

            var response = partnersBusiness.CompanyPartnerConfigGet(partnerEnum);

            // These default objects are returned without being cached, so the next call queries
            // the stored config again.
            if (response.ConfigJson == null)
                return new UserConfig();

            var config = JsonHelper.Deserialize<UserConfig>(response.ConfigJson);

            if (config.pixConfig == null)
                config.pixConfig = new PixConfig();

            // A payment type found or created here goes into the cached copy only; the stored
            // ConfigJson is not rewritten by this method.
            if (config.pixConfig.active == true && config.pixConfig.paymentType == null)
                config.pixConfig.paymentType = SavePaymentType();

            CacheConfig(config);

            return config;
        }

        #region AUTH

        /// <summary>
        /// Requests a new token from SicrediApiClient on every call using the pixConfig client id
        /// and secret; this class keeps no token between calls. pixConfig must be non-null.
        /// </summary>
        private string GetAccessToken(UserConfig userData = null)
        {
            userData = userData ?? GetConfig();
            return apiClient.GetToken(userData.pixConfig.clientId, userData.pixConfig.clientSecret).access_token;
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Always re-resolves the payment type, overwriting whatever the config held. It then
        /// persists, logs and refreshes the cache, so the cached config matches what was just
        /// stored.
        /// </summary>
        private void SaveConfig(UserConfig userData, string logMessage)
        {
            userData.pixConfig.paymentType = SavePaymentType();

            partnersBusiness.CompanyPartnerConfigSave(partnerEnum, JsonHelper.Serialize(userData), null, true);
            // The serialize-and-deserialize round trip makes a separate copy, so nulling
            // clientSecret for the log leaves the saved and cached userData untouched.
            UserConfig logData = JsonHelper.Deserialize<UserConfig>(JsonHelper.Serialize(userData));
            if (logData?.pixConfig != null)
                logData.pixConfig.clientSecret = null;
            logger.WriteMessage($"Sicredi: SaveConfig - {logMessage}", JsonHelper.Serialize(logData), MethodBase.GetCurrentMethod());

            CacheConfig(userData);
        }

        private void CacheConfig(UserConfig userData)
        {
            string cacheKey = $"sicredi-install-config-{installAttributes.ClientId}";
            RedisHelper.SetCache(logger, cacheKey, userData, TimeSpan.FromMinutes(60));
        }

        /// <summary>
        /// Finds a condition named "QR Code" or "(QR Code)" and makes it a sale-only,
        /// single-installment condition with no receive delay. If neither exists, it adds one with
        /// those settings; unlike SavePaymentType, it sets IsActivePurchase to false.
        /// </summary>
        private void SetPaymentCondition(PaymentType paymentType)
        {
            PaymentCondition condition = paymentType.PaymentConditions.FirstOrDefault((PaymentCondition c) => c.Name == "QR Code" || c.Name == "(QR Code)");

            if (condition != null)
            {
                condition.IsActiveSale = true;
                condition.IsCashCondition = false;
                condition.IsPreDefined = true;
                condition.IsActivePurchase = false;
                condition.InstallmentsQuantity = 1;
                condition.IntervalFirstDay = 0;
                condition.ReceiveDays = 0;
            }
            else
            {
                paymentType.PaymentConditions.Add(new PaymentCondition()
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
        }

        #endregion

        #region Pix OnlineBanking

        /// <summary>
        /// Deactivation always saves; activation saves when the config was inactive or a payment type had to be created.
        /// The token call checks the stored credentials and throws before anything changes if they
        /// are rejected.
        /// </summary>
        public void PixActivate(bool active)
        {
            // Busca as as configurações do cliente
            UserConfig userData = GetConfig();

            // Se for nulo eu dropo o processo pois o cliente nunca subiu um certificado
            if (userData == null)
                throw new Exception("Conta referenciada inexistente");

            // Chama a API de auth
            GetAccessToken(userData);

            // Valida se o Record do config que guarda o PaymentType type existe e se o enable está condizente com o Active
            bool isToSave = false;

            if (userData.pixConfig == null)
                userData.pixConfig = new PixConfig();

            // When active is true and the config was stored inactive, the active flag is set to
            // true and saved below.
            if (!active)
            {
                // SaveConfig still calls SavePaymentType, so deactivating can also create the
                // Sicredi PIX payment type when none exists.
                userData.pixConfig.active = false;
                SaveConfig(userData, "PixDeactivate");
                return;
            }

            if (userData.pixConfig.active != true)
            {
                userData.pixConfig.active = true;
                isToSave = true;
            }

            if (userData.pixConfig.paymentType == null)
            {
                // Even when a payment type is created here, SaveConfig resolves it again by alias
                // before saving.
                userData.pixConfig.paymentType = SavePaymentType();
                isToSave = true;
            }

            // When the config is already active and has a payment type, nothing is stored and the
            // cache is not refreshed.
            if (isToSave)
            {
                SaveConfig(userData, "PixActivate");
            }
        }

        /// <summary>
        /// Returns an existing payment type with the alias unchanged. Only when none exists does it
        /// build and save a new PDV, online, predefined type with a single QR Code condition,
        /// returning whatever Save returns.
        /// </summary>
        public PaymentType SavePaymentType()
        {
            PaymentTypeBusiness paymentTypeBusiness = new PaymentTypeBusiness(installAttributes, logger);

            PaymentType paymentType = paymentTypeBusiness.ListAll()
                .Where(currentPaymentType => bankingPaymentTypeAlias.Equals(currentPaymentType.EcfAlias))
                .FirstOrDefault();

            if (paymentType != null)
            {
                return paymentType;
            }

            paymentType = new PaymentType();
            paymentType.IsPdv = true;
            paymentType.Name = "Sicredi PIX";
            paymentType.Order = 999;
            paymentType.IsPreDefined = true;
            paymentType.EcfAlias = bankingPaymentTypeAlias;
            paymentType.Code = "99";
            paymentType.IsOnline = true;
            paymentType.Active = true;
            paymentType.PartnerID = PartnersEnum.Sicredi;
            if (paymentType.PaymentConditions == null)
            {
                paymentType.PaymentConditions = new List<PaymentCondition>();
            }
            PaymentCondition condition = paymentType.PaymentConditions.FirstOrDefault((PaymentCondition c) => c.Name == "QR Code" || c.Name == "(QR Code)");

            if (condition == null)
            {
                condition = new PaymentCondition();
                condition.Name = "QR Code";
                condition.IsActiveSale = true;
                condition.IsCashCondition = false;
                condition.IsPreDefined = true;
                condition.IsActivePurchase = true;
                condition.PercentInterest = 0;
                condition.IntervalDays = 0;
                condition.InstallmentsQuantity = 1;
                condition.ReceiveDays = 0;
                paymentType.PaymentConditions.Add(condition);
            }

            condition.IsActiveSale = true;
            condition.IsCashCondition = false;
            condition.IsPreDefined = true;
            condition.IsActivePurchase = true;
            condition.PercentInterest = 0;
            condition.IntervalDays = 0;
            condition.InstallmentsQuantity = 1;

            return paymentTypeBusiness.Save(paymentType);
        }

        #endregion

        #region Account

        /// <summary>
        /// Returns null when no Sicredi config exists or its ConfigJson is null. Because a null
        /// result is not remembered, the next call queries again.
        /// </summary>
        public RegisterAccount GetAccount()
        {
            if (inviteRequest == null)
            {
                CompanyPartnerConfig config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Sicredi);

                if (config?.ConfigJson != null)
                {
                    inviteRequest = JsonHelper.Deserialize<RegisterAccount>(config.ConfigJson);
                }
            }
            return inviteRequest;
        }

        /// <summary>
        /// Serializes with JsonConvert directly rather than JsonHelper, and returns the same object
        /// it was given.
        /// </summary>
        public RegisterAccount SaveAccount(RegisterAccount inviteRequest)
        {
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Sicredi, JsonConvert.SerializeObject(inviteRequest), null, true);
            return inviteRequest;
        }

        /// <summary>
        /// Stores the partner config as inactive and keeps its stored JSON. Returns null when no
        /// config exists.
        /// </summary>
        public CompanyPartnerConfig DisableEnable()
        {
            var response = new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigGet(PartnersEnum.Sicredi);
            if (response == null)
            {
                return null;
            }
            // Active is set before the save, so the value passed as the save's last argument is
            // always false.
            response.Active = false;

            var configJson = response.ConfigJson;

            new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigSave(PartnersEnum.Sicredi, configJson, null, response.Active);

            return response;
        }

        #endregion

        #region Pix Dinâmico

        // Gera o PIX SICREDI
        public SicrediPixQrCodeDynamicCreatePaymentResponse PixQrCodeDynamic(PixDebitor debitor, PixValue valor, string solicitacaoPagador)
        {
            // Busca as as configurações do cliente
            UserConfig userData = GetConfig();

            // Se for nulo eu dropo o processo pois o cliente nunca subiu um certificado
            if (userData == null)
                throw new Exception("Pix Sicredi inexistente");

            PixCalendar pixCalendar = new PixCalendar();
            pixCalendar.expiracao = 86400; //Segundos => (24 HORAS * 60 MINUTOS * 60 SEGUNDOS * 1 DIA) = Dia de hoje até o outro dia no mesmo horário

            PixInfoAdditional infoAdicional = new PixInfoAdditional();
            infoAdicional.nome = "Detalhes do Pagamento";
            infoAdicional.valor = "PDV: Pagamento de Conta";
            List<PixInfoAdditional> infoAdicionals = new List<PixInfoAdditional> { infoAdicional };

            //retira caracteres invalidos do CPF
            debitor.cpf = debitor.cpf.Replace(".", "").Replace("-", "");

            // The charge is payable to the PIX key stored in pixConfig.key, and the caller's
            // debitor object is sent as given.
            SicrediPixQrCodeDynamicCreatePaymentRequest sicrediRequest = new SicrediPixQrCodeDynamicCreatePaymentRequest();
            sicrediRequest.calendario = pixCalendar;
            sicrediRequest.devedor = debitor;
            sicrediRequest.valor = valor;
            sicrediRequest.chave = userData.pixConfig.key;
            sicrediRequest.solicitacaoPagador = solicitacaoPagador;
            sicrediRequest.infoAdicionais = infoAdicionals;

            // A fresh token is requested for each charge, after the request body is built.
            string accessToken = GetAccessToken(userData);

            var billingResponse = apiClient.PixBillingCreation(accessToken, sicrediRequest);

            // An empty status is the failure signal; the exception message comes from
            // SicrediApiClient.GetErrorMessage.
            if (string.IsNullOrEmpty(billingResponse.status))
                throw new Exception(apiClient.GetErrorMessage(billingResponse));

            // The copy-and-paste payload is rendered as a 250×250 QR image in Base64; without a
            // payload the field is set to an empty string.
            billingResponse.QrCodeBase64 = !string.IsNullOrEmpty(billingResponse.pixCopiaECola) ? BarcodeHelper.GetBase64QRcode(billingResponse.pixCopiaECola, 250, 250) : string.Empty;

            return billingResponse;
        }

        // Cria o partnerTranasa
        public PartnerTransaction PixQrCodeDynamicCreatePartnerTransactionFromResponse(SicrediPixQrCodeDynamicCreatePaymentResponse pixResponse, string transactionID, PartnerTransactionOriginEnum originID)
        {
            // int.TryParse leaves 0 on failure, so "123" gives 123 while "abc" or an empty id
            // gives 0.
            int saleOrderID = 0;
            if (!string.IsNullOrEmpty(transactionID))
                int.TryParse(transactionID, out saleOrderID);

            PartnerTransaction partnerTransaction = new PartnerTransaction();
            partnerTransaction.PartnerID = PartnersEnum.Sicredi;
            partnerTransaction.TransactionID = transactionID;
            partnerTransaction.ExternalReference = pixResponse.txid;
            // Only one of the two ids is set. For example, "123" with origin Venda gives
            // PosInstallmentID 123 and SaleOrderPaymentID 0; any other origin gives the reverse.
            partnerTransaction.PosInstallmentID = originID == PartnerTransactionOriginEnum.Venda ? saleOrderID : 0;
            partnerTransaction.SaleOrderPaymentID = originID != PartnerTransactionOriginEnum.Venda ? saleOrderID : 0;
            partnerTransaction.QRCode = pixResponse.QrCodeBase64;

            PartnerTransactionDataAccess partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
            // Persisted first, then cached under sicredi-qrcode-dynamic-{TransactionID} for 10
            // minutes; PixQrCodeDynamicGetStatus reads that key, and the status and cancel methods
            // overwrite it.
            partnerTransactionDataAccess.Save(partnerTransaction);

            // Cache Key
            var cacheKey = $"sicredi-qrcode-dynamic-{partnerTransaction.TransactionID}";

            // Salvando o cache no redis
            RedisHelper.SetCache(logger, cacheKey, partnerTransaction, TimeSpan.FromMinutes(10));

            return partnerTransaction;
        }

        // Chama o Status da transação do PIX SICREDI
        public SicrediPixQueryBillingStatusResponse PixQueryBillingStatus(string transactionID)
        {
            // Busca as as configurações do cliente
            UserConfig userData = GetConfig();

            // Se for nulo eu dropo o processo pois o cliente nunca subiu um certificado
            if (userData == null)
                throw new Exception("Conta referenciada inexistente");

            string accessToken = GetAccessToken(userData);

            PartnerTransactionBusiness partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
            // The transaction must already exist; a null result makes the ExternalReference read
            // below throw NullReferenceException.
            PartnerTransaction partnerTransaction = partnerTransactionBusiness.GetPartnerTransactionByTransactionID(PartnersEnum.Sicredi, transactionID);

            var request = new SicrediPixQueryBillingStatusRequest();
            request.txid = partnerTransaction.ExternalReference;
            request.revisao = 0;

            SicrediPixQueryBillingStatusResponse response = apiClient.PixQueryBillingStatus(accessToken, request);

            // Only "CONCLUIDA" changes anything; any other non-empty status is returned with the
            // stored transaction and cache left as they were.
            if (response.status == "CONCLUIDA")
            {
                // Once paid, the transaction is marked as paid; ExternalReference keeps the bank's
                // txid so later queries still address the charge.
                partnerTransaction.IsPayed = true;
                partnerTransaction = partnerTransactionBusiness.Save(partnerTransaction);

                // Cache Key
                var cacheKey = $"sicredi-qrcode-dynamic-{partnerTransaction.TransactionID}";

                // Salvando o cache no redis
                RedisHelper.SetCache(logger, cacheKey, partnerTransaction, TimeSpan.FromMinutes(10));
            }

            // This check runs after the paid update, but a "CONCLUIDA" status is never empty, so a
            // completed charge is always returned.
            if (string.IsNullOrEmpty(response.status))
                throw new Exception(apiClient.GetErrorMessage(response));

            return response;
        }

        /// <summary>
        /// Makes no API or database call. It sees only entries written within the last 10 minutes
        /// by the create, paid-status or cancel paths.
        /// </summary>
        public PartnerTransaction PixQrCodeDynamicGetStatus(string transactionID)
        {
            // Cache Key
            var cacheKey = $"sicredi-qrcode-dynamic-{transactionID}";

            return RedisHelper.GetCache<PartnerTransaction>(logger, cacheKey);
        }

        /// <summary>
        /// Like the status query, it requires an existing transaction and addresses the charge by
        /// the stored bank txid. It returns the transaction, not the API response.
        /// </summary>
        public PartnerTransaction PixQrCodeDynamicCancel(string transactionID, PixValue valor)
        {
            // Busca as as configurações do cliente
            UserConfig userData = GetConfig();

            // Se for nulo eu dropo o processo pois o cliente nunca subiu um certificado
            if (userData == null)
                throw new Exception("Pix Sicredi inexistente");

            string accessToken = GetAccessToken(userData);

            PartnerTransactionBusiness partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
            PartnerTransaction partnerTransaction = partnerTransactionBusiness.GetPartnerTransactionByTransactionID(PartnersEnum.Sicredi, transactionID);

            //BODY
            var request = new SicrediPixCancelBillingRequest();
            // The bank's response must echo this status for the cancellation to be recorded
            // locally.
            request.status = "REMOVIDA_PELO_USUARIO_RECEBEDOR";

            var response = apiClient.PixCancelBilling(accessToken, partnerTransaction.ExternalReference, request);

            if (response.status == "REMOVIDA_PELO_USUARIO_RECEBEDOR")
            {
                // ExternalReference keeps the bank's txid after a successful cancel.
                partnerTransaction.IsPayed = false;
                partnerTransaction = partnerTransactionBusiness.Save(partnerTransaction);

                // Cache Key
                var cacheKey = $"sicredi-qrcode-dynamic-{partnerTransaction.TransactionID}";

                // Salvando o cache no redis
                RedisHelper.SetCache(logger, cacheKey, partnerTransaction, TimeSpan.FromMinutes(10));
            }

            if (string.IsNullOrEmpty(response.status))
                throw new Exception(apiClient.GetErrorMessage(response));

            // After a recorded cancellation this is the object returned by Save; otherwise it is
            // the transaction as loaded.
            return partnerTransaction;
        }

        #endregion
    }
}
