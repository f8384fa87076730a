/*
 * Wraps the payment partner's REST API: registering merchants, issuing and querying billets,
 * authorizing, querying and reversing card payments, and finding or creating card holders, all
 * through one RestSharp client built from configuration. Every public method except Auth starts by
 * calling Auth. Auth in turn asks the API to encrypt the configured password, so each operation
 * makes at least three HTTP requests and uses a freshly issued token. The billet and card request
 * builders first resolve a card holder UUID: they search, and create a holder when the search code
 * is not "0". Only after that is the main call authenticated. On failure, each call logs a new
 * GUID error reference with the status and body, then throws a plain Exception that carries only
 * that reference.
 */
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Onipay;
using RalsaZo.Utils;
using Microsoft.AspNetCore.Http;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;

namespace RalsaZo.Business.Partners.Onipay
{
    /// <summary>
    /// Keeps no per-call state beyond the shared RestClient and values read from configuration in
    /// the constructor, so every call builds its own request, headers and token from scratch.
    /// </summary>
    public class OnipayApiClient
    {
        /// <summary>
        /// Created once with the configured base URL; every method passes only a relative resource
        /// path, which RestSharp appends to that base.
        /// </summary>
        private RestClient restClient;
        private RalsaZo.Erp.Interfaces.Logging.ILogger logger;
        /// <summary>
        /// The three card transaction UUIDs are chosen by installment count in
        /// GetTransactionUuidByInstallments: one for a single installment, one for 2 to 6, and one
        /// for 7 and above.
        /// </summary>
        private readonly string TransactionUuidCard_1x;
        private readonly string TransactionUuidCard_2_6x;
        private readonly string TransactionUuidCard_7_12x;
        /// <summary>
        /// The invoice template and billet transaction UUIDs are copied unchanged into every billet
        /// request built by BuildBilletCreateRequest.
        /// </summary>
        private readonly string InvoiceTemplateUUID;
        private readonly string TransactionUuidBillet;
        /// <summary>
        /// Prefixes every log title and exception message, so all entries from this client can be
        /// found under one tag.
        /// </summary>
        private string logPrefix = "Onipay";

        /// <summary>
        /// Reads the transaction and template UUIDs from configuration once, so configuration
        /// changes made after construction don't reach an existing instance.
        /// </summary>
        public OnipayApiClient(RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.logger = logger;
            var options = new RestClientOptions(Library.Configuration.GetString("Onipay:Url"))
            {
                MaxTimeout = -1
            };
            restClient = new RestClient(options);

            TransactionUuidCard_1x = Library.Configuration.GetString("Onipay:TransactionUuidCard_1x");
            TransactionUuidCard_2_6x = Library.Configuration.GetString("Onipay:TransactionUuidCard_2_6x");
            TransactionUuidCard_7_12x = Library.Configuration.GetString("Onipay:TransactionUuidCard_7_12x");
            InvoiceTemplateUUID = Library.Configuration.GetString("Onipay:InvoiceTemplateUUID");
            TransactionUuidBillet = Library.Configuration.GetString("Onipay:TransactionUuidBillet");
        }

        #region Authenticate methods

        /// <summary>
        /// Gets a fresh token for one API call: it encrypts the password remotely, posts the
        /// credentials, and returns the deserialized body whose token the other methods send as
        /// requester-token. Success is judged on the HTTP result alone; the response code in the
        /// body is not checked.
        /// </summary>
        public AuthResponse Auth()
        {
            var request = new AuthRequest();
            // The encryption is a separate HTTP call. If it fails, GetEncriptedValue throws, and
            // no auth request is sent.
            request.requesterPassword = GetEncriptedValue(Library.Configuration.GetString("Onipay:RequesterPassword"));
            request.requesterId = Library.Configuration.GetString("Onipay:RequestId");

            string resource = string.Format("/acquire/auth");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            // Each request gets a new random number from GetRequestUuid, sent as its decimal text,
            // for example "234567891".
            restRequest.AddHeader("unique-trx-id", GetRequestUuid().ToString());
            restRequest.AddHeader("working-operation-uuid", Library.Configuration.GetString("Onipay:WorkinOperationUuid"));

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";
            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content);

            // Only the requester id is logged. The encrypted password in the body is kept out of
            // this log entry.
            logger.WriteEvent($"{logMethodUrl} -- Request", $"RequesterId: {request.requesterId}");

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<AuthResponse>(restRequest);

            // Both checks are needed: IsSuccessful is false for transport errors, and the explicit
            // 200 check also rejects any other 2xx status. A failure does not return null; it ends
            // in the throw below.
            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                // The same GUID goes into the error log and the thrown message, so a reported
                // error can be matched to the logged status code and response body.
                var errorRef = Guid.NewGuid().ToString();
                // The request-failure exception (if any), the elapsed milliseconds and the current
                // method are passed to the logger together with the reference.
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao autenticar -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            // Data can be null if a 200 body doesn't deserialize into AuthResponse. Callers read
            // .token from it directly.
            return response.Data;
        }

        /// <summary>
        /// Asks the remote /utils/AES128Encript endpoint to encrypt a value with the configured
        /// key. Both key and value travel as request headers, not in a body, and the plain-text
        /// body of the reply is returned.
        /// </summary>
        private string GetEncriptedValue(string toEncript)
        {
            string resource = string.Format("/utils/AES128Encript");
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            restRequest.AddHeader("Accept", "text/plain");
            restRequest.AddHeader("encript-key", Library.Configuration.GetString("Onipay:EncriptKey"));
            restRequest.AddHeader("encript-value", toEncript);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(restRequest);

            // Only IsSuccessful is checked here. Unlike the other calls, any successful status is
            // accepted, not just 200.
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao criptografar valor -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            // The raw body text is returned exactly as received and becomes requesterPassword in
            // Auth.
            return response.Content;
        }

        /// <summary>
        /// Produces the number used for the unique-trx-id header. Example: if the random bytes read
        /// as -1234567890, then -1234567890 % 999999999 = -234567891, Math.Abs gives 234567891, and
        /// adding min (0) leaves 234567891.
        /// </summary>
        private long GetRequestUuid()
        {
            // A new Random is created on every call, and the value is not checked for uniqueness
            // against earlier requests.
            Random random = new Random();
            long min = 0;
            long max = 999999999;

            byte[] _uint64Buffer = new byte[8];
            random.NextBytes(_uint64Buffer);
            // The modulo is taken before Math.Abs, so the value passed to Abs is always within
            // ±999999998 and cannot overflow. The result therefore lies between 0 and 999999998
            // inclusive.
            return Math.Abs(
               BitConverter.ToInt64(_uint64Buffer, 0) % (max - min)
               ) + min;
        }

        #endregion

        #region EC

        /// <summary>
        /// Registers a merchant and always returns a merchant UUID and gateway UUID. On a normal
        /// success ("0") it returns the API's response; when the API answers "13003" it looks up
        /// the existing merchant instead.
        /// </summary>
        public MerchantAddResponse CreateEC(MerchantAddRequest request)
        {
            // Overwrites fields on the caller's request object. Any productAcquireTemplateUUID
            // list the caller set is replaced by a one-element list from configuration.
            request.operationUUID = Library.Configuration.GetString("Onipay:WorkinOperationUuid");
            request.productAcquireTemplateUUID = new List<string>();
            request.productAcquireTemplateUUID.Add(Library.Configuration.GetString("Onipay:ProductAcquireTemplateUuid"));

            // The token is fetched only after the request body is prepared; SearchEC below fetches
            // another token of its own.
            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            string resource = string.Format("/acquire/merchant/add");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";
            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content);

            logger.WriteEvent($"{logMethodUrl} -- Request", $"Content: {content}");

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<MerchantAddResponse>(restRequest);

            // The conditions short-circuit, so response.Data is read only when the call succeeded
            // with 200. Any response code other than "0" or "13003" is treated as a failure.
            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK || (response.Data.responseCode != "0" && response.Data.responseCode != "13003"))
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao cadastrar novo EC -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            // "0" returns the API's own response object unchanged.
            if (response.Data.responseCode == "0")
                return response.Data;
            else
            {
                //Caso o erro 13003 seja o retorno, quer dizer que o EC já foi cadastrado, logo deve ser feito uma consulta para obter os dados necessários para respostas

                var searchReponse = SearchEC(request.merchantInfo.entity.vatNumber);

                // The response code is kept as "13003", so callers can tell an existing merchant
                // from a new one. The gateway UUID is taken from the first product the search
                // returns.
                return new MerchantAddResponse()
                {
                    responseCode = response.Data.responseCode,
                    merchantUUID = searchReponse.entity.idUUID,
                    gatewayUuid = searchReponse.products.FirstOrDefault().productUUID
                };
            }
        }

        /// <summary>
        /// Looks up a merchant by VAT number with a POST body rather than a query string. Only
        /// response code "0" is accepted, so a search that finds nothing must be reported by the
        /// API with another code, which makes this method throw.
        /// </summary>
        public MerchantSearchResponse SearchEC(string vatNumber)
        {
            var request = new MerchantSearchRequest();
            request.vatNumber = vatNumber;

            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            string resource = string.Format("/acquire/merchant/merchantInfo/search");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";
            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content);
            logger.WriteEvent($"{logMethodUrl} -- Request", $"Content: {content}");

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<MerchantSearchResponse>(restRequest);

            // Unlike SearchCardHolder, this search also rejects non-"0" response codes, so callers
            // never see an unsuccessful search result.
            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK || response.Data.responseCode != "0")
            {

                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao buscar EC -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        #endregion

        #region Billet methods

        /// <summary>
        /// Creates a billet for an order and returns the API's response only when its code is "0".
        /// </summary>
        public BilletCreateResponse CreateBillet(string merchantUUID, int installID, OnipayOrder order)
        {
            // The request is built before Auth runs. Building it already performs the card holder
            // search, and possibly a creation, each with its own Auth call, so a billet can leave
            // a new card holder behind even when the billet call itself fails.
            var request = BuildBilletCreateRequest(merchantUUID, installID, order);

            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            string resource = string.Format("/acquire/invoice/create");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";
            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content);

            logger.WriteEvent($"{logMethodUrl} -- Request", $"Content: {content}");

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BilletCreateResponse>(restRequest);

            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK || response.Data.responseCode != "0")
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao criar boleto -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Assembles the billet body: it resolves the webhook callback URL, resolves or creates the
        /// card holder, and copies order values and the configured UUIDs into the request.
        /// </summary>
        private BilletCreateRequest BuildBilletCreateRequest(string merchantUUID, int installID, OnipayOrder order)
        {
            // The environment and the B2C site type are used only to resolve the API base URL for
            // the callback.
            ApplicationEnvironmentEnum environment = Application.GetEnvironment(null);
            int siteType = (int)RalsaZo.Models.Enums.SiteType.B2C;

            string callbackUrl = null;
            // Only in Development is a dedicated callback base read from configuration. In every
            // other environment callbackUrl is still null at the next check.
            if (environment == ApplicationEnvironmentEnum.Development)
            {
                callbackUrl = Library.Configuration.GetString("OniPay:DevCallbackUrl");
            }
            // If the Development setting is absent or empty, the normal API URL is used. A null
            // URL becomes "", which would leave only the relative path below.
            if (string.IsNullOrEmpty(callbackUrl))
            {
                callbackUrl = Application.GetApiUrl(environment, siteType, installID) ?? "";
            }
            // The install ID is appended to the webhook path. For example, base B with installID 7
            // gives B + "/v1/Onipay/webhook/billet/7".
            callbackUrl += $"/v1/Onipay/webhook/billet/{installID}";

            // The card holder becomes the billet's origin and the merchant its destination.
            string cardHolderUUID = GetCardHolderUUID(merchantUUID, installID, order);

            // Total is converted with en-US culture, which matters when Total is text: "150.75" is
            // then read as 150.75 whatever the server culture. Due date and display date both come
            // from DateUtils.GetNextDaysUseful(IssueDate, 3) in yyyy-MM-dd form. amountDisplay is
            // the items' Amount sum cast to int, so any fraction is dropped. externalReference
            // joins install and order IDs, for example 7 and 1234 give "7-1234".
            var request = new BilletCreateRequest()
            {
                amount = Convert.ToDecimal(order.Total, new CultureInfo("en-US")),
                invoiceTemplateUUID = InvoiceTemplateUUID,
                transactionUUID = TransactionUuidBillet,
                originUUID = cardHolderUUID,
                destinationUUID = merchantUUID,
                dateDue = DateUtils.GetNextDaysUseful(order.IssueDate, 3).ToString("yyyy-MM-dd"),
                dateDueDisplay = DateUtils.GetNextDaysUseful(order.IssueDate, 3).ToString("yyyy-MM-dd"),
                amountDisplay = (int)order.Items.Sum(x => x.Amount),
                transactionType = 1,
                softDescriptor = "Boleto RalsaZo",
                externalReference = $"{installID}-{order.SaleOrderID}",
                callBackInvoiceInfoURL = callbackUrl
            };

            return request;
        }

        /// <summary>
        /// Fetches a billet by UUID with a GET, placing the UUID in the path. Nothing is logged
        /// before sending, and only response code "0" is accepted.
        /// </summary>
        public BilletGetResponse GetBillet(string billetUUID)
        {
            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            // The UUID is inserted into the path exactly as given by string.Format.
            string resource = string.Format("/acquire/invoice/invoiceInfo/{0}", billetUUID);
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BilletGetResponse>(restRequest);

            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK || response.Data.responseCode != "0")
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao consultar boleto -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        #endregion

        #region Card methods

        /// <summary>
        /// Authorizes and captures a card payment. The merchantUUID is used only to find or create
        /// the card holder, and gatewayUuid goes only into the gateway-uuid header.
        /// </summary>
        public CardAuthorizeResponse CardAuthorize(string merchantUUID, string gatewayUuid, int installID, OnipayOrder order, PaymentInformation paymentInformation)
        {
            // As with billets, building the request runs the card holder search or creation, with
            // separate Auth calls, before this call's own token is fetched.
            var request = BuildCardAuthorizeRequest(merchantUUID, installID, order, paymentInformation);

            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            string resource = string.Format("/acquire/card/authorize");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);
            restRequest.AddHeader("gateway-uuid", gatewayUuid);
            // The body is serialized by JsonHelper and added with AddJsonBody, the same as in the
            // other methods.
            restRequest.RequestFormat = DataFormat.Json;

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";
            // Unlike most calls, no request event is written before sending, so the serialized
            // body with the card fields is not logged here.
            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content);

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<CardAuthorizeResponse>(restRequest);

            // Fails on a non-200 status, a response code other than "0", or a first capture whose
            // status_code is "9". IsSuccessful is not checked, but a non-200 status already trips
            // the first test.
            if (response.StatusCode != System.Net.HttpStatusCode.OK || response.Data.responseCode != "0" || response.Data.captures.FirstOrDefault().status_code == "9")
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao autorizar cartão -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Builds the card authorization body. It decides the callback URL, resolves the card
        /// holder, picks the transaction UUID from the installment count, and normalizes the card
        /// fields.
        /// </summary>
        private CardAuthorizeRequest BuildCardAuthorizeRequest(string merchantUUID, int installID, OnipayOrder order, PaymentInformation paymentInformation)
        {
            ApplicationEnvironmentEnum environment = Application.GetEnvironment(null);
            int siteType = (int)RalsaZo.Models.Enums.SiteType.B2C;
            string callBackUrl = string.Empty;
            // A callback URL is set only outside Development. In Development the empty string is
            // sent, unlike billets, where Development can use a configured override.
            if (environment != ApplicationEnvironmentEnum.Development)
            {
                // A null API URL interpolates as empty, leaving only the relative webhook path
                // with the install ID.
                callBackUrl = $"{Application.GetApiUrl(environment, siteType, installID)}/v1/Onipay/webhook/card/{installID}";
            }

            string cardHolderUUID = GetCardHolderUUID(merchantUUID, installID, order);

            // Capture and billing are requested in the same call. merchantOrderId uses the same
            // "installID-SaleOrderID" form as the billet's externalReference. The card number goes
            // through Text.GetNumericCharacters, the month is padded ("3" becomes "03"), and "20"
            // is prefixed to the year text, so the year is expected as two digits.
            var request = new CardAuthorizeRequest()
            {
                amount = Convert.ToDecimal(order.Total, new CultureInfo("en-US")),
                installments = paymentInformation.Installments,
                capture = true,
                processBillingOnline = true,
                transactionUUID = GetTransactionUuidByInstallments(paymentInformation.Installments),
                transactionType = 1,
                merchantOrderId = $"{installID}-{order.SaleOrderID}",
                callBackPaymentInfoURL = callBackUrl,
                softDescriptor = "FENNOVIO",
                cardHolder = new CardHolder()
                {
                    entity = new EntityCardHolder()
                    {
                        idUUID = cardHolderUUID
                    }
                },
                card = new Card()
                {
                    name = paymentInformation.CreditCardHolder,
                    pan = Text.GetNumericCharacters(paymentInformation.CreditCardNumber),
                    securityCode = paymentInformation.CreditCardSecurityCode,
                    expirationMonth = paymentInformation.CreditCardExpiryMonth.PadLeft(2, '0'),
                    expirationYear = "20" + paymentInformation.CreditCardExpiryYear
                }
            };

            return request;
        }

        /// <summary>
        /// Fetches a card payment's details by transaction UUID placed in the path, accepting only
        /// response code "0". No request event is logged, since there is no body.
        /// </summary>
        public CardGetResponse GetCard(string transactionUUID)
        {
            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            string resource = string.Format("/acquire/card/paymentInfo/{0}", transactionUUID);
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<CardGetResponse>(restRequest);

            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK || response.Data.responseCode != "0")
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao consultar card -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Reverses a card payment. The transaction UUID is sent as paymentToken, together with the
        /// amount to reverse, and the gateway UUID goes in a header.
        /// </summary>
        public CardReverseResponse CardReverse(string merchantUUID, string gatewayUuid, string transactionUUID, decimal amount)
        {
            var request = new CardReverseRequest();
            request.paymentToken = transactionUUID;
            request.amount = amount;

            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            string resource = string.Format("/acquire/card/reverse");
            // This is the only call sent with PUT.
            RestRequest restRequest = new RestRequest(resource, Method.Put);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);
            restRequest.AddHeader("gateway-uuid", gatewayUuid);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";
            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content);

            // The logged body contains the payment token and the amount.
            logger.WriteEvent($"{logMethodUrl} -- Request", $"Content: {content}");

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<CardReverseResponse>(restRequest);

            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK || response.Data.responseCode != "0")
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao cacelar pagamento com cartão -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Asks the API for a card's brand and returns the response's responseMessage text rather
        /// than a separate brand field.
        /// </summary>
        private string GetCardBrand(string cardNumber)
        {
            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            // The card number is passed through Text.GetNumericCharacters and then placed in the
            // URL path, so it appears in logMethodUrl and in both log titles below.
            string resource = String.Format("/utils/cardBrand/{0}", Text.GetNumericCharacters(cardNumber));
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<CardBrandResponse>(restRequest);

            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK || response.Data.responseCode != "0")
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao consultar brand -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data.responseMessage;
        }

        /// <summary>
        /// Maps the installment count to a configured transaction UUID. For example 1 gives the 1x
        /// UUID; 4 gives the 2–6x UUID; 7, and also 18, give the 7–12x UUID, since there is no
        /// upper bound; and 0 or a negative count falls through to the 1x UUID.
        /// </summary>
        private string GetTransactionUuidByInstallments(int installments)
        {
            if (installments >= 2 && installments <= 6)
            {
                return TransactionUuidCard_2_6x;
            }
            else if (installments >= 7)
            {
                return TransactionUuidCard_7_12x;
            }
            else
            {
                return TransactionUuidCard_1x;
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Searches for a card holder by install, client and VAT number. Only the HTTP result is
        /// checked, so a not-found answer comes back as data, and GetCardHolderUUID decides what to
        /// do from responseCode.
        /// </summary>
        private CardHolderSearchResponse SearchCardHolder(int installID, int clientID, string vatNumber)
        {
            var request = new CardHolderSearchRequest(installID, clientID, vatNumber);

            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            string resource = string.Format("/acquire/cardHolder/cardHolderInfo/search");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";
            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content);

            logger.WriteEvent($"{logMethodUrl} -- Request", $"Content: {content}");

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<CardHolderSearchResponse>(restRequest);

            // Response codes are deliberately not tested here; rejecting non-"0" codes would stop
            // GetCardHolderUUID from reaching its create branch.
            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // This message reuses the merchant search wording, so the error reference and the
                // logged resource path are what identify a card holder search failure.
                throw new Exception($"{logPrefix} ApiClient -- Erro ao buscar EC -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Creates a card holder from the order's client and billing data and returns the response
        /// only when its code is "0".
        /// </summary>
        private CardHolderCreateResponse CreateCardHolder(string merchantUUID, int installID, OnipayOrder order)
        {
            var request = BuildCreateCardHolder(merchantUUID, installID, order);

            var authenticatedResponse = Auth();
            var requestId = Library.Configuration.GetString("Onipay:RequestId");
            var uniqueTransactionId = GetRequestUuid().ToString();
            var token = authenticatedResponse.token;

            string resource = string.Format("/acquire/cardHolder/add/basic");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("requester-id", requestId);
            restRequest.AddHeader("unique-trx-id", uniqueTransactionId);
            restRequest.AddHeader("requester-token", token);

            string logMethodUrl = $"{logPrefix} -- {resource} -- {restRequest.Method}";
            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content);

            logger.WriteEvent($"{logMethodUrl} -- Request", $"Content: {content}");

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<CardHolderCreateResponse>(restRequest);

            if (!response.IsSuccessful || response.StatusCode != System.Net.HttpStatusCode.OK || response.Data.responseCode != "0")
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logMethodUrl} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{logPrefix} ApiClient -- Erro ao criar CardHolder -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logMethodUrl} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Maps order and client data onto the card holder body. The billing address is copied into
        /// both mainAddress and billingAddress, the mobile number is used when not empty and the
        /// phone otherwise, and the VAT number goes through Text.GetNumericCharacters.
        /// </summary>
        private CardHolderCreateRequest BuildCreateCardHolder(string merchantUUID, int installID, OnipayOrder order)
        {
            // Passes the install ID, client ID, processed VAT number and merchant UUID to the
            // constructor, which receives the same values that SearchCardHolder uses to look the
            // holder up.
            var request = new CardHolderCreateRequest(installID, order.ClientID, Text.GetNumericCharacters(order.GetVatNumber()), merchantUUID)
            {
                // These nested initializers have no "new", so they set members on the cardHolder
                // and entity objects the constructor created; if the constructor left either null,
                // this would throw NullReferenceException. The two addresses do use "new" and
                // replace whatever was there.
                cardHolder =
                {
                    entity =
                    {
                        name = order.Client.OfficialName,
                        phoneCelular = Text.GetNumericCharacters(!string.IsNullOrEmpty(order.Client.Mobile) ? order.Client.Mobile : order.Client.Phone),
                        email = order.Client.Email,
                        vatNumber = Text.GetNumericCharacters(order.GetVatNumber()),
                        entityTypeId = 1,
                        genderId = 0,
                        politicalExposure = 0,
                        obs = "",
                        birthDate = order.Client.Birthday.ToString(),
                        id = 0
                    },
                    mainAddress = new Address()
                    {
                        street = order.BillingAddress.Address,
                        portNumber = order.BillingAddress.Number,
                        complement = order.BillingAddress.Complement,
                        location = order.BillingAddress.District,
                        city = order.BillingAddress.City,
                        state = order.BillingAddress.State,
                        zipCode = order.BillingAddress.Zipcode,
                        addressType = order.BillingAddress.AddressTypeID
                    },
                    billingAddress = new Address()
                    {
                        street = order.BillingAddress.Address,
                        portNumber = order.BillingAddress.Number,
                        complement = order.BillingAddress.Complement,
                        location = order.BillingAddress.District,
                        city = order.BillingAddress.City,
                        state = order.BillingAddress.State,
                        zipCode = order.BillingAddress.Zipcode,
                        addressType = order.BillingAddress.AddressTypeID
                    },
                },
                operationUUID = Library.Configuration.GetString("Onipay:WorkinOperationUuid"),
                cardHolderPortalInfo = new CardHolderPortalInfo()
                {
                    sendCreationNotification = false,
                    tokenStepTwoCreationMode = false,
                    comunicationChannel = 1

                }
            };

            // Birthday is sent as its default ToString() output, so its format follows the current
            // culture.
            return request;
        }

        /// <summary>
        /// Returns the UUID of an existing card holder, or of a newly created one. Each call makes
        /// at least two HTTP requests (search and its Auth), and a creation adds two more.
        /// </summary>
        private string GetCardHolderUUID(string merchantUUID, int installID, OnipayOrder order)
        {
            var cardHoldersearchResponse = SearchCardHolder(installID, order.ClientID, Text.GetNumericCharacters(order.GetVatNumber()));

            // Only code "0" is treated as found; any other code, whether not-found or otherwise,
            // leads to creating a holder.
            if (cardHoldersearchResponse.responseCode == "0")
            {
                return cardHoldersearchResponse.cardHolder.entity.idUUID;
            }
            else
            {
                // Creation uses the same order data, so the new holder should be found by later
                // searches with the same install, client and VAT number.
                var response = CreateCardHolder(merchantUUID, installID, order);
                return response.cardHolderUUID;
            }
        }

        #endregion
    }
}
