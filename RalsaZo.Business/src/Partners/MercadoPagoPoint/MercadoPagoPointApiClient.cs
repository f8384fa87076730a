/*
 * Wraps a payment terminal provider's REST API. Each public method builds a RestSharp request,
 * sends it through a client made for that call by BuildRestClient, and turns the reply into a
 * ServiceResult. Auth and RefreshToken get tokens without a bearer header, while every other
 * method takes an ApiConfig whose access token becomes the bearer and whose IsTestToken flag adds
 * a sandbox header. Failures go through LogError, which writes full detail to the logger and
 * returns a short Portuguese message used as the fail text; a 404 on cancel is the one case
 * returned without logging. Successful non-auth calls also carry a JSON string from
 * BuildJsonResult that pairs the body sent with the raw reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalsaZo.Business.Partners.MercadoPagoPoint.ApiTypes;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.MercadoPagoPoint;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Device = RalsaZo.Models.Partners.MercadoPagoPoint.Device;

namespace RalsaZo.Business.Partners.MercadoPagoPoint
{
    /// <summary>
    /// Holds no state but the logger, and each call creates its own RestClient, so nothing carries
    /// from one call to the next.
    /// </summary>
    public class MercadoPagoPointApiClient: IMercadoPagoPointApiClient
    {
        /// <summary>
        /// Receives every log line this class writes: the Auth request, the curl command, and all
        /// output from LogError and TryDeserialize.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Fail text that CancelPaymentIntention returns on a 404, so callers can tell that case
        /// from other failures by comparing with this value.
        /// </summary>
        public static readonly string NOTFOUND_MESSAGE = "NOTFOUND";

        public MercadoPagoPointApiClient(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// When isAlreadyAuthorized is true, the call goes to RefreshToken with the same arguments
        /// and the code exchange below is skipped. Otherwise it posts an authorization_code grant
        /// to apiUrl itself, because the resource path is empty.
        /// </summary>
        public ServiceResult<AuthResponse> Auth(string clientId, string clientSecret, string clientCode, string refreshToken, string redirect_uri, bool isTestToken, string apiUrl, bool isAlreadyAuthorized)
        {
            if (isAlreadyAuthorized)
                return RefreshToken(clientId, clientSecret, clientCode, refreshToken, redirect_uri, isTestToken, apiUrl);

            var request = new RestRequest(string.Empty, Method.Post);
            var json = new AuthRequest()
            {
                client_id = clientId,
                client_secret = clientSecret,
                code = clientCode,
                grant_type = "authorization_code",
                redirect_uri = redirect_uri,
                test_token = isTestToken
            };

            // Only the copy from WithoutSecrets is logged, so the client secret and code are not
            // written out.
            logger.WriteMessage("MercadoPagoPoint - Auth ", JsonConvert.SerializeObject(WithoutSecrets(json)), System.Reflection.MethodBase.GetCurrentMethod());

            request.AddJsonBody(JsonHelper.Serialize(json), "application/json");

            // A null access token means no authenticator is set, and the credentials travel only
            // in the body.
            var client = BuildRestClient(apiUrl, null, isTestToken);

            var response = client.Execute<AuthResponse>(request);

            if (!response.IsSuccessful)
            {
                // The caller gets only the short status message, while the log gets the status
                // detail and the request without its secrets.
                var responseString = LogError(response, "Auth", JsonHelper.Serialize(WithoutSecrets(json)), System.Reflection.MethodBase.GetCurrentMethod());
                return ServiceResult<AuthResponse>.BuildFail(responseString);
            }

            // A success status whose body RestSharp could not map to AuthResponse still counts as
            // a failure, and the raw content is added to the log message.
            if (response.Data == null)
            {
                var responseString = LogError(response, "Auth: ResponseData is null CONTENT: " + response.Content, JsonHelper.Serialize(WithoutSecrets(json)), System.Reflection.MethodBase.GetCurrentMethod());
                return ServiceResult<AuthResponse>.BuildFail(responseString);
            }
            else
            {
                return ServiceResult<AuthResponse>.BuildSuccess(response.Data);
            }
        }

        /// <summary>
        /// Follows the same flow as Auth but sends grant_type refresh_token with the refresh token,
        /// and the client code too. Unlike Auth, it writes no log line before sending.
        /// </summary>
        public ServiceResult<AuthResponse> RefreshToken(string clientId, string clientSecret, string clientCode, string refreshToken, string redirect_uri, bool isTestToken, string apiUrl)
        {
            var request = new RestRequest(string.Empty, Method.Post);
            var json = new AuthRequest()
            {
                client_id = clientId,
                client_secret = clientSecret,
                code = clientCode,
                refresh_token = refreshToken,
                grant_type = "refresh_token",
                redirect_uri = redirect_uri,
                test_token = isTestToken
            };

            request.AddJsonBody(JsonHelper.Serialize(json), "application/json");

            var client = BuildRestClient(apiUrl, null, isTestToken); ;

            var response = client.Execute<AuthResponse>(request);

            if (!response.IsSuccessful)
            {
                var responseString = LogError(response, "RefreshToken", JsonHelper.Serialize(WithoutSecrets(json)), System.Reflection.MethodBase.GetCurrentMethod());
                return ServiceResult<AuthResponse>.BuildFail(responseString);
            }

            if (response.Data == null)
            {
                var responseString = LogError(response, "RefreshToken: ResponseData is null CONTENT: " + response.Content, JsonHelper.Serialize(WithoutSecrets(json)), System.Reflection.MethodBase.GetCurrentMethod());
                return ServiceResult<AuthResponse>.BuildFail(responseString);
            }
            else
            {
                return ServiceResult<AuthResponse>.BuildSuccess(response.Data);
            }
        }

        /// <summary>
        /// Fetches one payment intent and maps it to PaymentIntentionQueryResponse. Amount is
        /// divided by 100, the reverse of the multiplication RequestPaymentIntention applies before
        /// sending.
        /// </summary>
        public ServiceResult<PaymentIntentionQueryResponse> GetPaymentIntention(string paymentintentId, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest($"point/integration-api/payment-intents/{paymentintentId}", Method.Get);
                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);
                var response = client.Execute<PaymentIntentionGetResponse>(request);
                // Built before the status check so the raw reply is captured, but only the success
                // result carries it.
                var resultJson = BuildJsonResult(null, response.Content);

                if (!response.IsSuccessful)
                {
                    // A GET sends no body, so null is passed as the request to log.
                    var responseString = LogError(response, "GetPaymentIntention", null, System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<PaymentIntentionQueryResponse>.BuildFail(responseString);
                }

                // An unknown or null state makes TryParse return false and leaves status at the
                // enum's default value, so the call still succeeds. A missing body throws here
                // instead, and the catch handles it.
                Enum.TryParse<PaymentIntentionStatus>(response.Data.state, out var status);

                return ServiceResult<PaymentIntentionQueryResponse>.BuildSuccess(new PaymentIntentionQueryResponse()
                {
                    Id = response.Data.id,
                    DeviceId = response.Data.device_id,
                    Amount = response.Data.amount / 100,
                    Description = response.Data.description,
                    Status = status,
                    PaymentId = response.Data.payment?.id
                }, resultJson);
            }
            catch (Exception ex)
            {
                // LogError fills its returned text only from a response, so with a null response
                // the fail text is an empty string and the exception appears only in the log.
                var responseString = LogError(null, "Exception in GetPaymentIntention", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<PaymentIntentionQueryResponse>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Reads the intent's events resource as one object. The PaymentStatus takes the id the
        /// caller passed in, with created_on and status from the reply.
        /// </summary>
        public ServiceResult<PaymentStatus> GetPaymentIntentionStatus(string paymentintentId, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest($"point/integration-api/payment-intents/{paymentintentId}/events", Method.Get);
                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);
                var response = client.Execute<PaymentIntentionGetLastStatusResponse>(request);
                var resultJson = BuildJsonResult(null, response.Content);

                if (!response.IsSuccessful)
                {
                    var responseString = LogError(response, "GetPaymentIntentionStatus", null, System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<PaymentStatus>.BuildFail(responseString);
                }

                return ServiceResult<PaymentStatus>.BuildSuccess(new PaymentStatus(paymentintentId, response.Data.created_on, response.Data.status, null), resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in GetPaymentIntentionStatus", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<PaymentStatus>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Lists intent events between two dates, which are sent as query parameters.
        /// </summary>
        public ServiceResult<List<PaymentStatus>> GetPaymentIntentionList(DateTime startDate, DateTime endDate, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest($"point/integration-api/payment-intents/events", Method.Get);
                // The dates are sent as yyyy-MM-dd, the format the API expects, whatever the
                // current culture.
                request.AddQueryParameter("startDate", startDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture), true);
                request.AddQueryParameter("endDate", endDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture), true);

                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);

                // The reply is a JSON array, and each element becomes one PaymentStatus in the
                // same order.
                var response = client.Execute<List<PaymentIntentionGetEventsResponse>>(request);
                var resultJson = BuildJsonResult(null, response.Content);

                if (!response.IsSuccessful)
                {
                    // The serialized RestRequest is logged because this call's only input is its
                    // query parameters.
                    var responseString = LogError(response, "GetPaymentIntentionList", JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<List<PaymentStatus>>.BuildFail(responseString);
                }

                var statusList = new List<PaymentStatus>();

                // A null Data throws here, and the catch turns that into a failed result with
                // empty text.
                response.Data.ForEach(s => statusList.Add(new PaymentStatus(s.payment_intent_id, s.created_on, s.status, null)));

                return ServiceResult<List<PaymentStatus>>.BuildSuccess(statusList, resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in GetPaymentIntentionList", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<List<PaymentStatus>>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Creates a payment intent on the given device. The amount is sent as a whole number of
        /// hundredths, truncated toward zero by the cast: 12.345 becomes 1234. On success the
        /// result is built from the arguments plus the id and device id in the reply, with status
        /// PENDING.
        /// </summary>
        public ServiceResult<PaymentIntention> RequestPaymentIntention(string transactionId, string deviceId, decimal amount, string description,
                                                                       PaymentTypeEnum payment, int installments, InstallmentCostPayer installmentCostPayer,
                                                                       VoucherType voucherType, bool printOnTerminal, string ourReferente, ApiConfig apiConfig, string COO = null)
        {
            try
            {
                // This check runs before any request. More than one installment is allowed only
                // for credit card, while zero or one installment passes for any type.
                if ((installments > 1) && (payment != PaymentTypeEnum.CreditCard))
                    return ServiceResult<PaymentIntention>.BuildFail("INVALID_INSTALLMENT");

                var request = new RestRequest($"point/integration-api/devices/{deviceId}/payment-intents", Method.Post);

                // A non-null COO is sent as the X-Idempotency-Key header. Null sends no key, but
                // an empty string still sends one.
                if (COO != null)
                    request.AddHeader("X-Idempotency-Key", COO);

                // DebitCard and CreditCard map to their own type strings, and any other value maps
                // to voucher_card. Installments and installments_cost are set only for credit
                // card, and voucher_type only for VoucherCard, where any VoucherType other than
                // the one tested gets the fallback string.
                var json = new PaymentIntentionRequest()
                {
                    amount = (int)(amount * 100),
                    additional_info = new IntentionAdditionalInfo() { external_reference = ourReferente, print_on_terminal = printOnTerminal },
                    payment = new PaymentInfo()
                    {
                        type = (payment == PaymentTypeEnum.DebitCard) ? "debit_card" : ((payment == PaymentTypeEnum.CreditCard) ? "credit_card" : /*voucher*/ "voucher_card"),
                        installments = payment == PaymentTypeEnum.CreditCard ? installments : null,
                        installments_cost = payment == PaymentTypeEnum.CreditCard ? (installmentCostPayer == InstallmentCostPayer.Buyer ? "buyer" : "seller") : null,
                        voucher_type = payment == PaymentTypeEnum.VoucherCard ? (voucherType == VoucherType.Alelo ? "alelo" : "sodexo") : null
                    },
                    description = description
                };

                // The same escaped serialization is used for the result JSON below, while the
                // error log uses the default form.
                request.AddJsonBody(JsonHelper.Serialize(json, escapeUnicode: true), "application/json");

                var curlCommand = RequestHelper.GetCurlCommand(request, apiConfig.ApiUrl);

                // Logged before sending, so the curl line is written even when the call then fails
                // or throws.
                logger.WriteMessage("MercadoPagoPoint - RequestPaymentIntention - Curl - ", curlCommand, System.Reflection.MethodBase.GetCurrentMethod());

                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);

                var response = client.Execute<PaymentIntentionResponse>(request);
                var resultJson = BuildJsonResult(JsonHelper.Serialize(json, escapeUnicode: true), response.Content);

                if (!response.IsSuccessful)
                {
                    var responseString = LogError(response, "RequestPaymentIntention", JsonHelper.Serialize(json), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<PaymentIntention>.BuildFail(responseString);
                }

                // Amount and Description repeat the caller's arguments, so Amount keeps the
                // original decimal rather than the truncated hundredths that were sent.
                return ServiceResult<PaymentIntention>.BuildSuccess(new PaymentIntention()
                {
                    Id = response.Data.id,
                    DeviceId = response.Data.device_id,
                    Amount = amount,
                    Description = description,
                    Status = PaymentIntentionStatus.PENDING,
                    PrintOnTerminal = printOnTerminal
                }, resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in RequestPaymentIntention", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<PaymentIntention>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Deletes an intent on a device. The reply body is returned as a plain string.
        /// </summary>
        public ServiceResult<string> CancelPaymentIntention(string deviceId, string paymentintentId, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest($"point/integration-api/devices/{deviceId}/payment-intents/{paymentintentId}", Method.Delete);
                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);
                var response = client.Execute<string>(request);
                var resultJson = BuildJsonResult(null, response.Content);

                if (!response.IsSuccessful)
                {
                    // The 404 check comes before LogError, so this case is neither logged nor
                    // given a Portuguese message.
                    if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        return ServiceResult<string>.BuildFail(NOTFOUND_MESSAGE);
                    
                    var responseString = LogError(response, "CancelPaymentIntention", null, System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<string>.BuildFail(responseString);
                }

                return ServiceResult<string>.BuildSuccess(response.Data, resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in CancelPaymentIntention", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<string>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Payment and refund calls use paths under /v1 instead of the point/integration-api prefix
        /// used by intent and device calls.
        /// </summary>
        public ServiceResult<Payment> GetPayment(long paymentId, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest(string.Format("/v1/payments/{0}", paymentId), Method.Get);
                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);
                var response = client.Execute<PaymentResponse>(request);
                var resultJson = BuildJsonResult(null, response.Content);

                if (!response.IsSuccessful)
                {
                    var responseString = LogError(response, "GetPayment", JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<Payment>.BuildFail(responseString);
                }

                // If RestSharp's mapping left Data null, the content is parsed again with
                // JsonHelper through TryDeserialize. Only when both fail does the call fail, with
                // the content included in the log.
                if (response.Data == null)
                    response.Data = TryDeserialize<PaymentResponse>(response.Content, nameof(GetPayment));

                if (response.Data == null)
                {
                    var responseString = LogError(response, "GetPayment - Invalid Content: " + response.Content, JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<Payment>.BuildFail(responseString);
                }

                return ServiceResult<Payment>.BuildSuccess(response.Data.BuildPayment(), resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in GetPayment", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<Payment>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Posts a refund for the payment. The amount goes out as the decimal value, not scaled to
        /// hundredths as in RequestPaymentIntention. A null or empty refundKey sends no idempotency
        /// header, which differs from the null-only check on COO.
        /// </summary>
        public ServiceResult<PaymentRefund> RequestPaymentRefund(long paymentId, decimal value, string refundKey, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest(string.Format("/v1/payments/{0}/refunds", paymentId), Method.Post);

                if (!string.IsNullOrEmpty(refundKey))
                    request.AddHeader("X-Idempotency-Key", refundKey);

                var json = new PaymentRefundRequest()
                {
                    amount = value
                };

                request.AddJsonBody(JsonHelper.Serialize(json), "application/json");

                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);

                var response = client.Execute<PaymentRefundResponse>(request);
                // The result JSON pairs the serialized refund body with the reply.
                var resultJson = BuildJsonResult(JsonHelper.Serialize(json), response.Content);

                if (!response.IsSuccessful)
                {
                    var responseString = LogError(response, "RequestPaymentRefund", JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<PaymentRefund>.BuildFail(responseString);
                }

                // Uses the same fallback as GetPayment, parsing the content with JsonHelper when
                // RestSharp's mapping gave nothing.
                if (response.Data == null)
                    response.Data = TryDeserialize<PaymentRefundResponse>(response.Content, nameof(RequestPaymentRefund));

                if (response.Data == null)
                {
                    var responseString = LogError(response, "RequestPaymentRefund - Invalid Content: " + response.Content, JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<PaymentRefund>.BuildFail(responseString);
                }

                return ServiceResult<PaymentRefund>.BuildSuccess(response.Data.BuildPaymentRefund(), resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in RequestPaymentRefund", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<PaymentRefund>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Lists every refund of a payment. ConvertAll keeps the reply's order and maps each entry
        /// through BuildPaymentRefund.
        /// </summary>
        public ServiceResult<List<PaymentRefund>> GetPaymentRefundList(long paymentId, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest(string.Format("/v1/payments/{0}/refunds", paymentId), Method.Get);
                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);
                var response = client.Execute<List<PaymentRefundResponse>>(request);
                var resultJson = BuildJsonResult(null, response.Content);

                if (!response.IsSuccessful)
                {
                    var responseString = LogError(response, "GetPaymentRefundList", JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<List<PaymentRefund>>.BuildFail(responseString);
                }

                // If the array could not be mapped, it is parsed again. An empty array is not
                // null, so it gives a successful empty list.
                if (response.Data == null)
                    response.Data = TryDeserialize<List<PaymentRefundResponse>>(response.Content, nameof(GetPaymentRefundList));

                if (response.Data == null)
                {
                    var responseString = LogError(response, "GetPaymentRefundList - Invalid Content: " + response.Content, JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<List<PaymentRefund>>.BuildFail(responseString);
                }

                return ServiceResult<List<PaymentRefund>>.BuildSuccess(response.Data.ConvertAll(refund => refund.BuildPaymentRefund()), resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in GetPaymentRefundList", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<List<PaymentRefund>>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// The arguments list refundId first, but the path puts paymentId first, so swapping them
        /// at the call site builds a different URL.
        /// </summary>
        public ServiceResult<PaymentRefund> GetPaymentRefund(long refundId, long paymentId, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest($"/v1/payments/{paymentId}/refunds/{refundId}", Method.Get);
                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);
                var response = client.Execute<PaymentRefundResponse>(request);
                var resultJson = BuildJsonResult(null, response.Content);

                if (!response.IsSuccessful)
                {
                    var responseString = LogError(response, "GetPaymentRefund", JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<PaymentRefund>.BuildFail(responseString);
                }

                if (response.Data == null)
                    response.Data = TryDeserialize<PaymentRefundResponse>(response.Content, nameof(GetPaymentRefund));

                if (response.Data == null)
                {
                    var responseString = LogError(response, "GetPaymentRefund - Invalid Content: " + response.Content, JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<PaymentRefund>.BuildFail(responseString);
                }

                return ServiceResult<PaymentRefund>.BuildSuccess(response.Data.BuildPaymentRefund(), resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in GetPaymentRefund", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<PaymentRefund>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Lists devices, filtered by store and POS only when those values are non-empty.
        /// </summary>
        public ServiceResult<List<Device>> GetDeviceList(string storeId, string posId, int? pageSize, int? page, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest($"point/integration-api/devices", Method.Get);

                if (!string.IsNullOrEmpty(storeId))
                    request.AddQueryParameter("store_id", storeId, true);

                if (!string.IsNullOrEmpty(posId))
                    request.AddQueryParameter("pos_id", posId, true);

                // Paging is sent only when pageSize is set, and page is ignored without it. Pages
                // start at zero: page 2 with pageSize 50 sends limit 50 and offset 100.
                if (pageSize.HasValue)
                {
                    request.AddQueryParameter("limit", pageSize.Value, true);

                    if (page.HasValue)
                        request.AddQueryParameter("offset", page.Value * pageSize.Value, true);
                }

                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);

                var response = client.Execute<DeviceListResponse>(request);
                var resultJson = BuildJsonResult(null, response.Content);

                if (!response.IsSuccessful)
                {
                    var responseString = LogError(response, "GetDeviceList", JsonHelper.Serialize(request), System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<List<Device>>.BuildFail(responseString);
                }

                var statusList = new List<Device>();

                // Each device keeps only its id and operating mode. A missing devices list throws,
                // and the catch returns a failure.
                response.Data.devices.ForEach(s => statusList.Add(new Device(s.id, s.operating_mode)));

                return ServiceResult<List<Device>>.BuildSuccess(statusList, resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in GetDeviceList", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<List<Device>>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Sets a device's operating mode by sending the enum member's name exactly as ToString
        /// gives it. The returned Device takes the id from the argument and the mode from the
        /// reply.
        /// </summary>
        public ServiceResult<Device> ChangeDeviceOperationgMode(string deviceId, DeviceOperatingMode newMode, ApiConfig apiConfig)
        {
            try
            {
                var request = new RestRequest($"point/integration-api/devices/{deviceId}", Method.Patch);
                var body = new DeviceOperatingModeChange()
                {
                    operating_mode = newMode.ToString()
                };

                // Here the object is passed directly, so RestSharp serializes it, while the other
                // methods pass a string already serialized by JsonHelper.
                request.AddJsonBody(body, "application/json");

                var client = BuildRestClient(apiConfig.ApiUrl, apiConfig.ApiToken.AccessToken, apiConfig.IsTestToken);

                var response = client.Execute<DeviceListResponse.DeviceItem>(request);
                var resultJson = BuildJsonResult(JsonHelper.Serialize(body), response.Content);

                if (!response.IsSuccessful)
                {
                    var responseString = LogError(response, "ChangeDeviceOperationgMode", null, System.Reflection.MethodBase.GetCurrentMethod());
                    return ServiceResult<Device>.BuildFail(responseString);
                }

                return ServiceResult<Device>.BuildSuccess(new Device(deviceId, response.Data.operating_mode), resultJson);
            }
            catch (Exception ex)
            {
                var responseString = LogError(null, "Exception in ChangeDeviceOperationgMode", null, System.Reflection.MethodBase.GetCurrentMethod(), ex);
                return ServiceResult<Device>.BuildFail(responseString);
            }
        }

        /// <summary>
        /// Makes a new client for each call. A null token leaves out the JwtAuthenticator, so no
        /// bearer Authorization header is sent, which is what the auth calls rely on. A test token
        /// adds the sandbox scope header to every request from this client.
        /// </summary>
        private RestClient BuildRestClient(string apiUrl, string accessToken, bool isTestToken)
        {
            var options = new RestClientOptions(apiUrl);
            if (accessToken != null)
                options.Authenticator = new JwtAuthenticator(accessToken);
            var client = new RestClient(options);
            client.AddDefaultHeader("Content-Type", "application/json");

            if (isTestToken)
                client.AddDefaultHeader("x-test-scope", "sandbox");

            return client;
        }

        /// <summary>
        /// Inserts both strings as raw text, and a null side becomes the JSON literal null. For
        /// example, null and {"id":"a"} give {"request":null, "response":{"id":"a"}}. The result is
        /// valid JSON only when both inputs are.
        /// </summary>
        private string BuildJsonResult(string request, string response)
        {
            return "{\"request\":" + (request ?? "null") + ", \"response\":" + (response ?? "null") + "}";
        }

        /// <summary>
        /// Copies only client_id, grant_type, redirect_uri and test_token. The client secret, code
        /// and refresh token stay unset and so are left out of any log.
        /// </summary>
        private static AuthRequest WithoutSecrets(AuthRequest request)
        {
            return new AuthRequest()
            {
                client_id = request.client_id,
                grant_type = request.grant_type,
                redirect_uri = request.redirect_uri,
                test_token = request.test_token
            };
        }

        /// <summary>
        /// Builds two texts: strBuildError holds the full detail for the log, and errorException
        /// holds the short message returned to the caller. With a null response, only the request
        /// and exception message are logged and an empty string is returned.
        /// </summary>
        private string LogError(RestResponse response, string message, string jsonRequest, System.Reflection.MethodBase method, Exception ex = null)
        {
            StringBuilder strBuildError = new StringBuilder();
            StringBuilder errorException = new StringBuilder();

            if (response != null)
            {
                strBuildError.AppendLine($"Error in {message} - Status Code: {response.StatusCode} Description: {response.StatusDescription}");

                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    strBuildError.Append("Error Message: ");
                    strBuildError.AppendLine(response.ErrorMessage);
                }

                // Maps common status codes to fixed Portuguese messages, and any status not listed
                // gets a generic message that names the code.
                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.BadRequest:
                        errorException.AppendLine("Requisição Inválida (400).");
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        errorException.AppendLine("Sem Autorização (401).");
                        break;
                    case System.Net.HttpStatusCode.Forbidden:
                        errorException.AppendLine("Sem Permissão (403).");
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        errorException.AppendLine("Erro Interno no Servidor (500).");
                        break;
                    case System.Net.HttpStatusCode.OK:
                        errorException.AppendLine("Ok (200).");
                        break;
                    case System.Net.HttpStatusCode.NotFound:
                        errorException.AppendLine("Erro: Informação não encontrada (404).");
                        break;
                    case System.Net.HttpStatusCode.ServiceUnavailable:
                        errorException.AppendLine("Erro: Serviço temporariamente indisponível (503).");
                        break;
                    case System.Net.HttpStatusCode.Conflict:
                        // A 409 gets the pending-payment message only when the body contains that
                        // exact English phrase, and any other conflict falls back to the generic
                        // message.
                        if (response.Content.Contains("There is already a queued intent for the device"))
                            errorException.AppendLine("Pagamento existente pendente. Cancele ou conclua a operação.");
                        else
                             errorException.AppendLine($"Erro não esperado {response.StatusCode}");
                        break;
                    default:
                        errorException.AppendLine($"Erro não esperado {response.StatusCode}");
                        break;
                }

                // The short message is also copied into the log text, so both outputs show it.
                strBuildError.AppendLine(errorException.ToString());

                // The response's status is serialized into the log for diagnosis; the response
                // object itself carries the request with its bearer token.
                strBuildError.AppendLine("ResponseObject: " + JsonHelper.Serialize(new { response.StatusCode, response.StatusDescription, response.ResponseStatus, response.ErrorMessage, response.ResponseUri }));
            }

            // Null or empty requests are left out, so GET calls log no request line.
            if (!string.IsNullOrEmpty(jsonRequest))
                strBuildError.AppendLine("Request: " + jsonRequest);

            if (ex != null)
                strBuildError.AppendLine(ex.Message);

            // When method is null, the method recorded is LogError itself.
            logger.WriteError(ex, message, strBuildError.ToString(), method ?? System.Reflection.MethodBase.GetCurrentMethod());

            return errorException.ToString();
        }

        /// <summary>
        /// Returns null rather than throwing when JsonHelper cannot parse the text, and logs the
        /// error with the caller's name passed in comments. Callers treat null as invalid content.
        /// </summary>
        private T TryDeserialize<T>(string json, string comments) where T: class, new()
        {
            try
            {
                return JsonHelper.Deserialize<T>(json);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Deserialization error: ", comments, System.Reflection.MethodBase.GetCurrentMethod());

                return null;
            }
        }


    }
}
