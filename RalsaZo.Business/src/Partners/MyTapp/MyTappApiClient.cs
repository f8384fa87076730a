/*
 * Wraps the partner's HTTP API for people, categories, products and consumption, with one
 * synchronous method per endpoint, all built on RestSharp in the same shape. Each method builds a
 * RestRequest against a relative path, puts the caller's access token in a "token" header and adds
 * fields as GetOrPost parameters. It then times the call with a Stopwatch and executes it through
 * the single RestClient created in the constructor. Each outcome is logged through the injected
 * logger, and the raw body is deserialized with JsonHelper; failure bodies pass through
 * CheckErrorResponse so a code is always set, which GetErrorMessage can turn into display text.
 * All state is set in the constructor, so the public methods need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

using RestSharp;

using RalsaZo.Models.Partners.MyTapp;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;
using RalsaZo.Library;

namespace RalsaZo.Business.Partners.MyTapp
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Holds no token of its own: every public method takes the access token as an argument, so
    /// obtaining and renewing it stays with the caller.
    /// </summary>
    public class MyTappApiClient
    {
        #region "attributes"

        /// <summary>
        /// Created once from the trimmed base URL and reused by every method, so each request path
        /// below is resolved against that one base address.
        /// </summary>
        private RestClient restClient;
        /// <summary>
        /// Receives one entry per call: an error with a reference on failure or an event on
        /// success, each carrying elapsed milliseconds and the calling method's reflection info.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Base address read from configuration; after the constructor it holds only the part
        /// before "/v0", because the endpoint paths bring their own version prefix such as "api/v1"
        /// or "api/v2".
        /// </summary>
        private string apiUrl;

        #endregion

        #region "constructor"

        /// <summary>
        /// Reads the configured URL and builds the RestClient up front, so every later request
        /// shares one base address and no setup call is needed before the public methods.
        /// </summary>
        public MyTappApiClient(ILogger logger)
        {
            this.logger = logger;

            // The key is looked up exactly as "MayTapp:ApiUrl", so the configuration entry must
            // use that spelling for this client to find its base address.
            apiUrl = Configuration.GetString("MayTapp:ApiUrl");

            // Only a "/v0" found after the first character is cut: for "base/v0/partner" IndexOf
            // returns 4 and apiUrl becomes "base"; a value with no "/v0" (index -1) or starting
            // with it (index 0) is kept whole.
            if (apiUrl.IndexOf("/v0") > 0)
            {
                apiUrl = apiUrl.Substring(0, apiUrl.IndexOf("/v0"));
            }

            // Base address used by all requests; the relative paths in the methods are appended to
            // it.
            restClient = new RestClient(apiUrl);
        }

        #endregion

        #region "Person"

        /// <summary>
        /// Registers a person from request.client. An HTTP failure does not throw here; it returns
        /// the parsed error body after CheckErrorResponse, so callers test the returned code rather
        /// than catching exceptions.
        /// </summary>
        public MyTappCreateClientResponse CreateClientMyTapp(string accessToken, MyTappCreateClientRequest request)
        {
            // Relative to the trimmed base, e.g. base "base" gives "base/api/v1/newPerson".
            string resquestMethod = $"api/v1/newPerson";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            // The token goes in a custom header named "token", not in Authorization; every method
            // in this class sends it the same way.
            restRequest.AddHeader("token", accessToken);
            // GetOrPost parameters go in a form-encoded body on a POST and in the query string on
            // a GET, so these fields reach the server as form fields.
            restRequest.AddParameter("document", request.client.document, ParameterType.GetOrPost);
            restRequest.AddParameter("name", request.client.name, ParameterType.GetOrPost);
            restRequest.AddParameter("phone", request.client.phone, ParameterType.GetOrPost);
            restRequest.AddParameter("email", request.client.email, ParameterType.GetOrPost);
            restRequest.AddParameter("birthdate", request.client.birthdate, ParameterType.GetOrPost);
            restRequest.AddParameter("device_id", request.client.device_id, ParameterType.GetOrPost);
            // A null is_foreign is sent as false, so the field is always present in the form.
            restRequest.AddParameter("is_foreign", request.client.is_foreign == null ? false : request.client.is_foreign.Value, ParameterType.GetOrPost);

            // Label shared by the error and the event log, e.g. "MyTapp -- api/v1/newPerson --
            // Post".
            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            // Started just before Execute, so the logged milliseconds measure the HTTP round trip.
            Stopwatch metric = Stopwatch.StartNew();

            // Execute reports HTTP and transport failures through the response instead of
            // throwing; the typed Data it fills is not used, and the body is parsed again with
            // JsonHelper below.
            var response = restClient.Execute<MyTappCreateClientResponse>(restRequest);

            // IsSuccessful needs both a completed exchange and a 2xx status, so a timeout and a
            // 400 reply both land in this branch.
            if (!response.IsSuccessful)
            {
                // A fresh GUID per failure, written into both the summary and the detail text, so
                // this one failed call can be found in the log by that reference.
                string errorRef = Guid.NewGuid().ToString();

                // Logs whatever exception RestSharp recorded together with the status code and the
                // raw body, so a rejection by the server can be told apart from a transport
                // failure.
                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                // The error body is parsed as the same response type, so failure still yields a
                // MyTappCreateClientResponse, with code filled in by CheckErrorResponse.
                return CheckErrorResponse(JsonHelper.Deserialize<MyTappCreateClientResponse>(response.Content));
            }
            else
            {
                // The success event logs the full raw body as well as the status code.
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            // The success result comes from JsonHelper on the raw content, so it depends on that
            // helper's mapping and not on RestSharp's.
            return JsonHelper.Deserialize<MyTappCreateClientResponse>(response.Content);
        }

        /// <summary>
        /// Updates a person with the same flow as CreateClientMyTapp, but also sends surname and
        /// gender and has no is_foreign field.
        /// </summary>
        public MyTappUpdateClientResponse UpdateClientMyTapp(string accessToken, MyTappUpdateClientRequest request)
        {
            string resquestMethod = $"api/v1/updatePerson";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);
            restRequest.AddParameter("document", request.client.document, ParameterType.GetOrPost);
            restRequest.AddParameter("name", request.client.name, ParameterType.GetOrPost);
            restRequest.AddParameter("surname", request.client.surname, ParameterType.GetOrPost);
            restRequest.AddParameter("phone", request.client.phone, ParameterType.GetOrPost);
            restRequest.AddParameter("email", request.client.email, ParameterType.GetOrPost);
            restRequest.AddParameter("birthdate", request.client.birthdate, ParameterType.GetOrPost);
            restRequest.AddParameter("gender", request.client.gender, ParameterType.GetOrPost);
            // device_id is converted with ToString before it is added, whereas the create call
            // passes the value as it is.
            restRequest.AddParameter("device_id", request.client.device_id.ToString(), ParameterType.GetOrPost);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappUpdateClientResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                // Like every method here, the failure branch returns instead of throwing, and the
                // success return below is never reached for it.
                return CheckErrorResponse(JsonHelper.Deserialize<MyTappUpdateClientResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappUpdateClientResponse>(response.Content);
        }

        /// <summary>
        /// Deletes a person by document, which is taken directly as a string and is the only form
        /// field.
        /// </summary>
        public MyTappRemoveClientResponse RemoveClientMyTapp(string accessToken, string document)
        {
            string resquestMethod = $"api/v1/deletePerson";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);
            restRequest.AddParameter("document", document, ParameterType.GetOrPost);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappRemoveClientResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                // The error body is parsed as MyTappRemoveClientResponse, so the caller gets the
                // same type on both paths.
                return CheckErrorResponse(JsonHelper.Deserialize<MyTappRemoveClientResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappRemoveClientResponse>(response.Content);
        }

        /// <summary>
        /// Reads a person's status, and unlike the other methods it judges success from the parsed
        /// body's success flag rather than from the HTTP status.
        /// </summary>
        public MyTappStatusClientResponse StatusClientMyTapp(string accessToken, MyTappStatusClientRequest request)
        {
            string resquestMethod = $"api/v1/statusClient";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);

            // Document takes priority: when both are set only document is sent, and when neither
            // is set the request goes out with just the token.
            if (!string.IsNullOrEmpty(request.document))
            {
                restRequest.AddParameter("document", request.document, ParameterType.GetOrPost);
            }
            else if (!string.IsNullOrEmpty(request.rfid))
            {
                restRequest.AddParameter("rfid", request.rfid, ParameterType.GetOrPost);
            }

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappStatusClientResponse>(restRequest);

            // Parsed before any check, so the body decides the outcome even when the HTTP status
            // is not 2xx.
            MyTappStatusClientResponse status = JsonHelper.Deserialize<MyTappStatusClientResponse>(response.Content);
            // An info text equal to "Cliente Não encontrado!" is turned into success, so that
            // reply comes back as a normal status instead of an error; the comparison is exact, so
            // any change in case or accents misses it.
            if (status != null && status.info == "Cliente Não encontrado!")
            {
                status.success = true;
            }

            // A body that did not parse (null) or a success flag of false counts as failure, e.g.
            // an HTTP 200 whose body says success false is logged and returned as an error.
            if (status == null || !status.success)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                // The body is parsed a second time instead of reusing status, so
                // CheckErrorResponse gets a new object; when parsing gives null, the result is the
                // "501" fallback.
                return CheckErrorResponse(JsonHelper.Deserialize<MyTappStatusClientResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            // Returns the same object that may have had success forced to true above.
            return status;
        }

        #endregion

        #region "Category"

        /// <summary>
        /// Creates a category. Null values get defaults before sending, a missing category_id as 0
        /// and a missing visible as true, so both fields always appear in the form.
        /// </summary>
        public MyTappCreateCategoryResponse CreateCategoryMyTapp(string accessToken, MyTappCreateCategoryRequest request)
        {
            string resquestMethod = $"api/v1/createCategory";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);
            restRequest.AddParameter("name", request.category.name, ParameterType.GetOrPost);
            // A null id goes out as 0 rather than being left out of the form.
            restRequest.AddParameter("category_id", request.category.category_id == null ? 0 : request.category.category_id.Value, ParameterType.GetOrPost);
            restRequest.AddParameter("visible", request.category.visible == null ? true : request.category.visible.Value, ParameterType.GetOrPost);
            restRequest.AddParameter("external_id", request.category.external_id, ParameterType.GetOrPost);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappCreateCategoryResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappCreateCategoryResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappCreateCategoryResponse>(response.Content);
        }

        /// <summary>
        /// Sends the same four fields with the same defaults as CreateCategoryMyTapp, but to the
        /// updateCategory path.
        /// </summary>
        public MyTappUpdateCategoryResponse UpdateCategoryMyTapp(string accessToken, MyTappUpdateCategoryRequest request)
        {
            string resquestMethod = $"api/v1/updateCategory";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);
            restRequest.AddParameter("name", request.category.name, ParameterType.GetOrPost);
            restRequest.AddParameter("category_id", request.category.category_id == null ? 0 : request.category.category_id.Value, ParameterType.GetOrPost);
            restRequest.AddParameter("visible", request.category.visible == null ? true : request.category.visible.Value, ParameterType.GetOrPost);
            restRequest.AddParameter("external_id", request.category.external_id, ParameterType.GetOrPost);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappUpdateCategoryResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappUpdateCategoryResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappUpdateCategoryResponse>(response.Content);
        }

        /// <summary>
        /// Removes a category, sending only category_id; a null id is sent as 0, so the request
        /// still goes out instead of failing before the call.
        /// </summary>
        public MyTappRemoveCategoryResponse RemoveCategoryMyTapp(string accessToken, MyTappRemoveCategoryRequest request)
        {
            string resquestMethod = $"api/v1/removeCategory";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);
            restRequest.AddParameter("category_id", request.category.category_id == null ? 0 : request.category.category_id.Value, ParameterType.GetOrPost);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappRemoveCategoryResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappRemoveCategoryResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappRemoveCategoryResponse>(response.Content);
        }

        /// <summary>
        /// A GET with only the token header and no parameters.
        /// </summary>
        public MyTappAllCategoryResponse GetAllCategoryMyTapp(string accessToken)
        {
            string resquestMethod = $"api/v1/getAllCategories";
            RestRequest restRequest = new(resquestMethod, Method.Get);

            restRequest.AddHeader("token", accessToken);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            // The request is executed with no body or query fields, so the result depends only on
            // the token's scope on the server.
            var response = restClient.Execute<MyTappAllCategoryResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappAllCategoryResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappAllCategoryResponse>(response.Content);
        }


        #endregion

        #region "Product"

        /// <summary>
        /// Creates a sale product from request.product; a null visible is sent as true.
        /// </summary>
        public MyTappCreateProductResponse CreateProdctMyTapp(string accessToken, MyTappCreateProductRequest request)
        {
            string resquestMethod = $"api/v1/newItemProduct";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);
            restRequest.AddParameter("name", request.product.name, ParameterType.GetOrPost);
            restRequest.AddParameter("price", request.product.price, ParameterType.GetOrPost);
            restRequest.AddParameter("description", request.product.description, ParameterType.GetOrPost);
            restRequest.AddParameter("sku", request.product.sku, ParameterType.GetOrPost);
            restRequest.AddParameter("type", request.product.type, ParameterType.GetOrPost);
            restRequest.AddParameter("visible", request.product.visible == null ? true : request.product.visible.Value, ParameterType.GetOrPost);
            // The category object is serialized to a JSON string and sent as one form field, so
            // the server receives JSON text inside a form-encoded body.
            restRequest.AddParameter("category", JsonHelper.Serialize(request.product.category), ParameterType.GetOrPost);
            // image_beer is left out of the form when null, rather than sent as an empty value.
            if (request.product.image_beer != null)
            {
                restRequest.AddParameter("image_beer", request.product.image_beer, ParameterType.GetOrPost);
            }

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappCreateProductResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappCreateProductResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappCreateProductResponse>(response.Content);
        }

        /// <summary>
        /// Sends product_sales_id and visible for a product, with a null visible sent as true.
        /// </summary>
        public MyTappRemoveProductResponse RemoveProdctMyTapp(string accessToken, MyTappRemoveProductRequest request)
        {
            string resquestMethod = $"api/v1/newItemProduct";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            // The form content type is set by hand here; the other methods leave it to RestSharp's
            // handling of GetOrPost parameters.
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            restRequest.AddHeader("token", accessToken);
            restRequest.AddParameter("product_sales_id", request.product.product_sales_id, ParameterType.GetOrPost);
            restRequest.AddParameter("visible", request.product.visible == null ? true : request.product.visible.Value, ParameterType.GetOrPost);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappRemoveProductResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappRemoveProductResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappRemoveProductResponse>(response.Content);
        }

        /// <summary>
        /// Fetches the products of one category; category_id travels as a request header named
        /// category_id rather than as a query or form parameter.
        /// </summary>
        public MyTappProductByCategoryResponse GetProductByCategoryMyTapp(string accessToken, int category_id)
        {
            // This path starts with a slash, unlike most of the other paths in this class.
            string resquestMethod = "/api/v1/getProductByCategoryId";
            RestRequest restRequest = new(resquestMethod, Method.Get);

            restRequest.AddHeader("token", accessToken);
            restRequest.AddHeader("category_id", category_id);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappProductByCategoryResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappProductByCategoryResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappProductByCategoryResponse>(response.Content);
        }

        /// <summary>
        /// A GET to getSaleProduct with only the token header; no category or paging fields are
        /// sent.
        /// </summary>
        public MyTappAllProductResponse GetAllProdctMyTapp(string accessToken)
        {
            string resquestMethod = $"api/v1/getSaleProduct";
            RestRequest restRequest = new(resquestMethod, Method.Get);

            restRequest.AddHeader("token", accessToken);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappAllProductResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappAllProductResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappAllProductResponse>(response.Content);
        }

        #endregion

        #region "Consuman"

        /// <summary>
        /// Reads consumption for an RFID that is placed in the URL path; document is not sent to
        /// the server and is used only to rewrite the successful body.
        /// </summary>
        public MyTappConsumptionResponse SearchConsumptionNotSynchronizedMyTapp(string accessToken, string document, string rFID)
        {
            string resquestMethod = $"/api/v1/getConsumption/{rFID}";
            RestRequest restRequest = new(resquestMethod, Method.Get);

            restRequest.AddHeader("token", accessToken);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappConsumptionResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappConsumptionResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            // Every occurrence of document in the raw JSON, keys and values alike, becomes
            // "comanda" before parsing, e.g. with document "123" a body {"123":[...]} parses as
            // {"comanda":[...]}; the failure branch above parses the body unchanged. document must
            // be non-null and non-empty, since string.Replace throws for a null or empty old
            // value.
            return JsonHelper.Deserialize<MyTappConsumptionResponse>(response.Content.Replace(document, "comanda"));
        }

        /// <summary>
        /// Closes a post-paid tab: document goes into a v2 path, e.g.
        /// "api/v2/123/postpay/checkout", and payment is the only form field.
        /// </summary>
        public MyTappCheckoutConsumptionResponse CheckoutConsumptionMyTapp(string accessToken, string document, string payment)
        {
            string resquestMethod = $"api/v2/{document}/postpay/checkout";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);
            restRequest.AddParameter("payment", payment, ParameterType.GetOrPost);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappCheckoutConsumptionResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappCheckoutConsumptionResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappCheckoutConsumptionResponse>(response.Content);
        }

        /// <summary>
        /// Records a purchase for document: the products list is serialized to one JSON form field,
        /// with document and total sent as separate fields.
        /// </summary>
        public MyTappBuyProductResponse BuyProductMyTapp(string accessToken, string document, decimal total, List<BuyProductMyTapp> products)
        {
            string resquestMethod = $"api/v1/buyProducts";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);
            // The product list goes as JSON text inside one form field, the same way the category
            // is sent in CreateProdctMyTapp.
            restRequest.AddParameter("products", JsonHelper.Serialize(products), ParameterType.GetOrPost);
            restRequest.AddParameter("document", document, ParameterType.GetOrPost);
            restRequest.AddParameter("total", total, ParameterType.GetOrPost);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappBuyProductResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappBuyProductResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappBuyProductResponse>(response.Content);
        }

        /// <summary>
        /// Reverts a sale, sending sales_id, person_id and the justification text as three form
        /// fields.
        /// </summary>
        public MyTappProductReversalResponse ProductReversalMyTapp(string accessToken, int sales_id, int person_id, string justification)
        {
            string resquestMethod = $"api/v1/revertSale";
            RestRequest restRequest = new(resquestMethod, Method.Post);

            restRequest.AddHeader("token", accessToken);
            restRequest.AddParameter("sales_id", sales_id, ParameterType.GetOrPost);
            restRequest.AddParameter("person_id", person_id, ParameterType.GetOrPost);
            restRequest.AddParameter("justification", justification, ParameterType.GetOrPost);

            string methodLog = $"MyTapp -- {resquestMethod} -- {restRequest.Method}";

            Stopwatch metric = Stopwatch.StartNew();

            var response = restClient.Execute<MyTappProductReversalResponse>(restRequest);

            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException,
                    methodLog + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);

                return CheckErrorResponse(JsonHelper.Deserialize<MyTappProductReversalResponse>(response.Content));
            }
            else
            {
                logger.WriteEvent(methodLog + " -- OK",
                    string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                    MethodInfo.GetCurrentMethod(),
                    metric.ElapsedMilliseconds);
            }

            return JsonHelper.Deserialize<MyTappProductReversalResponse>(response.Content);
        }


        #endregion

        #region "Handling Error Messages"

        /// <summary>
        /// Maps a known error code to a Portuguese user message by exact text, including the spaces
        /// around the hyphens in "CONNECTION - ERROR" and "PERSON - NFOUND"; "ETIMEDOUT" and
        /// "CONNECTION - ERROR" share one text.
        /// </summary>
        private string GetErrorDescription(string errorCode)
        {
            switch (errorCode)
            {
                case "GENERAL-ERROR":
                    return "Tap não existe ou está indisponível.";
                case "CONNECTION - ERROR":
                    return "Ocorreu um erro ao tentar comunicação com o sistema.";
                case "ETIMEDOUT":
                    return "Ocorreu um erro ao tentar comunicação com o sistema.";
                case "PERSON - NFOUND":
                    return "Cliente não cadastrado no estabelecimento.";
                // Unknown text, null included, reaches here, because switch on a null string takes
                // the default branch, so the method returns null.
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Builds display text from an error response, trying in order a mapped code, a mapped
        /// message, the detail, then the raw message; errorResponse itself must not be null because
        /// its fields are read directly.
        /// </summary>
        public string GetErrorMessage(MyTappApiBaseResponse errorResponse)
        {
            string errorDescription = GetErrorDescription(errorResponse.code);

            if (string.IsNullOrEmpty(errorDescription))
            {
                // A code that does not map can still match through message, e.g. code "500" with
                // message "ETIMEDOUT" returns the connection text.
                errorDescription = GetErrorDescription(errorResponse.message);
            }

            if (string.IsNullOrEmpty(errorDescription))
            {
                // With no mapping, a non-empty detail is preferred, e.g. code "404", message "Not
                // found" and empty detail return "Not found".
                if (string.IsNullOrEmpty(errorResponse.detail))
                {
                    return errorResponse.message;
                }
                else
                {
                    return errorResponse.detail;
                }
            }
            else
            {
                return errorDescription;
            }
        }

        /// <summary>
        /// Makes sure the object handed back on failure carries a code: the server's own code is
        /// kept, otherwise the status number is used, otherwise a new object with "501" is returned
        /// when the body gave no object.
        /// </summary>
        private T CheckErrorResponse<T>(T errorResponse) where T : MyTappApiBaseResponse
        {
            // A code sent by the server wins even when status is also set, e.g. code "PERSON -
            // NFOUND" with status 404 keeps "PERSON - NFOUND".
            if (errorResponse != null && !string.IsNullOrEmpty(errorResponse.code))
            {
                return errorResponse;
            }
            else if (errorResponse != null)
            {
                // A parsed body with no status therefore gets "500". This code is written onto
                // errorResponse, which is then returned.
                errorResponse.code = errorResponse.status == null ? "500" : errorResponse.status.Value.ToString();
                return errorResponse;
            }

            // Parsing "{}" yields an instance of T with default fields, so callers receive a
            // response object rather than null even when the error body did not parse.
            T fallback = JsonHelper.Deserialize<T>("{}");
            // "501" marks the case where no usable body came back, keeping it apart from the "500"
            // used for a parsed body without a status.
            fallback.code = "501";
            return fallback;
        }

        #endregion
    }
}
