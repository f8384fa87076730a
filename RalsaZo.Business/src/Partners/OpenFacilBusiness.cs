/*
 * Connects the company to an external payment partner's REST API. It loads the stored partner
 * account, registers or re-checks the customer, keeps a local payment type and its per-wallet
 * payment conditions in step with the partner's wallet keys, and creates and queries payment
 * transactions. The account object loaded in the constructor is shared state that the API helpers
 * rewrite as calls succeed. Each API helper first gets a fresh partner key through Login and
 * GetKey and sends it as a bearer token. Failures are logged and rethrown as plain exceptions with
 * Portuguese messages.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.OpenFacil;
using RalsaZo.Models.Partners.OpenFacil.Api;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Reflection.MethodBase;
using RalsaZo.Business.Financial;

namespace RalsaZo.Business.Partners
{
    public class OpenFacilBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Starts as a blank account and is replaced by the stored configuration in the
        /// constructor. After a successful API helper call, Token holds the partner key fetched for
        /// that call.
        /// </summary>
        private readonly RalsaZo.Models.Partners.OpenFacil.Account _account;
        private readonly PartnersDataAccess partnersDataAccess;
        private readonly PartnersBusiness partnersBusiness;

        /// <summary>
        /// Passed to logger.WriteError with each error logged here.
        /// </summary>
        private readonly string _logMessage = "Integração OpenFacil";
        public OpenFacilBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            _account = new RalsaZo.Models.Partners.OpenFacil.Account();

            partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            partnersBusiness = new PartnersBusiness(installAttributes, logger);

            // Reads the stored partner config while constructing, so creating this class queries
            // the data store. When ConfigJson is null or empty, the blank account created above is
            // kept.
            var acc = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.OpenFacil);
            if (!string.IsNullOrEmpty(acc.ConfigJson))
                _account = JsonHelper.Deserialize<RalsaZo.Models.Partners.OpenFacil.Account>(acc.ConfigJson);
        }

        public RalsaZo.Models.Partners.OpenFacil.Account AccountGet() => _account;

        /// <summary>
        /// Only Email and Phone are copied into the held account before the API calls. The caller's
        /// object is then filled with PaymentTypeID, Token, CustomerJson and IsActive, saved as the
        /// partner config and returned.
        /// </summary>
        public RalsaZo.Models.Partners.OpenFacil.Account ConfigSave(RalsaZo.Models.Partners.OpenFacil.Account openFacilAccount)
        {
            _account.Email = openFacilAccount.Email;
            _account.Phone = openFacilAccount.Phone;
            // An account that already has a token is checked against the API first. Auth throws
            // when the customer can't be read, which ends the save before anything is stored.
            if (!string.IsNullOrEmpty(_account.Token))
                Auth();
            // With no stored customer, CustomerInsert registers the company and sets IsActive,
            // CustomerJson and Token on the held account.
            if (string.IsNullOrEmpty(_account.CustomerJson))
                CustomerInsert();

            // The payment type is created if missing and switched on before the credentials are
            // checked. It is switched off again below if the result ends up inactive.
            openFacilAccount.PaymentTypeID = ActivatePaymentType().PaymentTypeID;


            try
            {
                // Tested on the held account, which CustomerInsert may have just set. An account
                // that is not active leaves the caller's IsActive as it came in.
                if (_account.IsActive)
                {
                    Auth();
                    openFacilAccount.Token = _account.Token;
                    openFacilAccount.CustomerJson = _account.CustomerJson;
                    if (string.IsNullOrEmpty(openFacilAccount.Token))
                        throw new InvalidOperationException("Os dados informados para acesso estão inválidos.");
                    openFacilAccount.IsActive = true;
                }
            }
            catch (Exception)
            {
                openFacilAccount.IsActive = false;
            }


            if (!openFacilAccount.IsActive)
                DeactivatePaymentType();

            // The partner config row is saved with active: true in every case; the account's own
            // state travels inside the serialized JSON.
            new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigSave(PartnersEnum.OpenFacil, JsonHelper.Serialize(openFacilAccount, true), active: true);

            // Thrown only after saving. For example, with the held account active and Auth
            // failing, the result is inactive, the payment type is switched off, the config is
            // stored, and the caller still gets this error.
            if (_account.IsActive && !openFacilAccount.IsActive)
                throw new InvalidOperationException("Os dados informados para acesso estão inválidos.");
            return openFacilAccount;
        }

        public bool IsActive() => _account.IsActive;


        /// <summary>
        /// Treats a successful customer lookup as the login. CustomerGet fetches a fresh key into
        /// _account.Token, and an empty response body counts as failure. CustomerJson is filled
        /// only when it is still empty. Any failure is logged and rethrown with the inner message
        /// embedded in the text.
        /// </summary>
        public void Auth()
        {
            try
            {
                var cust = CustomerGet();
                if(cust == null)
                    throw new Exception("Dados de autenticação inválidos");

                if (string.IsNullOrEmpty(_account.CustomerJson))
                    _account.CustomerJson = JsonHelper.Serialize(cust);
            }
            catch (Exception ex)
            {
                var msg = $"Falha ao executar login na api OpenFacil - [{ex.Message}]";
                logger.WriteError(ex, _logMessage, msg, GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Builds, without saving, the payment type that GetPaymentType later finds by its
        /// EcfAlias. ActivatePaymentType is the caller that saves it.
        /// </summary>
        private PaymentType CreatePaymentType()
        {
            var paymentType = new PaymentType()
            {
                IsPdv = true,
                Name = "OpenFácil",
                Order = 998,
                IsPreDefined = true,
                EcfAlias = "FENNOVIO-OPENFACIL",
                Code = "98",
                IsOnline = true,
                PartnerID = PartnersEnum.OpenFacil,
                PaymentConditions = new List<PaymentCondition>()
            };

            return paymentType;
        }

        /// <summary>
        /// Brings the payment type's conditions in line with the wallet list from Wallets and saves
        /// the type. A condition matches a wallet when its Name equals the wallet label, which is
        /// "Pix " followed by the offered wallet name.
        /// </summary>
        private PaymentType CreatePaymentConditions()
        {
            var paymentType = GetPaymentType();
            if (paymentType.PaymentConditions == null)
                paymentType.PaymentConditions = new List<PaymentCondition>();


            // Every wallet on offer is visited; wallets without a key get no new condition, and an
            // existing condition is deactivated for sales when its key is removed.
            Wallets().ToList().ForEach(w =>
            {
                var paymentCond = paymentType.PaymentConditions.FirstOrDefault(pc => pc.Name == w.wallet);

                if (paymentCond == null && !w.hasKey)
                    return;

                if (paymentCond == null)
                {
                    paymentCond = new PaymentCondition
                    {
                        Name = w.wallet,
                        IsActiveSale = true,
                        IsCashCondition = false,
                        IsPreDefined = true,
                        IsActivePurchase = false,
                        InstallmentsQuantity = 1,
                        IntervalFirstDay = 0,
                        ReceiveDays = 0
                    };
                    paymentType.PaymentConditions.Add(paymentCond);
                }

                // The same defaults are written to existing conditions too, so a matched condition
                // is reset to them. The final assignment leaves IsActiveSale true only when the
                // wallet currently has a key.
                paymentCond.Name = w.wallet;
                paymentCond.IsActiveSale = true;
                paymentCond.IsCashCondition = false;
                paymentCond.IsPreDefined = true;
                paymentCond.IsActivePurchase = false;
                paymentCond.InstallmentsQuantity = 1;
                paymentCond.IntervalFirstDay = 0;
                paymentCond.ReceiveDays = 0;
                paymentCond.IsActiveSale = w.hasKey;
            });


            // Saving the whole type persists both new conditions and changes to existing ones.
            return new PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }

        private PaymentType GetPaymentType()
        {
            // The payment type is identified only by the alias "FENNOVIO-OPENFACIL", which must match
            // the value set in CreatePaymentType.
            var paymentType = new PaymentTypeBusiness(installAttributes, logger).ListAll().Where(currentPaymentType => "FENNOVIO-OPENFACIL".Equals(currentPaymentType.EcfAlias)).FirstOrDefault();

            return paymentType;
        }

        /// <summary>
        /// Reuses the type found by its alias or builds a new one, then saves it as active and
        /// returns the saved instance.
        /// </summary>
        private PaymentType ActivatePaymentType()
        {
            var paymentType = GetPaymentType();
            if (paymentType == null)
                paymentType = CreatePaymentType();

            paymentType.Active = true;

            return new PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }
        /// <summary>
        /// Returns null when no payment type exists, so nothing is created just to be switched off.
        /// </summary>
        private PaymentType DeactivatePaymentType()
        {
            var paymentType = GetPaymentType();
            if (paymentType == null)
                return null;

            paymentType.Active = false;

            return new PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }

        /// <summary>
        /// Merges the wallets on offer with the customer's registered keys; each call to WalletList
        /// and AvailableWallets fetches its own partner key first. For example, an offered wallet
        /// with name "X" and value "7", plus a customer entry whose wallet is "7", becomes label
        /// "Pix X", key "7", hasKey true. Returns an empty list when AvailableWallets gives null.
        /// </summary>
        public List<Wallet> Wallets()
        {
            var customerWallets = new List<Wallet>();
            var currentWallets = WalletList();
            var availableWallets = this.AvailableWallets();
            if (availableWallets == null)
                return customerWallets;

            availableWallets.ForEach(w =>
            {
                var currentWallet = currentWallets.FirstOrDefault(cw => cw.wallet == w.value);
                customerWallets.Add(new Wallet()
                {
                    wallet = $"Pix {w.name}",
                    enable = false,
                    key = w.value,
                    hasKey = currentWallet != null
                });

            });

            return customerWallets;
        }

        /// <summary>
        /// Reverses the labelling done in Wallets. It finds the offered wallet whose "Pix
        /// "-prefixed name equals the label and returns its code. It throws "Carteira inválida"
        /// when the list is null or nothing matches.
        /// </summary>
        private string GetWalletCode(string walletName)
        {
            var availableWallets = this.AvailableWallets();
            if (availableWallets == null)
                throw new Exception("Carteira inválida");

            var wallet = availableWallets.FirstOrDefault(x => $"Pix {x.name}" == walletName);
            if (wallet == null)
                throw new Exception("Carteira inválida");

            return wallet.value;
        }

        public PartnerTransaction CreateTransaction(string transactionID, decimal value, string wallet)
        {
            // The reference is the ClientId text followed by transactionID, passed through
            // Application.OnlyNumbers. It is sent to the API and stored as ExternalReference,
            // which GetTransationStatus later takes back.
            var transactionRefID = Application.OnlyNumbers($"{installAttributes.ClientId.ToString()}{transactionID}");
            var request = new CreateTransactionRequest()
            {
                transactionrefid = transactionRefID,
                value = value,
                wallet = GetWalletCode(wallet)
            };
            // Payment authenticates first and throws on any unsuccessful response, so no
            // transaction record is saved when the API call fails.
            var response = Payment(request);

            var transation = new PartnerTransaction();
            transation.PartnerID = PartnersEnum.OpenFacil;
            transation.TransactionID = transactionID;
            transation.ExternalReference = transactionRefID;
            // The record keeps the code_base64 value from the response as its QRCode.
            transation.QRCode = response.code_base64;

            return new PartnerTransactionDataAccess(installAttributes, logger).Save(transation);
        }

        public TransactionStatusEnum GetTransationStatus(string externalReference)
        {
            var response = PaymentStatus(externalReference);

            // Queries the API with the stored external reference and converts the returned status
            // string to TransactionStatusEnum with GetValueFromDescription.
            return response.status.GetValueFromDescription<TransactionStatusEnum>();
        }

        /// <summary>
        /// Loads the stored transaction by its local ID and hands it to
        /// PartnerTransactionBusiness.Cancel; no API request is made here.
        /// </summary>
        public PartnerTransaction CancelTrasation(int partnerTransactionID)
        {
            var partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
            var partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);

            var partnerTransation = partnerTransactionDataAccess.Get(partnerTransactionID);
            return partnerTransactionBusiness.Cancel(partnerTransation);
        }

        #region Api Rest

        private CreateTransactionResponse Payment(CreateTransactionRequest request)
        {
            // Auth runs first so that _account.Token holds a freshly fetched key before the client
            // is built with it.
            Auth();
            var client = GetApiClient(_account.Token);
            var restRequest = new RestRequest($"customermanagement/payment/{installAttributes.ClientId.ToString()}", Method.Post);
            restRequest.AddJsonBody(request);
            var response = client.Execute<CreateTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
                throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

            return response.Data;
        }


        private StatusResponse PaymentStatus(string externalReference)
        {
            Auth();
            var client = GetApiClient(_account.Token);
            // Same path as the payment creation, with the external reference appended to select
            // one transaction.
            var restRequest = new RestRequest($"customermanagement/payment/{installAttributes.ClientId.ToString()}/{externalReference}", Method.Get);
            var response = client.Execute<StatusResponse>(restRequest);
            if (!response.IsSuccessful)
                throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

            return response.Data;
        }

        /// <summary>
        /// Registers a key for one wallet. The label is converted to the wallet code first, so an
        /// unknown label fails before any request is sent. On success the payment conditions are
        /// rebuilt, so the new key appears as a condition active for sales.
        /// </summary>
        public RalsaZo.Models.Partners.OpenFacil.Wallet WalletSave(string wallet, string key, bool enable)
        {
            try
            {
                var partnerKey = GetKey();
                var client = GetApiClient(partnerKey);
                var restRequest = new RestRequest($"customermanagement/walletkeys/{installAttributes.ClientId}", Method.Post);
                var walletRequest = new RalsaZo.Models.Partners.OpenFacil.Wallet
                {
                    wallet = GetWalletCode(wallet),
                    walletkey = key,
                    enable = enable
                };

                restRequest.AddJsonBody(walletRequest);
                var response = client.Execute<RalsaZo.Models.Partners.OpenFacil.Api.Customer>(restRequest);
                if (!response.IsSuccessful)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                _account.Token = partnerKey;
                // Rebuilding calls Wallets, which fetches the offered and registered wallet lists
                // from the API again.
                CreatePaymentConditions();

                return walletRequest;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao salvar carteira - [{ex.Message}]";
                logger.WriteError(ex, msg, _logMessage, GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Returns the wallet keys registered for this client. On failure, a response body
        /// containing "400" after its first character is treated as having no keys and gives an
        /// empty list; other failures throw. A successful response with an empty body returns null.
        /// </summary>
        private List<Wallet> WalletList()
        {
            var partnerKey = GetKey();
            var client = GetApiClient(partnerKey);
            var restRequest = new RestRequest($"customermanagement/walletkeys/{installAttributes.ClientId}", Method.Get);
            var response = client.Execute<List<Wallet>>(restRequest);
            if (!response.IsSuccessful)
            {
                if (response.Content.IndexOf("400") > 0)
                    return new List<Wallet>();

                throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");
            }

            _account.Token = partnerKey;

            if (!string.IsNullOrEmpty(response.Content))
                return response.Data;

            return null;
        }

        /// <summary>
        /// Returns only the offered wallets flagged isPix. It handles failures like WalletList:
        /// "400" in the body after the first character gives an empty list, and other failures
        /// throw. A successful empty body returns null, which Wallets and GetWalletCode check for.
        /// </summary>
        private List<AvailableWallet> AvailableWallets()
        {
            var partnerKey = GetKey();
            var client = GetApiClient(partnerKey);
            var restRequest = new RestRequest($"customermanagement/wallets/{installAttributes.ClientId}", Method.Get);
            var response = client.Execute<List<AvailableWallet>>(restRequest);
            if (!response.IsSuccessful)
            {
                if (response.Content.IndexOf("400") > 0)
                    return new List<AvailableWallet>();

                throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");
            }

            _account.Token = partnerKey;

            if (!string.IsNullOrEmpty(response.Content))
                return response.Data.Where(x => x.isPix).ToList();

            return null;
        }
        private RalsaZo.Models.Partners.OpenFacil.Wallet WalletDelete(string wallet)
        {
            try
            {
                var partnerKey = GetKey();
                var client = GetApiClient(partnerKey);
                var restRequest = new RestRequest($"customermanagement/walletkeys/{wallet.Replace("Pix ", "").Trim()}/{installAttributes.ClientId}", Method.Delete);

                var response = client.Execute(restRequest);
                if (!response.IsSuccessful)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                _account.Token = partnerKey;
                CreatePaymentConditions();

                return Wallets().FirstOrDefault(x => x.wallet == wallet);
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao excluir carteira - [{ex.Message}]";
                logger.WriteError(ex, msg, _logMessage, GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        private string CustomerGetKey()
        {
            try
            {
                var partnerToken = Login();

                var client = GetApiClient(partnerToken);

                var restRequest = new RestRequest($"customermanagement/generatekey/{installAttributes.ClientId}", Method.Get);

                var response = client.Execute<CustomerKeyResponse>(restRequest);
                if (!response.IsSuccessful)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                return response.Data.customer_key;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao obter token - [{ex.Message}]";
                logger.WriteError(ex, msg, _logMessage, GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Registers the company with the partner, using Domain as the name, ClientId as
        /// referenceid, and Email and Phone from the held account. On success it marks the account
        /// active and stores the returned customer as JSON along with the key used.
        /// </summary>
        private void CustomerInsert()
        {
            try
            {
                var key = GetKey();
                var client = GetApiClient(key);
                var restRequest = new RestRequest($"customermanagement", Method.Post);

                var request = new Customer()
                {
                    name = installAttributes.Domain,
                    referenceid = installAttributes.ClientId.ToString(),
                    email = _account.Email,
                    phone = _account.Phone
                };

                restRequest.AddJsonBody(request);
                var response = client.Execute<Customer>(restRequest);
                if (!response.IsSuccessful)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                _account.IsActive = true;

                _account.CustomerJson = JsonHelper.Serialize(response.Data);
                _account.Token = key;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao inserir cliente - [{ex.Message}]";
                logger.WriteError(ex, msg, _logMessage, GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        private void CustomerUpdate()
        {
            try
            {
                var key = GetKey();
                var client = GetApiClient(key);
                var restRequest = new RestRequest($"customermanagement/{installAttributes.ClientId}", Method.Put);

                var request = new Customer()
                {
                    name = installAttributes.Domain,
                    email = _account.Email,
                    phone = _account.Phone
                };

                restRequest.AddJsonBody(request);
                var response = client.Execute<Customer>(restRequest);
                if (!response.IsSuccessful)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                _account.CustomerJson = JsonHelper.Serialize(response.Data);
                _account.Token = key;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao atualizar cliente - [{ex.Message}]";
                logger.WriteError(ex, msg, _logMessage, GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        private void CustomerDelete()
        {
            try
            {
                var key = GetKey();
                var client = GetApiClient(key);
                var restRequest = new RestRequest($"customermanagement/{installAttributes.ClientId}", Method.Delete);
                var response = client.Execute<Customer>(restRequest);
                if (!response.IsSuccessful)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                _account.Token = key;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao excluir cliente - [{ex.Message}]";
                logger.WriteError(ex, msg, _logMessage, GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Unlike the other helpers, it accepts only HTTP 200 rather than any successful status.
        /// The key is stored in _account.Token before the body is checked, and an empty body
        /// returns null, which Auth reports as invalid credentials.
        /// </summary>
        private Customer CustomerGet()
        {
            var key = GetKey();
            var client = GetApiClient(key);
            var restRequest = new RestRequest($"customermanagement/{installAttributes.ClientId}", Method.Get);
            var response = client.Execute(restRequest);
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

            _account.Token = key;

            
            if(string.IsNullOrEmpty(response.Content))
                return null;

            return JsonHelper.Deserialize<Customer>(response.Content);
        }

        /// <summary>
        /// Authenticates as the partner with a new LoginRequest, on a client without an
        /// Authorization header, and returns the bearer token. The error it rethrows carries no
        /// inner detail, unlike the other helpers.
        /// </summary>
        private string Login()
        {

            try
            {
                var client = GetApiClient();

                var restRequest = new RestRequest("partners/login", Method.Post);
                restRequest.AddJsonBody(new LoginRequest());

                var response = client.Execute<LoginResponse>(restRequest);
                if (!response.IsSuccessful)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                return response.Data.bearer_token;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao autenticar parceiro";
                logger.WriteError(ex, msg, _logMessage, GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Each key costs two requests: Login for a bearer token, then partners/generatekey with
        /// that token, returning partner_key. Every API helper calls this first, so each operation
        /// repeats the login and key exchange.
        /// </summary>
        private string GetKey()
        {
            try
            {
                var partnerToken = Login();

                var client = GetApiClient(partnerToken);

                var restRequest = new RestRequest("partners/generatekey", Method.Get);

                var response = client.Execute<KeyResponse>(restRequest);
                if (!response.IsSuccessful)
                    throw new Exception($"StatusCode: {response.StatusCode} - Response: {response.Content}");

                return response.Data.partner_key;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao obter token - [{ex.Message}]";
                logger.WriteError(ex, msg, _logMessage, GetCurrentMethod());
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// A new client is built for each call. The Authorization header is added only for a
        /// non-empty token, which lets Login call without one.
        /// </summary>
        private RestClient GetApiClient(string authToken = null)
        {
            var client = new RestClient("https://api.openfacil.com.br/");
            if (!string.IsNullOrEmpty(authToken))
                client.AddDefaultHeader("Authorization", $"Bearer {authToken}");
            client.AddDefaultHeader("Content-Type", "application/json");
            return client;
        }
        #endregion
    }
}
