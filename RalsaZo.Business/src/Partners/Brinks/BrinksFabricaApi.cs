/*
 * Wraps a partner payment HTTP API over RestSharp. The small classes are the JSON request and
 * response shapes. BrinksApiClient sends them using the URL and credentials from the
 * BrinksAPIConfig given to its constructor. Auth is called first, and its access_token is the
 * Bearer value for the other three calls. GetBrinksBilletData returns the idPayment that
 * RequestPayment later sends. On a non-success response, each call tries to parse an error body
 * and turns it, or the status code, into readable text. It then passes that text to LogError and
 * returns a failed ServiceResult. LogError throws instead when no text could be built.
 */
using System;
using System.Net;
using System.Text;
using RestSharp;
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brinks;
using RalsaZo.Utils;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Business.Partners.Brinks
{
    /// <summary>
    /// These property names are the JSON field names of the token request, so renaming them changes
    /// what is sent.
    /// </summary>
    [IgnoreAngularGenerator]
    class BrinksFabricaAuthRequest
    {
        public string grant_type { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string scope { get; set; }
        public string account_id { get; set; }
        public string document_number { get; set; }
    }
    /// <summary>
    /// Token reply from Auth. Only access_token is read elsewhere in this class, as the Bearer
    /// header of the later calls.
    /// </summary>
    [IgnoreAngularGenerator]
    class BrinksFabricaAuthResponse
    {
        /// <summary>
        /// Nothing in this class reads expire_in, so no token expiry is tracked here.
        /// </summary>
        public int expire_in { get; set; }
        public string access_token { get; set; }
        public string token_type { get; set; }
        public string scope { get; set; }
    }

    /// <summary>
    /// Body that GetBrinksBilletData posts to CreatePayment. tags always holds the one fixed label
    /// set there, and documentNumber is sent exactly as the caller passed it.
    /// </summary>
    [IgnoreAngularGenerator]
    class BrinksFabricaBrinksBilletDataRequest
    {
        public string code { get; set; }
        public DateTime paymentDate { get; set; }
        public IEnumerable<string> tags { get; set; }
        public string documentNumber { get; set; }
    }

    /// <summary>
    /// Body that RequestPayment sends with PATCH. paymentValue is rounded to two decimals before it
    /// is set. finalPayer is always an object, though its fields may all be null.
    /// </summary>
    [IgnoreAngularGenerator]
    class BrinksFabricaPaymentRequest
    {
        public string idPayment { get; set; }
        public decimal paymentValue { get; set; }
        public RequestPaymentPersonIdentification finalPayer { get; set; }
    }
    /// <summary>
    /// Outgoing payer shape, kept apart from the incoming PaymentPersonIdentification even though
    /// both have the same three fields. RequestPayment fills documentNumber only after passing it
    /// through OnlyNumbers.
    /// </summary>
    class RequestPaymentPersonIdentification
    {
        public string name { get; set; }
        public string documentType { get; set; }
        public string documentNumber { get; set; }
    }
    /// <summary>
    /// Returned by CreatePayment. idPayment is what PerformPayment later expects.
    /// </summary>
    [IgnoreAngularGenerator]
    class BrinksFabricaPaymentResponse
    {
        public bool Success { get; set; }
        public string idPayment { get; set; }
        public int clientSystemId { get; set; }
        public string code { get; set; }
        public DateTime paymentDate { get; set; }
        public decimal paymentValue { get; set; }
        public string paymentType { get; set; }
        public string tags { get; set; }
        public string status { get; set; }
        public bool startedProccess { get; set; }
        public string accountHolderId { get; set; }
        public string accountId { get; set; }
        public int workspaceId { get; set; }
        /// <summary>
        /// The nested consult details as an object; the confirmation type below declares the same
        /// field as a string.
        /// </summary>
        public ResponseConsult responseConsult { get; set; }
        public DateTime createdAt { get; set; }
    }
    /// <summary>
    /// Slip details nested in the CreatePayment reply: amounts, due date, parties and the
    /// partial-payment rules. Decimal fields that are missing from the JSON stay 0.
    /// </summary>
    class ResponseConsult
    {
        public string id { get; set; }
        public string workspaceId { get; set; }
        public string code { get; set; }
        public DebitAccount debitAccount { get; set; }
        public string status { get; set; }
        public string statusInfo { get; set; }
        public decimal totalValue { get; set; }
        public string paymentType { get; set; }
        public Concessionary concessionary { get; set; }
        /// <summary>
        /// Nullable, so a missing due date binds as null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? dueDate { get; set; }
        public decimal nominalValue { get; set; }
        public decimal deductedValue { get; set; }
        public decimal addedValue { get; set; }
        public PaymentPersonIdentification  payer{ get; set; }
        public PaymentPersonIdentification beneficiary { get; set; }
        public PaymentPersonIdentification finalPayer { get; set; }
        public PartialPayment partialPayment { get; set; }
    }
    /// <summary>
    /// In this response responseConsult is typed as a string, unlike the object in
    /// BrinksFabricaPaymentResponse, so JSON giving it as an object may not bind here.
    /// </summary>
    [IgnoreAngularGenerator]
    class BrinksFabricaPaymentConfirmationResponse
    {
        public bool Success { get; set; }
        public string idPayment { get; set; }
        public int clientSystemId { get; set; }
        public string code { get; set; }
        public DateTime paymentDate { get; set; }
        public decimal paymentValue { get; set; }
        public string paymentType { get; set; }
        public string tags { get; set; }
        public string status { get; set; }
        public bool startedProccess { get; set; }
        public string accountHolderId { get; set; }
        public string accountId { get; set; }
        public int workspaceId { get; set; }
        public string responseConsult { get; set; }
        /// <summary>
        /// Carries the payment details in the confirmation reply. Its nested objects reuse the same
        /// PaymentPersonIdentification, PartialPayment and Concessionary types as the consult.
        /// </summary>
        public ResponsePayment responsePayment { get; set; }
        public DateTime createdAt { get; set; }
    }
    /// <summary>
    /// Payment details from PerformPayment. The amounts come back here as well as at the top level
    /// of the confirmation, in paymentValue.
    /// </summary>
    class ResponsePayment
    {
        public DateTime? dueDate { get; set; }
        public decimal nominalValue { get; set; }
        public decimal deductedValue { get; set; }
        public decimal addedValue { get; set; }
        public PaymentPersonIdentification payer { get; set; }
        public PaymentPersonIdentification beneficiary { get; set; }
        public PaymentPersonIdentification finalPayer { get; set; }
        public PartialPayment partialPayment { get; set; }
        public Transaction transaction { get; set; }
        public Concessionary concessionary { get; set; }
        public decimal paymentValue { get; set; }
        public string status { get; set; }
        public decimal totalValue { get; set; }

    }
    /// <summary>
    /// branch and number are strings, so leading zeros in an account or branch number are kept.
    /// </summary>
    class DebitAccount
    {
        public string branch { get; set; }
        public string number { get; set; }
    }
    /// <summary>
    /// Incoming party shape, used for payer, beneficiary and finalPayer in both reply types.
    /// </summary>
    class PaymentPersonIdentification
    {
        public string name { get; set; }
        public string documentType { get; set; }
        public string documentNumber { get; set; }
    }

    [IgnoreAngularGenerator]
    class PartialPayment
    {
        public bool accept { get; set; }
        public decimal min { get; set; }
        public decimal max { get; set; }
        public decimal payed { get; set; }
    }
    /// <summary>
    /// Each field is nullable, so a missing transaction value, code or date binds as null instead
    /// of 0 or DateTime.MinValue.
    /// </summary>
    class Transaction
    {
        public decimal? value { get; set; }
        public string code { get; set; }
        public DateTime? date { get; set; }
    }
    /// <summary>
    /// code is an int, so the JSON must give a number for it to bind.
    /// </summary>
    class Concessionary
    {
        public int code { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Body for the person registration call. clientPhoneNumber is a long so it goes out as a JSON
    /// number. That is why RequestNaturalPersonRegistration parses the phone before it builds this
    /// object.
    /// </summary>
    class NaturalPersonIndication
    {
        public string clientDocument { get; set; }
        public string clientEmail { get; set; }
        public string clientName { get; set; }
        public long clientPhoneNumber { get; set; }
        public bool flagEmail { get; set; }
        public bool flagSms { get; set; }
    }

    /// <summary>
    /// Error body read from failed payment calls. A body with other fields still deserializes,
    /// leaving the defaults in place: 0, null and DateTime.MinValue.
    /// </summary>
    class BrinksErrorResponse
    {
        /// <summary>
        /// Deserialization binds the error body to these underscore names, so renaming a property
        /// changes what binds.
        /// </summary>
        public int _errorCode { get; set; }
        public string _message { get; set; }
        public string _details { get; set; }
        /// <summary>
        /// BuildErrorMessage converts this value with ToLocalTime. When the body has no timestamp,
        /// it stays DateTime.MinValue.
        /// </summary>
        public DateTime _timestamp { get; set; }
        public string _traceId { get; set; }
        public IEnumerable<BrinksErrorDetail> _errors { get; set; }

        public override string ToString()
        {
            try
            {
                StringBuilder buf = new StringBuilder();

                // The opening brace is never closed, and the list is appended right after _traceId
                // with no separator.
                buf.Append($"{{{nameof(_errorCode)}={_errorCode}, {nameof(_message)}={_message}, {nameof(_details)}={_details}, {nameof(_timestamp)}={_timestamp.ToString("yyyy-MM-dd HH:mm:ss")}, {nameof(_traceId)}={_traceId}");

                // Each detail's text is appended directly after the previous one. Two details give
                // "_errors=[{_code=...}{_code=...}]".
                buf.Append($"{nameof(_errors)}=[");
                // A null list still yields "_errors=[]", so the field shows in the log either way.
                if (_errors != null)
                {
                    foreach (BrinksErrorDetail e in _errors)
                    {
                        buf.Append(e.ToString());
                    }
                }
                buf.Append("]");

                return buf.ToString();
            }
            catch (Exception)
            {
                // If formatting fails, this falls back to the type name so that logging an error
                // never throws in turn.
                return base.ToString();
            }
        }
    }
    /// <summary>
    /// One entry of _errors. BuildErrorMessage uses only _message from it, while _code can be
    /// compared with the codes declared below.
    /// </summary>
    class BrinksErrorDetail
    {
        public string _code { get; set; }
        public string _field { get; set; }
        public string _message { get; set; }

        public override string ToString()
        {
            try
            {
                // Concatenating a null string adds nothing, so a null field shows as "_field="
                // with an empty value rather than failing.
                return "{_code=" + _code + ", _field=" + _field + ", _message=" + _message + "}";
            }
            catch (Exception)
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Error codes from the partner that callers can match against _code.
        /// </summary>
        public static string PAYMENT_ALREADY_DONE = "YKE0206";
        /// <summary>
        /// These are public static fields, not const, so their values are read at run time from the
        /// field.
        /// </summary>
        public static string PAYMENT_ALREADY_DONE2 = "000037";
        public static string PAYMENT_UNAVAILABLE = "YKE2018";
        public static string CONTACT_BILLET_ISSUER = "30187";

    }

    /// <summary>
    /// Error body shape for person registration. It differs from BrinksErrorResponse: a numeric
    /// errorCode plus a single error object instead of a list.
    /// </summary>
    class BrinksPersonRegistrationErrorResponse
    {
        public int errorCode { get; set; }
        public BrinksPersonRegistrationErrorDetail error { get; set; }

        public override string ToString()
        {
            // A null error interpolates as empty text, so errorCode 400 with no error object
            // prints "{errorCode=400, error=}".
            return $"{{{nameof(errorCode)}={errorCode.ToString()}, {nameof(error)}={error}}}";
        }

        /// <summary>
        /// Matched against error.code. When it matches, BuildPersonRegistrationErrorMessage returns
        /// this name alone, so callers can tell a repeat registration apart.
        /// </summary>
        public static string PERSON_ALREADY_REGISTERED = "FVECLB_0006";
    }
    /// <summary>
    /// The date here is what BuildPersonRegistrationErrorMessage converts to local time for the
    /// "Horário" line.
    /// </summary>
    class BrinksPersonRegistrationErrorDetail
    {
        public string code { get; set; }
        public string type { get; set; }
        public string title { get; set; }
        public string message { get; set; }
        public int status { get; set; }
        public string action { get; set; }
        public DateTime date { get; set; }

        public override string ToString()
        {
            // status and date use the current culture's default formatting, so the text can vary
            // by server locale.
            return "{code=" + code + ", type=" + type + ", title=" + title + ", message=" + message + ", status=" + status.ToString() + ", action=" + action + ", date=" + date.ToString() + "}";
        }
    }

    /// <summary>
    /// Which BrinksAPIConfig is passed in decides the base URL and which key pair Auth sends. The
    /// config is readonly and is the only state besides the logger.
    /// </summary>
    class BrinksApiClient : IBrinksApiClient
    {
        private readonly BrinksAPIConfig brinksAPIConfig;
        /// <summary>
        /// Used by Auth for its raw failure line and by LogError when it logs instead of throwing.
        /// </summary>
        private ILogger _logger;
        public BrinksApiClient(BrinksAPIConfig brinksAPIConfig, ILogger logger)
        {
            this.brinksAPIConfig = brinksAPIConfig;
            _logger = logger;
        }

        /// <summary>
        /// Requests a client_credentials token scoped to one account and document. Only digits of
        /// the document are sent.
        /// </summary>
        public ServiceResult<BrinksFabricaAuthResponse> Auth(string accountId, string documentNumber)
        {
            // Each call builds its own RestClient from the config URL. Nothing from an earlier
            // call, such as headers or a token, carries over.
            var client = new RestClient(brinksAPIConfig.ApiUrl);
            client.AddDefaultHeader("Content-Type", "application/json");

            var body = new BrinksFabricaAuthRequest()
            {
                grant_type = "client_credentials",
                client_id = brinksAPIConfig.ApiAccessKey,
                client_secret = brinksAPIConfig.SecretKey,
                scope = "apipayments",
                account_id = accountId,
                document_number = Application.OnlyNumbers(documentNumber)
            };
            var request = new RestRequest("/Authorization/token", Method.Post);
            request.AddJsonBody(body.Serialize(), "application/json");
            // Execute<T> fills Data from the body. On failure only Content and StatusCode are
            // used, not Data.
            var response = client.Execute<BrinksFabricaAuthResponse>(request);

            // RestSharp's IsSuccessful is false both for a non-success status and for a transport
            // failure where no response was completed.
            if (!response.IsSuccessful)
            {
                try
                {
                    // The raw failure is logged first in its own try, so a logger fault cannot
                    // hide the real error.
                    _logger.WriteError(null, "Auth Failed", "AccessKey: [" + brinksAPIConfig.ApiAccessKey + "] URL: [" + brinksAPIConfig.ApiUrl + "]  Status: " + response.StatusCode + "  Response: " + response.Content);
                }
                catch (Exception) { }

                var brinksErrorResponse = ExtractErrorMessage(response);

                var errorMessage = BuildErrorMessage(brinksErrorResponse, response.StatusCode, response);

                // This is a copy with the secret masked, so the client secret never reaches the
                // error log or the exception text.
                var logBody = new BrinksFabricaAuthRequest()
                {
                    grant_type = body.grant_type,
                    client_id = body.client_id,
                    client_secret = "***",
                    scope = body.scope,
                    account_id = body.account_id,
                    document_number = body.document_number
                };

                // It throws only when no message could be built, meaning no usable error body and
                // no status code. Otherwise it logs and returns a failed result.
                LogError(response, "Auth", logBody.Serialize(), brinksErrorResponse?.ToString() ?? errorMessage, string.IsNullOrWhiteSpace(errorMessage));
                // When LogError throws, this return is never reached and the caller gets the
                // exception instead.
                return ServiceResult<BrinksFabricaAuthResponse>.BuildFail(errorMessage);
            }

            // Data is passed on as RestSharp produced it. Callers take access_token from it for
            // the Bearer header of the other calls.
            return ServiceResult<BrinksFabricaAuthResponse>.BuildSuccess(response.Data);
        }

        /// <summary>
        /// Creates a payment for a slip code and date. The raw body goes out in jsonResponse
        /// whether the call succeeds or fails.
        /// </summary>
        public ServiceResult<BrinksFabricaPaymentResponse> GetBrinksBilletData(string paymentCode, DateTime paymentDate, string documentNumber, BrinksFabricaAuthResponse auth, out string jsonResponse)
        {
            var client = new RestClient(brinksAPIConfig.ApiUrl);
            client.AddDefaultHeader("Content-Type", "application/json");
            // auth must be the reply of an earlier Auth call. Its access_token is the only part
            // used.
            client.AddDefaultHeader("Authorization", $"Bearer {auth.access_token}");

            // Unlike Auth and RequestPayment, this passes documentNumber through without stripping
            // non-digits.
            var body = new BrinksFabricaBrinksBilletDataRequest()
            {
                code = paymentCode,
                paymentDate = paymentDate,
                tags = new List<string>(){ "RalsaZo: Boleto" },
                documentNumber = documentNumber
            };

            var request = new RestRequest("/BpPayments/CreatePayment", Method.Post);
            request.AddJsonBody(body.Serialize(), "application/json");
            var response = client.Execute<BrinksFabricaPaymentResponse>(request);
            jsonResponse = response.Content;

            if (!response.IsSuccessful)
            {
                var brinksErrorResponse = ExtractErrorMessage(response);

                var errorMessage = BuildErrorMessage(brinksErrorResponse, response.StatusCode, response);

                // The request body is logged as built. It holds the slip code, date, tag and
                // document number, with no credential to mask.
                LogError(response, "GetBrinksBilletData", body.Serialize(), brinksErrorResponse?.ToString() ?? errorMessage, string.IsNullOrWhiteSpace(errorMessage));
                return ServiceResult<BrinksFabricaPaymentResponse>.BuildFail(errorMessage);
            }

            return ServiceResult<BrinksFabricaPaymentResponse>.BuildSuccess(response.Data);
        }

        public ServiceResult<BrinksFabricaPaymentConfirmationResponse> RequestPayment(string idPayment, decimal paymentValue, BrinksPaymentPersonIdentification finalPayer, BrinksFabricaAuthResponse auth, out string jsonResponse)
        {
            var client = new RestClient(brinksAPIConfig.ApiUrl);
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Authorization", $"Bearer {auth.access_token}");

            RequestPaymentPersonIdentification personIdentification = new RequestPaymentPersonIdentification();
            // When finalPayer is null or has no document, an empty object with null fields is
            // still sent, not an absent finalPayer.
            if (finalPayer is not null && !string.IsNullOrEmpty(finalPayer.documentNumber))
            {
                personIdentification.name = finalPayer.name;
                personIdentification.documentType = finalPayer.documentType;
                personIdentification.documentNumber = Application.OnlyNumbers(finalPayer.documentNumber);
            }

            // Math.Round with two digits uses banker's rounding by default. 10.125 becomes 10.12
            // and 10.135 becomes 10.14.
            var body = new BrinksFabricaPaymentRequest()
            {
                idPayment = idPayment,
                paymentValue = Math.Round(paymentValue, 2),
                finalPayer = personIdentification
            };

            // PerformPayment uses PATCH and the idPayment taken from the earlier CreatePayment
            // call.
            var request = new RestRequest("/BpPayments/PerformPayment", Method.Patch);
            request.AddJsonBody(body.Serialize(), "application/json");
            var response = client.Execute<BrinksFabricaPaymentConfirmationResponse>(request);
            jsonResponse = response.Content;

            if (!response.IsSuccessful)
            {
                var brinksErrorResponse = ExtractErrorMessage(response);

                var errorMessage = BuildErrorMessage(brinksErrorResponse, response.StatusCode, response);

                LogError(response, "RequestPayment", body.Serialize(), brinksErrorResponse?.ToString() ?? errorMessage, string.IsNullOrWhiteSpace(errorMessage));
                // On failure jsonResponse has already been set from the response content, so
                // callers still get the raw error body.
                return ServiceResult<BrinksFabricaPaymentConfirmationResponse>.BuildFail(errorMessage);
            }

            return ServiceResult<BrinksFabricaPaymentConfirmationResponse>.BuildSuccess(response.Data);
        }

        public ServiceResult RequestNaturalPersonRegistration(string clientDocument,
            string clientEmail,
            string clientName,
            string clientPhoneNumber,
            bool flagEmail,
            bool flagSms,
            BrinksFabricaAuthResponse auth,
            out string jsonRequest)
        {
            var client = new RestClient(brinksAPIConfig.ApiUrl);
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Authorization", $"Bearer {auth.access_token}");

            // The phone must parse as a long after non-digits are removed. "(11) 98765-4321"
            // becomes 11987654321. An empty result fails, and no request is made.
            if (!long.TryParse(Application.OnlyNumbers(clientPhoneNumber), out long cleanedClientPhoneNumber))
            {
                // On this early exit the out value is null, so a caller that logs jsonRequest must
                // allow for null.
                jsonRequest = null;
                return ServiceResult.BuildFail("INVALID PHONE NUMBER " + clientPhoneNumber);
            }

            // Only the document is reduced to digits. Name and email are sent exactly as given,
            // and the flags go as booleans.
            var body = new NaturalPersonIndication()
            {
                clientDocument = Application.OnlyNumbers(clientDocument),
                clientName = clientName,
                clientEmail = clientEmail,
                flagEmail = flagEmail,
                flagSms = flagSms,
                clientPhoneNumber = cleanedClientPhoneNumber
            };
            // The request JSON goes back to the caller before sending, so it is there even if the
            // call fails.
            jsonRequest = body.Serialize();

            // This path has no leading slash, unlike the others. RestSharp joins it to the base
            // URL all the same.
            var request = new RestRequest("NaturalPersons/CreateIndicationInsurance", Method.Post);
            request.AddJsonBody(body.Serialize(), "application/json");

            // The non-generic Execute does not deserialize the body. On success nothing from the
            // reply is returned, only a plain success.
            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                // Registration errors use their own body shape, so BrinksErrorResponse parsing is
                // not tried here.
                var brinksErrorResponse = ExtractPersonRegistrationErrorMessage(response);

                var errorMessage = BuildPersonRegistrationErrorMessage(brinksErrorResponse, response.StatusCode);

                LogError(response, "RequestNaturalPersonRegistration", body.Serialize(), brinksErrorResponse?.ToString() ?? errorMessage, string.IsNullOrWhiteSpace(errorMessage));
                // The same text is passed as both arguments of BuildFail.
                return ServiceResult.BuildFail(errorMessage, errorMessage);
            }

            return ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// A parsed error body wins, and its timestamp is turned into local time. Without one, a
        /// Portuguese status text plus the current time is used. Returns null only when both are
        /// missing, as with a network failure that has no status.
        /// </summary>
        private string BuildErrorMessage(BrinksErrorResponse brinksErrorResponse, HttpStatusCode? statusCode, RestResponse restResponse)
        {
            if (brinksErrorResponse != null)
            {
                // With _details "X", two errors with messages "A" and "B", and a timestamp, the
                // result is the lines "X", "A", "B", then "Horário: " and the local time.
                StringBuilder builder = new StringBuilder();

                // AppendLine with a null string adds only the line break, so a body without
                // _details starts with an empty line.
                builder.AppendLine(brinksErrorResponse._details);

                if (brinksErrorResponse._errors != null)
                {
                    foreach (var e in brinksErrorResponse._errors)
                    {
                        builder.AppendLine(e._message);
                    }
                }

                DateTime timestamp = brinksErrorResponse._timestamp;
                // ToLocalTime treats a Kind of Unspecified as UTC and leaves a Kind of Local
                // unchanged. The result therefore depends on how the deserializer set Kind.
                DateTime timestampLocal = timestamp.ToLocalTime();
                builder.Append("Horário: ");
                builder.AppendLine(timestampLocal.ToString("dd-MM-yyyy HH:mm:ss"));

                return builder.ToString();
            }
            else if (statusCode != null)
            {
                StringBuilder builder = new StringBuilder();

                if (statusCode != null)
                {
                    // Only 400, 401, 403 and 500 have their own text. Any other code prints its
                    // enum name, so a 404 gives "Erro não esperado NotFound.".
                    switch (statusCode)
                    {
                        case HttpStatusCode.BadRequest: builder.AppendLine("Requisição Inválida (400)."); break;
                        case HttpStatusCode.Unauthorized: builder.AppendLine("Sem Autorização (401)."); break;
                        case HttpStatusCode.Forbidden: builder.AppendLine("Sem Permissão (403)."); break;
                        case HttpStatusCode.InternalServerError: builder.AppendLine("Erro Interno no Servidor (500)."); break;
                        default: builder.AppendLine($"Erro não esperado {statusCode}."); break;
                    }
                }
                builder.Append("Horário: ");
                // This is the time the message was built, not a time sent by the server. It uses
                // the same format as the converted timestamp above.
                builder.AppendLine(DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"));
                return builder.ToString();
            }
            return null;
        }

        /// <summary>
        /// When an error body has no error object, the "Retorno" line built here is dropped, and
        /// the status-code branch below starts a fresh builder.
        /// </summary>
        private string BuildPersonRegistrationErrorMessage(BrinksPersonRegistrationErrorResponse brinksErrorResponse, HttpStatusCode? statusCode)
        {
            if (brinksErrorResponse != null)
            {
                StringBuilder builder = new StringBuilder();

                if (brinksErrorResponse.error != null)
                {
                    if (brinksErrorResponse.error.code == BrinksPersonRegistrationErrorResponse.PERSON_ALREADY_REGISTERED)
                    {
                        // Append rather than AppendLine, so the result is exactly the constant's
                        // text with no trailing line break and can be compared as a whole string.
                        builder.Append("PERSON_ALREADY_REGISTERED");
                    }
                    else
                    {
                        // The message and local time take the place of the status-code text, which
                        // is not added in this branch.
                        builder.AppendLine(brinksErrorResponse.error.message);

                        DateTime timestamp = brinksErrorResponse.error.date;
                        DateTime timestampLocal = timestamp.ToLocalTime();
                        builder.Append("Horário: ");
                        builder.AppendLine(timestampLocal.ToString("dd-MM-yyyy HH:mm:ss"));
                    }

                    return builder.ToString();
                }
                else
                {
                    builder.AppendLine("Retorno: código " + brinksErrorResponse.errorCode.ToString());
                }
            }
            // Reached both when no error body was parsed and when the body had no error object.
            if (statusCode != null)
            {
                StringBuilder builder = new StringBuilder();

                if (statusCode != null)
                {
                    switch (statusCode)
                    {
                        case HttpStatusCode.BadRequest: builder.AppendLine("Requisição Inválida (400)."); break;
                        case HttpStatusCode.Unauthorized: builder.AppendLine("Sem Autorização (401)."); break;
                        case HttpStatusCode.Forbidden: builder.AppendLine("Sem Permissão (403)."); break;
                        case HttpStatusCode.InternalServerError: builder.AppendLine("Erro Interno no Servidor (500)."); break;
                        default: builder.AppendLine($"Erro não esperado {statusCode}."); break;
                    }
                }
                builder.Append("Horário: ");
                builder.AppendLine(DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"));
                return builder.ToString();
            }
            return null;
        }

        /// <summary>
        /// The error body is parsed on a best-effort basis. If it is empty or does not parse, the
        /// result is null, and callers fall back to the status code.
        /// </summary>
        private BrinksErrorResponse ExtractErrorMessage(RestResponse response)
        {
            // An empty or null body skips the parse and returns null directly.
            if (!string.IsNullOrEmpty(response.Content))
            {
                try
                {
                    // Any exception from the parse is swallowed, so a non-JSON body such as an
                    // HTML error page yields null here.
                    return response.Content.Deserialize<BrinksErrorResponse>();
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Same best-effort parse as ExtractErrorMessage, but into the registration error shape.
        /// </summary>
        private BrinksPersonRegistrationErrorResponse ExtractPersonRegistrationErrorMessage(RestResponse response)
        {
            if (!string.IsNullOrEmpty(response.Content))
            {
                try
                {
                    return response.Content.Deserialize<BrinksPersonRegistrationErrorResponse>();
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Throws with the full text when throwError is true. Otherwise it writes the text to the
        /// log and returns. In both cases the request and the raw response content are included.
        /// </summary>
        private void LogError(RestResponse response, string message, string jsonRequest, string brinksErrorResponse = null, bool throwError = true)
        {
            // The text is built in a fixed order: status line, transport error, parsed error text,
            // request JSON, raw content, then a JSON summary of the response.
            StringBuilder builder = new StringBuilder();

            builder.AppendLine($"Error in {message} - Status Code: {response.StatusCode} Description: {response.StatusDescription}");

            // ErrorMessage is set by RestSharp mainly for transport failures, so this line usually
            // appears only when no HTTP reply arrived.
            if (!string.IsNullOrEmpty(response.ErrorMessage))
            {
                builder.AppendLine("Error Message: " + response.ErrorMessage);
            }

            if (!string.IsNullOrEmpty(brinksErrorResponse))
            {
                // The parameter is already a string, so ToString returns the same text.
                builder.AppendLine(brinksErrorResponse.ToString());
            }

            if (!string.IsNullOrEmpty(jsonRequest))
            {
                // Auth passes its masked copy here, so the client secret is not in this text. The
                // other calls pass their request body unchanged.
                builder.AppendLine("  Request: " + jsonRequest);
            }

            if (response != null)
            {
                builder.Append("Content: ");
                builder.AppendLine(response.Content);
                builder.Append("  Response: ");
                // An anonymous object is serialized to put status, description, transport status,
                // error and final URI on one line.
                builder.AppendLine(new { response.StatusCode, response.StatusDescription, response.ResponseStatus, response.ErrorMessage, response.ResponseUri }.Serialize());
            }

            if (throwError)
            {
                // Throwing skips the logger, so in this case the full text travels only in the
                // exception message.
                throw new Exception(builder.ToString());
            }

            // The call name, such as "Auth" or "RequestPayment", is passed as the log title, and
            // the first argument is null, as in Auth's raw failure log.
            _logger.WriteError(null, message, builder.ToString());
        }
    }
}
