/*
 * Calls the Brinks Matera REST API for mobile phone recharge: it lists carriers for a country and
 * area code, lists a carrier's recharge values, and posts a recharge for an account. Each public
 * call builds a new RestClient from the BrinksAPIConfig passed in, runs one request and wraps the
 * result in a ServiceResult. On a non-success response, LogError writes a detailed entry to the
 * injected logger and returns a shorter text that becomes the failure message. The recharge call
 * signs its key fields with an HMAC-SHA256 hash of the secret key and sends that hash in a
 * Transaction-Hash header in place of the usual SecretKey header.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brinks;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace RalsaZo.Business.Partners.Brinks
{
    using Carrier = RalsaZo.Models.Partners.Brinks.Carrier;
    public class BrinksMateraApiClient : IBrinksMateraApiClient
    {
        private ILogger _logger;

        public BrinksMateraApiClient(ILogger logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Operadoras disponíveis no pais/cidade informado
        /// </summary>
        public ServiceResult<List<Carrier>> RetrieveCarrierList(string country, string areaCode, BrinksAPIConfig config)
        {
            var request = new RestRequest($"/v1/country/{country}/area-code/{areaCode}/carriers", Method.Get);
            // A new client is built on every call, so the headers always come from the config
            // given to this call.
            var response = BuildRestClient(config).Execute<RetrieveCarrierListResponse>(request);
            if (!response.IsSuccessful)
            {
                var errorMessage = LogError(response, "RetrieveCarrierList", null, MethodBase.GetCurrentMethod());
                return ServiceResult<List<Carrier>>.BuildFail(errorMessage);
            }
            // The carrier list is unwrapped from the data field of the response wrapper.
            return ServiceResult<List<Carrier>>.BuildSuccess(response.Data.data);
        }
        public ServiceResult<List<CarrierValue>> CarrierValuesList(string country, string areaCode, string carrierId, BrinksAPIConfig config)
        {
            var request = new RestRequest($"/v1/country/{country}/area-code/{areaCode}/carrier/{carrierId}/values", Method.Get);
            var response = BuildRestClient(config).Execute<CarrierValueListResponse>(request);
            if (!response.IsSuccessful)
            {
                // No request body is logged here because a GET sends none; only the path segments
                // carry input.
                var errorMessage = LogError(response, "CarrierValuesList", null, MethodBase.GetCurrentMethod());
                return ServiceResult<List<CarrierValue>>.BuildFail(errorMessage);
            }
            return ServiceResult<List<CarrierValue>>.BuildSuccess(response.Data.data);
        }
        /// <summary>
        /// Realiza recarga
        /// </summary>
        public ServiceResult<MobilePhoneRechargeData> RechargeMobilePhoneNumber(string accountId, string country, string phoneNumber, decimal totalAmount, string carrierId, string externalIdentifier, bool performDebit, BrinksAPIConfig config, out string jsonResponse)
        {
            var request = new RestRequest($"/v1/account/{accountId}/recharge", Method.Post);
            var requestData = new MobilePhoneRechargeRequest()
            {
                mobilePhone = new MobilePhone() { country = country, phoneNumber = phoneNumber },
                totalAmount = totalAmount,
                carrierId = carrierId,
                externalIdentifier = externalIdentifier,
                performDebit = performDebit,
            };
            request.AddJsonBody(JsonHelper.Serialize(requestData), "application/json");

            // The signed text is accountId, phoneNumber and the text of totalAmount.IntValue()
            // joined with no separator, so "A1", "5511999990000" and an IntValue of 1500 sign
            // "A155119999900001500".
            var transactionHash = calculateTransactionHash(accountId + phoneNumber + totalAmount.IntValue(), config.SecretKey);
            // The hash replaces the SecretKey header for this request only, through
            // BuildRestClient's optional header arguments.
            var response = BuildRestClient(config, "Transaction-Hash", transactionHash).Execute<MobilePhoneRechargeResponse>(request);

            // The out value is set before the success check, so the caller gets the serialized
            // response on both success and failure.
            jsonResponse = JsonHelper.Serialize(response);
            if (!response.IsSuccessful)
            {
                //Handling Insufficient Balance Result 
                if (response.Content != null && response.Content.Contains("sufficient"))
                    return ServiceResult<MobilePhoneRechargeData>.BuildFail("INSUFFICIENT_FUND_TO_RECHARGE");
                //Generic Error
                var errorMessage = LogError(response, "RechargeMobilePhoneNumber", JsonHelper.Serialize(requestData), MethodBase.GetCurrentMethod());
                return ServiceResult<MobilePhoneRechargeData>.BuildFail(errorMessage);
            }
            // If RestSharp's typed deserialization leaves Data or its data field null, the raw
            // content is parsed again with JsonHelper before use.
            if (response.Data == null || response.Data.data == null)
            {
                response.Data = JsonHelper.Deserialize<MobilePhoneRechargeResponse>(response.Content);
            }
            return ServiceResult<MobilePhoneRechargeData>.BuildSuccess(response.Data.data);
        }

        /// <summary>
        /// Adds three default headers: content type, the access key, and either the named security
        /// header with the given value or SecretKey with config.SecretKey when both optional
        /// arguments are null.
        /// </summary>
        private RestClient BuildRestClient(BrinksAPIConfig config, string securityHeaderdName = null, string secretKey = null)
        {
            var client = new RestClient(config.ApiUrl);
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Api-Access-Key", config.ApiAccessKey);
            client.AddDefaultHeader(securityHeaderdName ?? "SecretKey", secretKey ?? config.SecretKey);
            return client;
        }

        /// <summary>
        /// Builds two texts: the full log entry and a shorter message (partner reply plus local
        /// time) that is both appended to the log and returned to the caller as the failure text.
        /// </summary>
        private string LogError(RestResponse response, string message, string jsonRequest, MethodBase method)
        {
            var logSb = new StringBuilder();
            // The message argument is the calling operation's name and also becomes the log
            // entry's title.
            logSb.AppendLine($"Error in {message} - Status Code: {response.StatusCode} Description: {response.StatusDescription}");
            if (!string.IsNullOrEmpty(response.ErrorMessage))
            {
                logSb.Append("Error Message: ");
                logSb.AppendLine(response.ErrorMessage);
            }
            var message2Sb = new StringBuilder();
            message2Sb.AppendLine("Retorno da Brinks:");
            if (!string.IsNullOrEmpty(response.Content))
            {
                try
                {
                    // Any exception here, including a body that parses but has no error object,
                    // falls back to appending the raw response body.
                    var errorMessageResponse = JsonHelper.Deserialize<MateraErrorResponse>(response.Content);
                    message2Sb.Append("Code: " + errorMessageResponse.error.code + "  Description: " + errorMessageResponse.error.description + " ");
                }
                catch
                {
                    message2Sb.Append(response.Content);
                }
            }
            else
            {
                // With no body, a fixed Portuguese text is chosen from the HTTP status;
                // PaymentRequired and any unlisted status get the generic unexpected-error text
                // with the status name.
                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.BadRequest:
                        message2Sb.AppendLine("Requisição Inválida (400).");
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        message2Sb.AppendLine("Erro Interno no Servidor (500).");
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        message2Sb.AppendLine("Sem Autorização (401).");
                        break;
                    case System.Net.HttpStatusCode.Forbidden:
                        message2Sb.AppendLine("Sem Permissão (403).");
                        break;
                    case System.Net.HttpStatusCode.PaymentRequired:
                    default:
                        message2Sb.AppendLine($"Erro não esperado {response.StatusCode}");
                        break;
                }
            }
            message2Sb.Append("Horário: ");
            // Uses local server time, not UTC.
            message2Sb.AppendLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            logSb.Append(message2Sb);
            if (!string.IsNullOrEmpty(jsonRequest))
            {
                logSb.Append("\nRequest: " + jsonRequest);
            }
            // The whole RestResponse is serialized, so the log holds headers and content beyond
            // the summary above.
            logSb.Append("\nResponseObject: " + JsonHelper.Serialize(response));

            _logger.WriteError(null, message, logSb.ToString(), method ?? MethodBase.GetCurrentMethod());
            // Only the shorter message is returned; status codes, request and response object stay
            // in the log.
            return message2Sb.ToString();

        }


        /// <summary>
        /// Returns the HMAC-SHA256 of the UTF-8 bytes of data, keyed with the UTF-8 bytes of
        /// secretKey, as 64 lowercase hex characters.
        /// </summary>
        public string calculateTransactionHash(string data, string secretKey)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            Byte[] hash;
            using (var cryptographer = new System.Security.Cryptography.HMACSHA256(encoding.GetBytes(secretKey)))
            {
                hash = cryptographer.ComputeHash(encoding.GetBytes(data));
            }

            var sb = new StringBuilder();
            // The format "x2" gives two lowercase hex digits per byte, so 10 becomes "0a" and 255
            // becomes "ff".
            foreach (var aByteHash in hash)
                sb.Append(aByteHash.ToString("x2"));
            
            return sb.ToString();
        }


    }
}
