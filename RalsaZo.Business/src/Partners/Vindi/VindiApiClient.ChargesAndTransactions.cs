/*
 * Wraps the Vindi REST endpoints for charges, transactions and payment profiles as synchronous
 * calls on the shared restClient, and logs each call through the shared logger. Every method
 * follows the same path: build a relative URL and a RestRequest, optionally attach a JSON body or
 * a query filter, time the Execute call with a Stopwatch, then write either an error entry tagged
 * with a fresh GUID or an OK event with the status and raw content. Both branches return
 * response.Data, so an unsuccessful call reaches the caller as whatever RestSharp deserialized,
 * not as an exception raised here. The methods share no state beyond the client and logger fields,
 * so they can be called in any order.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.Vindi;
using RalsaZo.Models.Partners.Vindi.ViewModels;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Web;

namespace RalsaZo.Business.Partners.Vindi
{
    public partial class VindiApiClient
    {
        #region Charges

        /// <summary>
        /// Sends DELETE /v1/charges/{chargeID} with no body and returns the deserialized
        /// ChargeResponse; the ID in the path is the only input.
        /// </summary>
        public ChargeResponse ChargeDelete(int chargeID)
        {
            // The int is rendered into the path, so chargeID 42 yields "/v1/charges/42"; zero or
            // negative IDs are sent unchanged, since nothing here checks them.
            string url = string.Format("/v1/charges/{0}", chargeID.ToString());
            RestRequest request = new RestRequest(url, Method.Delete);
            // The log tag joins route and verb, e.g. "Vindi -- /v1/charges/42 -- Delete", and is
            // reused as the prefix of both the error title and the OK title.
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            // Started only after the request is built, so the logged elapsed milliseconds measure
            // the Execute round trip and deserialization up to the moment the log call reads them.
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<ChargeResponse> response = restClient.Execute<ChargeResponse>(request);
            // RestSharp sets IsSuccessful to false both for transport failures and for non-2xx
            // status codes, so both kinds of failure take this branch.
            if (!response.IsSuccessful)
            {
                // One new GUID per failure goes into both the title and the detail text, so the
                // entries of a single failure can be matched, e.g. title "... -- ErrorRef:<guid>"
                // and detail "ErrorRef:<guid>; StatusCode: NotFound; Content: ...".
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                // Data is returned on failure too, and the status code is not passed back, so
                // callers must judge the result object itself.
                return response.Data;
            }
            // The success event stores the full raw response body next to the status code.
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Sends PUT /v1/charges/{id} with the whole Charge as the body, so the same object
        /// supplies both the route and the payload.
        /// </summary>
        public ChargeResponse ChargeUpdate(Charge request)
        {
            // request.id is read first, so a null request throws NullReferenceException here
            // before any HTTP traffic happens.
            string url = string.Format("/v1/charges/{0}", request.id.ToString());
            RestRequest requestRest = new RestRequest(url, Method.Put);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, requestRest.Method.ToString());
            // JsonHelper produces the body text; the flag arguments pass straight through and are
            // the same for every body-sending method in this file.
            string json = RalsaZo.Utils.JsonHelper.Serialize(request, true, false, false);
            // A string given to AddJsonBody is sent by RestSharp as already-serialized JSON, so
            // the text logged next is exactly what goes over the wire.
            requestRest.AddJsonBody(json, "application/json");
            // The body is logged before the stopwatch starts, so the time this logging takes is
            // not counted; the method argument is null and no elapsed time is given.
            this.logger.WriteEvent(urlLog + " -- Request", "Content: " + json, null);
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<ChargeResponse> response = restClient.Execute<ChargeResponse>(requestRest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                // The failure entry does not repeat the request body; it appears in the earlier
                // Request event, which shares the same urlLog prefix.
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Reads one charge with GET /v1/charges/{chargeID}; the shape matches ChargeDelete, with
        /// only the verb changed.
        /// </summary>
        public ChargeResponse ChargeGet(int chargeID)
        {
            string url = string.Format("/v1/charges/{0}", chargeID.ToString());
            RestRequest request = new RestRequest(url, Method.Get);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            // A GET with no body; the charge is selected only by the path segment built above.
            RestResponse<ChargeResponse> response = restClient.Execute<ChargeResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// POSTs to the capture action of a charge with an empty body and returns the charge as the
        /// API reports it afterwards.
        /// </summary>
        public ChargeResponse ChargeCapture(int chargeID)
        {
            // The action name is appended after the ID, e.g. chargeID 7 gives
            // "/v1/charges/7/capture".
            string url = string.Format("/v1/charges/{0}/capture", chargeID.ToString());
            RestRequest request = new RestRequest(url, Method.Post);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<ChargeResponse> response = restClient.Execute<ChargeResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// POSTs to the "charge" action of an existing charge; no body is attached, so the charge
        /// ID is the only input.
        /// </summary>
        public ChargeResponse ChargeCharge(int chargeID)
        {
            string url = string.Format("/v1/charges/{0}/charge", chargeID.ToString());
            RestRequest request = new RestRequest(url, Method.Post);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            // The response is deserialized into the same ChargeResponse type that the other charge
            // actions use.
            RestResponse<ChargeResponse> response = restClient.Execute<ChargeResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// POSTs to the fraud_review action of a charge with an empty body.
        /// </summary>
        public ChargeResponse ChargeFraudReview(int chargeID)
        {
            // The action segment contains an underscore and is passed exactly as written; only the
            // ID is formatted in.
            string url = string.Format("/v1/charges/{0}/fraud_review", chargeID.ToString());
            RestRequest request = new RestRequest(url, Method.Post);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<ChargeResponse> response = restClient.Execute<ChargeResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// POSTs to the refund action with no body, so no amount or other option is sent from here;
        /// the request carries only the charge ID.
        /// </summary>
        public ChargeResponse ChargeRefund(int chargeID)
        {
            string url = string.Format("/v1/charges/{0}/refund", chargeID.ToString());
            RestRequest request = new RestRequest(url, Method.Post);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            // On failure, the refund error is logged with its GUID and Data is still returned, as
            // in every method in this file.
            RestResponse<ChargeResponse> response = restClient.Execute<ChargeResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// POSTs to the reissue action of a charge, again with an empty body.
        /// </summary>
        public ChargeResponse ChargeReissue(int chargeID)
        {
            string url = string.Format("/v1/charges/{0}/reissue", chargeID.ToString());
            RestRequest request = new RestRequest(url, Method.Post);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            // The whole call is synchronous; the thread blocks until the response arrives or the
            // transport fails.
            RestResponse<ChargeResponse> response = restClient.Execute<ChargeResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        #endregion Charges

        #region Transaction

        /// <summary>
        /// Creates a transaction by POSTing the serialized Transaction to the collection route; the
        /// route contains no ID.
        /// </summary>
        public TransactionResponse TransactionCreate(Transaction request)
        {
            // string.Format with no arguments returns the literal unchanged, giving
            // "/v1/transactions".
            string url = string.Format("/v1/transactions");
            RestRequest requestRest = new RestRequest(url, Method.Post);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, requestRest.Method.ToString());
            string json = RalsaZo.Utils.JsonHelper.Serialize(request, true, false, false);
            requestRest.AddJsonBody(json, "application/json");
            // The outgoing body is logged before the call, so the Request event is written even
            // when the call then fails.
            this.logger.WriteEvent(urlLog + " -- Request", "Content: " + json, null);
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Execute is typed to TransactionResponse, so the body is deserialized into that type
            // on both branches.
            RestResponse<TransactionResponse> response = restClient.Execute<TransactionResponse>(requestRest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Lists transactions with GET on the collection route, optionally filtered by the caller's
        /// query string.
        /// </summary>
        public TransactionListResponse TransactionList(TransactionListRequest request)
        {
            string url = string.Format("/v1/transactions");
            RestRequest requestRest = new RestRequest(url, Method.Get);
            // A null or empty query adds no parameter, which requests the list without a filter;
            // request itself must be non-null, because .query is read here.
            if (!string.IsNullOrEmpty(request.query))
                requestRest.AddQueryParameter("query", request.query);
            // urlLog is built from the bare url, so the filter is not shown in log titles: "Vindi
            // -- /v1/transactions -- Get" is logged whatever the query.
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, requestRest.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            // The result is deserialized as a TransactionListResponse, not as a single
            // TransactionResponse.
            RestResponse<TransactionListResponse> response = restClient.Execute<TransactionListResponse>(requestRest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Sends PUT /v1/transactions/{id}; as in ChargeUpdate, the route ID and the body both come
        /// from the same request object.
        /// </summary>
        public TransactionResponse TransactionUpdate(Transaction request)
        {
            // A null request fails here on request.id before any serialization or logging.
            string url = string.Format("/v1/transactions/{0}", request.id.ToString());
            RestRequest requestRest = new RestRequest(url, Method.Put);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, requestRest.Method.ToString());
            string json = RalsaZo.Utils.JsonHelper.Serialize(request, true, false, false);
            requestRest.AddJsonBody(json, "application/json");
            // The Request event is written before the stopwatch starts, so the elapsed time
            // excludes it.
            this.logger.WriteEvent(urlLog + " -- Request", "Content: " + json, null);
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<TransactionResponse> response = restClient.Execute<TransactionResponse>(requestRest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Fetches one transaction by ID with GET and no body.
        /// </summary>
        public TransactionResponse TransactionGet(int transactionID)
        {
            string url = string.Format("/v1/transactions/{0}", transactionID.ToString());
            RestRequest request = new RestRequest(url, Method.Get);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Both branches return the deserialized TransactionResponse; the status code stays
            // only in the log.
            RestResponse<TransactionResponse> response = restClient.Execute<TransactionResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        #endregion Transaction

        #region PaymentProfile

        /// <summary>
        /// Creates a payment profile by POSTing the serialized request to /v1/payment_profiles.
        /// </summary>
        public PaymentProfileResponse PaymentProfileCreate(PaymentProfileCreateRequest request)
        {
            string url = string.Format("/v1/payment_profiles");
            RestRequest requestRest = new RestRequest(url, Method.Post);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, requestRest.Method.ToString());
            string json = RalsaZo.Utils.JsonHelper.Serialize(request, true, false, false);
            // The JSON string is attached as the body as-is, just as in the other create and
            // update calls.
            requestRest.AddJsonBody(json, "application/json");
            // No Request event is written for this body, so only the response content reaches the
            // log for this call.
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<PaymentProfileResponse> response = restClient.Execute<PaymentProfileResponse>(requestRest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Lists payment profiles with GET, adding the query filter only when one is given.
        /// </summary>
        public PaymentProfileListResponse PaymentProfileList(PaymentProfileListRequest request)
        {
            string url = string.Format("/v1/payment_profiles");
            RestRequest requestRest = new RestRequest(url, Method.Get);
            // A null or empty query sends no parameter; a null request throws on this line.
            if (!string.IsNullOrEmpty(request.query))
                requestRest.AddQueryParameter("query", request.query);
            // The log title omits the query, just as in TransactionList.
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, requestRest.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<PaymentProfileListResponse> response = restClient.Execute<PaymentProfileListResponse>(requestRest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Sends DELETE for one payment profile and returns the body deserialized as a
        /// PaymentProfileResponse.
        /// </summary>
        public PaymentProfileResponse PaymentProfileDelete(int paymentProfileID)
        {
            string url = string.Format("/v1/payment_profiles/{0}", paymentProfileID.ToString());
            RestRequest request = new RestRequest(url, Method.Delete);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            // No body is sent; the profile is selected only by the ID in the path.
            RestResponse<PaymentProfileResponse> response = restClient.Execute<PaymentProfileResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Fetches one payment profile with GET by its ID.
        /// </summary>
        public PaymentProfileResponse PaymentProfileGet(int paymentProfileID)
        {
            string url = string.Format("/v1/payment_profiles/{0}", paymentProfileID.ToString());
            RestRequest request = new RestRequest(url, Method.Get);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            // On an unsuccessful status, the error entry gets its own GUID and the deserialized
            // data is still returned.
            RestResponse<PaymentProfileResponse> response = restClient.Execute<PaymentProfileResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// POSTs to the verify action of a payment profile with an empty body, e.g. ID 5 gives
        /// "/v1/payment_profiles/5/verify".
        /// </summary>
        public PaymentProfileResponse PaymentProfileVerify(int paymentProfileID)
        {
            string url = string.Format("/v1/payment_profiles/{0}/verify", paymentProfileID.ToString());
            RestRequest request = new RestRequest(url, Method.Post);
            string urlLog = string.Format("Vindi -- {0} -- {1}", url, request.Method.ToString());
            Stopwatch stopwatch = Stopwatch.StartNew();
            // The verification result comes back as a PaymentProfileResponse; this method does not
            // read or check it.
            RestResponse<PaymentProfileResponse> response = restClient.Execute<PaymentProfileResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, urlLog + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }
            this.logger.WriteEvent(urlLog + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Data;
        }

        #endregion PaymentProfile
    }
}
