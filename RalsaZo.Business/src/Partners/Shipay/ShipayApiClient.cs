/*
 * Wraps a remote payment API over one RestSharp client whose base URL comes from configuration.
 * There are two sign-in routes: a per-client one (PostPdvAuth, reached through GetTokenShipay)
 * behind the order and wallet calls, and a system-level one (SystemPdvAuth) behind the contract,
 * geo, registration and store calls. Each call signs in first, sends its request with the returned
 * bearer token, and logs the request and the response through the injected logger, mostly with
 * elapsed time. Failures are logged with status and body and then thrown as
 * InvalidOperationException, except in the geo lookups, which return null. GetTokenShipay also
 * writes the fresh token into the client configuration and saves it through PartnersBusiness.
 */
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Shipay;
using RalsaZo.Utils;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using ILogger = RalsaZo.Erp.Interfaces.Logging.ILogger;

namespace RalsaZo.Business.Partners.Shipay
{
    public class ShipayApiClient
    {
        /// <summary>
        /// Built once in the constructor with a fixed base URL and a default JSON Content-Type
        /// header, then shared by every request this instance sends.
        /// </summary>
        RestClient restClient;
        /// <summary>
        /// The request methods call this logger without a null check, so it must be set before any
        /// of them runs; only the constructor tolerates null here.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Used only by GetTokenShipay, to persist the client configuration after each sign-in.
        /// </summary>
        private PartnersBusiness partnersBusiness;

        public ShipayApiClient(ILogger logger, PartnersBusiness partnersBusiness)
        {
            this.logger = logger;
            this.partnersBusiness = partnersBusiness;
            // The URL comes from the logger's AppSettings dictionary when that is present and has
            // at least one entry. With a null logger, null AppSettings or an empty dictionary, the
            // global configuration is read instead; in both cases the key is Shipay:Url.
            var url = logger?.AppSettings == null || logger.AppSettings.Count < 1 ? Library.Configuration.GetString("Shipay:Url", null, true) : Library.Configuration.GetStringFromDictionary(logger.AppSettings, "Shipay:Url", null, true);
            this.restClient = new RestClient(url);
            // As a default header this is sent with every request below, including the GETs and
            // the DELETE that carry no body.
            this.restClient.AddDefaultHeader("Content-Type", "application/json");
        }

        #region Requests

        /// <summary>
        /// Gets a per-client token from the credentials in the request. Any unsuccessful response
        /// is logged and thrown, so callers such as GetTokenShipay only go on after a successful
        /// sign-in.
        /// </summary>
        public virtual ShipayAuthResponse PostPdvAuth(ShipayConfiguration shipayConfiguration, ShipayClientConfiguration clientConfiguration, ShipayAuthRequest request)
        {
            var restRequest = new RestRequest("/pdvauth", Method.Post);
            var requestContent = JsonHelper.Serialize(request, true);
            restRequest.AddJsonBody(requestContent);
            logger.WriteEvent("Shipay -- /pdvauth -- POST -- Request");
            // The stopwatch starts right before Execute, so the logged time covers only the HTTP
            // round trip and not the serialization above.
            var timeExecut = Stopwatch.StartNew();
            RestResponse<ShipayAuthResponse> response = restClient.Execute<ShipayAuthResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                // Only the response status and body go to the log. The request, which holds the
                // access and secret keys, is not written.
                logger.WriteError(response.ErrorException, "Shipay -- /pdvauth -- POST -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                throw new InvalidOperationException("Erro externo ao recuperar token. Verifique suas Credenciais.");
            }

            // On success only the status code is logged and not the body, so the issued access and
            // refresh tokens stay out of the log.
            logger.WriteEvent("Shipay -- /pdvauth -- POST -- Response", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Signs in anew on each call through GetTokenShipay, which also saves the configuration,
        /// before it fetches the list of supported wallet names.
        /// </summary>
        public virtual ShipayWalletsSupportedResponse GetWalletsSupported(ShipayConfiguration shipayConfiguration, ShipayClientConfiguration clientConfiguration, ShipayPosConfiguration shipayPosConfiguration)
        {
            // If sign-in fails, GetTokenShipay throws here and the wallet request is never sent.
            ShipayAuthResponse response = GetTokenShipay(shipayConfiguration, clientConfiguration, shipayPosConfiguration);
            var requestWalletsSupported = new RestRequest("/wallets-supported", Method.Get);
            requestWalletsSupported.AddHeader("Authorization", $"Bearer {response.access_token}");
            logger.WriteEvent("Shipay -- /wallets-supported -- GET -- Request");
            var timeExecut = Stopwatch.StartNew();
            RestResponse<ShipayWalletsSupportedResponse> walletsResponse = restClient.Execute<ShipayWalletsSupportedResponse>(requestWalletsSupported);

            if (!walletsResponse.IsSuccessful)
            {
                logger.WriteError(walletsResponse.ErrorException, "Shipay -- /wallets-supported -- GET -- Response -- ERROR", $"StatusCode: {walletsResponse.StatusCode}; Content: {walletsResponse.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                throw new InvalidOperationException("Erro externo ao obter carteiras disponíveis no Shipay. Tente novamente mais tarde.");
            }

            // Unlike the sign-in calls, this success log includes the full response body.
            logger.WriteEvent("Shipay -- /wallets-supported -- GET -- Response", $"StatusCode: {walletsResponse.StatusCode}; Content: {walletsResponse.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            return walletsResponse.Data;
        }

        /// <summary>
        /// The order body is not written to the log, since it holds the buyer's cpf, email and phone.
        /// </summary>
        public virtual ShipayOrderCreatedResponse PostOrder(ShipayConfiguration shipayConfiguration, ShipayClientConfiguration clientConfiguration, ShipayPosConfiguration shipayPosConfiguration, ShipayOrderRequest request)
        {
            // Sign-in comes first, so a credential failure throws before the order request is
            // built or sent.
            ShipayAuthResponse shipayAuthResponse = this.GetTokenShipay(shipayConfiguration, clientConfiguration, shipayPosConfiguration);

            var requestRestSharp = new RestRequest("/order", Method.Post);
            // The body is serialized to a string here and then handed to AddJsonBody. The string
            // itself is kept out of the log because it carries buyer data.
            var content = JsonHelper.Serialize(request);
            requestRestSharp.AddHeader("Authorization", $"Bearer {shipayAuthResponse.access_token}");
            requestRestSharp.AddJsonBody(content);
            logger.WriteEvent("Shipay -- /order -- POST -- Request");
            var timeExecut = Stopwatch.StartNew();
            RestResponse<ShipayOrderCreatedResponse> response = this.restClient.Execute<ShipayOrderCreatedResponse>(requestRestSharp);

            if (!response.IsSuccessful)
            {
                logger.WriteError(response.ErrorException, "Shipay -- /order -- POST -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                throw new InvalidOperationException("Erro externo ao criar pedido no Shipay. Tente novamente mais tarde.");
            }

            logger.WriteEvent("Shipay -- /order -- POST -- Response", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Reads one order's current state by id with a fresh token. The id is placed in the path
        /// as given, so a null id yields the path /order/.
        /// </summary>
        public virtual ShipayGetOrderResponse GetOrder(ShipayConfiguration shipayConfiguration, ShipayClientConfiguration clientConfiguration, ShipayPosConfiguration shipayPosConfiguration, string orderID)
        {
            ShipayAuthResponse shipayAuthResponse = this.GetTokenShipay(shipayConfiguration, clientConfiguration, shipayPosConfiguration);

            var requestRestSharp = new RestRequest($"/order/{orderID}", Method.Get);
            requestRestSharp.AddHeader("Authorization", $"Bearer {shipayAuthResponse.access_token}");

            logger.WriteEvent($"Shipay -- /order/{orderID} -- POST -- Request");
            var timeExecut = Stopwatch.StartNew();
            RestResponse<ShipayGetOrderResponse> response = this.restClient.Execute<ShipayGetOrderResponse>(requestRestSharp);

            if (!response.IsSuccessful)
            {
                logger.WriteError(response.ErrorException, $"Shipay -- /order/{orderID} -- POST -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                // This exception is thrown only for an unsuccessful HTTP response. The status
                // field of a successful reply is passed back as is and not checked.
                throw new InvalidOperationException("Erro externo ao obter statud do pedido no Shipay. Tente novamente mais tarde.");
            }

            logger.WriteEvent($"Shipay -- /order/{orderID} -- POST -- Response", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Cancels by sending DELETE to the same /order/{id} path that GetOrder reads, again with a
        /// freshly issued token.
        /// </summary>
        public virtual ShipayOrderCanceledResponse PostCancel(ShipayConfiguration shipayConfiguration, ShipayClientConfiguration clientConfiguration, ShipayPosConfiguration shipayPosConfiguration, string orderID)
        {
            ShipayAuthResponse shipayAuthResponse = this.GetTokenShipay(shipayConfiguration, clientConfiguration, shipayPosConfiguration);

            logger.WriteEvent($"Shipay -- /order/{orderID} -- DELETE -- Request");
            var requestRestSharp = new RestRequest($"/order/{orderID}", Method.Delete);
            requestRestSharp.AddHeader("Authorization", $"Bearer {shipayAuthResponse.access_token}");
            var timeExecut = Stopwatch.StartNew();
            RestResponse<ShipayOrderCanceledResponse> response = this.restClient.Execute<ShipayOrderCanceledResponse>(requestRestSharp);

            if (!response.IsSuccessful)
            {
                logger.WriteError(response.ErrorException, $"Shipay -- /order/{orderID} -- POST -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                throw new InvalidOperationException("Erro externo ao cancelar pedido no Shipay. Tente novamente mais tarde.");
            }

            logger.WriteEvent($"Shipay -- /order/{orderID} -- DELETE -- Response", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Returns the full wallet objects (active flag, fee, minimum payment, priority), while
        /// GetWalletsSupported returns names only.
        /// </summary>
        public virtual ShipayGetWalletsResponse GetWallets(ShipayConfiguration shipayConfiguration, ShipayClientConfiguration clientConfiguration, ShipayPosConfiguration shipayPosConfiguration)
        {
            ShipayAuthResponse shipayAuthResponse = this.GetTokenShipay(shipayConfiguration, clientConfiguration, shipayPosConfiguration);
            if(shipayAuthResponse == null)
            {
                return null;
            }

            var requestRestSharp = new RestRequest($"/wallets", Method.Get);
            requestRestSharp.AddHeader("Authorization", $"Bearer {shipayAuthResponse.access_token}");

            logger.WriteEvent("Shipay -- /wallets -- POST -- Request");
            var timeExecut = Stopwatch.StartNew();
            RestResponse<ShipayGetWalletsResponse> response = this.restClient.Execute<ShipayGetWalletsResponse>(requestRestSharp);

            if (!response.IsSuccessful)
            {
                logger.WriteError(response.ErrorException, $"Shipay -- /wallets -- POST -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                throw new InvalidOperationException("Erro externo ao obter carteiras no shipay. Tente novamente mais tarde.");
            }

            logger.WriteEvent($"Shipay -- /wallets -- POST -- Response", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            return response.Data;
        }

        #endregion

        #region Methods
        /// <summary>
        /// The order of steps is: sign in, overwrite clientConfiguration.ShipayAuthentication, then
        /// save the whole serialized configuration. If PostPdvAuth throws, neither the object nor
        /// the stored configuration changes. The caller's clientConfiguration is changed in place,
        /// so it holds the new token after return.
        /// </summary>
        public ShipayAuthResponse GetTokenShipay(ShipayConfiguration shipayConfiguration, ShipayClientConfiguration clientConfiguration, ShipayPosConfiguration shipayPosConfiguration)
        {
            //Gera o Token de requisição
            ShipayApiClient.ShipayAuthResponse response = this.PostPdvAuth(shipayConfiguration, clientConfiguration, new ShipayApiClient.ShipayAuthRequest()
            {
                access_key = clientConfiguration.AccessKey,
                secret_key = clientConfiguration.SecretKey,
                client_id = shipayPosConfiguration.ClientID,
            });


            //Salva o Token na configuração
            clientConfiguration.ShipayAuthentication = ParseResponseAuthentication(response);
            // Every call that needs a token goes through here, so each order, status check, cancel
            // or wallet list signs in again and then writes the whole client configuration back,
            // even when the old token would still serve. (The call asked for the write to go to the
            // subsidiaries too, applyToSubsidiary: true, which this PartnersBusiness does not take.)
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Shipay, JsonHelper.Serialize(clientConfiguration));
            // The value returned is the raw API response and not the stored ShipayAuthentication,
            // so its DateCreatedAccessToken is not the timestamp that was just saved.
            return response;
        }

        /// <summary>
        /// The reverse of ParseResponseAuthentication: it rebuilds the response shape from stored
        /// authentication and keeps the stored creation time.
        /// </summary>
        public ShipayAuthResponse ParseAuthentication(ShipayAuthentication shipayAuthentication)
        {
            return new ShipayAuthResponse()
            {
                access_token = shipayAuthentication.AccessToken,
                refresh_token = shipayAuthentication.RefreshToken,
                DateCreatedAccessToken = shipayAuthentication.DateCreatedAccessToken
            };
        }

        /// <summary>
        /// The creation time is set to the local clock at the moment of conversion, not taken from
        /// the response. A null argument throws NullReferenceException on the first property read.
        /// </summary>
        public ShipayAuthentication ParseResponseAuthentication(ShipayAuthResponse shipayAuthResponse)
        {
            return new ShipayAuthentication()
            {
                AccessToken = shipayAuthResponse.access_token,
                RefreshToken = shipayAuthResponse.refresh_token,
                DateCreatedAccessToken = DateTime.Now
            };
        }

        /// <summary>
        /// The system-level sign-in uses the integration's own access key and PosProductId through
        /// the two-argument ShipayAuthRequest constructor, so secret_key and client_id stay null.
        /// It touches no client configuration and saves nothing.
        /// </summary>
        public virtual ShipayAuthResponse SystemPdvAuth(ShipayConfiguration shipayConfiguration)
        {
            var restRequest = new RestRequest("/pdvsysauth", Method.Post);
            var requestContent = JsonHelper.Serialize(new ShipayAuthRequest(shipayConfiguration.AccessKey, shipayConfiguration.PosProductId), true);
            restRequest.AddJsonBody(requestContent);
            logger.WriteEvent("Shipay -- /pdvsysauth -- POST -- Request");
            var timeExecut = Stopwatch.StartNew();
            RestResponse<ShipayAuthResponse> response = restClient.Execute<ShipayAuthResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                logger.WriteError(response.ErrorException, "Shipay -- /pdvsysauth -- POST -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                throw new InvalidOperationException("Não foi possível obter o acesso ao Shipay. Verifique as credenciais fornecidas e tente novamente.");
            }

            logger.WriteEvent("Shipay -- /pdvsysauth -- POST -- Response", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Returns the response body as a raw string, with no typed deserialization, after a
        /// system-level sign-in.
        /// </summary>
        public virtual string GetContract(ShipayConfiguration shipayConfiguration)
        {
            ShipayAuthResponse authPdv = this.SystemPdvAuth(shipayConfiguration);

            var requestRestSharp = new RestRequest($"/contract/version/", Method.Get);
            requestRestSharp.AddHeader("Authorization", $"Bearer {authPdv.access_token}");

            logger.WriteEvent($"Shipay -- /contract/version -- GET -- Request");
            var timeExecut = Stopwatch.StartNew();
            RestResponse response = this.restClient.Execute(requestRestSharp);

            if (!response.IsSuccessful)
            {
                logger.WriteError(response.ErrorException, $"Shipay -- /contract/version -- GET -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                throw new InvalidOperationException("Erro externo ao obter carteiras no shipay. Tente novamente mais tarde.");
            }

            logger.WriteEvent($"Shipay -- /contract/version -- GET -- Response", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            return response.Content;
        }

        /// <summary>
        /// Only status 200 counts as success here. Any other status, including other 2xx codes, is
        /// logged and returns null instead of throwing, so callers must handle null.
        /// </summary>
        public virtual List<string> GetStates(ShipayConfiguration shipayConfiguration)
        {
            ShipayAuthResponse authPdv = this.SystemPdvAuth(shipayConfiguration);

            var requestRestSharp = new RestRequest($"/geo/ufs", Method.Get);
            requestRestSharp.AddHeader("Authorization", $"Bearer {authPdv.access_token}");

            logger.WriteEvent($"Shipay -- /geo/ufs -- GET -- Request");
            RestResponse response = this.restClient.Execute(requestRestSharp);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                logger.WriteError(response.ErrorException, $"Shipay -- /geo/ufs -- GET -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod());
                return null;
            }

            logger.WriteEvent($"Shipay -- /geo/ufs -- GET -- Response", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod());
            // The body is read as a JSON object and the state list is its top-level property names
            // in document order. For example, {"A":[...],"B":[...]} gives ["A","B"], and the
            // values are ignored.
            var token = JsonHelper.DeserializeToJObject(response.Content, true);
            var listStates = new List<string>();
            foreach (JProperty property in token.Properties())
            {
                listStates.Add(property.Name);
            }
            return listStates;
        }

        /// <summary>
        /// The state code goes into the path as given. The method returns null on a non-200 status,
        /// or when the body deserializes to no Cities object.
        /// </summary>
        public virtual string[] GetCities(ShipayConfiguration shipayConfiguration, string uf)
        {
            ShipayAuthResponse authPdv = this.SystemPdvAuth(shipayConfiguration);

            var requestRestSharp = new RestRequest($"/geo/cities/{uf}", Method.Get);
            requestRestSharp.AddHeader("Authorization", $"Bearer {authPdv.access_token}");

            logger.WriteEvent($"Shipay -- /geo/cities/{uf} -- GET -- Request");
            RestResponse response = this.restClient.Execute(requestRestSharp);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                logger.WriteError(response.ErrorException, $"Shipay -- /geo/cities/{uf} -- GET -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod());
                return null;
            }

            logger.WriteEvent($"Shipay -- /geo/cities/{uf} -- GET -- Response", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod());
            var citiesResponse = JsonHelper.Deserialize<Cities>(response.Content);
            // The null-conditional operator keeps an empty or unparsable body from throwing here;
            // the caller gets null instead.
            return citiesResponse?.cities;
        }

        /// <summary>
        /// Registers through a system-level token. The caller's request object is changed before it
        /// is serialized.
        /// </summary>
        public virtual ShipayRegistrationPubResponse PostRegistrationPub(ShipayConfiguration shipayConfiguration, ShipayRegistrationPub request)
        {
            ShipayAuthResponse authPdv = this.SystemPdvAuth(shipayConfiguration);

            // Any payment_plan the caller set is overwritten by the configured plan before
            // serialization, so the configured value is always the one sent.
            request.payment_plan = shipayConfiguration.PaymentPlan;
            var restRequest = new RestRequest("/registration/pub", Method.Post);
            var requestContent = JsonHelper.Serialize(request);
            restRequest.AddHeader("Authorization", $"Bearer {authPdv.access_token}");
            restRequest.AddJsonBody(requestContent);
            logger.WriteEvent("Shipay -- /registration/pub -- POST -- Request");
            var timeExecut = Stopwatch.StartNew();
            RestResponse response = restClient.Execute(restRequest);

            // The error branch runs only when the response is both unsuccessful and not 200. A 200
            // reply always falls through to the success path below.
            if (!response.IsSuccessful && response.StatusCode != HttpStatusCode.OK)
            {
                logger.WriteError(response.ErrorException, "Shipay -- /registration/pub -- POST -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                // The error body is read as ShipayRegisterError; an empty or non-JSON body (for
                // example a network error) gives no error object, and a generic message is thrown.
                ShipayRegisterError error = JsonHelper.DeserializeToJObject(response.Content, false)?.ToObject<ShipayRegisterError>();
                if (error == null)
                {
                    throw new InvalidOperationException("Erro externo ao realizar cadastro no Shipay. Tente novamente mais tarde.");
                }

                // Both checks are exact string comparisons. A code of "409" with that message
                // gives the duplicate-document text; a "409" with any other message gives the
                // already-registered text; any other code throws the server's own message.
                if (error.code == "409" && error.message == "CNPJ/CPF already in the database")
                {
                    throw new InvalidOperationException($"CNPJ/CPF já cadastrado para outro usuário.");
                }
                else if (error.code == "409")
                {
                    throw new InvalidOperationException("Cadastro já realizado previamente. Verifique seu e-mail.");
                }

                throw new InvalidOperationException(error.message);
            }

            logger.WriteEvent("Shipay -- /registration/pub -- POST -- Response", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            // The success body is deserialized with JsonHelper and not through RestSharp's typed
            // Execute, which matches the untyped Execute call above.
            return JsonHelper.Deserialize<ShipayRegistrationPubResponse>(response.Content);
        }

        /// <summary>
        /// Creates a store point-of-sale through a system-level token and returns the id object
        /// parsed from the response body.
        /// </summary>
        public virtual ShipayClientId CreateBoxInShipay(ShipayConfiguration shipayConfiguration, ShipayCreateBox request)
        {
            ShipayAuthResponse authPdv = this.SystemPdvAuth(shipayConfiguration);

            var restRequest = new RestRequest($"/store-posys", Method.Post);
            var requestContent = JsonHelper.Serialize(request);
            restRequest.AddHeader("Authorization", $"Bearer {authPdv.access_token}");
            restRequest.AddJsonBody(requestContent);
            // Unlike the order call, this one logs the full request body before sending it.
            logger.WriteEvent("Shipay -- /store-posys -- POST -- Request", "Content: " + requestContent);
            var timeExecut = Stopwatch.StartNew();
            RestResponse response = restClient.Execute(restRequest);

            if (!response.IsSuccessful && response.StatusCode != HttpStatusCode.OK)
            {
                logger.WriteError(response.ErrorException, "Shipay -- /store-posys -- POST -- Response -- ERROR", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
                ShipayRegisterError error = JsonHelper.DeserializeToJObject(response.Content, false)?.ToObject<ShipayRegisterError>();
                // The server's message is used when the body parses and has one. Otherwise, for
                // example with an empty body after a network error, the generic text is thrown.
                throw new InvalidOperationException(error?.message ?? "Erro externo ao criar caixa no Shipay. Tente novamente mais tarde.");
            }

            logger.WriteEvent("Shipay -- /store-posys -- POST -- Response", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), timeExecut.ElapsedMilliseconds);
            return JsonHelper.Deserialize<ShipayClientId>(response.Content);
        }
        #endregion

        /// <summary>
        /// One class serves both sign-in flows. The parameterless constructor is filled with
        /// access_key, secret_key and client_id for the client flow, and the two-argument one sets
        /// only access_key and pos_product_id for the system flow.
        /// </summary>
        public class ShipayAuthRequest
        {
            public ShipayAuthRequest() { }
            public ShipayAuthRequest(string Accesskey, string PosProductId)
            {
                access_key = Accesskey;
                pos_product_id = PosProductId;
            }

            public string access_key { get; set; }
            public string secret_key { get; set; }
            public string client_id { get; set; }
            public string pos_product_id { get; set; }
        }
        public class ShipayAuthResponse
        {
            public string access_token { get; set; }
            public string refresh_token { get; set; }
            /// <summary>
            /// Not set by the sign-in calls here. ParseAuthentication fills it from the stored
            /// authentication, and ParseResponseAuthentication does not read it.
            /// </summary>
            public DateTime DateCreatedAccessToken { get; set; }
        }
        public class ShipayWalletsSupportedResponse
        {
            public List<string> wallets { get; set; }
        }
        /// <summary>
        /// The order body that PostOrder sends. Nothing here checks that total matches the sum of
        /// quantity times unit_price over items.
        /// </summary>
        public class ShipayOrderRequest
        {
            public string order_ref { get; set; }
            public string wallet { get; set; }
            public decimal total { get; set; }
            public List<ShipayOrderRequestItem> items { get; set; }
            public ShipayOrderRequestBuyer buyer { get; set; }
        }
        public class ShipayOrderRequestItem
        {
            public string item_title { get; set; }
            public decimal quantity { get; set; }
            public decimal unit_price { get; set; }
        }
        /// <summary>
        /// The buyer data that PostOrder keeps out of the log.
        /// </summary>
        public class ShipayOrderRequestBuyer
        {
            public string cpf { get; set; }            
            public string email { get; set; }
            public string first_name { get; set; }
            public string last_name { get; set; }
            public string phone { get; set; }
        }
        /// <summary>
        /// The reply to PostOrder. It carries the remote order_id that GetOrder and PostCancel
        /// take, along with the QR code data.
        /// </summary>
        public class ShipayOrderCreatedResponse
        {
            public string order_id { get; set; }
            public string qr_code { get; set; }
            public string qr_code_text { get; set; }
            public string status { get; set; }
        }
        /// <summary>
        /// The buyer as GetOrder returns it. It uses a generic document field where the request
        /// buyer has cpf, and adds address, city and state.
        /// </summary>
        public class ShipayBuyerInfo
        {
            public string address { get; set; }
            public string city { get; set; }
            public string document { get; set; }
            public string email { get; set; }
            public string first_name { get; set; }
            public string last_name { get; set; }
            public string phone { get; set; }
            public string state { get; set; }
        }
        public class ShipayGetOrderResponse
        {
            public ShipayBuyerInfo buyer_info { get; set; }
            public string created_at { get; set; }
            public string external_id { get; set; }
            /// <summary>
            /// Reuses the request item type, so the items read back have the same title, quantity
            /// and unit price fields that were sent.
            /// </summary>
            public List<ShipayOrderRequestItem> items { get; set; }
            public string order_id { get; set; }
            /// <summary>
            /// Both paid_amount and total_order are decimal, like the request amounts. Comparing
            /// them shows how much of the order has been paid.
            /// </summary>
            public decimal paid_amount { get; set; }
            public string status { get; set; }
            public decimal total_order { get; set; }
            public string updated_at { get; set; }
            public string wallet { get; set; }
        }
        public class ShipayOrderCanceledResponse
        {
            public string order_id { get; set; }
            public string status { get; set; }
        }

        /// <summary>
        /// One entry of the GetWallets list. minimum_payment and wallet_fee are decimal, and
        /// priority is an integer.
        /// </summary>
        public class ShipayWallet
        {
            public bool active { get; set; }
            public bool favorite { get; set; }
            public string id { get; set; }
            public decimal minimum_payment { get; set; }
            public string name { get; set; }
            public int priority { get; set; }
            public decimal wallet_fee { get; set; }
        }

        public class ShipayGetWalletsResponse
        {
            public List<ShipayWallet> wallets { get; set; }
        }
    }
}
