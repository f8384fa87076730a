/*
 * Calls a partner's HTTP services: it gets a bearer token with a username/password grant, then
 * posts store, customer, product, payment-method and sales-transaction loads, campaign
 * enrollments, and promotion-consumption checks or deletions using that token. Four RestClient
 * instances are built once in the constructor from configured base URLs and shared by every call,
 * and the logger is shared the same way. Each public method builds its own request, executes it
 * synchronously, and logs the outcome with the elapsed time. The client keeps no token, so callers
 * must call TokenGet first and pass the token value into every other method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Partners.FourReal;
using RalsaZo.Models.Partners.FourReal.Api;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;

namespace RalsaZo.Business.Partners.FourReal
{
    using Configuration = RalsaZo.Library.Configuration;
    public class FourRealApiClient
    {
        /// <summary>
        /// Base URL for the ingestion endpoints (stores, customers, products, payment methods,
        /// sales transactions), set from "FourReal:apiUrlIngestao".
        /// </summary>
        private RestClient restClientIngestao;
        /// <summary>
        /// Base URL shared by both enrollment methods; they hit the same webhook path and differ
        /// only in query parameters and body.
        /// </summary>
        private RestClient restClientAdesao;
        /// <summary>
        /// Used only by TokenGet, which posts to this base URL with an empty path.
        /// </summary>
        private RestClient restClienttoken;
        /// <summary>
        /// Used by both promotion-consumption methods, which post or delete against this base URL
        /// with an empty path.
        /// </summary>
        private RestClient restConsumo;
        private ILogger logger;
        /// <summary>
        /// Credentials read once at construction and sent only by TokenGet as form fields.
        /// </summary>
        private string username;
        private string password;

        /// <summary>
        /// Reads every setting up front, so a configuration change takes effect only for clients
        /// constructed after it.
        /// </summary>
        public FourRealApiClient(ILogger logger)
        {
            this.logger = logger;
            this.username = Configuration.GetString("FourReal:username");
            this.password = Configuration.GetString("FourReal:password");
            this.restClientIngestao = new RestClient(Configuration.GetString("FourReal:apiUrlIngestao"));
            this.restClientAdesao = new RestClient(Configuration.GetString("FourReal:apiUrlAdesao"));
            this.restClienttoken = new RestClient(Configuration.GetString("FourReal:apiUrlToken"));
            this.restConsumo = new RestClient(Configuration.GetString("FourReal:apiUrlConsumo"));
        }


        /// <summary>
        /// Returns the parsed token on success. On failure it returns whatever RestSharp placed in
        /// Data, which callers should not assume holds a usable token.
        /// </summary>
        public TokenResponse TokenGet()
        {
            var path = "";
            // An empty path means the request goes to the token base URL exactly as configured.
            var request = new RestRequest(path, Method.Post);
            // With a form-urlencoded content type, RestSharp sends the three parameters below as
            // form fields in the POST body rather than in the query string.
            request.AddHeader("content-type", "application/x-www-form-urlencoded");
            request.AddParameter("username", username);
            request.AddParameter("password", password);
            request.AddParameter("grant_type", "password");

            // Log label built from path and verb; here the path is empty, so it reads "FourReal --
            // -- Post".
            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            // Started just before Execute, so the logged milliseconds cover the network round trip
            // and little else.
            var sw = Stopwatch.StartNew();
            var response = restClienttoken.Execute<TokenResponse>(request);

            if (!response.IsSuccessful)
            {
                // A fresh GUID goes into both the title and the detail text, so a reported
                // reference can be matched to this single log entry.
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            // On success only the status code is logged, so the token body never reaches the log.
            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            // Parses the raw Content with Newtonsoft instead of returning response.Data, so the
            // TokenResponse's Newtonsoft mapping decides how fields are read.
            var tokenResponse = JsonConvert.DeserializeObject<TokenResponse>(response.Content);

            return tokenResponse;
        }

        /// <summary>
        /// Sends the request as a JSON body with action "adesaocliente2", and reports only whether
        /// the HTTP call succeeded.
        /// </summary>
        public CampaignMembership CampaignMembershipEnroll(CampaignMembershipRequest campaignMembershipRequest, string token)
        {
            var path = string.Format("/api/webhooks/incoming/genericjson");
            var request = new RestRequest(path, Method.Post);

            // The payload is serialized to a string by JsonHelper and passed to AddJsonBody with
            // an explicit content type, so JsonHelper's settings shape what is sent.
            var campaignMembershipJson = JsonHelper.Serialize(campaignMembershipRequest);

            request.AddHeader("Content-Type", "application/json");
            // The token is added to the header as given; an expired or empty token shows up only
            // as a failed response logged below.
            request.AddHeader("Authorization", "Bearer " + token);
            
            request.AddQueryParameter("code", "<FOURREAL_WEBHOOK_CODE>");
            request.AddQueryParameter("action", "adesaocliente2");
            request.AddJsonBody(campaignMembershipJson, "application/json");

            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            var sw = Stopwatch.StartNew();
            var response = restClientAdesao.Execute<CampaignMembership>(request);
            // The result carries only Success, taken from IsSuccessful (transport succeeded and
            // status code in the success range). Any deserialized response data is not copied into
            // it.
            var result = new CampaignMembership() { Success = response.IsSuccessful };
            

            if (!result.Success)
            {
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                // The failure path still returns a non-null object with Success false, so callers
                // can branch on the flag without a null check.
                return result;
            }

            // Unlike TokenGet, the success log here includes the full response Content.
            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return result;

        }


        /// <summary>
        /// Same endpoint and client as CampaignMembershipEnroll, but with action "adesaocliente1".
        /// The store is identified only through query parameters, no body is attached, and the
        /// deserialized Data is returned on both paths.
        /// </summary>
        public CampaignMembership UserMembershipEnroll(CampaignMembershipRequest campaignMembershipRequest,
            string token)
        {
            var path = string.Format($"/api/webhooks/incoming/genericjson");
            var request = new RestRequest(path, Method.Post);

            var campaignMembershipJson = JsonHelper.Serialize(campaignMembershipRequest);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            
            request.AddQueryParameter("code", "<FOURREAL_WEBHOOK_CODE>");
            // CNPJ and Cod_Loja are read straight from the request object, so
            // campaignMembershipRequest must not be null or this line throws before any call is
            // made.
            request.AddQueryParameter("cnpj", campaignMembershipRequest.CNPJ);
            request.AddQueryParameter("codloja", campaignMembershipRequest.Cod_Loja); 
            request.AddQueryParameter("action", "adesaocliente1");

            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            var sw = Stopwatch.StartNew();
            var response = restClientAdesao.Execute<CampaignMembership>(request);
            if (!response.IsSuccessful)
            {
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                // On failure this returns Data as RestSharp left it rather than a flagged object,
                // so callers cannot rely on Success here the way they can with
                // CampaignMembershipEnroll.
                return response.Data;
            }

            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Posts a single store load to the ingestion service and returns the deserialized reply on
        /// both success and failure.
        /// </summary>
        public StoreLoadIngestionResponse StoreLoadIngestion(StoreLoadIngestionRequest storeRequest, string token)
        {
            var path = string.Format($"/api/IE_Ingestao_Carga_Lojas");
            var request = new RestRequest(path, Method.Post);

            var storeJson = JsonHelper.Serialize(storeRequest);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddJsonBody(storeJson, "application/json");

            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            var sw = Stopwatch.StartNew();
            // Execute runs synchronously and reports errors through the response instead of
            // throwing, which is why every outcome flows through the IsSuccessful check below.
            var response = restClientIngestao.Execute<StoreLoadIngestionResponse>(request);
            if (!response.IsSuccessful)
            {
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// The whole customer list goes out as one JSON array in a single POST, so batch size is
        /// set entirely by the caller. The reply is read as a list.
        /// </summary>
        public List<ClientLoadIngestionResponse> ClientLoadIngestion(List<ClientLoadIngestionRequest> customerRequest, string token)
        {
            var path = string.Format($"/api/IE_Ingestao_Carga_Clientes");
            var request = new RestRequest(path, Method.Post);

            var customerJson = JsonHelper.Serialize(customerRequest);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddJsonBody(customerJson, "application/json");

            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            var sw = Stopwatch.StartNew();
            // The generic argument must match the reply's JSON shape. An array is expected here,
            // so a single-object reply would not fill Data.
            var response = restClientIngestao.Execute<List<ClientLoadIngestionResponse>>(request);
            
            if (!response.IsSuccessful)
            {
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Same flow as the customer load: the product list is serialized as one array and the
        /// reply is deserialized as a list of product results.
        /// </summary>
        public List<ProductsLoadIngestionResponse> ProductsLoadIngestion(List<ProductsLoadIngestionRequest> productsRequest, string token)
        {
            var path = string.Format($"/api/IE_Ingestao_Carga_Produtos");
            var request = new RestRequest(path, Method.Post);

            var productJson = JsonHelper.Serialize(productsRequest);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddJsonBody(productJson, "application/json");

            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            var sw = Stopwatch.StartNew();
            // Nothing here batches, filters or deduplicates items, so an empty list is sent as an
            // empty array.
            var response = restClientIngestao.Execute<List<ProductsLoadIngestionResponse>>(request);
            
            if (!response.IsSuccessful)
            {
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Sends payment methods as one JSON array to the ingestion service. The request-building,
        /// logging and return pattern match the other load methods.
        /// </summary>
        public List<PaymentMethodsLoadIngestionResponse> PaymentMethodsLoadIngestion(List<PaymentMethodsLoadIngestionRequest> paymentMethodsRequest, string token)
        {
            var path = string.Format($"/api/IE_Ingestao_Carga_Meios_De_Pagamento");
            var request = new RestRequest(path, Method.Post);

            var productJson = JsonHelper.Serialize(paymentMethodsRequest);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddJsonBody(productJson, "application/json");

            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            var sw = Stopwatch.StartNew();
            // Failures are logged with a GUID reference and then returned as Data, the same as in
            // the other load methods.
            var response = restClientIngestao.Execute<List<PaymentMethodsLoadIngestionResponse>>(request);
            
            if (!response.IsSuccessful)
            {
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Posts sales transactions as one JSON array. The structure is the same as the other
        /// ingestion loads, and only the path and element types differ.
        /// </summary>
        public List<SalesTransactionsLoadIngestionResponse> SalesTransactionsLoadIngestion(List<SalesTransactionsLoadIngestionRequest> salesTransactionsRequest, string token)
        {
            var path = string.Format($"/api/IE_Ingestao_Carga_Transacoes_Vendas");
            var request = new RestRequest(path, Method.Post);
            var productJson = JsonHelper.Serialize(salesTransactionsRequest);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddJsonBody(productJson, "application/json");

            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            var sw = Stopwatch.StartNew();
            // Runs through the ingestion client. The status code and raw content are logged on
            // both branches, so payload replies end up in the log.
            var response = restClientIngestao.Execute<List<SalesTransactionsLoadIngestionResponse>>(request);
            
            if (!response.IsSuccessful)
            {
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// POSTs the consumption request to the consumption base URL itself, since the path is
        /// empty, and returns the deserialized reply.
        /// </summary>
        public ConsumptionPromotionResponse ValidateCretePromotionConsumption(ConsumptionPromotionRequest customerRequest, string token)
        {
            var path = string.Format($"");
            var request = new RestRequest(path, Method.Post);

            var customerJson = JsonHelper.Serialize(customerRequest);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddJsonBody(customerJson, "application/json");

            // With an empty path the log label reads "FourReal --  -- Post", so logs from this
            // method and the delete below are told apart only by the verb.
            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            var sw = Stopwatch.StartNew();
            var response = restConsumo.Execute<ConsumptionPromotionResponse>(request);
            if (!response.IsSuccessful)
            {
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Uses the same URL, payload type and headers as ValidateCretePromotionConsumption, but
        /// with DELETE and the payload sent as a JSON body.
        /// </summary>
        public ConsumptionPromotionResponse DeleteCretePromotionConsumption(ConsumptionPromotionRequest customerRequest, string token)
        {
            var path = string.Format($"");
            var request = new RestRequest(path, Method.Delete);

            var customerJson = JsonHelper.Serialize(customerRequest);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddJsonBody(customerJson, "application/json");

            var apiName = $"FourReal -- {path} -- {request.Method.ToString()}";
            var sw = Stopwatch.StartNew();
            // The DELETE carries a body; RestSharp sends it because AddJsonBody was called, and
            // the reply is deserialized the same way as for the POST.
            var response = restConsumo.Execute<ConsumptionPromotionResponse>(request);
            if (!response.IsSuccessful)
            {
                var catId = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, apiName + " -- ErrorRef:" + catId,
                    $"ErrorRef:{catId}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent(apiName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            // The return behavior matches the POST version: Data is returned on both success and
            // failure, and only the log entry shows which branch was taken.
            return response.Data;
        }
    }
}
