/*
 * Abstract root of the response errors, with factories that turn a RestSharp response, a CURL code
 * or an HTTP status into a specific exception. Callers throw the returned object; the factories
 * return Exception because one CURL path yields a plain InvalidOperationException.
 */
using System;
using System.Net;
using RalsaZo.Interoperability.Wrappers.CURL;
using RalsaZo.InvoiceIssuer.Models.ViewModel;
using RestSharp;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    public abstract class ResponseException : CommunicationException
    {
        public ResponseException(string message, Exception innerException = null) : base(message, innerException)
        {
        }

        /// <summary>
        /// Checks run in priority order and the first match wins: timeouts (by status, by transport
        /// message, or by ConnectTimeoutHandler.IsTimeout on a status-less reply), then 401/403,
        /// then any other non-200 status, then no status or a transport error, and finally
        /// NoStatus. For example, a completed 404 reply skips the timeout and auth tests and
        /// becomes ResponseHttpStatusException, while a 200 reply with status Error and no timeout
        /// message becomes ResponseConnectionException.
        /// </summary>
        public static Exception FromRestResponse(RestResponse response)
        {
            var originalException = response.ErrorException;

            if (response.ResponseStatus == ResponseStatus.TimedOut)
            {
                return new ResponseTimeoutException(originalException);
            }

            // Erro de transporte cuja mensagem indica que o servidor não respondeu a tempo
            if (response.ResponseStatus == ResponseStatus.Error &&
                originalException != null &&
                originalException.Message.IndexOf("not properly respond after a period of time",
                    StringComparison.OrdinalIgnoreCase) > -1)
            {
                return new ResponseTimeoutException(originalException);
            }

            // Resposta sem status HTTP causada por timeout de conexão
            if (response.StatusCode == 0 && ConnectTimeoutHandler.IsTimeout(originalException))
            {
                return new ResponseTimeoutException(originalException);
            }

            // Tested before the generic status branch so that 401/403 are not reported as plain
            // HTTP status errors.
            if (response.StatusCode == HttpStatusCode.Forbidden ||
                response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return new ResponseAuthenticationFailureException(originalException);
            }

            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != 0)
            {
                return new ResponseHttpStatusException(response.StatusCode, originalException);
            }

            if (response.StatusCode == 0 || response.ResponseStatus == ResponseStatus.Error)
            {
                return new ResponseConnectionException(originalException);
            }

            return new ResponseNoStatusException(originalException);
        }

        public static Exception FromCURLCode(CURLCode curlCode)
        {
            switch (curlCode)
            {
                case CURLCode.CURLE_OPERATION_TIMEDOUT:
                    return new ResponseTimeoutException();

                case CURLCode.CURLE_SSL_CERTPROBLEM:
                    return new ResponseInvalidCertificate();

                default:
                    // Codes other than timeout and certificate problem fall through to a generic
                    // InvalidOperationException that names the code.
                    return new InvalidOperationException($"Erro desconhecido. Código do erro: {curlCode}");
            }
        }

        public static Exception FromHttpStatusCode(HttpStatusCode httpStatusCode)
        {
            switch (httpStatusCode)
            {
                case 0:
                    return new ResponseNoStatusException();

                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    return new ResponseAuthenticationFailureException();

                default:
                    return new ResponseHttpStatusException(httpStatusCode);
            }
        }
    }
}
