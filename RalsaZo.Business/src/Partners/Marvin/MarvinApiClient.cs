/*
 * Wraps a partner payment API over RestSharp. Auth posts a company CNPJ under HTTP Basic
 * credentials read from configuration and returns a token. Each other public method builds a
 * client that sends that token as a Bearer header, serializes one request model from the lower
 * part of the file, runs one call and maps the outcome to a ServiceResult. Failures share one
 * path: ExtractErrorMessage tries to read the body as MarvinErrorResponse, BuildErrorMessage turns
 * it or the HTTP status into a Portuguese message, and LogError either logs the report or throws
 * when no message came out. Callers must call Auth first and pass its token on, because the client
 * stores none.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Partners.Marvin
{
    using Configuration = RalsaZo.Library.Configuration;
    using RalsaZo.InvoiceIssuer.Utility.Tools;
    /// <summary>
    /// Keeps only the base URL and the Basic credentials between calls. No token or RestClient is
    /// cached, so every public method builds its own client per call.
    /// </summary>
    internal class MarvinApiClient
    {
        private string apiUrl;
        private string apiUsername;
        private string apiPassword;
        private ILogger _logger;

        public MarvinApiClient(ILogger logger)
        {
            _logger = logger;
            // The three values are read once under the Marvin section, so a configuration change
            // takes effect only for instances constructed afterwards.
            apiUrl = Configuration.GetString("Marvin:ApiUrl");
            apiUsername = Configuration.GetString("Marvin:ApiUsername");
            apiPassword = Configuration.GetString("Marvin:ApiPassword");
        }

        /// <summary>
        /// Trades the configured Basic credentials plus the company document for a token. On
        /// success it returns result.Data.token unchanged. The token is not kept, so the caller
        /// must hand it to each later method. On failure it runs the shared error path, which can
        /// throw instead of returning a fail result.
        /// </summary>
        public ServiceResult<string> Auth(string ralsazoCNPJ)
        {
            // Only this client uses HttpBasicAuthenticator; all the others come from
            // CreateRestClient and carry a Bearer header instead.
            var restClient = new RestClient(new RestClientOptions(apiUrl)
            {
                Authenticator = new HttpBasicAuthenticator(apiUsername, apiPassword)
            });

            restClient.AddDefaultHeader("Content-Type", "application/json");

            LoginRequest request = new LoginRequest()
            {
                companyDocument = ralsazoCNPJ
            };

            RestRequest restRequest = new RestRequest("v1/login");
            restRequest.Method = Method.Post;

            // The serialized string is kept in a variable because the same text goes into the
            // error report if the call fails.
            var jsonPayload = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(jsonPayload);

            var result = restClient.Execute<LoginResponse>(restRequest);
            if (!result.IsSuccessful)
            {
                var errorResponse = ExtractErrorMessage(result);
                var message = BuildErrorMessage(errorResponse, result.StatusCode, result);
                // The last argument is true only when BuildErrorMessage produced null or blank
                // text. In that case LogError throws an Exception holding the whole report, and
                // the fail return below is never reached. Otherwise the report is only logged and
                // the caller gets the readable message.
                LogError(result, "Auth", jsonPayload, errorResponse, string.IsNullOrWhiteSpace(message));

                return ServiceResult<string>.BuildFail(message);
            }
            else return ServiceResult<string>.BuildSuccess(result.Data.token);
        }

        /// <summary>
        /// Asks the API to link a company by CNPJ, optionally creating a company pre-signup.
        /// createCompanyPreSignup is passed by ref, and the caller can see it change to false (see
        /// below). It returns success with no data, because the body of the OptinResponse is not
        /// read.
        /// </summary>
        public ServiceResult RequestOptIn(string CNPJ, string companyName, string tradeName, ref bool createCompanyPreSignup, string userName, string userEmail, string CPF, string userPhone, string token)
        {
            // Checks happen in this order, and the first empty field decides the single message
            // returned. No request is sent while any of them fails.
            if(string.IsNullOrEmpty(CNPJ)) return ServiceResult.BuildFail("CNPJ é obrigatório.");
            if(string.IsNullOrEmpty(companyName)) return ServiceResult.BuildFail("Nome da empresa é obrigatório.");
            if(string.IsNullOrEmpty(tradeName)) return ServiceResult.BuildFail("Nome fantansia da empresa é obrigatório.");
            // User name and e-mail are required only when no pre-signup is requested. With the
            // flag set they may be empty, and they are sent as they are.
            if(!createCompanyPreSignup && string.IsNullOrEmpty(userName)) return ServiceResult.BuildFail("Nome do usuário é obrigatório.");
            if(!createCompanyPreSignup && string.IsNullOrEmpty(userEmail)) return ServiceResult.BuildFail("E-mail do usuário é obrigatório.");

            var restClient = CreateRestClient(token);

            OptinRequest request = new OptinRequest()
            {
                document = CNPJ,
                company = new OptinCompany()
                {
                    name = companyName,
                    fantasyName = tradeName,
                },
                user = new OptinUser()
                {
                    email = userEmail,
                    name = userName,
                    phone = userPhone.GetNumericCharacters()
                }
            };

            // Full user data overrides a pre-signup request. For example, a true flag with name,
            // e-mail and phone all filled becomes false, so the query parameter is dropped and the
            // caller's variable reads false afterwards. If any of the three is empty, the flag
            // stays true.
            if(createCompanyPreSignup && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(userEmail) && !string.IsNullOrEmpty(userPhone))
            {
                createCompanyPreSignup = false;
            }

            // The CNPJ goes into the path exactly as given. It is not reduced to digits the way
            // the payer document is elsewhere.
            RestRequest restRequest = new RestRequest($"v1/partners/establishments/{CNPJ}/optin");
            restRequest.Method = Method.Post;
            var jsonPayload = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(jsonPayload);

            // The parameter is added only while the flag is still true, so a false value is never
            // sent explicitly.
            if (createCompanyPreSignup) restRequest.AddQueryParameter("createCompanyPreSignup", createCompanyPreSignup);

            var result = restClient.Execute<OptinResponse>(restRequest);

            if (!result.IsSuccessful)
            {
                var errorResponse = ExtractErrorMessage(result);
                var message = BuildErrorMessage(errorResponse, result.StatusCode, result);
                LogError(result, "Request OptIn", jsonPayload, errorResponse, string.IsNullOrWhiteSpace(message));

                return ServiceResult.BuildFail(message);
            }

            return ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// Runs a GET with no body for the establishment's receivable balance and returns the
        /// mapped CheckBalanceResponse on success.
        /// </summary>
        public ServiceResult<CheckBalanceResponse> GetReceivableBalance(string companyCNPJ, string token)
        {
            var restClient = CreateRestClient(token);

            RestRequest restRequest = new RestRequest($"v1/partners/establishments/{companyCNPJ}/balance");
            restRequest.Method = Method.Get;

            var result = restClient.Execute<CheckBalanceResponse>(restRequest);
            if (!result.IsSuccessful)
            {
                var errorResponse = ExtractErrorMessage(result);
                var message = BuildErrorMessage(errorResponse, result.StatusCode, result);
                // A GET has no payload to log, so the request-JSON slot carries a Portuguese note
                // with the resource path and the raw response body.
                LogError(result, "Get Receivable Balance  ", "Falha na consulta de saldo Marvin na url: " + restRequest.Resource + " Message: " + result.Content, errorResponse, string.IsNullOrWhiteSpace(message));

                return ServiceResult<CheckBalanceResponse>.BuildFail(message);
            }

            return ServiceResult<CheckBalanceResponse>.BuildSuccess(result.Data);
        }

        /// <summary>
        /// Creates a monthly recurrence contract and returns the API's response object unchanged on
        /// success.
        /// </summary>
        public ServiceResult<RecurrenceContractResponse> CreateNewRecurrenceContract(string RalsazoCNPJ, string installCNPJ, string recurrenceContractId,
            decimal value, DateTime contractDueDate, int daysForFirstPayment, int installmentCount, string description, bool preApproved, string token)
        {
            var restClient = CreateRestClient(token);

            // installCNPJ is reduced to digits, while RalsazoCNPJ is sent as given. With
            // intervalType fixed at MONTHS, installmentCount becomes intervalDuration, so 12
            // installments are sent as an interval duration of 12. value becomes the per-interval
            // limit and daysForFirstPayment becomes receivableMaxAge. daysUntilExpiration is
            // always 1 and the due date is sent as date-only text in year-month-day order.
            RecurrenceContractRequest request = new RecurrenceContractRequest()
            {
                requesterCompanyDocument = RalsazoCNPJ,
                payerCompanyDocument = installCNPJ.GetNumericCharacters(),
                reference = recurrenceContractId,
                description = description,
                intervalType = "MONTHS",
                intervalDuration = installmentCount,
                intervalValueLimit = value,
                contractDueDate = contractDueDate.ToString("yyyy-MM-dd"),
                receivableMaxAge = daysForFirstPayment,
                daysUntilExpiration = 1,
                approveByOptin = preApproved
            };

            RestRequest restRequest = new RestRequest("v1/recurrence-contracts");
            restRequest.Method = Method.Post;
            var jsonPayload = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(jsonPayload);

            var result = restClient.Execute<RecurrenceContractResponse>(restRequest);

            if (!result.IsSuccessful)
            {
                var errorResponse = ExtractErrorMessage(result);
                var message = BuildErrorMessage(errorResponse, result.StatusCode, result);
                LogError(result, "Create New Recurrence Contract", jsonPayload, errorResponse, string.IsNullOrWhiteSpace(message));

                return ServiceResult<RecurrenceContractResponse>.BuildFail(message);
            }

            return ServiceResult<RecurrenceContractResponse>.BuildSuccess(result.Data);
        }
        
        /// <summary>
        /// Requests one payment, optionally tied to a recurrence contract. Success needs a 2xx
        /// response, a parsed body and hasEnoughValue set to true.
        /// </summary>
        public ServiceResult<PaymentResponse> CreateNewPayment(string paymentId, decimal value, string installCNPJ, string recurrenceContractId,
                                                               int? daysForPayment, string description, string token)
        {
            var restClient = CreateRestClient(token);

            // requireEnoughValue is always true, so the API is asked to check the balance; the
            // answer is tested below. installCNPJ is sent as given, and daysUntilExpiration is set
            // to null on purpose.
            PaymentRequest request = new PaymentRequest()
            {
                reference = paymentId,
                description = description,
                value = value,
                payerCompanyDocument = installCNPJ,
                receivableMaxAge = daysForPayment,
                daysUntilExpiration = null,
                requireEnoughValue = true,
                recurrenceContractId = recurrenceContractId
            };

            RestRequest restRequest = new RestRequest("v1/payments");
            restRequest.Method = Method.Post;
            var jsonPayload = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(jsonPayload);

            var result = restClient.Execute<PaymentResponse>(restRequest);
            // A 2xx response whose body RestSharp could not map leaves Data null. The raw content
            // is logged and parsed a second time with JsonHelper. If that also throws, a second
            // log entry is written and Data stays null, so the next check treats the call as
            // failed.
            if (result.IsSuccessful && result.Data == null)
            {
                _logger.WriteError(null, "Create New Payment", "Falha no parse da resposta de pagamento: Request " + jsonPayload + "  Content: " + result.Content, MethodInfo.GetCurrentMethod());
                try
                {
                    result.Data = JsonHelper.Deserialize<PaymentResponse>(result.Content);
                }
                catch (Exception)
                {
                    _logger.WriteError(null, "Create New Payment", "Falha DE NOVO no parse da resposta de pagamento: Request " + jsonPayload + "  Content: " + result.Content, MethodInfo.GetCurrentMethod());
                }
            }

            // This check covers both an HTTP failure and a successful response that produced no
            // object. Both cases go through the same message, log and throw rules as the other
            // methods.
            if (!result.IsSuccessful || result.Data == null)
            {
                var errorResponse = ExtractErrorMessage(result);
                var message = BuildErrorMessage(errorResponse, result.StatusCode, result);
                LogError(result, "Create New Payment", jsonPayload, errorResponse, string.IsNullOrWhiteSpace(message));

                return ServiceResult<PaymentResponse>.BuildFail(message);
            }

            // An insufficient balance is a business failure, not an error. It returns a fixed
            // message plus the request and response report, and writes nothing to the log.
            if (!result.Data.hasEnoughValue) return ServiceResult<PaymentResponse>.BuildFail("Não foi encontrado saldo suficiente!", buildJsonReport(jsonPayload, result));

            return ServiceResult<PaymentResponse>.BuildSuccess(result.Data);
        }

        /// <summary>
        /// Cancels a payment by ID with an empty reason. Success and failure both carry the request
        /// and response report, so the caller can keep a record either way.
        /// </summary>
        public ServiceResult CancelPaymentTransacion(string ID, string token)
        {
            var restClient = CreateRestClient(token);

            RestRequest restRequest = new RestRequest($"v1/payments/{ID}/cancel");
            restRequest.Method = Method.Post;

            var cancelPaymentRequest = new CancelPaymentRequest { reason = "" };

            var jsonPayload = JsonHelper.Serialize(cancelPaymentRequest);
            restRequest.AddJsonBody(jsonPayload);

            var result = restClient.Execute<PaymentCancelResponse>(restRequest);

            if (!result.IsSuccessful)
            {
                var errorResponse = ExtractErrorMessage(result);
                var message = BuildErrorMessage(errorResponse, result.StatusCode, result);
                LogError(result, "Cancel UpStore Transaction", jsonPayload, errorResponse, string.IsNullOrWhiteSpace(message));

                return ServiceResult.BuildFail(message, buildJsonReport(jsonPayload, result));
            }

            return ServiceResult.BuildSuccess("", buildJsonReport(jsonPayload, result));
        }

        /// <summary>
        /// Cancels a recurrence contract with a PATCH that has no body. The typed response is never
        /// read, and the reports carry an empty request part.
        /// </summary>
        public ServiceResult CancelRecurrentContract(string recurrenceId, string token)
        {
            var restClient = CreateRestClient(token);

            RestRequest restRequest = new RestRequest($"v1/recurrence-contracts/{recurrenceId}/cancel");
            restRequest.Method = Method.Patch;

            var result = restClient.Execute<OptinResponse>(restRequest);
            if (!result.IsSuccessful)
            {
                var errorResponse = ExtractErrorMessage(result);
                var message = BuildErrorMessage(errorResponse, result.StatusCode, result);
                // A null request is passed, so LogError leaves out the Request line.
                LogError(result, "Cancel Recurrent Contract", null, errorResponse, string.IsNullOrWhiteSpace(message));

                return ServiceResult.BuildFail(message, buildJsonReport("", result));
            }

            return ServiceResult.BuildSuccess("", buildJsonReport("", result));
        }

        /// <summary>
        /// Requests a refund of the given amount on a payment. Only refundAmount goes into the
        /// body, and on success the parsed RefundPaymentResponse is returned.
        /// </summary>
        public ServiceResult<RefundPaymentResponse> RefundPayment(string paymentId, decimal amount, string reason, string token)
        {
            var restClient = CreateRestClient(token);

            RestRequest restRequest = new RestRequest($"v1/payments/{paymentId}/refunds");
            restRequest.Method = Method.Post;

            var refundPayment = new RefundPaymentRequest { refundAmount = amount };

            var jsonPayload = JsonHelper.Serialize(refundPayment);
            restRequest.AddJsonBody(jsonPayload);

            var result = restClient.Execute<RefundPaymentResponse>(restRequest);
            if (!result.IsSuccessful)
            {
                var errorResponse = ExtractErrorMessage(result);
                var message = BuildErrorMessage(errorResponse, result.StatusCode, result);
                LogError(result, "Request Payment Refund", jsonPayload, errorResponse, string.IsNullOrWhiteSpace(message));

                return ServiceResult<RefundPaymentResponse>.BuildFail(message);
            }

            return ServiceResult<RefundPaymentResponse>.BuildSuccess(result.Data);
        }

        #region "Aux Methods"

        /// <summary>
        /// Picks the caller-facing message in priority order. A parsed error body wins: known codes
        /// map to fixed Portuguese text, and any other code returns the API's own errorReason,
        /// which may be null. Without a body, the HTTP status decides. The result is null or blank
        /// only when no text could be found, and callers then make LogError throw.
        /// </summary>
        private string BuildErrorMessage(MarvinErrorResponse errorResponse, HttpStatusCode? statusCode, RestResponse restResponse)
        {
            if (errorResponse != null)
            {
                switch (errorResponse.errorCode)
                {
                    case "AUTH001": return "Erro na autenticação";
                    case "GATE006": return "CPF, CNPJ ou Telefone inválido";
                    case "PREQ002": return "Não há saldo de recebíveis suficiente.";
                    case "CPNY001": return "Não encontramos saldo de recebíveis da sua empresa.";
                    case "PRTR001": return "Nós não temos um relacionamento com a sua empresa na MARVIN.";
                    default: return errorResponse.errorReason;
                }
            }


            if (statusCode != null)
            {
                switch (statusCode)
                {
                    // 402 breaks out to the generic line below, giving "Erro não esperado
                    // PaymentRequired.", because interpolating an enum writes its name.
                    case HttpStatusCode.PaymentRequired: break;

                    case HttpStatusCode.BadRequest: return "Requisição Inválida (400).";
                    case HttpStatusCode.Unauthorized: return "Sem Autorização (401).";
                    case HttpStatusCode.Forbidden: return $"Sem Permissão (403).";
                    case HttpStatusCode.InternalServerError: return $"Erro Interno no Servidor (500).";
                }
                // Any other status, success codes included, ends up here with the enum name in the
                // text.
                return $"Erro não esperado {statusCode}.";
            }

            // This is reached only when there is neither an error body nor a status code.
            return null;
        }

        /// <summary>
        /// Returns null when the body is empty or when JsonHelper throws while parsing it. Any
        /// deserialization exception is swallowed, so a non-JSON body simply falls back to
        /// status-based messages.
        /// </summary>
        private MarvinErrorResponse ExtractErrorMessage(RestResponse response)
        {
            if (!string.IsNullOrEmpty(response.Content))
            {
                try
                {
                    return JsonHelper.Deserialize<MarvinErrorResponse>(response.Content);
                }
                catch { }
            }

            return null;
        }

        /// <summary>
        /// Builds a multi-line report of the status, the transport error, the parsed error, the
        /// request and the raw content. When throwError is true it throws a plain Exception with
        /// that text; otherwise it writes the text to the logger under the given label. The default
        /// is to throw, but every caller here passes its own flag.
        /// </summary>
        private void LogError(RestResponse response, string message, string jsonRequest, MarvinErrorResponse errorResponse, bool throwError = true)
        {
            var builder = new StringBuilder();
            // The message argument is a label for the operation, not the error text. It appears
            // both in the first report line and as the logger's title.
            builder.AppendLine($"Error in {message} - Status Code: {response.StatusCode} Description: {response.StatusDescription}");
            if (!string.IsNullOrEmpty(response.ErrorMessage))
            {
                builder.AppendLine("Error Message: " + response.ErrorMessage);
            }
            if (errorResponse != null)
                builder.AppendLine(errorResponse.ToString());
            // The request line is left out for a null or empty payload, which is why the GETs and
            // the PATCH pass null or a descriptive note.
            if (!string.IsNullOrEmpty(jsonRequest))
                builder.AppendLine("  Request: " + jsonRequest);
            if (response != null)
            {
                builder.Append("Content: ");
                builder.AppendLine(response.Content);
                builder.Append("  Response: ");
                // The summary is an anonymous object with the response's status, description,
                // RestSharp ResponseStatus, transport error message and final URI, serialized to
                // one JSON line.
                builder.AppendLine(JsonHelper.Serialize(new { response.StatusCode, response.StatusDescription, response.ResponseStatus, response.ErrorMessage, response.ResponseUri }));
            }

            // The exception is a general Exception, so it leaves the public method that made the
            // call rather than becoming a fail ServiceResult.
            if(throwError) throw new Exception(builder.ToString());
            else _logger.WriteError(null, message, builder.ToString(), MethodInfo.GetCurrentMethod());
        }


        /// <summary>
        /// Builds a new client on the configured base URL, with JSON content type and a Bearer
        /// header from the token given. It does not check the token, so an empty one is sent as is.
        /// </summary>
        private RestClient CreateRestClient(string accessToken)
        {
            var restClient = new RestClient(apiUrl);
            restClient.AddDefaultHeader("Content-Type", "application/json");
            restClient.AddDefaultHeader("Authorization", $"Bearer {accessToken}");

            return restClient;
        }
    
        private int DateDiffMonths(DateTime dtAfer, DateTime dateBefore)
        {
            return ((dtAfer.Year - dateBefore.Year) * 12) + dtAfer.Month - dateBefore.Month;
        }

        /// <summary>
        /// Joins the request text and the raw response body into a two-field JSON-like string. Both
        /// values are inserted verbatim, with no escaping.
        /// </summary>
        private string buildJsonReport(string jsonRequest, RestResponse restResponse)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.Append("{\"Request\": \"");
                sb.Append(jsonRequest);
                sb.Append("\", \"Content\":\"");
                sb.Append(restResponse.Content);
                sb.Append("\"}");
            }
            catch (Exception ex)
            {
                sb.Append("\"Exception\":\"");
                sb.Append(ex.Message);
                sb.Append("\"}");
            }

            
            return sb.ToString();
        }
        #endregion
    }

    #region "Models"

    #region "Login"

    /// <summary>
    /// The body of the login call: the company document whose token is requested.
    /// </summary>
    internal class LoginRequest
    {
        public string companyDocument { get; set; }
    }

    /// <summary>
    /// Sent by CancelPaymentTransacion, always with an empty reason.
    /// </summary>
    internal class CancelPaymentRequest
    {
        public string reason { get; set; }
    }

    /// <summary>
    /// Only token is read from the login response.
    /// </summary>
    internal class LoginResponse
    {
        public string token { get; set; }
    }

    #endregion

    #region "Optin"

    /// <summary>
    /// Opt-in body: the establishment document plus nested company and user details.
    /// </summary>
    internal class OptinRequest
    {
        public string document { get; set; }
        public OptinCompany company { get; set; }
        public OptinUser user { get; set; }
    }

    internal class OptinCompany
    {
        public string name { get; set; }
        public string fantasyName { get; set; }
    }

    internal class OptinUser
    {
        public string email { get; set; }
        public string name { get; set; }
        public string document { get; set; }
        public string phone { get; set; }
    }

    /// <summary>
    /// The typed result of the opt-in and contract-cancel calls. Neither method reads its value.
    /// </summary>
    internal class OptinResponse
    {
        public bool createdLink { get; set; }
    }

    #endregion

    #region "Recurrence Contract"

    /// <summary>
    /// JSON body for a new recurrence contract. allowedAcquirersDocuments and companyReferral are
    /// not set by CreateNewRecurrenceContract.
    /// </summary>
    internal class RecurrenceContractRequest
    {
        public string requesterCompanyDocument { get; set; }
        public string payerCompanyDocument { get; set; }
        public string reference { get; set; }
        public string description { get; set; }
        public string intervalType { get; set; }
        public int intervalDuration { get; set; }
        public decimal intervalValueLimit { get; set; }
        public string contractDueDate { get; set; }
        public int daysUntilExpiration { get; set; }
        public int receivableMaxAge { get; set; }
        public List<string> allowedAcquirersDocuments { get; set; }
        public CompanyReferral companyReferral { get; set; }
        public bool approveByOptin { get; set; }
    }

    internal class CompanyReferral
    {
        public string document { get; set; }
        public CompanyReferralLead lead { get; set; }
    }

    internal class CompanyReferralLead
    {
        public string email { get; set; }
        public string name { get; set; }
        public string document { get; set; }
        public string phone { get; set; }
        public DateTime birthDate { get; set; }
    }

    /// <summary>
    /// Returned whole to the caller of CreateNewRecurrenceContract, with the ID that
    /// CreateNewPayment and CancelRecurrentContract later take.
    /// </summary>
    internal class RecurrenceContractResponse
    {
        public string recurrenceContractId { get; set; }
        public string shortId { get; set; }
        public string status { get; set; }
        public string reference { get; set; }
        public DateTime expirationDate { get; set; }
        public DateTime dueDate { get; set; }
        public DateTime createdAt { get; set; }
        public bool createdCompanyReferral { get; set; }
    }

    #endregion

    #region "Payment"

    /// <summary>
    /// JSON body for a new payment. The nullable ints let receivableMaxAge and daysUntilExpiration
    /// be sent as null.
    /// </summary>
    internal class PaymentRequest
    {
        public string reference { get; set; }
        public string description { get; set; }
        public string payerCompanyDocument { get; set; }
        public decimal value { get; set; }
        public List<string> allowedAcquirersDocuments { get; set; }
        public int? receivableMaxAge { get; set; }
        public int? daysUntilExpiration { get; set; }
        public bool requireEnoughValue { get; set; }
        public CompanyReferral companyReferral { get; set; }
        public string recurrenceContractId { get; set; }
    }

    /// <summary>
    /// hasEnoughValue decides success in CreateNewPayment even when the HTTP call itself succeeded.
    /// </summary>
    internal class PaymentResponse
    {
        public string paymentId { get; set; }
        public string paymentMarvinId { get; set; }
        public string expiresAt { get; set; }
        public string createdAt { get; set; }
        public DateTime lastUpdatedAt { get; set; }
        public string status { get; set; }
        public bool hasEnoughValue { get; set; }
        public bool createdCompanyReferral { get; set; }
        public string intermediaryCompanyDocument { get; set; }
        public string paymentLink { get; set; }
        public RecurrenceContractPaymentResponse recurrenceContractPaymentResponse { get; set; }
    }

    /// <summary>
    /// The typed result of the payment cancel call. Only its raw content reaches the caller,
    /// through the report.
    /// </summary>
    public class PaymentCancelResponse
    {
        public string paymentId { get; set; }
        public string paymentMarvinId { get; set; }
        public int value { get; set; }
        public string payerCompanyDocument { get; set; }
        public int receivableMaxAge { get; set; }
        public DateTime expiresAt { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime lastUpdatedAt { get; set; }
        public string status { get; set; }
        public Cancelledby cancelledBy { get; set; }
        public string cancellationReason { get; set; }
        public string intermediaryCompanyDocument { get; set; }
        public string paymentLink { get; set; }
    }

    public class Cancelledby
    {
        public string userId { get; set; }
        public string name { get; set; }
        public string email { get; set; }
    }

    internal class RecurrenceContractPaymentResponse
    {
        public string recurrenceContractId { get; set; }
        public string shortId { get; set; }
        public string reference { get; set; }
    }

    #endregion

    #region "Error Messages"

    /// <summary>
    /// The error body shape. errorCode drives BuildErrorMessage's mapping, and ToString puts both
    /// fields into LogError's report.
    /// </summary>
    internal class MarvinErrorResponse
    {
        public string errorCode { get; set; }
        public string errorReason { get; set; }

        public override string ToString()
        {
            return "{errorCode=" + errorCode + ", errorReason=" + errorReason + "}";
        }
    }
    #endregion

    #region "Webhook"

    /// <summary>
    /// The shape of a payment-updated notification, holding the notification ID, its time and the
    /// payment data. No method of the client above reads it.
    /// </summary>
    public class MarvinPaymentUpdated
    {
        public string notificationId { get; set; }
        public DateTime createdAt { get; set; }
        public MarvinPayment data { get; set; }
    }

    public class CheckBalanceRequest
    {
        public string userName { get; set; }
        public string userEmail { get; set; }
        public string CPF { get; set; }
        public string userPhone { get; set; }
    }

    /// <summary>
    /// Payment data inside a notification, with the payer and requester companies and the
    /// transaction nested as separate types.
    /// </summary>
    public class MarvinPayment
    {
        public string paymentId { get; set; }
        public string paymentMarvinId { get; set; }
        public int value { get; set; }
        public int receivableMaxAge { get; set; }
        public DateTime expiresAt { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime lastUpdatedAt { get; set; }
        public string status { get; set; }
        public string paymentLink { get; set; }
        public Transaction transaction { get; set; }
        public Payercompany payerCompany { get; set; }
        public Requestercompany requesterCompany { get; set; }
    }

    public class Payercompany
    {
        public string companyId { get; set; }
        public string name { get; set; }
        public string fantasyName { get; set; }
        public string document { get; set; }
    }

    public class Requestercompany
    {
        public string companyId { get; set; }
        public string name { get; set; }
        public string fantasyName { get; set; }
        public string document { get; set; }
    }

    public class Transaction
    {
        public string transactionId { get; set; }
        public string transactionMarvinId { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime lastUpdatedAt { get; set; }
        public string status { get; set; }
    }

    #endregion

    #region "Check Balance"

    /// <summary>
    /// Returned as-is by GetReceivableBalance: the total free value, the acquirers and the value
    /// split by interval.
    /// </summary>
    public class CheckBalanceResponse
    {
        public decimal totalFreeValue { get; set; }
        public Acquirer[] acquirers { get; set; }
        public Valuebyinterval valueByInterval { get; set; }
    }

    /// <summary>
    /// JSON keys "10" through "120" cannot be C# names, so JsonPropertyName maps them onto
    /// underscore-prefixed properties. The attributes belong to System.Text.Json and apply only
    /// where that serializer reads the body.
    /// </summary>
    public class Valuebyinterval
    {
        [System.Text.Json.Serialization.JsonPropertyName("10")]
        public decimal _10 { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("20")]
        public decimal _20 { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("30")]
        public decimal _30 { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("60")]
        public decimal _60 { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("90")]
        public decimal _90 { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("120")]
        public decimal _120 { get; set; }
    }


    public class Acquirer
    {
        public string displayName { get; set; }
        public string name { get; set; }
        public string document { get; set; }
    }
    #endregion

    #region "Refunds"

    /// <summary>
    /// Refund body; only the amount is sent.
    /// </summary>
    internal class RefundPaymentRequest
    {
        public decimal refundAmount { get; set; }
    }

    /// <summary>
    /// Returned whole to the caller of RefundPayment on success.
    /// </summary>
    internal class RefundPaymentResponse
    {
        public string refundId { get; set; }
        public string refundMarvinId { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public DateTime createdAt { get; set; }
        public string intermediaryCompanyDocument { get; set; }
    }

   

    #endregion
}
#endregion
