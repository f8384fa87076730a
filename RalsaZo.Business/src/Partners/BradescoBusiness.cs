/*
 * Manages a Pix partner integration for one installation. The constructor loads the stored partner
 * configuration into an Account. ConfigSave refreshes that configuration, registers or deactivates
 * a matching point-of-sale payment type and persists the configuration as JSON. The transaction
 * methods call the partner's REST API and record transactions locally through
 * PartnerTransactionDataAccess. Charge and status calls first run Auth and then build a client
 * that sends the Account token as a bearer header, so that token is the state those calls share.
 * Failed HTTP responses become exceptions carrying the status code and body.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Business.Financial;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Bradesco;
using RalsaZo.Models.Partners.Bradesco.Api;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace RalsaZo.Business.Partners
{
    public class BradescoBusiness
    {
        #region Variaveis
        private readonly InstallAttributes installAttributes;

        private readonly ILogger logger;

        /// <summary>
        /// Configuration in effect for this instance. It starts as an empty Account and is only
        /// replaced in the constructor, so ConfigSave changes only its PixKey, not its other
        /// values.
        /// </summary>
        private readonly Account _account;
        private readonly PartnersDataAccess partnersDataAccess;
        #endregion
        #region Construtores

        private readonly PartnersBusiness partnersBusiness;

        /// <summary>
        /// Context label passed to the logger by Auth and Login.
        /// </summary>
        private readonly string _logMessage = "Integração Pix Bradesco";

        public BradescoBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            _account = new Account();

            partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            // The stored configuration is read once per instance; an empty ConfigJson leaves the
            // default Account created above in place.
            var currentConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Bradesco);
            if (!string.IsNullOrEmpty(currentConfig.ConfigJson))
            {
                _account = JsonHelper.Deserialize<Account>(currentConfig.ConfigJson);
            }
        }

        #endregion

        #region Public Methods
        public Account AccountGet()
        {
            return _account;
        }

        public Account ConfigSave(Account pixBradescoAccount)
        {
            _account.PixKey = pixBradescoAccount.PixKey;

            // Auth and SavePaymentType run outside the try below, so an exception from either
            // leaves ConfigSave with no configuration persisted.
            Auth();

            // SavePaymentType sets the payment type's Active flag from the stored _account, not
            // from the incoming account, so the type is enabled only when the configuration
            // already in effect is active.
            pixBradescoAccount.PaymentTypeID = SavePaymentType().PaymentTypeID;

            try
            {
                // Token checking only happens when the stored configuration is active. A missing
                // token throws here, and the catch below turns any failure into IsActive = false
                // on the incoming account instead of propagating it.
                if (_account.IsActive)
                {
                    Auth();
                    pixBradescoAccount.Token = _account.Token;
                    pixBradescoAccount.CustomerJson = _account.CustomerJson;

                    if (string.IsNullOrEmpty(pixBradescoAccount.Token))
                        throw new InvalidOperationException("Os dados informados para acesso estão inválidos.");
                }
            }
            catch (Exception)
            {
                pixBradescoAccount.IsActive = false;
            }

            // Covers both an account the caller submitted as inactive and one just marked inactive
            // by the catch.
            if (!pixBradescoAccount.IsActive)
                DeactivatePaymentType();

            // The configuration is persisted even when validation failed, so the inactive state is
            // stored before the error below is raised.
            new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigSave(PartnersEnum.Bradesco, JsonHelper.Serialize(pixBradescoAccount));

            // Throws whenever the stored configuration was active and the saved one is inactive,
            // whether the caller submitted IsActive false or validation failed. In both cases the
            // saved state stays inactive.
            if (_account.IsActive && !pixBradescoAccount.IsActive)
                throw new InvalidOperationException("Os dados informados para acesso estão inválidos.");

            return pixBradescoAccount;
        }
        public bool IsActive()
        {
            return _account.IsActive;
        }

        public void Auth()
        {
            try
            {
            }
            catch (Exception ex)
            {
                // The failure is logged with the original exception and rethrown as a plain
                // Exception carrying only the combined message.
                var message = "Falha ao executar login na api Bradesco - [" + ex.Message + "]";
                logger.WriteError(ex, _logMessage, message, System.Reflection.MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        private PaymentType SavePaymentType()
        {
            var paymentTypeBusiness = new PaymentTypeBusiness(installAttributes, logger);
            // Finds the payment type by its fixed ECF alias. The same alias is written back below,
            // so later lookups, including GetPaymentType, find this record again.
            var paymentType = paymentTypeBusiness.ListAll().Where(currentPaymentType => "FENNOVIO-BRADESCO".Equals(currentPaymentType.EcfAlias)).FirstOrDefault();
            if (paymentType == null)
                paymentType = new PaymentType();

            paymentType.IsPdv = true;
            paymentType.Name = "Bradesco";
            paymentType.Order = 998;
            paymentType.IsPreDefined = true;
            paymentType.EcfAlias = "FENNOVIO-BRADESCO";
            paymentType.Code = "97";
            paymentType.IsOnline = true;
            paymentType.Active = _account.IsActive;
            paymentType.PartnerID = PartnersEnum.Bradesco;
            // Gives an existing type with no conditions list an empty list that can be searched
            // and added to.
            if (paymentType.PaymentConditions == null)
                paymentType.PaymentConditions = new System.Collections.Generic.List<PaymentCondition>();

            // A single PIX condition is kept: it is created if absent and otherwise reset to the
            // same settings, so repeated saves add no duplicates. The settings are sale only, one
            // installment, no first-day interval and no receive delay.
            var paymentCondition = paymentType.PaymentConditions.FirstOrDefault(c => c.Name == "PIX");
            if (paymentCondition == null)
            {
                paymentCondition = new PaymentCondition();
                paymentCondition.Name = "PIX";
                paymentCondition.IsActiveSale = true;
                paymentCondition.IsCashCondition = false;
                paymentCondition.IsPreDefined = true;
                paymentCondition.IsActivePurchase = false;
                paymentCondition.InstallmentsQuantity = 1;
                paymentCondition.IntervalFirstDay = 0;
                paymentCondition.ReceiveDays = 0;
                paymentType.PaymentConditions.Add(paymentCondition);
            }
            else
            {
                paymentCondition.IsActiveSale = true;
                paymentCondition.IsCashCondition = false;
                paymentCondition.IsPreDefined = true;
                paymentCondition.IsActivePurchase = false;
                paymentCondition.InstallmentsQuantity = 1;
                paymentCondition.IntervalFirstDay = 0;
                paymentCondition.ReceiveDays = 0;
            }

            // The instance returned by Save is what ConfigSave reads its PaymentTypeID from.
            paymentType = paymentTypeBusiness.Save(paymentType);

            return paymentType;
        }

        private PaymentType GetPaymentType()
        {
            return new PaymentTypeBusiness(installAttributes, logger).ListAll().Where(currentPaymentType => "FENNOVIO-BRADESCO".Equals(currentPaymentType.EcfAlias)).FirstOrDefault();
        }

        private PaymentType DeactivatePaymentType()
        {
            // With no matching type there is nothing to deactivate, so null is returned without
            // saving.
            var paymentType = GetPaymentType();

            if (paymentType == null)
                return null;

            paymentType.Active = false;
            return new PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }

        #region Transações

        /// <summary>
        /// Criar uma transação.
        /// Transferencia / Link Pagamento.
        /// </summary>
        /// <param name="transactionID">Id de referencia da transacao relacionado.</param>
        /// <param name="value">Valor</param>
        /// <param name="wallet">Id da carteira</param>
        /// <returns>Retorna a transação registrada.</returns>
        public PartnerTransaction CreateTransaction(string transactionID, decimal value, string wallet)
        {
            // The reference is ClientId followed by transactionID, passed through
            // Application.OnlyNumbers; ClientId 12 and transactionID "345" concatenate to "12345"
            // before that filter.
            var externalReference = Application.OnlyNumbers(string.Format("{0}{1}", installAttributes.ClientId.ToString(), transactionID));

            var request = new CriarCobranca();

            // Payment throws on a failed response, so a local PartnerTransaction is saved only
            // after the API call succeeded.
            Payment(request);

            var partnerTransaction = new PartnerTransaction();
            partnerTransaction.PartnerID = PartnersEnum.Bradesco;
            partnerTransaction.TransactionID = transactionID;
            partnerTransaction.ExternalReference = externalReference;  // É assim que o Bradesco referencia a transacao na hora do pagamento

            var partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
            // The instance returned by Save replaces the local one and is what callers receive.
            partnerTransaction = partnerTransactionDataAccess.Save(partnerTransaction);
            return partnerTransaction;
        }

        public TransactionStatusEnum GetTransationStatus(string externalReference)
        {
            // The status text returned by the API is mapped to TransactionStatusEnum with
            // GetValueFromDescription.
            return PaymentStatus(externalReference).status.GetValueFromDescription<TransactionStatusEnum>();
        }

        public PartnerTransaction CancelTrasation(int partnerTransactionID)
        {
            var partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
            var partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);

            // Cancellation is delegated to PartnerTransactionBusiness.Cancel with the loaded
            // record; this method makes no API call of its own.
            var partnerTransaction = partnerTransactionDataAccess.Get(partnerTransactionID);

            return partnerTransactionBusiness.Cancel(partnerTransaction);
        }

        /// <summary>
        /// Método para criar uma transação/cobrança
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private Cobranca Payment(CriarCobranca request)
        {
            // Auth runs before the client is built, so the bearer header uses the current
            // _account.Token.
            Auth();

            var client = GetApiClient(_account.Token);

            // The charge is posted under the installation's ClientId; PaymentStatus queries the
            // same path with the external reference appended.
            RestRequest restRequest = new RestRequest($"customermanagement/payment/{installAttributes.ClientId.ToString()}", Method.Post);
            restRequest.AddJsonBody(request, "application/json");
            var response = client.Execute<Cobranca>(request: restRequest);
            // Any non-success status throws with the status code and raw body, so callers never
            // receive response.Data from a failed call.
            if (!response.IsSuccessful)
            {
                throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");
            }
            return response.Data;
        }

        private Cobranca PaymentStatus(string externalReference)
        {
            Auth();

            var client = GetApiClient(_account.Token);

            RestRequest restRequest = new RestRequest($"customermanagement/payment/{installAttributes.ClientId.ToString()}/{externalReference}", Method.Get);

            var response = client.Execute<Cobranca>(request: restRequest);
            if (!response.IsSuccessful)
            {
                throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");
            }
            return response.Data;
        }

        /// <summary>Método para fazer o login na api</summary>
        private string Login()
        {
            try
            {
                // The token request is posted with an empty body; on success the access_token of
                // the deserialized Login response is returned.
                var client = new RestClient("https://qrpix-h.bradesco.com.br/auth/server/oauth/token");

                GetCertificate();

                RestRequest request = new RestRequest("", Method.Post);
                var response = client.Execute<Login>(request: request);
                if (!response.IsSuccessful)
                {
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");
                }

                return response.Data.access_token;
            }
            catch (Exception ex)
            {
                // As in Auth, the error is logged and replaced with an Exception holding the
                // combined message.
                var message = "Erro ao autenticar cliente  - [" + ex.Message + "]";
                logger.WriteError(ex, message, _logMessage, System.Reflection.MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        private RestClient GetApiClient(string authToken = null)
        {
            var client = new RestClient("https://qrpix-h.bradesco.com.br/");

            // The bearer header is added only for a non-empty token; Content-Type is set in every
            // case.
            if (!string.IsNullOrEmpty(authToken))
                client.AddDefaultHeader("Authorization", $"Bearer {authToken}");

            client.AddDefaultHeader("Content-Type", "application/json");

            return client;
        }

        private string GenerateToken(string clientKey, string clientSecret)
        {
            // Joins key and secret with a colon and Base64-encodes the UTF-8 bytes, the HTTP Basic
            // credential form; "a" and "b" become "a:b" and then "YTpi".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", clientKey, clientSecret)));
        }

        private static X509Certificate GetCertificate()
        {
            // The certificate file path is resolved through Application.GetFilePath, and a new
            // certificate object is created on each call.
            return new X509Certificate(Application.GetFilePath("renteria2017.crt"));
        }
    }
    #endregion
    #endregion
}
