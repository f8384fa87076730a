/*
 * Sends tag, product, variant, image, stock, order-package, invoice and tracking-code requests to
 * a storefront REST API. Each reply becomes a returned model, a plain return or a thrown
 * exception. The only state is the RestClient built once in the constructor and the injected
 * logger. The client carries the configured base URL, the bearer token and the JSON content type,
 * and every public method uses both it and the logger without keeping anything between calls. Read
 * methods deserialize the reply into a model type and hand it back. Write methods either send a
 * body they serialize or build, or put everything in the path and query, and return nothing.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Partners.Vnda;
using RalsaZo.Utils;
using RestSharp;
using RestSharp.Authenticators;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.Partners.Vnda
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Thin wrapper over the storefront REST API. Every public method follows the same shape: build
    /// the resource path, log the outgoing body if there is one, time the call, and either log
    /// success or log the failure and throw. Nothing is retried, so a caller that wants retries has
    /// to add them around these methods.
    /// </summary>
    class VndaApiClient
    {
        /// <summary>
        /// Assigned only in the constructor and then shared by all calls, so the base URL, the
        /// authenticator and the default Content-Type header apply to each request. Each method
        /// passes only a relative resource path, which the client resolves against the configured
        /// base URL.
        /// </summary>
        private RestClient restClient;
        /// <summary>
        /// Stored from the constructor without a null check. With a null logger, any method throws
        /// NullReferenceException at its first logging call. For methods that log a body, that call
        /// comes before the request is sent; for the others it comes after.
        /// </summary>
        ILogger logger;

        /// <summary>
        /// Used only to start the requestInfo text of each call. The exception messages spell the
        /// same words out literally, so changing this constant changes log entries but not the
        /// messages callers see.
        /// </summary>
        const string LogPrefix = "Vnda API Client";

        /// <summary>
        /// The base URL and the token are read from configuration once, here. Changing either
        /// setting has no effect on a client that already exists; build a new instance to pick it
        /// up.
        /// </summary>
        public VndaApiClient(ILogger logger)
        {
            this.logger = logger;

            // The token is handed straight to the authenticator and not kept in a field, so
            // nothing else in the class can read or replace it later.
            string token = Configuration.GetString("Vnda:Token");
            // Every request sent through this RestClient carries the token as a bearer
            // Authorization header. Requests therefore never need to add credentials themselves.
            restClient = new RestClient(new RestClientOptions(Configuration.GetString("Vnda:Url")) { Authenticator = new JwtAuthenticator(token) });
            // Set as a default header so every request sends it, including GET and DELETE calls
            // that have no body.
            restClient.AddDefaultHeader("Content-Type", "application/json");
        }

        /// <summary>
        /// Takes no arguments and asks for the list of tag type names. Each element of the JSON
        /// array in the reply becomes one string of the returned list.
        /// </summary>
        public List<string> TagTypeList()
        {
            // string.Format with no placeholders returns the text unchanged. This keeps the line
            // in the same shape as the methods that do insert arguments.
            string resource = string.Format("/api/v2/tags/types");
            // A fresh RestRequest per call means parameters and bodies from one call never carry
            // over to the next. Only the client's defaults are shared between calls.
            RestRequest request = new RestRequest(resource, Method.Get);
            // Built before the call so the same prefix, path and verb text appears in both the
            // success and the failure log entries, for example "Vnda API Client --
            // /api/v2/tags/types -- Get".
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            // The stopwatch starts right before Execute, so the logged elapsed milliseconds cover
            // only the HTTP round trip and deserialization, not building the request.
            Stopwatch stopWatch = Stopwatch.StartNew();
            // Execute is synchronous, so the calling thread waits for the reply or for the
            // client's timeout. The generic form also tries to turn the JSON body into the
            // requested type.
            var response = restClient.Execute<List<string>>(request);
            // IsSuccessful is false for a non-2xx status and also when no response arrived at all,
            // such as a timeout or DNS failure. In the second case StatusCode is 0 and
            // ErrorException holds the transport error, so both kinds of failure end up in this
            // branch.
            if (!response.IsSuccessful)
            {
                // A fresh GUID ties this log entry to the thrown exception. A user who reports the
                // message text gives support the key to find the full status and body in the log,
                // which the exception itself does not carry.
                var errorRef = Guid.NewGuid().ToString();

                // The error message carries the reference and the full response body. The
                // exception below carries only the reference, so the body is never seen by
                // callers.
                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // The exception is the base Exception type with no inner exception. Callers
                // therefore cannot catch this client's failures by type and can tell operations
                // apart only by message text. The reference is the only link back to the status
                // code and transport error in the log.
                throw new Exception("Vnda API Client -- Erro ao retornar lista de tags -- ErrorRef:" + errorRef);
            }

            // The full response body is logged even on success, so large list responses produce
            // equally large log entries.
            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            // If the body is empty or does not match the target type, Data can be null or partly
            // filled while the call still counts as a success. Callers should not assume a
            // non-null result.
            return response.Data;
        }

        /// <summary>
        /// Returns one tag looked up by name. If the server answers an unknown name with a non-2xx
        /// status such as 404, this throws rather than returning null. A caller that only wants to
        /// check whether a tag exists has to catch the exception.
        /// </summary>
        public Tag TagGet(string tagName)
        {
            // The tag name is put into the path as it is, without escaping. A name containing "/"
            // or "?" changes which resource is requested.
            string resource = string.Format("/api/v2/tags/{0}", tagName);
            // Same GET shape as TagTypeList, differing only in the path and in the target type.
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Deserializes into a single Tag rather than a list, so the reply is read as one JSON
            // object.
            var response = restClient.Execute<Tag>(request);
            if (!response.IsSuccessful)
            {
                // A new reference is generated for every failure, so two failures of the same call
                // never share one. Each error log entry therefore matches exactly one thrown
                // message.
                var errorRef = Guid.NewGuid().ToString();

                // MethodBase.GetCurrentMethod() resolves to the method being executed, here
                // TagGet. Every log entry therefore names its own public method even though these
                // blocks are textually identical across the class. A block copied into a new
                // method keeps naming the right one without edits.
                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // Callers see only this text and the reference. Whether the status was, for
                // example, 404 or 500 can be recovered only from the error entry written just
                // above.
                throw new Exception("Vnda API Client -- Erro ao retornar tag -- ErrorRef:" + errorRef);
            }

            // The "-- OK" suffix marks the success entry and keeps it apart from the "-- Request"
            // entry that body-carrying methods write before sending.
            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Creates a tag from the serialized TagRequest. Nothing is returned, so a caller that
        /// needs the stored tag reads it back with TagGet.
        /// </summary>
        public void TagCreate(TagRequest request)
        {
            // The same collection path, trailing slash included, that TagList reads with GET.
            string resource = string.Format("/api/v2/tags/");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            // The body is serialized here once and that same string is both sent and logged. The
            // log therefore shows exactly what went over the wire.
            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            // Logged before sending, with no elapsed time, so the payload is on record even if the
            // call then throws or hangs.
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The non-generic Execute does not deserialize anything. Only the status and raw
            // content are used, for logging.
            var response = restClient.Execute(restRequest);
            // Checked before any success logging, so a failed create never produces an "-- OK"
            // entry. It leaves only the earlier "-- Request" entry and the error entry.
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // Thrown only after the error entry is written, so the reference is in the log
                // before any caller can report it.
                throw new Exception("Vnda API Client -- Erro ao criar tag -- ErrorRef:" + errorRef);
            }

            // The server's reply body is logged even though nothing is returned. Whatever the
            // server sends back about the created tag is visible only in the log.
            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// The tag to change is picked by tagName in the path, and the body holds the new values.
        /// Which fields the server changes depends on what JsonHelper writes for the TagRequest,
        /// for example whether it emits null properties.
        /// </summary>
        public void TagUpdate(string tagName, TagRequest request)
        {
            string resource = string.Format("/api/v2/tags/{0}", tagName);
            // PATCH, as InvoiceUpdate, ProductUpdate and VariantUpdate also use.
            RestRequest restRequest = new RestRequest(resource, Method.Patch);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Nothing is deserialized. Only the status decides the outcome, and the content goes
            // to the log.
            var response = restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao atualizar tag -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Asks for tags from the bare collection path with no query string. This method chooses no
        /// filter, page or page size, so whatever the server returns for that path is what comes
        /// back.
        /// </summary>
        public List<Tag> TagList()
        {
            string resource = string.Format("/api/v2/tags/");
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The target type is List<Tag>, so the reply is read as a JSON array of the same Tag
            // type that TagGet returns for one item.
            var response = restClient.Execute<List<Tag>>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao listar tags -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Deletes the tag named in the path and sends no body. If the server answers a repeated
        /// delete with a non-2xx status, the second call throws instead of being ignored.
        /// </summary>
        public void TagDelete(string tagName)
        {
            string resource = string.Format("/api/v2/tags/{0}", tagName);
            RestRequest request = new RestRequest(resource, Method.Delete);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Non-generic Execute, because nothing is read from the reply except the status and
            // the content for the log.
            var response = restClient.Execute(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao excluir tag -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Posts one Invoice for the given order and package. The codes go into the path in the
        /// order orderCode, then packageCode. Swapping them addresses a different resource or none.
        /// </summary>
        public void InvoiceCreate(string orderCode, string packageCode, Invoice request)
        {
            // The order code and package code both identify a single shipment package. The invoice
            // is attached to that package, not to the order as a whole.
            string resource = string.Format("/api/v2/orders/{0}/packages/{1}/invoices", orderCode, packageCode);
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            // The same Invoice type serves as the create body, the update body and the list
            // result. A change to its serialized shape therefore affects all three calls.
            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao criar Nota Fiscal -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Changes one invoice, addressed by order code, package code and invoiceNumber in that
        /// path order, with the serialized Invoice as the body.
        /// </summary>
        public void InvoiceUpdate(string orderCode, string packageCode, string invoiceNumber, Invoice request)
        {
            // For example, order "A1", package "P1" and invoice "123" give
            // "/api/v2/orders/A1/packages/P1/invoices/123".
            string resource = string.Format("/api/v2/orders/{0}/packages/{1}/invoices/{2}", orderCode, packageCode, invoiceNumber);
            RestRequest restRequest = new RestRequest(resource, Method.Patch);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao atualizar Nota Fiscal -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Removes one invoice from a package using the same three-part path as InvoiceUpdate, with
        /// no body.
        /// </summary>
        public void InvoiceDelete(string orderCode, string packageCode, string invoiceNumber)
        {
            string resource = string.Format("/api/v2/orders/{0}/packages/{1}/invoices/{2}", orderCode, packageCode, invoiceNumber);
            RestRequest request = new RestRequest(resource, Method.Delete);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao excluir Nota Fiscal -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads the invoices attached to one package from the same path InvoiceCreate posts to.
        /// The reply is deserialized as a list of Invoice.
        /// </summary>
        public List<Invoice> InvoiceList(string orderCode, string packageCode)
        {
            string resource = string.Format("/api/v2/orders/{0}/packages/{1}/invoices", orderCode, packageCode);
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<List<Invoice>>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao criar Nota Fiscal -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Reads one page of products per call. page and perPage are sent as given, with no range
        /// check, so 0 or negative values reach the server unchanged. To move through pages the
        /// caller calls again with the next page number, because nothing here loops.
        /// </summary>
        public List<Product> ProductList(int page = 1, int perPage = 20, bool include_inactive = true, int? limit = null,
        string reference = null, List<string> ids = null, string tag = null, string updated_after = null, string sort = null)
        {
            // The bool is formatted with ToString, so it goes out as "True" or "False",
            // capitalized. For example, page 2, perPage 50 and the default include_inactive give
            // "/api/v2/products?page=2&per_page=50&include_inactive=True".
            string resource = string.Format("/api/v2/products?page={0}&per_page={1}&include_inactive={2}", page, perPage, include_inactive);
             // Each optional filter is appended only when it is set, so the defaults leave these
             // parameters out entirely and the server's defaults apply. A null or empty string is
             // treated the same as not supplied.
             if(limit != null)
             {
                 // Formatting an int? that has a value writes just the number, so limit 5 adds
                 // "&limit=5".
                 resource += string.Format("&limit={0}", limit);
             }
             if (!string.IsNullOrEmpty(reference))
             {
                 // Values are concatenated without URL encoding. A reference, tag, date or sort
                 // value containing "&", "#" or spaces has to be encoded by the caller, or it
                 // splits or truncates the query.
                 resource += string.Format("&reference={0}", reference);
             }
             // A single tag value is sent. Filtering by several tags is not expressed by this
             // parameter.
             if (!string.IsNullOrEmpty(tag))
             {
                 resource += string.Format("&tag={0}", tag);
             }
             // updated_after is passed through as text. Its format, for example a date string, is
             // whatever the caller supplies, because nothing here parses or reformats it.
             if (!string.IsNullOrEmpty(updated_after))
             {
                 resource += string.Format("&updated_after={0}", updated_after);
             }
             // sort is likewise passed through as the caller's text, with no check against any set
             // of allowed values.
             if (!string.IsNullOrEmpty(sort))
             {
                 resource += string.Format("&sort={0}", sort);
             }
             // An empty list is treated like null and adds nothing. Ids are sent as one
             // comma-joined value, for example ids ["1","2","3"] becomes "&ids=1,2,3".
             if (ids != null && ids.Any())
             {
                 // Ids are joined as they are. An id that itself contains a comma cannot be told
                 // apart from two ids once joined.
                 resource += string.Format("&ids={0}", string.Join(",", ids));
             }

            // The query string is part of the resource text rather than added as request
            // parameters. The path logged in requestInfo is therefore exactly the path and query
            // built above.
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The reply is read as a JSON array of Product. A page the server sends as "[]" comes
            // back as an empty list.
            var response = restClient.Execute<List<Product>>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao listar Produtos -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Reads one product by id. Unlike ProductList's optional filters, the inventory flag is
        /// always present in the query, even at its default.
        /// </summary>
        public Product ProductGet(string id, bool include_inventory_place = false, List<string> coupon_codes = null)
        {
            // Here too the flag goes out as "True" or "False". Coupon codes are comma-joined into
            // a single parameter and left out when the list is null or empty.
            string resource = string.Format("/api/v2/products/{0}?include_inventory_place={1}", id, include_inventory_place);
            if (coupon_codes != null && coupon_codes.Any())
            {
                // For example, id 7 with coupon codes ["A","B"] and the default flag gives
                // "/api/v2/products/7?include_inventory_place=False&coupon_codes=A,B".
                resource += string.Format("&coupon_codes={0}", string.Join(",", coupon_codes));
            }
                        
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Deserialized as a single Product, the same type ProductList returns for each item.
            var response = restClient.Execute<Product>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao obter Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Creates a product from the serialized ProductRequest. The new product's id is not
        /// returned. A caller that needs it must look the product up afterwards, for example
        /// through ProductList with the reference filter.
        /// </summary>
        public void ProductCreate(ProductRequest request)
        {
            // No trailing slash here, unlike the tag collection path used by TagCreate and
            // TagList.
            string resource = string.Format("/api/v2/products");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The response is deserialized as Product, but the result is not returned. Only its
            // status and content reach the log.
            var response = restClient.Execute<Product>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao criar Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Sends the serialized ProductRequest as a PATCH to the product with the given id. It uses
        /// the same request type as ProductCreate.
        /// </summary>
        public void ProductUpdate(string id, ProductRequest request)
        {
            string resource = string.Format("/api/v2/products/{0}", id);
            RestRequest restRequest = new RestRequest(resource, Method.Patch);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            // As in ProductCreate, the reply is deserialized as Product but never returned.
            var response = restClient.Execute<Product>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao atualizar Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Deletes one product by id with no body. This method does nothing to the images or
        /// variants under the product's path itself.
        /// </summary>
        public void ProductDelete(string id)
        {
            string resource = string.Format("/api/v2/products/{0}", id);
            RestRequest request = new RestRequest(resource, Method.Delete);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao excluir Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Posts a serialized Rating for one product and returns nothing.
        /// </summary>
        public void ProductRate(string id, Rating request)
        {
            // The rating is posted to a sub-resource of the product, so the product id is part of
            // the path.
            string resource = string.Format("/api/v2/products/{0}/rate", id);
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The reply is deserialized as Product and then dropped. Only the status and content
            // reach the caller's view, through the log.
            var response = restClient.Execute<Product>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao avaliar Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads the price of one product into a ProductPrice. productId goes into the path
        /// unescaped, like the other ids in this class.
        /// </summary>
        public ProductPrice ProductGetPrice(string productId)
        {
            string resource = string.Format("/api/v2/products/{0}/price", productId);
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The target type is ProductPrice, not Product, so the price endpoint's reply is read
            // as its own object shape.
            var response = restClient.Execute<ProductPrice>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao obter Preço do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Lists the images of one product. The element type is the same ProductImage that
        /// ProductImageCreate sends as its body.
        /// </summary>
        public List<ProductImage> ProductImageList(string productId)
        {
            string resource = string.Format("/api/v2/products/{0}/images", productId);
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<List<ProductImage>>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao obter Imagens do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Posts one serialized ProductImage under the product's images path. The created image's
        /// id is not returned, so ProductImageList is the way to find it for ProductImageDelete or
        /// for the variant calls.
        /// </summary>
        public void ProductImageCreate(string productId, ProductImage request)
        {
            string resource = string.Format("/api/v2/products/{0}/images", productId);
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<Product>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao criar Imagem do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Deletes one image, addressed by product id and image id, with no body.
        /// </summary>
        public void ProductImageDelete(string productId, string imageId)
        {
            string resource = string.Format("/api/v2/products/{0}/images/{1}", productId, imageId);
            RestRequest request = new RestRequest(resource, Method.Delete);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The generic Execute is used on a DELETE, but nothing reads Data afterwards. Only
            // IsSuccessful decides whether this method throws.
            var response = restClient.Execute<Product>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao excluir Imagem do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Links an existing image to a variant by posting the variant id to the image's
        /// add_variant action. None of the three ids is checked here before sending.
        /// </summary>
        public void ProductImageAddVariant(string productId, string imageId, string variantId)
        {
            // productId and imageId go into the path unescaped, while variantId goes only into the
            // body.
            string resource = string.Format("/api/v2/products/{0}/images/{1}/add_variant", productId, imageId);
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            // The variant id is inserted into the JSON text without quotes. It therefore has to be
            // a bare numeric literal: "42" gives {"variant_id": 42 }. Any other text produces a
            // body that is not valid JSON.
            string requestBody = string.Format("{{\"variant_id\": {0} }}", variantId);
            // The string is already JSON text, built by hand here, rather than an object to be
            // serialized.
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<Product>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao excluir Imagem do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// The counterpart of ProductImageAddVariant. It uses the same path shape ending in
        /// remove_variant and the same hand-built body.
        /// </summary>
        public void ProductImageRemoveVariant(string productId, string imageId, string variantId)
        {
            string resource = string.Format("/api/v2/products/{0}/images/{1}/remove_variant", productId, imageId);
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            // The same unquoted insertion as in ProductImageAddVariant, so variantId again has to
            // be numeric text.
            string requestBody = string.Format("{{\"variant_id\": {0} }}", variantId);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<Product>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao excluir Imagem do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Lists the variants of one product from the variants path nested under that product.
        /// </summary>
        public List<Variant> VariantList(string productId)
        {
            string resource = string.Format("/api/v2/products/{0}/variants", productId);
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Read as a JSON array of Variant, the same type VariantGetBySku returns for one item.
            var response = restClient.Execute<List<Variant>>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao obter Variantes do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Creates one variant under the product given by productId from the serialized
        /// VariantRequest. Nothing about the new variant is returned.
        /// </summary>
        public void VariantCreate(string productId, VariantRequest request)
        {
            string resource = string.Format("/api/v2/products/{0}/variants", productId);
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao criar Variante do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Changes one variant, addressed by both productId and the variant's own id. The body type
        /// VariantRequest is the same one VariantCreate sends.
        /// </summary>
        public void VariantUpdate(string productId, string id, VariantRequest request)
        {
            string resource = string.Format("/api/v2/products/{0}/variants/{1}", productId, id);
            RestRequest restRequest = new RestRequest(resource, Method.Patch);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao atualizar Variante do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Deletes one variant under its product with no body. The reply is deserialized as Product
        /// and dropped.
        /// </summary>
        public void VariantDelete(string productId, string id)
        {
            string resource = string.Format("/api/v2/products/{0}/variants/{1}", productId, id);
            RestRequest request = new RestRequest(resource, Method.Delete);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<Product>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao excluir Variante do Produto -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Returns one Variant for a SKU. If the server answers an unknown SKU with a non-2xx
        /// status, this throws rather than returning null.
        /// </summary>
        public Variant VariantGetBySku(string sku)
        {
            // The lookup is by SKU under the top-level variants path, so no product id is needed.
            // The SKU is inserted into the path without escaping.
            string resource = string.Format("/api/v2/variants/{0}", sku);
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<Variant>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao obter Variante por SKU -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Lists variant images for a product, optionally narrowed to one SKU. A null sku and an
        /// empty sku both mean no filter.
        /// </summary>
        public List<VariantImage> VariantImageList(string productId, string sku = null)
        {
            string resource = string.Format("/api/v2/products/{0}/variants/images", productId, sku);
            // The SKU filter is added as the only query parameter, with "?", and only when it is
            // non-empty. Otherwise images for all variants of the product are requested.
            if (!string.IsNullOrEmpty(sku))
            {
                // For example, product "10" and sku "AB1" give
                // "/api/v2/products/10/variants/images?sku=AB1". The SKU is appended unescaped.
                resource += string.Format("?sku={0}", sku);
            }

            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<List<VariantImage>>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao obter Imagens da Variante -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Returns the images of the variant with this SKU. sku is required here: string.Format
        /// writes a null sku as an empty string, which leaves an empty segment between "variants/"
        /// and "/images".
        /// </summary>
        public List<VariantImage> VariantImageListBySku(string productId, string sku)
        {
            // Unlike VariantImageList, the SKU here is a path segment rather than a query filter.
            string resource = string.Format("/api/v2/products/{0}/variants/{1}/images", productId, sku);            
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<List<VariantImage>>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao obter Imagens da Variante por SKU -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Lists shipping methods for one SKU. The shipping parameters come from the serialized
        /// ShippingMethodsRequest, and the reply is returned as a list.
        /// </summary>
        public List<ShippingMethod> VariantListShippingMethods(string sku, ShippingMethodsRequest request)
        {
            string resource = string.Format("/api/v2/variants/{0}/shipping_methods", sku);
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            // The shipping query parameters travel as a JSON body on a GET request.
            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The reply is read as a JSON array of ShippingMethod and returned as it arrives, with
            // no filtering or sorting here.
            var response = restClient.Execute<List<ShippingMethod>>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao obter fretes da Variante -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Takes only the order code and returns every package the server lists for it as Package
        /// objects.
        /// </summary>
        public List<Package> OrderPackageList(string orderCode)
        {
            // Lists the shipment packages of one order. The package codes it returns are what the
            // invoice and tracking methods take as packageCode.
            string resource = string.Format("/api/v2/orders/{0}/packages", orderCode);
            RestRequest restRequest = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Deserialized as a list; the caller picks the package whose code it passes on to the
            // invoice or tracking methods.
            var response = restClient.Execute<List<Package>>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao retornar pacotes do pedido -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Updates stock for many variants in one request. The items are serialized as one JSON
        /// array in list order.
        /// </summary>
        public void StockBatchUpdate(List<StockBatchRequest> request)
        {
            // A single POST carries the whole list. One failure status makes the method throw for
            // the whole batch, and the response does not tell which items, if any, were applied.
            string resource = string.Format("/api/v2/variants/quantity");
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            // An empty list is still serialized and sent as "[]". Nothing here skips the call.
            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Nothing is deserialized. Any per-item detail the server sends back is visible only
            // in the logged content.
            var response = restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao atualizar estoque em lote -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Sets stock for one SKU through the path and query alone. The SKU goes in unescaped as a
        /// path segment.
        /// </summary>
        public void StockUpdate(string sku, int quantity)
        {
            // The quantity travels in the query string, not in a body. An int formats without
            // grouping separators, so a value such as 1500 is sent as "quantity=1500", and a
            // negative value keeps its minus sign.
            string resource = string.Format("/api/v2/variants/{0}/quantity?quantity={1}", sku, quantity);
            // A POST with no body. The client's default Content-Type header is still sent with it.
            RestRequest request = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao atualizar estoque -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        public void StockPlaceUpdate(string sku, int placeId, int quantity)
        {
            // Sets the quantity for one inventory place of a SKU. placeId and quantity both go out
            // as plain integers, for example sku "AB1", place 3 and quantity 10 give
            // "/api/v2/variants/AB1/inventories/3?quantity=10".
            string resource = string.Format("/api/v2/variants/{0}/inventories/{1}?quantity={2}", sku, placeId, quantity);
            // A PATCH with no body. Both the inventory place and the quantity travel in the URL
            // built above.
            RestRequest request = new RestRequest(resource, Method.Patch);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao atualizar local de estoque -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Attaches one serialized TrackingCode to a package of an order and returns nothing.
        /// </summary>
        public void TrackingCodeCreate(string orderCode, string packageCode, TrackingCode request)
        {
            // The tracking code is attached to one package of the order. The path matches the one
            // TrackingCodeList reads from.
            string resource = string.Format("/api/v2/orders/{0}/packages/{1}/trackings", orderCode, packageCode);
            RestRequest restRequest = new RestRequest(resource, Method.Post);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, restRequest.Method.ToString());

            // The same TrackingCode type is this method's body and the element type that
            // TrackingCodeList returns.
            string requestBody = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(requestBody);
            logger.WriteEvent(requestInfo + " -- Request", "Content: " + requestBody);

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao criar rastreio -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Lists the tracking codes of one package, addressed by order code and package code in
        /// that path order.
        /// </summary>
        public List<TrackingCode> TrackingCodeList(string orderCode, string packageCode)
        {
            string resource = string.Format("/api/v2/orders/{0}/packages/{1}/trackings", orderCode, packageCode);
            RestRequest request = new RestRequest(resource, Method.Get);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<List<TrackingCode>>(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao obter rastreios -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        public void TrackingCodeCreate(string orderCode, string packageCode, string id)
        {
            // This overload sends DELETE to a single tracking entry addressed by its id. It is
            // told apart from the other TrackingCodeCreate only by its string last parameter.
            string resource = string.Format("/api/v2/orders/{0}/packages/{1}/trackings/{2}", orderCode, packageCode, id);
            // A DELETE with no body. The tracking entry is chosen by the id in the last path
            // segment.
            RestRequest request = new RestRequest(resource, Method.Delete);
            string requestInfo = string.Format("{0} -- {1} -- {2}", LogPrefix, resource, request.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Non-generic Execute, because only the status and the raw content are used, for the
            // outcome and the log.
            var response = restClient.Execute(request);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception("Vnda API Client -- Erro ao excluir rastreio -- ErrorRef:" + errorRef);
            }

            logger.WriteEvent(requestInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
        }
    }
}
