/*
 * Wraps the Vindi REST API for customers, plans, plan items, products and payment methods behind
 * synchronous methods. Each method issues one HTTP call through a single RestClient that the
 * constructor builds from configuration. Every call follows the same path: build the resource path
 * and verb, optionally serialize and log a JSON body, start a stopwatch, and execute with
 * deserialization into a typed response. It then logs either an error entry tagged with a fresh
 * GUID reference or an OK entry with status, body and elapsed milliseconds. Both outcomes return
 * the response's Data, so no method here raises an exception for a failed status. The constructor
 * sets the shared client and logger, and every method depends on both.
 */
namespace RalsaZo.Business.Partners.Vindi
{
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Library;
    using RalsaZo.Models.Partners.Vindi;
    using RalsaZo.Models.Partners.Vindi.ViewModels;
    using RalsaZo.Utils;
    using RestSharp;
    using RestSharp.Authenticators;
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Web;

    /// <summary>
    /// Classe para gerenciar planos, clientes, produtos, assinaturas, faturas com a Vindi
    /// </summary>
    public partial class VindiApiClient
    {
        #region Properties

        /// <summary>
        /// Shared by every call in the class and created once in the constructor with the base URL
        /// and Basic authentication, so each method only supplies a relative resource path and a
        /// verb.
        /// </summary>
        RestClient restClient;
        /// <summary>
        /// Receives a Request entry before each call that carries a body, and one OK or error entry
        /// after every call, with its elapsed time.
        /// </summary>
        ILogger logger;

        #endregion

        #region Constructors 

        /// <summary>
        /// Inicializa componentes necessários para realizar o processamento
        /// </summary>
        /// <param name="logger">Instancia do Logger</param>
        public VindiApiClient(ILogger logger)
        {
            // Stored before the client is built; every method writes to it, so a null logger would
            // surface as a NullReferenceException at the first logging call rather than here.
            this.logger = logger;

            #region Params

            // The access key is read from the "Vindi:AccessKey" configuration entry and becomes
            // the Basic authentication user name on the next statement.
            string accessKey = Configuration.GetString("Vindi:AccessKey");

            #endregion

            // The base URL comes from "Vindi:Url", and resource paths such as /v1/customers are
            // resolved against it. HttpBasicAuthenticator sends the access key as the user name
            // with an empty password, so every request executed by this client is authenticated
            // the same way.
            this.restClient = new RestClient(new RestClientOptions(Configuration.GetString("Vindi:Url"))
            {
                Authenticator = new HttpBasicAuthenticator(accessKey, "")
            });

            // Added as a default header, so it goes out on every request from this client,
            // including the GET and DELETE calls that carry no body.
            this.restClient.AddDefaultHeader("Content-Type", "application/json");
        }

        #endregion

        #region Customer

        /// <summary>
        /// Cria um cliente
        /// </summary>
        /// <param name="request">Cliente a ser criado</param>
        public CustomerResponse CustomerCreate(Customer request)
        {
            // The same path serves creation here with POST and listing in CustomerList with GET;
            // the verb alone selects the operation.
            string resource = $"/v1/customers";
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            // Prefix for every log title of this call. Method.Post formats as "Post", giving
            // "Vindi -- /v1/customers -- Post", to which " -- Request", " -- OK" or " --
            // ErrorRef:<guid>" is appended later.
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            // Serialized once, so the same string is both attached as the body and written to the
            // log below.
            string jsonContent = JsonHelper.Serialize(request);

            restRequest.AddJsonBody(jsonContent);

            // Logged before the call is sent, so the outgoing payload is on record even when the
            // call later fails.
            this.logger.WriteEvent($"{logDescription} -- Request", $"Content: {jsonContent}");

            // Started after serialization and the request log, so the reported milliseconds cover
            // the HTTP round trip and deserialization, not the preparation.
            Stopwatch timer = Stopwatch.StartNew();

            // Execute runs synchronously and attempts to deserialize the body into
            // CustomerResponse; the outcome is read from the response object's IsSuccessful,
            // StatusCode, Content and ErrorException.
            RestResponse<CustomerResponse> restResponse =
                restClient
                    .Execute<CustomerResponse>(restRequest);

            // IsSuccessful is false both for non-success status codes and for calls that did not
            // complete, so this branch covers server rejections and transport problems alike.
            if (!restResponse.IsSuccessful)
            {
                // A new GUID per failure is placed in both the log title and the details, so a
                // single occurrence can be found by searching either field.
                string errorRef = Guid.NewGuid().ToString();

                // MethodInfo.GetCurrentMethod() passes this method's reflection info, so the log
                // names its source without a hard-coded string; the raw Content is logged so the
                // server's error body is kept.
                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                // No exception is raised here. The caller receives Data, which may be null when
                // nothing could be deserialized, and has to check it itself.
                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            // The success branch returns the same Data field as the failure branch.
            return restResponse.Data;
        }

        /// <summary>
        /// Obtém uma lista de clientes
        /// </summary>
        /// <param name="request">Requisição</param>
        public CustomerListResponse CustomerList(CustomerListRequest request)
        {
            // Same path as CustomerCreate; the GET verb makes this a listing rather than a
            // creation.
            string resource = $"/v1/customers";
            RestRequest restRequest = new RestRequest(resource, Method.Get);

            #region Filterings

            // A null or empty query adds no parameter, so the call lists without a filter; a null
            // request throws NullReferenceException at this check before any HTTP call.
            if (!string.IsNullOrEmpty(request.query))
            {
                // The parameter name comes from nameof, so it is sent literally as "query". The
                // value is passed as is, and RestSharp URL-encodes it when building the
                // query string.
                restRequest.AddQueryParameter(nameof(request.query),
                        request.query);
            }

            #endregion

            // Built from resource and verb alone, so the query value never appears in the log
            // title, and this list call writes no Request entry beforehand.
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            Stopwatch timer = Stopwatch.StartNew();

            // The listing is deserialized into CustomerListResponse, a separate type from the
            // single-customer CustomerResponse.
            RestResponse<CustomerListResponse> restResponse =
                restClient
                    .Execute<CustomerListResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            // For list calls the whole returned page is logged as Content, so the log entry grows
            // with the size of the listing.
            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Atualiza um cliente
        /// </summary>
        /// <param name="request">Cliente</param>
        public CustomerResponse CustomerUpdate(Customer request)
        {
            // The target comes from request.id, so an id of 42 addresses /v1/customers/42; a null
            // request throws NullReferenceException here before anything is sent.
            string resource = $"/v1/customers/{request.id.ToString()}";
            RestRequest restRequest = new RestRequest(resource, Method.Put);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";


            // The same object that supplied the id in the path is serialized as the body of the
            // PUT.
            string jsonContent = JsonHelper.Serialize(request);

            restRequest.AddJsonBody(jsonContent);

            // Like creation, the update payload is logged before the call so it survives a failed
            // attempt.
            this.logger.WriteEvent($"{logDescription} -- Request", $"Content: {jsonContent}");

            Stopwatch timer = Stopwatch.StartNew();

            RestResponse<CustomerResponse> restResponse =
                restClient
                    .Execute<CustomerResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                // Failure returns Data just as success does, so a rejected update reaches the
                // caller without an exception.
                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Deleta um cliente
        /// </summary>
        /// <param name="customerID">Id do cliente</param>
        public CustomerResponse CustomerDelete(int customerID)
        {
            // The plain integer id forms the path, for example 7 gives /v1/customers/7.
            string resource = $"/v1/customers/{customerID.ToString()}";
            RestRequest restRequest = new RestRequest(resource, Method.Delete);
            // DELETE sends no body, so unlike the create and update methods no Request entry is
            // logged before the call.
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";


            Stopwatch timer = Stopwatch.StartNew();

            // The response is deserialized into CustomerResponse, the same type the other
            // single-customer calls use.
            RestResponse<CustomerResponse> restResponse =
                restClient
                    .Execute<CustomerResponse>(restRequest); ;

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                // As elsewhere, a failed delete is visible to the caller only through the returned
                // Data and the error log.
                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Busca um cliente
        /// </summary>
        /// <param name="customerID">Id do cliente</param>
        public CustomerResponse CustomerGet(int customerID)
        {
            // Read-only lookup by id, with no body and no Request log entry; 7 gives
            // /v1/customers/7.
            string resource = $"/v1/customers/{customerID.ToString()}";
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            // Timing starts right before execution, so the logged milliseconds measure just the
            // lookup.
            Stopwatch timer = Stopwatch.StartNew();

            RestResponse<CustomerResponse> restResponse =
                restClient
                    .Execute<CustomerResponse>(restRequest); ;

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Desarquiva um cliente
        /// </summary>
        /// <param name="customerID">Id do cliente</param>
        public CustomerResponse CustomerUnarchive(int customerID)
        {
            // POST to the unarchive sub-resource with no body; the id in the path alone selects
            // the customer, for example 7 gives /v1/customers/7/unarchive.
            string resource = $"/v1/customers/{customerID.ToString()}/unarchive";
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            Stopwatch timer = Stopwatch.StartNew();

            // Deserialized into CustomerResponse, like the other single-customer calls.
            RestResponse<CustomerResponse> restResponse =
                restClient
                    .Execute<CustomerResponse>(restRequest); ;

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        #endregion

        #region Plan

        /// <summary>
        /// Cria um plano
        /// </summary>
        /// <param name="request">Plano a ser criado</param>
        public PlanResponse PlanCreate(Plan request)
        {
            // Plan creation follows CustomerCreate step for step, differing only in path, model
            // and response type.
            string resource = $"/v1/plans";
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            // The serialized plan is both the body and the logged Request content.
            string jsonContent = JsonHelper.Serialize(request);

            restRequest.AddJsonBody(jsonContent);

            this.logger.WriteEvent($"{logDescription} -- Request", $"Content: {jsonContent}");

            Stopwatch timer = Stopwatch.StartNew();

            // Deserialized into PlanResponse; on failure the logged StatusCode and Content carry
            // the server's reason.
            RestResponse<PlanResponse> restResponse =
                restClient
                    .Execute<PlanResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Obtém uma lista de planos
        /// </summary>
        /// <param name="request">Requisição</param>
        public PlanListResponse PlanList(PlanListRequest request)
        {
            // Same path as PlanCreate; GET turns it into a listing.
            string resource = $"/v1/plans";
            RestRequest restRequest = new RestRequest(resource, Method.Get);

            #region Filterings

            // Same optional filter as the customer list: a null or empty query sends /v1/plans
            // with no query string, and a null request throws here before any call.
            if (!string.IsNullOrEmpty(request.query))
            {
                restRequest.AddQueryParameter(nameof(request.query),
                        request.query);
            }

            #endregion

            // The title holds only path and verb, so filtered and unfiltered listings log under
            // the same title.
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            Stopwatch timer = Stopwatch.StartNew();

            RestResponse<PlanListResponse> restResponse =
                restClient
                    .Execute<PlanListResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            // Returns the deserialized PlanListResponse page, or whatever Data holds after a
            // failure.
            return restResponse.Data;
        }

        /// <summary>
        /// Atualiza um plano
        /// </summary>
        /// <param name="request">Plano</param>
        public PlanResponse PlanUpdate(Plan request)
        {
            // The path id comes from request.id, so 3 addresses /v1/plans/3, and the same plan
            // object is then serialized as the PUT body.
            string resource = $"/v1/plans/{request.id.ToString()}";
            RestRequest restRequest = new RestRequest(resource, Method.Put);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";


            string jsonContent = JsonHelper.Serialize(request);

            restRequest.AddJsonBody(jsonContent);

            // The update payload is logged before sending, as in the other update methods.
            this.logger.WriteEvent($"{logDescription} -- Request", $"Content: {jsonContent}");

            Stopwatch timer = Stopwatch.StartNew();

            RestResponse<PlanResponse> restResponse =
                restClient
                    .Execute<PlanResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Busca um plano
        /// </summary>
        /// <param name="planID">Id do plano</param>
        public PlanResponse PlanGet(int planID)
        {
            // Lookup by id with no body; 3 gives /v1/plans/3.
            string resource = $"/v1/plans/{planID.ToString()}";
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            Stopwatch timer = Stopwatch.StartNew();

            RestResponse<PlanResponse> restResponse =
                restClient
                    .Execute<PlanResponse>(restRequest); ;

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Obtém uma lista de itens deste plano
        /// </summary>
        /// <param name="planID">Id do plano</param>
        public PlanItemListResponse PlanItemList(int planID)
        {
            // Nested under the plan's path, so plan 3 gives /v1/plans/3/plan_items.
            string resource = $"/v1/plans/{planID.ToString()}/plan_items";
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            Stopwatch timer = Stopwatch.StartNew();

            // The result is deserialized into PlanItemListResponse rather than PlanResponse,
            // because this call returns the plan's items and not the plan.
            RestResponse<PlanItemListResponse> restResponse =
                restClient
                    .Execute<PlanItemListResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            // As with every call here, the returned Data is also what a failed call hands back.
            return restResponse.Data;
        }

        #endregion

        #region Product

        /// <summary>
        /// Cria um produto
        /// </summary>
        /// <param name="request">Produto a ser criado</param>
        public ProductResponse ProductCreate(Product request)
        {
            // Product creation follows the same serialize, log, time, execute and log sequence as
            // the other create methods.
            string resource = $"/v1/products";
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            // The serialized product doubles as the body and as the logged Request content.
            string jsonContent = JsonHelper.Serialize(request);

            restRequest.AddJsonBody(jsonContent);

            this.logger.WriteEvent($"{logDescription} -- Request", $"Content: {jsonContent}");

            Stopwatch timer = Stopwatch.StartNew();

            RestResponse<ProductResponse> restResponse =
                restClient
                    .Execute<ProductResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Obtém uma lista de produtos
        /// </summary>
        /// <param name="request">Requisição</param>
        public ProductListResponse ProductList(ProductListRequest request)
        {
            // Same path as ProductCreate; the GET verb makes this a listing.
            string resource = $"/v1/products";
            RestRequest restRequest = new RestRequest(resource, Method.Get);

            #region Filterings

            // A null or empty query lists all products without a filter; a null request throws
            // here before any HTTP call.
            if (!string.IsNullOrEmpty(request.query))
            {
                restRequest.AddQueryParameter(nameof(request.query),
                        request.query);
            }

            #endregion

            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            Stopwatch timer = Stopwatch.StartNew();

            // Deserialized into ProductListResponse, distinct from the single-product
            // ProductResponse.
            RestResponse<ProductListResponse> restResponse =
                restClient
                    .Execute<ProductListResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Atualiza um produto
        /// </summary>
        /// <param name="request">Produto</param>
        public ProductResponse ProductUpdate(Product request)
        {
            // The target comes from request.id, so 15 addresses /v1/products/15; a null request
            // fails here before the body is serialized.
            string resource = $"/v1/products/{request.id.ToString()}";
            RestRequest restRequest = new RestRequest(resource, Method.Put);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";


            string jsonContent = JsonHelper.Serialize(request);

            restRequest.AddJsonBody(jsonContent);

            // The update body is logged ahead of the call, so a rejected update can still be
            // compared with what was sent.
            this.logger.WriteEvent($"{logDescription} -- Request", $"Content: {jsonContent}");

            Stopwatch timer = Stopwatch.StartNew();

            RestResponse<ProductResponse> restResponse =
                restClient
                    .Execute<ProductResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        /// <summary>
        /// Busca um produto
        /// </summary>
        /// <param name="productID">Id do produto</param>
        public ProductResponse ProductGet(int productID)
        {
            // Lookup by id with no body and no Request entry; 15 gives /v1/products/15.
            string resource = $"/v1/products/{productID.ToString()}";
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            Stopwatch timer = Stopwatch.StartNew();

            RestResponse<ProductResponse> restResponse =
                restClient
                    .Execute<ProductResponse>(restRequest); ;

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return restResponse.Data;
        }

        #endregion

        #region PaymentMethod

        /// <summary>
        /// Obtém uma lista dos métodos de pagamento para tentativa de cobrança
        /// </summary>
        /// <param name="request">Requisição</param>
        public PaymentMethodListResponse PaymentMethodList(PaymentMethodListRequest request)
        {
            // Listing endpoint for payment methods, queried with GET like the other list calls.
            string resource = $"/v1/payment_methods";
            RestRequest restRequest = new RestRequest(resource, Method.Get);

            #region Filterings

            // Payment methods use the same optional query filter as the other list
            // calls.
            if (!string.IsNullOrEmpty(request.query))
            {
                restRequest.AddQueryParameter(nameof(request.query),
                        request.query);
            }

            #endregion

            // Only path and verb make up the title, so the filter value shows up nowhere in the
            // log.
            string logDescription = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

            Stopwatch timer = Stopwatch.StartNew();

            // Deserialized into PaymentMethodListResponse; its full Content is also written to the
            // OK or error log entry.
            RestResponse<PaymentMethodListResponse> restResponse =
                restClient
                    .Execute<PaymentMethodListResponse>(restRequest);

            if (!restResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                this.logger.WriteError(restResponse.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                    MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

                return restResponse.Data;
            }

            this.logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {restResponse.StatusCode}; Content: {restResponse.Content}",
                MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);

            // As throughout the class, the success and failure branches both end by returning
            // Data.
            return restResponse.Data;
        }

        #endregion
    }
}
