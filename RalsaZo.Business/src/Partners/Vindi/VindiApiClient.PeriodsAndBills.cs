/*
 * Wraps Vindi REST endpoints for product items, periods, bills, bill items and charges, each as
 * one synchronous method that uses the restClient and logger fields of this partial class. Every
 * method follows the same path: it builds a relative endpoint from its argument, creates a
 * RestRequest with the HTTP verb, and may attach a query parameter or a JSON body. It then times
 * the call with a Stopwatch, logs the outcome and returns the deserialized Data. On a failed call
 * the method logs an error tagged with a fresh GUID and still returns response.Data, so these
 * methods raise nothing themselves on a failed status. Beyond those two fields the methods share
 * no state and need no call order.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.Vindi;
using RalsaZo.Models.Partners.Vindi.ViewModels;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Diagnostics;
using System.Reflection;

namespace RalsaZo.Business.Partners.Vindi
{
    public partial class VindiApiClient
    {
        #region Área de acesso a dados
        #region Product Item
        /// <summary>
        /// Fetches one product item by ID with GET. The ID is formatted straight into the path, so
        /// 42 gives "/v1/product_items/42".
        /// </summary>
        public ProductItemResponse ProductItemGet(int productItemID)
        {
            var endPoint = string.Format("/v1/product_items/{0}", productItemID.ToString());
            var request = new RestRequest(endPoint, Method.Get);

            // debugInfo prefixes every log line for this call. For ID 42 it reads "Vindi --
            // /v1/product_items/42 -- Get", since Method.Get prints as "Get".
            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            // The stopwatch starts right before Execute, so the milliseconds passed to the logger
            // cover the HTTP round trip and deserialization, not the request setup.
            var stopWatch = Stopwatch.StartNew();
            // By default RestSharp's Execute reports a non-success status in the returned response
            // instead of throwing, which is why the outcome is checked through IsSuccessful below.
            var response = restClient.Execute<ProductItemResponse>(request);

            // IsSuccessful is false both for transport errors, where ErrorException is set, and
            // for HTTP statuses outside the success range, so both kinds of failure take this one
            // branch.
            if (!response.IsSuccessful)
            {
                // A new GUID per failure goes into both the message and the detail text, so an
                // error seen elsewhere can be matched to this exact log entry.
                var errorRef = Guid.NewGuid().ToString();
                // MethodBase.GetCurrentMethod() records this method as the source of the entry,
                // and the raw status code and body go into the detail for diagnosis.
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // The failure branch still returns response.Data, which holds whatever RestSharp
                // deserialized from the error body, or null when nothing was. The same return type
                // therefore carries both outcomes.
                return response.Data;
            }

            // A successful call is logged as an event that includes the full response body, along
            // with the elapsed time.
            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }
        #endregion


        #region Period
        /// <summary>
        /// Lists periods with GET /v1/periods. The request argument must not be null, because its
        /// query property is read before any call is made.
        /// </summary>
        public PeriodListResponse PeriodList(PeriodListRequest request)
        {
            // string.Format with no arguments returns the path unchanged.
            var endPoint = string.Format("/v1/periods");
            var requestApi = new RestRequest(endPoint, Method.Get);
            // IsNullOrEmpty treats null and "" alike, so an empty filter adds no query parameter
            // and the request goes out with no query string.
            if (!String.IsNullOrEmpty(request.query))
            {
                // The query is passed as given, and RestSharp URL-encodes the parameter. For
                // example, "a&b" is sent as the URL-encoded form of "a&b".
                requestApi = requestApi.AddQueryParameter("query", request.query);
            }

            // The query filter is not part of debugInfo, and this method does not log it anywhere,
            // so log lines for filtered and unfiltered lists look the same.
            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, requestApi.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<PeriodListResponse>(requestApi);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // As in every method here, the failure path returns whatever Data RestSharp
                // produced instead of throwing.
                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Updates a period with PUT. The ID in the path comes from request.id, and the same object
        /// is serialized as the JSON body.
        /// </summary>
        public PeriodResponse PeriodUpdate(Period request)
        {
            var endPoint = string.Format("/v1/periods/{0}", request.id.ToString());
            var requestApi = new RestRequest(endPoint, Method.Put);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, requestApi.Method.ToString());
            // The object is serialized once, with ignoreNull set. That one string is both attached
            // as the body and logged, so the logged request matches what is sent. RestSharp sends
            // a string passed to AddJsonBody as already serialized JSON rather than encoding it
            // again.
            var json = JsonHelper.Serialize(request, ignoreNull: true);
            requestApi.AddJsonBody(json);
            // The outgoing body is logged before the call and without an elapsed time, so it is
            // recorded even when the call that follows fails.
            logger.WriteEvent(debugInfo + " -- Request", "Content: " + json);

            // Timing starts after serialization and request logging, so the reported milliseconds
            // exclude both.
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<PeriodResponse>(requestApi);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                return response.Data;
            }

            // The success event logs the period as the server returned it after the update.
            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Reads one period by ID. For example, 7 becomes "/v1/periods/7".
        /// </summary>
        public PeriodResponse PeriodGet(int periodID)
        {
            var endPoint = string.Format("/v1/periods/{0}", periodID.ToString());
            var request = new RestRequest(endPoint, Method.Get);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<PeriodResponse>(request);

            // A missing period takes this branch like any other failed status. The error body is
            // logged with its status code, and the ID shows in debugInfo.
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Sends a POST to the bill action of a period. The reply is deserialized as a
        /// PeriodResponse, not as a bill.
        /// </summary>
        public PeriodResponse PeriodBill(int periodID)
        {
            var endPoint = string.Format("/v1/periods/{0}/bill", periodID.ToString());
            // This POST carries no body or parameters, so the period ID in the path is the only
            // input.
            var request = new RestRequest(endPoint, Method.Post);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<PeriodResponse>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // A failed action is logged with its GUID reference, and the caller gets whatever
                // Data was deserialized.
                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// The argument is put into the "/v1/periods/{0}/usages" path exactly as given.
        /// </summary>
        public PeriodUsageListResponse PeriodUsageList(int periodID)
        {
            // For period 7 the path is "/v1/periods/7/usages", and the whole usage list is
            // deserialized into one PeriodUsageListResponse.
            var endPoint = string.Format("/v1/periods/{0}/usages", periodID.ToString());
            var request = new RestRequest(endPoint, Method.Get);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<PeriodUsageListResponse>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // Failure handling matches the other reads: log with a GUID reference, then return
                // Data.
                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }
        #endregion


        #region Bill
        /// <summary>
        /// Creates a bill with POST /v1/bills. It follows the same serialize, log, then send order
        /// as PeriodUpdate.
        /// </summary>
        public BillResponse BillCreate(Bill request)
        {
            var endPoint = string.Format("/v1/bills");
            var requestApi = new RestRequest(endPoint, Method.Post);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, requestApi.Method.ToString());
            // Any exception from serialization propagates before anything is logged or sent,
            // because serializing is the first step after building debugInfo.
            var json = JsonHelper.Serialize(request, ignoreNull: true);
            requestApi.AddJsonBody(json);
            // The logged body uses the same string as the request body, so the log shows exactly
            // what was posted.
            logger.WriteEvent(debugInfo + " -- Request", "Content: " + json);

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BillResponse>(requestApi);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // On a rejected create, the error body and status go to the log under the GUID
                // reference, and Data is returned.
                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Same query handling as PeriodList: the filter is sent as given, and an empty filter is
        /// omitted.
        /// </summary>
        public BillListResponse BillList(BillListRequest request)
        {
            // Same GET shape as PeriodList, pointed at /v1/bills. The request argument must again
            // be non-null because its query is read first.
            var endPoint = string.Format("/v1/bills");
            var requestApi = new RestRequest(endPoint, Method.Get);
            if (!String.IsNullOrEmpty(request.query))
            {
                // The reassignment is harmless, because RestSharp's fluent AddQueryParameter
                // returns the same request it was called on.
                requestApi = requestApi.AddQueryParameter("query", request.query);
            }

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, requestApi.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            // The whole bill list, filtered or not, is deserialized into one BillListResponse.
            var response = restClient.Execute<BillListResponse>(requestApi);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Deletes a bill with DELETE /v1/bills/{id}. The reply is read as a BillResponse.
        /// </summary>
        public BillResponse BillDelete(int billID)
        {
            var endPoint = string.Format("/v1/bills/{0}", billID.ToString());
            // No body is sent, so the bill ID in the path is the only input to the delete.
            var request = new RestRequest(endPoint, Method.Delete);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BillResponse>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // A failed delete is logged and returns Data, so the caller sees no exception from
                // this method.
                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Updates a bill with PUT. The same Bill supplies both the path ID from request.id and the
        /// JSON body.
        /// </summary>
        public BillResponse BillUpdate(Bill request)
        {
            var endPoint = string.Format("/v1/bills/{0}", request.id.ToString());
            var requestApi = new RestRequest(endPoint, Method.Put);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, requestApi.Method.ToString());
            // Serialized with ignoreNull set, the same as the other writes, and the identical
            // string is logged and sent.
            var json = JsonHelper.Serialize(request, ignoreNull: true);
            requestApi.AddJsonBody(json);
            logger.WriteEvent(debugInfo + " -- Request", "Content: " + json);

            var stopWatch = Stopwatch.StartNew();
            // The stopwatch was started after the request log, so the elapsed time passed below
            // covers only this call.
            var response = restClient.Execute<BillResponse>(requestApi);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Reads one bill by ID. For example, 15 becomes "/v1/bills/15".
        /// </summary>
        public BillResponse BillGet(int billID)
        {
            var endPoint = string.Format("/v1/bills/{0}", billID.ToString());
            var request = new RestRequest(endPoint, Method.Get);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BillResponse>(request);

            // A failed read is logged with its status and body under a new GUID reference.
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Sends a POST with an empty body to the approve action of a bill. Only the bill ID in the
        /// path is sent.
        /// </summary>
        public BillResponse BillApprove(int billID)
        {
            var endPoint = string.Format("/v1/bills/{0}/approve", billID.ToString());
            var request = new RestRequest(endPoint, Method.Post);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BillResponse>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // A refused approval is logged and returns Data like any other failure.
                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Lists the items of one bill via GET /v1/bills/{id}/bill_items. BillItemGet, by contrast,
        /// reads a single item by the item's own ID.
        /// </summary>
        public BillItemListResponse BillItemList(int billID)
        {
            // For bill 15 the path is "/v1/bills/15/bill_items".
            var endPoint = string.Format("/v1/bills/{0}/bill_items", billID.ToString());
            var request = new RestRequest(endPoint, Method.Get);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BillItemListResponse>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Sends a POST with no body to the charge action of a bill, and reads the reply as a
        /// BillResponse.
        /// </summary>
        public BillResponse BillCharge(int billID)
        {
            var endPoint = string.Format("/v1/bills/{0}/charge", billID.ToString());
            var request = new RestRequest(endPoint, Method.Post);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BillResponse>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // A failed charge returns Data after logging, so the caller has to inspect the
                // returned object for the outcome.
                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Sends a POST to the invoice action of a bill. Unlike the other bill actions, its reply
        /// is deserialized as an InvoiceResponse.
        /// </summary>
        public InvoiceResponse BillInvoice(int billID)
        {
            var endPoint = string.Format("/v1/bills/{0}/invoice", billID.ToString());
            // The POST has no body, so the bill ID in the path is the only input.
            var request = new RestRequest(endPoint, Method.Post);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<InvoiceResponse>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }
        #endregion


        #region Bill Item
        /// <summary>
        /// Reads one bill item by its own ID at /v1/bill_items/{id}, not through its bill. For
        /// example, 3 becomes "/v1/bill_items/3".
        /// </summary>
        public BillItemResponse BillItemGet(int billItemID)
        {
            var endPoint = string.Format("/v1/bill_items/{0}", billItemID.ToString());
            var request = new RestRequest(endPoint, Method.Get);

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, request.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BillItemResponse>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // A failed read is logged under a GUID reference, and Data is returned.
                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }


        #endregion


        #region Charge
        /// <summary>
        /// Lists charges with the same optional query filter used for bills and
        /// periods.
        /// </summary>
        public ChargeListResponse ChargeList(ChargeListRequest request)
        {
            // Lists charges with GET /v1/charges. The request argument must not be null, since its
            // query is read before the call.
            var endPoint = string.Format("/v1/charges");
            var requestApi = new RestRequest(endPoint, Method.Get);
            // For query "abc" the parameter named "query" is added with that value. For null or ""
            // no parameter is added, and the list is requested unfiltered.
            if (!String.IsNullOrEmpty(request.query))
            {
                requestApi = requestApi.AddQueryParameter("query", request.query);
            }

            var debugInfo = string.Format("Vindi -- {0} -- {1}", endPoint, requestApi.Method.ToString());
            var stopWatch = Stopwatch.StartNew();
            // The stopwatch starts after the request is built, so the elapsed time below covers
            // only this list call.
            var response = restClient.Execute<ChargeListResponse>(requestApi);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, debugInfo + " -- ErrorRef:" + errorRef,
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content),
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // On failure, the status and body are logged with the GUID reference before Data
                // is returned.
                return response.Data;
            }

            logger.WriteEvent(debugInfo + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content),
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            // On success, the response body has already been logged, and the deserialized list is
            // handed back.
            return response.Data;
        }
        #endregion
        #endregion
    }
}
