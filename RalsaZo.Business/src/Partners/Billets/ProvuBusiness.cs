/*
 * Issues, queries and cancels bank billets through the Provu REST API for sale orders and work
 * orders. The constructor loads the company's stored Provu account through PartnersBusiness and
 * copies its account, key and token into fields. Every API call builds a fresh RestSharp client
 * whose headers are read from those fields at call time. IssueBillet maps a Billet and SaleOrder
 * into a payment payload, while InquireBillet and both Cancellation overloads address an existing
 * transaction by id. All of them go through the private PaymentAPI, StatusAPI or CancellationAPI
 * helpers, which log both request and response, and exceptions are logged and rethrown to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RestSharp;
using RalsaZo.Library;
using RalsaZo.Utils;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Provu;
using RalsaZo.Business.Financial;
using RalsaZo.Business.WorkOrder;
using RalsaZo.Business.Sale;
using RalsaZo.Business.Ecommerce;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Sale;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Business.Partners.Billets
{
    using Configuration = RalsaZo.Library.Configuration;
    public class ProvuBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// Base address for every request, read once when the instance is created; GetRestClient
        /// wraps it in a Uri, so it must hold an absolute URL.
        /// </summary>
        private readonly string _urlApi = Configuration.GetString("ProvU:Url");

        /// <summary>
        /// Credentials sent with each request. ConfigLoad sets them, and the sale-order
        /// Cancellation may overwrite them for e-commerce orders, after which every later call on
        /// the same instance uses the overwritten values.
        /// </summary>
        private string _account;
        private string _apiKey;
        private string _apiToken;
        private ProvuAccount _provuAccount;

        public ProvuBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);

            // Runs in the constructor so the credential fields are filled before any API method
            // can be called.
            ConfigLoad();
        }

        private void ConfigLoad()
        {
            CompanyPartnerConfig config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Provu);

            // A company with no stored config gets an empty ProvuAccount instead of an exception,
            // so the credential fields take that object's default values.
            if (!string.IsNullOrEmpty(config.ConfigJson))
            {
                _provuAccount = JsonHelper.Deserialize<ProvuAccount>(config.ConfigJson);
            }
            else
            {
                _provuAccount = new ProvuAccount();
            }

            _account = _provuAccount.Account;
            _apiKey = _provuAccount.ApiKey;
            _apiToken = _provuAccount.ApiToken;
        }

        public ProvuAccount ConfigGet()
        {
            // Returns the account loaded at construction; it is not reloaded after ConfigSave.
            return _provuAccount;
        }

        public bool ConfigSave(ProvuAccount provuAccount)
        {
            // Stores the account as JSON and reports success when the save returns a non-null
            // result. This instance's credential fields keep their earlier values, so a new
            // ProvuBusiness is needed before saved credentials are used.
            return partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Provu, JsonHelper.Serialize(provuAccount), null) != null;
        }

        /// <summary>
        /// Método que executa a emissão de um boleto
        /// </summary>
        public ProvuPayLoadResponse IssueBillet(Billet billet, SaleOrder saleOrder)
        {
            try
            {
                logger.WriteMessage($"{nameof(ProvuBusiness)} - {System.Reflection.MethodBase.GetCurrentMethod().Name}", $"Chamada do pedido [{saleOrder.SaleOrderID}]", System.Reflection.MethodBase.GetCurrentMethod());

                var urlCallback = string.Empty;
                // In Development the callback base can come from configuration. In any other
                // environment, or when that setting is empty, the API URL for this install's
                // source and client is used instead.
                if(RalsaZo.Utils.Application.GetEnvironment(null) == RalsaZo.Models.Common.ApplicationEnvironmentEnum.Development)
                {
                    urlCallback = Configuration.GetString("Provu:Url", null, true);
                }

                if(string.IsNullOrEmpty(urlCallback))
                {
                    urlCallback = RalsaZo.Utils.Application.GetApiUrl(RalsaZo.Utils.Application.GetEnvironment(null), installAttributes.SourceId, installAttributes.ClientId);
                }

                // TransactionId joins client id and order id, so client 7 and order 150 give
                // "7-150", and the callback URL carries the same two ids for the notification. A
                // document longer than 14 characters is sent as CNPJ and anything shorter or equal
                // as CPF, so a formatted CPF such as 123.456.789-09 (14 characters) stays CPF.
                // Billing and shipping addresses are both filled from the same billet fields.
                ProvuPayLoadRequest provuPayLoadRequest = new ProvuPayLoadRequest
                {
                    ClientId = _account,
                    MerchantOrderId = installAttributes.ClientId.ToString(),
                    TransactionId = $"{installAttributes.ClientId}-{saleOrder.SaleOrderID}",
                    OrderNumber = saleOrder.SaleOrderID.ToString(),
                    Currency = "BRL",
                    Installments = 1,
                    TotalAmount = billet.Value.ToInt(),
                    TotalDiscountAmount = 0,
                    TotalShippingAmount = 0,
                    Customer = new ProvuSimpleCustomer
                    {
                        Name = billet.Name,
                        DocumentNumber = billet.Document,
                        DocumentType = billet.Document.Length > 14 ? "CNPJ" : "CPF",
                        Phone = Text.GetNumericCharacters(""),
                        CellPhone = Text.GetNumericCharacters(""),
                        Email = billet.Email,
                        BillingAddress = new ProvuSimpleDeliveryAddress
                        {
                            Street = billet.Street,
                            Number = billet.Number,
                            Complement = (billet.Complement ?? string.Empty),
                            ZipCode = billet.Zipcode,
                            City = billet.City,
                            Country = "BR",
                            State = billet.State,
                            District = billet.District
                        },
                        ShippingAddress = new ProvuSimpleDeliveryAddress
                        {
                            Street = billet.Street,
                            Number = billet.Number,
                            Complement = (billet.Complement ?? string.Empty),
                            ZipCode = billet.Zipcode,
                            City = billet.City,
                            Country = "BR",
                            State = billet.State,
                            District = billet.District
                        }
                    },
                    Items = new List<ProvuSimpleItem>(),
                    CallbackUrl = $"{urlCallback}/v1/Provu/webhook/notification/{installAttributes.ClientId}/{saleOrder.SaleOrderID}",
                    ReturnUrl = ""
                };

                // Splits the billet value across the items so the item totals add up to
                // TotalAmount. Each item gets the floored share as price, and the last one also
                // takes the remainder. For example, a value of 100 over 3 items gives 33 each with
                // remainder 1, so the totals are 33, 33 and 34, summing to 100.
                int valorPedido = Math.Floor(billet.Value / saleOrder.Items.Count).ToInt();
                int valorPedidoResto = (billet.Value % saleOrder.Items.Count).ToInt();

                // Each sale order item becomes one line of quantity 1 with no discount; the item's
                // own price and quantity are not sent.
                for (var x = 0; saleOrder.Items.Count > x; x++)
                {
                    provuPayLoadRequest.Items.Add(new ProvuSimpleItem
                    {
                        Id = saleOrder.Items[x].ItemID.ToString(),
                        Name = saleOrder.Items[x].Name,
                        Price = valorPedido,
                        Quantity = 1,
                        Discount = 0,
                        Total = x == (saleOrder.Items.Count - 1) ? valorPedido + valorPedidoResto : valorPedido,
                    });
                }

                var restResponse = PaymentAPI(provuPayLoadRequest);

                // A failed HTTP call is only logged here. The body is still parsed and returned
                // with isSuccess false and the status code, so callers must check isSuccess rather
                // than expect an exception.
                if (!restResponse.IsSuccessful)
                {
                    logger.WriteError(restResponse.ErrorException, $"Erro no método {nameof(ProvuBusiness)}." + System.Reflection.MethodBase.GetCurrentMethod().Name, $"Status: {restResponse.StatusCode} Response: {restResponse.Content}", System.Reflection.MethodBase.GetCurrentMethod());
                }

                ProvuPayLoadResponse provuPayLoadResponse = JsonHelper.Deserialize<ProvuPayLoadResponse>(restResponse.Content);
                // code and isSuccess are taken from the HTTP response, overwriting anything the
                // body may have set.
                provuPayLoadResponse.code = (int)restResponse.StatusCode;
                provuPayLoadResponse.isSuccess = restResponse.IsSuccessful;

                // A denied payment with no message from the provider gets a fixed message so the
                // caller has text to show; a message already returned is kept.
                if (string.IsNullOrEmpty(provuPayLoadResponse.message) && provuPayLoadResponse.status.Equals("denied", StringComparison.CurrentCultureIgnoreCase))
                {
                    provuPayLoadResponse.message = $"{PartnersEnum.Provu} - Solicitação negada.";
                }

                return provuPayLoadResponse;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while parsing the body, is logged and
                // rethrown with its original stack.
                logger.WriteError(ex, $"Erro no método {nameof(ProvuBusiness)}." + System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Reflection.MethodBase.GetCurrentMethod());
                throw;
            }
        }

        /// <summary>
        /// Returns the provider's status for the given transaction id, parsed from a successful
        /// response.
        /// </summary>
        public ProvuStatusResponse InquireBillet(string transactionId)
        {
            try
            {
                var restResponse = StatusAPI(transactionId);

                // Unlike IssueBillet, a non-success response throws with the raw body as its
                // message; the catch below logs it a second time before rethrowing.
                if (!restResponse.IsSuccessful)
                {
                    logger.WriteError(null, $"ProvU: Payments Status", JsonHelper.Serialize(restResponse.Content, false), System.Reflection.MethodBase.GetCurrentMethod());
                    throw new Exception(restResponse.Content);
                }

                ProvuStatusResponse provuStatusResponse = JsonHelper.Deserialize<ProvuStatusResponse>(restResponse.Content);
                logger.WriteMessage($"ProvU: Payments Status", restResponse.Content, System.Reflection.MethodBase.GetCurrentMethod());
                return provuStatusResponse;
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"ProvU: Erro ao consultar status", ex.Message, System.Reflection.MethodBase.GetCurrentMethod());
                throw;
            }
        }

        /// <summary>
        /// Método para o ERP fazer o cancelamento mesmo que tenha sido feito na Provu
        /// </summary>
        public ProvuCancellationResponse Cancellation(SaleOrder saleOrder)
        {
            try
            {
                var partnerBilletID = string.Empty;

                // E-commerce orders take their billet id from the e-commerce transaction and may
                // switch to the credentials of one e-commerce payment provider. Other origins use
                // the Provu billet stored with the sale order.
                if (saleOrder.Origin == SaleOrderOriginEnum.ECommerce)
                {
                    var paymentProvider = new EcommercePaymentProviderBusiness(installAttributes, logger).List().FirstOrDefault(x => x.PaymentProviderID == 13);
                    
                    // Credentials are switched only when all three provider values are present;
                    // otherwise those loaded at construction stay in use.
                    if (paymentProvider != null && paymentProvider.Account != 0 && !string.IsNullOrEmpty(paymentProvider.AccountAPI) && !string.IsNullOrEmpty(paymentProvider.InquireKey))
                    {
                        _account = paymentProvider.Account.ToString();
                        _apiKey = paymentProvider.AccountAPI;
                        _apiToken = paymentProvider.InquireKey;
                    }

                    // The transaction's TransactionID, converted to text, becomes the id sent to
                    // the cancellation endpoint.
                    partnerBilletID = new EcommerceTransactionBusiness(installAttributes, logger).GetTransaction(saleOrder.SaleOrderID).TransactionID.ToString();
                }
                else
                {
                    // Picks the first billet whose partner is Provu; when there is none, the
                    // null-conditional yields null, which the check below treats as nothing to
                    // cancel.
                    partnerBilletID = new SaleOrderBusiness(installAttributes, logger).GetBillets(saleOrder.SaleOrderID).FirstOrDefault(x => x.PartnerID == (int)PartnersEnum.Provu)?.PartnerBilletID;
                }

                // With no Provu billet on record there is nothing to cancel remotely, so success
                // is returned without calling the API.
                if (string.IsNullOrEmpty(partnerBilletID))
                {
                    return new ProvuCancellationResponse { isSuccess = true };
                }

                var restResponse = CancellationAPI(partnerBilletID);

                // A non-success response throws with the raw body as its message and is logged
                // twice, here and in the catch.
                if (!restResponse.IsSuccessful)
                {
                    logger.WriteError(null, $"ProvU: Cancellation", JsonHelper.Serialize(restResponse.Content, false), System.Reflection.MethodBase.GetCurrentMethod());
                    throw new Exception(restResponse.Content);
                }

                ProvuCancellationResponse provuCancellationResponse = JsonHelper.Deserialize<ProvuCancellationResponse>(restResponse.Content);
                logger.WriteMessage($"ProvU: Cancellation", restResponse.Content, System.Reflection.MethodBase.GetCurrentMethod());
                return provuCancellationResponse;
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"ProvU: Erro ao cancelar", ex.Message, System.Reflection.MethodBase.GetCurrentMethod());
                throw;
            }
        }

        public ProvuCancellationResponse Cancellation(RalsaZo.Models.WorkOrder.WorkOrder workOrder)
        {
            try
            {
                // Work orders find their Provu billet the same way as non-e-commerce sale orders
                // and always use the credentials loaded at construction.
                var partnerBilletID = new WorkOrderBusiness(installAttributes, logger).GetBillets(workOrder.WorkOrderID).FirstOrDefault(x => x.PartnerID == (int)PartnersEnum.Provu)?.PartnerBilletID;

                if (string.IsNullOrEmpty(partnerBilletID))
                {
                    return new ProvuCancellationResponse { isSuccess = true };
                }

                var restResponse = CancellationAPI(partnerBilletID);

                if (!restResponse.IsSuccessful)
                {
                    logger.WriteError(null, $"ProvU: Cancellation", JsonHelper.Serialize(restResponse.Content, false), System.Reflection.MethodBase.GetCurrentMethod());
                    throw new Exception(restResponse.Content);
                }

                ProvuCancellationResponse provuCancellationResponse = JsonHelper.Deserialize<ProvuCancellationResponse>(restResponse.Content);
                logger.WriteMessage($"ProvU: Cancellation", restResponse.Content, System.Reflection.MethodBase.GetCurrentMethod());
                return provuCancellationResponse;
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"ProvU: Erro ao cancelar", ex.Message, System.Reflection.MethodBase.GetCurrentMethod());
                throw;
            }
        }

        private RestSharp.RestClient GetRestClient()
        {
            // A new client is built per request, so the headers reflect the credential fields at
            // that moment, including any change made by Cancellation.
            var client = new RestSharp.RestClient(new Uri(_urlApi));
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("API-AppKey", _apiKey);
            client.AddDefaultHeader("API-AppToken", _apiToken);

            return client;
        }

        private RestResponse PaymentAPI(ProvuPayLoadRequest request)
        {
            var client = GetRestClient();
            string serialized = JsonHelper.Serialize(request);
            // The action is relative to the configured base address.
            string action = $"simple/payments";
            var restRequest = new RestSharp.RestRequest(action, Method.Post);
            // The payload is serialized with JsonHelper first, and that same string is both logged
            // and sent as the body.
            restRequest.AddJsonBody(serialized);

            logger.WriteMessage($"{nameof(ProvuBusiness)} - {System.Reflection.MethodBase.GetCurrentMethod().Name}", $"URL: {client.Options.BaseUrl}{action} - Request: {serialized}", System.Reflection.MethodBase.GetCurrentMethod());
            // Execute reports HTTP and transport failures on the returned response rather than
            // throwing, so callers read IsSuccessful, StatusCode and ErrorException.
            var restResponse = client.Execute(restRequest);

            logger.WriteMessage($"{nameof(ProvuBusiness)} - {System.Reflection.MethodBase.GetCurrentMethod().Name}", $"Status: {restResponse.StatusCode} Response: {restResponse.Content}", System.Reflection.MethodBase.GetCurrentMethod());
            return restResponse;
        }

        private RestResponse StatusAPI(string transactionId)
        {
            var client = GetRestClient();
            // The transaction id is placed straight into the path, so an id of "abc" requests
            // "simple/abc/status".
            string action = $"simple/{transactionId}/status";
            var restRequest = new RestSharp.RestRequest(action, Method.Get);

            logger.WriteMessage($"{nameof(ProvuBusiness)} - {System.Reflection.MethodBase.GetCurrentMethod().Name}", $"URL: {client.Options.BaseUrl}{action} - Request: {transactionId}", System.Reflection.MethodBase.GetCurrentMethod());
            var restResponse = client.Execute(restRequest);

            logger.WriteMessage($"{nameof(ProvuBusiness)} - {System.Reflection.MethodBase.GetCurrentMethod().Name}", $"Status: {restResponse.StatusCode} Response: {restResponse.Content}", System.Reflection.MethodBase.GetCurrentMethod());
            return restResponse;
        }

        private RestResponse CancellationAPI(string transactionId)
        {
            var client = GetRestClient();
            string action = $"simple/{transactionId}/cancellations";
            // Cancellation is a POST with no body; the id in the path selects the transaction.
            var restRequest = new RestSharp.RestRequest(action, Method.Post);

            logger.WriteMessage($"{nameof(ProvuBusiness)} - {System.Reflection.MethodBase.GetCurrentMethod().Name}", $"URL: {client.Options.BaseUrl}{action} - Request: {transactionId}", System.Reflection.MethodBase.GetCurrentMethod());
            var restResponse = client.Execute(restRequest);

            logger.WriteMessage($"{nameof(ProvuBusiness)} - {System.Reflection.MethodBase.GetCurrentMethod().Name}", $"Status: {restResponse.StatusCode} Response: {restResponse.Content}", System.Reflection.MethodBase.GetCurrentMethod());
            return restResponse;
        }

        /// <summary>
        /// Uses the installAttributes and logger passed in rather than the instance fields, and
        /// asks BilletBusiness to create the Provu partner payment type.
        /// </summary>
        public void CreateBilletPayment(InstallAttributes installAttributes, ILogger logger)
        {
            var business = new BilletBusiness(installAttributes, logger);
            business.CreatePartnerPaymentType(PartnersEnum.Provu);
        }
    }
}
