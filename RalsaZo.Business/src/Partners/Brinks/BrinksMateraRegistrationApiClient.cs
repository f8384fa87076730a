/*
 * Registers a company account with the Brinks partner API in two steps. AuthAccountPreRegistration
 * posts client credentials to the token endpoint, and AccountPreRegistration posts the company's
 * data using the returned token as a Bearer header. The caller passes that token in, so auth must
 * run first, and nothing is cached between calls. Each method builds its own RestClient, and the
 * logger is the only shared state. Failures of either call go through LogError, which writes the
 * full detail to the logger and returns a shorter text that becomes the failed ServiceResult's
 * message.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brinks;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Partners.Brinks
{
    public class BrinksMateraRegistrationApiClient
    {
        private ILogger _logger;

        public BrinksMateraRegistrationApiClient(ILogger logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Get Token for Pre-Registration
        /// </summary>
        public ServiceResult<BrinksMateraAuthResponse> AuthAccountPreRegistration(BrinksAPIConfig brinksAPIConfig)
        {
            // The auth call uses a bare client rather than BuildRestClient, so no Bearer or JSON
            // Content-Type default header is sent; the resource "token" is appended to ApiUrl.
            var brinksAuthApiclient = new RestClient(brinksAPIConfig.ApiUrl);
            var request = new RestRequest("token", Method.Get);
            // The method set here to POST overrides the GET given in the constructor, and the
            // token endpoint is called with a form-encoded body.
            request.Method = Method.Post;
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            // The trailing true marks each value as already encoded, so RestSharp sends the key
            // and secret without URL-encoding them.
            request.AddParameter("grant_type", "client_credentials", true);
            request.AddParameter("client_id", brinksAPIConfig.ApiAccessKey, true);
            request.AddParameter("client_secret", brinksAPIConfig.SecretKey, true);

            // Started just before Execute, so the elapsed time measures the token request and is
            // reported on both the success and the failure path.
            var watch = Stopwatch.StartNew();
            var response = brinksAuthApiclient.Execute<BrinksMateraAuthResponse>(request);
            if (!response.IsSuccessful)
            {
                // The HTTP method name is passed in the jsonRequest slot, so the log shows it
                // after "Request:"; the elapsed time is logged alongside.
                var errorMessage = LogError(response, "AuthAccountPreRegistration", request.Method.ToString(), MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                return ServiceResult<BrinksMateraAuthResponse>.BuildFail(errorMessage);
            }
            // Success is logged as an event carrying only the status code, so the token body is
            // not written to the log.
            _logger.WriteEvent("AuthAccountPreRegistration -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);

            // response.Data is returned as deserialized, without the raw-body retry used in
            // AccountPreRegistration, so a body that fails typed parsing may give a success result
            // holding null.
            return ServiceResult<BrinksMateraAuthResponse>.BuildSuccess(response.Data);
        }

        /// <summary>
        /// The token comes from AuthAccountPreRegistration and is sent as a Bearer header;
        /// jsonResponse is set whether the call succeeds or not.
        /// </summary>
        public ServiceResult<BrinksAccountResponse> AccountPreRegistration(Models.Partners.Brinks.Company company, string uniqueIdentifier, BrinksAPIConfig brinksAPIConfig, string token, out string jsonResponse)
        {
            // An empty resource posts to ApiUrl itself, unlike the token call, which appends
            // "token".
            var request = new RestRequest("", Method.Post);
            // Document and phone fields pass through GetNumericCharacters before sending. A null
            // OpeningDate becomes a null openingDate, and an empty or null Complement is replaced
            // by fixed text. systemOrigin is constant, and associates is always sent as an empty
            // list.
            var requestData = new BrinksAccountRequest()
            {
                externalIdentifier = uniqueIdentifier,
                systemOrigin = "RALSAZO",
                personalData = new PersonalData()
                {
                    taxId = company.CNPJ.GetNumericCharacters(),
                    fantasyName = company.TradeName,
                    companyName = company.CorporateName,
                    openingDate = company.OpeningDate?.ToString("yyyy-MM-dd"),
                    telephone = company.Mobile.GetNumericCharacters(),
                    email = company.Email,
                    annualBilling = company.AnnualBillingRange
                },
                address = new Address()
                {
                    zipCode = company.ZipCode.GetNumericCharacters(),
                    address = company.Address,
                    complement = string.IsNullOrEmpty(company.Complement) ? "sem complemento" : company.Complement,
                    number = company.Number,
                    district = company.District,
                    city = company.City,
                    uf = company.State
                },
                representatives = new Representative()
                {
                    representativeTaxId = company.RepresentativeCPF.GetNumericCharacters(),
                    representativeName = company.RepresentativeName,
                    telephoneRepresentative = company.RepresentativeCelular.GetNumericCharacters(),
                    emailRepresentative = company.RepresentativeEmail
                },
                associates = new List<Associate>()
            };

            // Unlike the recharge call, the object itself is passed and RestSharp serializes it.
            request.AddJsonBody(requestData, "application/json");
            // Only Content-Type and the Bearer header are set; this call reads just ApiUrl from
            // config and sends neither the access key nor the secret.
            var response = BuildRestClient(brinksAPIConfig, token).Execute<BrinksAccountResponse>(request);

            // Holds the whole serialized RestResponse, not just its Content string.
            jsonResponse = JsonHelper.Serialize(response);
            if (!response.IsSuccessful)
            {

                // The request is serialized again with JsonHelper only for the log; no elapsed
                // time is passed, so the logger receives null for it.
                var errorMessage = LogError(response, "AccountPreRegistration", JsonHelper.Serialize(requestData), MethodBase.GetCurrentMethod());
                return ServiceResult<BrinksAccountResponse>.BuildFail(errorMessage);
            }
            // Also triggers when Data exists but its data member is null; after the retry, Data
            // itself may still be null and is returned inside a success result.
            if (response.Data == null || response.Data.data == null)
            {
                // If typed deserialization left the payload empty, the raw body is parsed again
                // before the whole response object is returned.
                response.Data = JsonHelper.Deserialize<BrinksAccountResponse>(response.Content);
            }
            return ServiceResult<BrinksAccountResponse>.BuildSuccess(response.Data);
        }

        /// <summary>
        /// A fresh client per call keeps one token's header off other requests; a null token yields
        /// the header value "Bearer " with nothing after it.
        /// </summary>
        private RestClient BuildRestClient(BrinksAPIConfig config, string token)
        {
            var client = new RestClient(config.ApiUrl);
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Authorization", "Bearer " + token);
            return client;
        }
        /// <summary>
        /// Same message building as the account client, plus an optional elapsed time in
        /// milliseconds passed through to the logger.
        /// </summary>
        private string LogError(RestResponse response, string message, string jsonRequest, MethodBase method, long? elapsedTime = null)
        {
            var logSb = new StringBuilder();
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
                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.BadRequest:
                        message2Sb.AppendLine("Requisição Inválida (400).");
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        message2Sb.AppendLine("Sem Autorização (401).");
                        break;
                    case System.Net.HttpStatusCode.Forbidden:
                        message2Sb.AppendLine("Sem Permissão (403).");
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        message2Sb.AppendLine("Erro Interno no Servidor (500).");
                        break;
                    case System.Net.HttpStatusCode.PaymentRequired:
                    default:
                        message2Sb.AppendLine($"Erro não esperado {response.StatusCode}");
                        break;
                }
            }
            // DateTime.Now gives local server time, and the stamp ends up both in the log and in
            // the text returned to the caller.
            message2Sb.Append("Horário: ");
            message2Sb.AppendLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            logSb.Append(message2Sb);
            // For the auth call this holds the HTTP method name rather than JSON, so the log line
            // reads "Request: Post".
            if (!string.IsNullOrEmpty(jsonRequest))
            {
                logSb.Append("\nRequest: " + jsonRequest);
            }
            logSb.Append("\nResponseObject: " + JsonHelper.Serialize(response));

            // The first argument is always null here; if method is null, LogError's own MethodBase
            // is recorded instead.
            _logger.WriteError(null, message, logSb.ToString(), method ?? MethodBase.GetCurrentMethod(), elapsedTime);
            // Only message2Sb is returned, so the status-code line and RestSharp's ErrorMessage
            // reach the log but never the ServiceResult message.
            return message2Sb.ToString();

        }
    }
}
