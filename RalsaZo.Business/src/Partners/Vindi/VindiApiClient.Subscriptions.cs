/*
 * Wraps the Vindi REST endpoints for payment methods, discounts, subscriptions and subscription
 * product items as synchronous calls on the class's shared restClient and logger. Each method runs
 * the same pipeline. It builds a relative path with any ID formatted in, creates a RestRequest
 * with the HTTP verb, and, for writes, serializes a request model with JsonHelper and attaches it
 * as the body. It then executes the request while a Stopwatch times it, and logs either an error
 * tagged with a fresh GUID reference or a success event with status code and body. Both branches
 * return response.Data, so callers get the same type back on success and failure and must inspect
 * the object itself.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text;
using RalsaZo.Models;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.Vindi;
using RalsaZo.Models.Partners.Vindi.ViewModels;
using RalsaZo.Utils;
using RestSharp;
using RalsaZo.Library;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Business.Partners.Vindi
{
    using Configuration = RalsaZo.Library.Configuration;
	public partial class VindiApiClient
    {
        //Subscription PaymentMethod
        public PaymentMethodResponse PaymentMethodGet(int paymentMethodID)
        {
            // Builds the relative resource path; with paymentMethodID 42 this yields
            // "/v1/payment_methods/42".
            string MethodInfo = string.Format(@"/v1/payment_methods/{0}", paymentMethodID.ToString());
            RestRequest restRequest = new RestRequest(MethodInfo, Method.Get);
            // Label that prefixes every log entry for this call; for ID 42 it reads "Vindi --
            // /v1/payment_methods/42 -- Get", since the Method enum value formats as its name.
            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", MethodInfo, restRequest.Method.ToString());
            // Started right before Execute, so the elapsed milliseconds handed to the logger cover
            // the HTTP round trip and deserialization only.
            Stopwatch stopWatch = Stopwatch.StartNew();
            // Sends the GET synchronously and deserializes the JSON body into
            // PaymentMethodResponse; the outcome is then read from IsSuccessful, StatusCode,
            // Content and ErrorException.
            RestResponse<PaymentMethodResponse> response = restClient.Execute<PaymentMethodResponse>(restRequest);

            // In RestSharp, IsSuccessful is false both for non-2xx status codes and for requests
            // that did not complete, so either case takes the error branch.
            if (!response.IsSuccessful)
            {
                // A new GUID per failure gives the entry a unique reference; it is written into
                // both the title and the detail text so the two parts can be matched in the log.
                string errorRef = Guid.NewGuid().ToString();
                // ErrorException can be null when the server answered with an error status, so the
                // status code and raw Content in the detail string are what record the response.
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                // Returned even on failure; it holds whatever RestSharp deserialized from the body
                // and may be null, so callers must check the object rather than expect an
                // exception.
                return response.Data;
            }

            // The success entry records the full response body along with the status code and the
            // elapsed time.
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        //Subscription Discount
        public DiscountResponse DiscountCreate(Discount request)
        {
            // No ID goes into this path, so string.Format just returns the literal.
            string MethodInfo = string.Format(@"/v1/discounts");
            RestRequest restRequest = new RestRequest(MethodInfo, Method.Post);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", MethodInfo, restRequest.Method.ToString());
            // Serialized once into a string, so the exact text sent is also the text logged below.
            var content = JsonHelper.Serialize(request, true);
            restRequest.AddJsonBody(content);
            // The request body is logged before sending, so it is on record even if the call then
            // fails.
            logger.WriteEvent(fullMethodNameToConsole + " -- Request", "Content: " + content);

            // Result
            Stopwatch stopWatch = Stopwatch.StartNew();
            // Timing starts after serialization and the request log, so the elapsed time covers
            // only the call to Vindi.
            RestResponse<DiscountResponse> response = restClient.Execute<DiscountResponse>(restRequest);
            // Same failure rule as the other methods: non-2xx or incomplete responses are logged
            // with a GUID reference and Data is still returned.
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public DiscountResponse DiscountDelete(int discountID)
        {
            // For discountID 7 the path is "/v1/discounts/7"; a DELETE carries no body here, so no
            // "-- Request" entry is written before sending.
            string MethodInfo = string.Format(@"/v1/discounts/{0}", discountID.ToString());
            RestRequest restRequest = new RestRequest(MethodInfo, Method.Delete);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", MethodInfo, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The response is deserialized into the same DiscountResponse type used by create and
            // get.
            RestResponse<DiscountResponse> response = restClient.Execute<DiscountResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                // On a failed delete the caller still receives Data, which may be null or a
                // partially filled object.
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public DiscountResponse DiscountGet(int discountID)
        {
            // Same path shape as DiscountDelete; only the verb differs, so the log label tells the
            // two apart by its trailing "Get" or "Delete".
            string MethodInfo = string.Format(@"/v1/discounts/{0}", discountID.ToString());
            RestRequest restRequest = new RestRequest(MethodInfo, Method.Get);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", MethodInfo, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Read-only call; nothing is serialized and the stopwatch measures just this request.
            RestResponse<DiscountResponse> response = restClient.Execute<DiscountResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }

        //Subscription
        public SubscriptionCreateResponse SubscriptionCreate(SubscriptionCreateRequest request)
        {
            // Logs the raw request model first, with different JsonHelper flags than the body
            // below, so this debug entry and the "-- Request" entry may not contain identical
            // text.
            logger.WriteMessage("UpStoreOrder - Create - SubscriptionCreate - Request - Debug", JsonHelper.Serialize(request, false, false, false), System.Reflection.MethodBase.GetCurrentMethod());

            string methodInfo = string.Format(@"/v1/subscriptions");
            RestRequest restRequest = new RestRequest(methodInfo, Method.Post);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", methodInfo, restRequest.Method.ToString());
            // This serialized string is what is actually sent as the subscription body.
            var content = JsonHelper.Serialize(request, true);
            restRequest.AddJsonBody(content);
            logger.WriteEvent(fullMethodNameToConsole + " -- Request", "Content: " + content);

            // Started before the curl helper call, so for this method the elapsed time also
            // includes that step, not just the HTTP call.
            Stopwatch stopWatch = Stopwatch.StartNew();

            RequestHelper.GetCurlCommand(restRequest, Configuration.GetString("Vindi:Url"));

            // Response is deserialized into SubscriptionCreateResponse, a type separate from the
            // SubscriptionResponse used by the other subscription calls.
            RestResponse<SubscriptionCreateResponse> response = restClient.Execute<SubscriptionCreateResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                // Failed creations are logged with the server's Content, which is where Vindi's
                // error details for the rejected request end up.
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public SubscriptionListResponse SubscriptionList(SubscriptionListRequest request)
        {
            // Listing uses GET on the collection path; filters and paging travel as query
            // parameters, not in a body.
            string methodInfo = string.Format(@"/v1/subscriptions");
            RestRequest restRequest = new RestRequest(methodInfo, Method.Get);

            // The filter is only added when non-empty, so a null or "" query adds no parameter at
            // all.
            if (!string.IsNullOrEmpty(request.query))
                restRequest.AddQueryParameter("query", request.query);

            // Page 1 and 25 per page are treated as defaults and omitted; e.g. page 3 with
            // per_page 25 sends only "?page=3", while page 1 with per_page 50 sends only
            // "?per_page=50". Any other value, including 0 or negatives, is sent as given.
            if (request.page != 1)
                restRequest.AddQueryParameter("page", request.page);

            if (request.per_page != 25)
                restRequest.AddQueryParameter("per_page", request.per_page);

            // The label holds only the path without query parameters, so list calls with different
            // filters share the same log title.
            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", methodInfo, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            RestResponse<SubscriptionListResponse> response = restClient.Execute<SubscriptionListResponse>(restRequest);
            // Unlike the other methods, a set ErrorException also counts as failure, so any
            // exception RestSharp recorded goes to the error log even when IsSuccessful is true.
            if (!response.IsSuccessful || response.ErrorException != null)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                // The returned list object may be null on failure, so callers iterating over it
                // must check first.
                return response.Data;
            }

            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public SubscriptionResponse SubscriptionDelete(int subscriptionID)
        {
            // To remove pending bills
            // DELETE /v1/subscriptions/190720?cancel_bills=true
            string methodInfo = string.Format(@"/v1/subscriptions/{0}?cancel_bills=true", subscriptionID.ToString());
            // The query string is part of the resource path rather than added with
            // AddQueryParameter; for subscriptionID 5 the resource is
            // "/v1/subscriptions/5?cancel_bills=true".
            RestRequest restRequest = new RestRequest(methodInfo, Method.Delete);

            // Because the query string sits in methodInfo, it also appears in every log label for
            // this call.
            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", methodInfo, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The response is read as a SubscriptionResponse, the same shape returned by get,
            // update, reactivate and renew.
            RestResponse<SubscriptionResponse> response = restClient.Execute<SubscriptionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public SubscriptionResponse SubscriptionUpdate(int subscriptionID, SubscriptionUpdateRequest request)
        {
            // Update targets one subscription by ID in the path; the fields to change come from
            // the serialized request body.
            string methodInfo = string.Format(@"/v1/subscriptions/{0}", subscriptionID.ToString());
            RestRequest restRequest = new RestRequest(methodInfo, Method.Put);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", methodInfo, restRequest.Method.ToString());
            // The serialized update body is both sent and logged, giving a record of exactly what
            // was changed.
            var content = JsonHelper.Serialize(request, true);
            restRequest.AddJsonBody(content);
            logger.WriteEvent(fullMethodNameToConsole + " -- Request", "Content: " + content);

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Uses PUT; the server's reply is deserialized into SubscriptionResponse.
            RestResponse<SubscriptionResponse> response = restClient.Execute<SubscriptionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public SubscriptionResponse SubscriptionGet(int subscriptionID)
        {
            // For subscriptionID 12 the path is "/v1/subscriptions/12"; no body or query
            // parameters are added.
            string methodInfo = string.Format(@"/v1/subscriptions/{0}", subscriptionID.ToString());
            RestRequest restRequest = new RestRequest(methodInfo, Method.Get);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", methodInfo, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Synchronous fetch; the elapsed time logged covers this single request.
            RestResponse<SubscriptionResponse> response = restClient.Execute<SubscriptionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public SubscriptionProductItemListResponse SubscriptionProductItemList(int subscriptionID, SubscriptionProductItemListRequest request)
        {
            // Nested resource under one subscription; for subscriptionID 12 the path is
            // "/v1/subscriptions/12/product_items".
            string methodInfo = string.Format(@"/v1/subscriptions/{0}/product_items", subscriptionID.ToString());
            RestRequest restRequest = new RestRequest(methodInfo, Method.Get);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", methodInfo, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The list of items is deserialized into SubscriptionProductItemListResponse.
            RestResponse<SubscriptionProductItemListResponse> response = restClient.Execute<SubscriptionProductItemListResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public SubscriptionResponse SubscriptionReactivate(int subscriptionID)
        {
            // POST with no body; the action is named by the path, e.g.
            // "/v1/subscriptions/9/reactivate" for ID 9.
            string methodInfo = string.Format(@"/v1/subscriptions/{0}/reactivate", subscriptionID.ToString());
            RestRequest restRequest = new RestRequest(methodInfo, Method.Post);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", methodInfo, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // A rejected reactivation comes back as a non-success status and is logged with its
            // body; the caller still gets Data.
            RestResponse<SubscriptionResponse> response = restClient.Execute<SubscriptionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public SubscriptionResponse SubscriptionRenew(int subscriptionID)
        {
            // Same bodyless POST pattern as reactivate, with "/renew" as the action segment.
            string methodInfo = string.Format(@"/v1/subscriptions/{0}/renew", subscriptionID.ToString());
            RestRequest restRequest = new RestRequest(methodInfo, Method.Post);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", methodInfo, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The renewed subscription is read back as a SubscriptionResponse.
            RestResponse<SubscriptionResponse> response = restClient.Execute<SubscriptionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }

        //Subscription ProductItem
        public ProductItemResponse ProductItemCreate(ProductItem request)
        {
            // Product items are created through the top-level collection; the model passed in
            // determines which subscription they belong to.
            string MethodInfo = string.Format(@"/v1/product_items");
            RestRequest restRequest = new RestRequest(MethodInfo, Method.Post);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", MethodInfo, restRequest.Method.ToString());
            // The whole ProductItem model is serialized, so every property it carries is sent and
            // logged.
            var content = JsonHelper.Serialize(request, true);
            restRequest.AddJsonBody(content);
            logger.WriteEvent(fullMethodNameToConsole + " -- Request", "Content: " + content);

            // Result
            Stopwatch stopWatch = Stopwatch.StartNew();
            // The created item is deserialized into ProductItemResponse.
            RestResponse<ProductItemResponse> response = restClient.Execute<ProductItemResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public ProductItemResponse ProductItemDelete(int productItemID)
        {
            // For productItemID 31 the path is "/v1/product_items/31"; no body is sent.
            string MethodInfo = string.Format(@"/v1/product_items/{0}", productItemID.ToString());
            RestRequest restRequest = new RestRequest(MethodInfo, Method.Delete);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", MethodInfo, restRequest.Method.ToString());

            Stopwatch stopWatch = Stopwatch.StartNew();
            // A failed delete is logged with its GUID reference and still returns Data to the
            // caller.
            RestResponse<ProductItemResponse> response = restClient.Execute<ProductItemResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public ProductItemResponse ProductItemUpdate(ProductItem request)
        {
            // The ID comes from the model itself, so request.id must hold the target item's ID; id
            // 31 gives "/v1/product_items/31", and the same model, id included, is also serialized
            // as the body.
            string MethodInfo = string.Format(@"/v1/product_items/{0}", request.id.ToString());
            RestRequest restRequest = new RestRequest(MethodInfo, Method.Put);

            string fullMethodNameToConsole = string.Format("Vindi -- {0} -- {1}", MethodInfo, restRequest.Method.ToString());
            var content = JsonHelper.Serialize(request, true);
            restRequest.AddJsonBody(content);
            logger.WriteEvent(fullMethodNameToConsole + " -- Request", "Content: " + content);

            // Result
            Stopwatch stopWatch = Stopwatch.StartNew();
            // Timing starts only after the body has been serialized and logged.
            RestResponse<ProductItemResponse> response = restClient.Execute<ProductItemResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        public ProductItemResponse ProductItemPriceUpdate(string id, ProductItemPriceUpdateRequest request)
        {
            // The id is a string inserted as-is, e.g. "31" gives "/v1/product_items/31"; this hits
            // the same resource as ProductItemUpdate but sends the narrower price-update model as
            // the body.
            string MethodInfo = string.Format("/v1/product_items/{0}", id);
            RestRequest restRequest = new RestRequest(MethodInfo, Method.Put);

            // The label also carries the method name, so entries read "Vindi --
            // ProductItemPriceUpdate -- /v1/product_items/31 -- Put", setting them apart from
            // ProductItemUpdate's entries for the same path.
            string fullMethodNameToConsole = string.Format("Vindi -- ProductItemPriceUpdate -- {0} -- {1}", MethodInfo, restRequest.Method.ToString());
            var content = JsonHelper.Serialize(request, true);
            restRequest.AddJsonBody(content);
            logger.WriteEvent(fullMethodNameToConsole + " -- Request", "Content: " + content);

            // Result
            Stopwatch stopWatch = Stopwatch.StartNew();
            // The updated item comes back as the same ProductItemResponse type used by create,
            // update and delete.
            RestResponse<ProductItemResponse> response = restClient.Execute<ProductItemResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                // Error entries carry the extended label, so price-update failures can be searched
                // for by method name.
                logger.WriteError(response.ErrorException, fullMethodNameToConsole + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(fullMethodNameToConsole + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
    }
}
