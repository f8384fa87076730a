/*
 * Sends SOAP POST requests through RestSharp, keeping one RestClientOptions and one RestRequest
 * per instance that the add methods fill before post runs. Each client gets its message handler
 * passed through ConnectTimeoutHandler.Apply, so the connect timeout is set apart from the
 * response Timeout. A connection with no HTTP response is reported by a marker string; every other
 * failure throws.
 */
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.Interfaces.Logging;
using RalsaZo.Interfaces.Net;
using RalsaZo.Interfaces.Security.Certificates;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;

namespace RalsaZo.InvoiceIssuer.Models.ViewModel
{
    public class RestSharpRequest : Request
    {
        private RestClientOptions _options;
        private RestRequest _restRequest;

        public override int Timeout
        {
            get
            {
                // With no timeout set, GetValueOrDefault yields zero, so the getter reports 0.
                return (int)_options.Timeout.GetValueOrDefault().TotalMilliseconds;
            }

            set
            {
                _options.Timeout = TimeSpan.FromMilliseconds(value);
            }
        }

        /// <summary>
        /// Uses RequestTimeouts.Connect; the internal overload takes another connect timeout.
        /// </summary>
        public RestSharpRequest(string urlBase, ILoggerFennovio loggerFennovio = null)
            : this(urlBase, RequestTimeouts.Connect, loggerFennovio)
        {
        }

        internal RestSharpRequest(string urlBase, TimeSpan connectTimeout, ILoggerFennovio loggerFennovio = null) : base(urlBase, loggerFennovio)
        {
            _options = new RestClientOptions(urlBase)
            {
                ConfigureMessageHandler = handler => ConnectTimeoutHandler.Apply(handler, connectTimeout)
            };
            _restRequest = new RestRequest();
        }

        public override void addCertificate(ICertificate certificate)
        {
            // The collection is created on first use, so certificates accumulate across calls.
            if (_options.ClientCertificates == null)
            {
                _options.ClientCertificates = new System.Security.Cryptography.X509Certificates.X509CertificateCollection();
            }

            _options.ClientCertificates.Add(certificate.X509Certificate);
        }

        public override void addHeader(string key, string value)
        {
            _restRequest.AddHeader(key, value);
        }

        public override void addSoapBody(string body, string contentType)
        {
            // A leading U+FEFF byte order mark is removed before sending.
            if (!string.IsNullOrEmpty(body) && body[0] == '\uFEFF')
            {
                body = body.Substring(1);
            }
            // Only the media type before the first ';' is kept and charset=utf-8 is forced. For
            // example, "application/soap+xml; charset=iso-8859-1; action=x" becomes
            // "application/soap+xml; charset=utf-8".
            var mediaType = !string.IsNullOrEmpty(contentType) ? contentType.Split(';')[0].Trim() : "application/soap+xml";
            _restRequest.AddStringBody(body, mediaType);
            _restRequest.AddOrUpdateHeader("Content-Type", mediaType + "; charset=utf-8");
        }

        public override string get(RequestInfoFennovio requestInfoFennovio, string urlPath)
        {
            throw new NotSupportedException();
        }

        private static Exception WithProviderResponse(Exception exception, RestResponse response)
        {
            // Only a CommunicationException gets the serialized response attached; any other
            // exception passes through unchanged.
            if (exception is CommunicationException communicationException)
            {
                communicationException.ProviderResponse = JsonConvert.SerializeObject(response);
            }
            return exception;
        }

        public override T get<T>(RequestInfoFennovio requestInfoFennovio, string urlPath)
        {
            throw new NotSupportedException();
        }

        public override string post(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null)
        {
            _restRequest.Resource = urlPath;
            _restRequest.Method = Method.Post;
            // A non-null body is added as plain text to the same request that addSoapBody may
            // already have filled.
            if (body != null) 
            {
                _restRequest.AddStringBody(body, ContentType.Plain);
            }
            // A new client is built for each call and disposed when post returns.
            using var client = new RestClient(_options);
            RestResponse result = client.Execute(_restRequest);             
            _loggerFennovio?.WriteMessage(requestInfoFennovio, "Response -- xml", JsonConvert.SerializeObject(result), MethodBase.GetCurrentMethod());
            // An Error status with status code 0 means no HTTP response arrived. The details and
            // the timeout flag are stored, and callers get the string InvalidHandShake instead of
            // an exception.
            if (result.ResponseStatus == ResponseStatus.Error
                && result.StatusCode == 0)
            {
                LastResponseDetails = JsonConvert.SerializeObject(result);
                LastTransportTimedOut = ConnectTimeoutHandler.IsTimeout(result.ErrorException);
                return "InvalidHandShake";
            }
            else if (result.ResponseStatus == ResponseStatus.Completed 
                && result.StatusCode == HttpStatusCode.Forbidden)
            {
                // Branches run in order: 403, then any transport error, then any status other than
                // 200, so a 201 also throws.
                throw WithProviderResponse(new ResponseAuthenticationFailureException("Falha de comunicação com a SEFAZ ou prefeitura: acesso negado (HTTP 403). Verifique a integridade do certificado digital.", result.ErrorException), result);
            }
            else if (result.ErrorException != null) 
            {
                throw WithProviderResponse(ResponseException.FromRestResponse(result), result);
            }
            else if (result.StatusCode != HttpStatusCode.OK) 
            {
                throw WithProviderResponse(ResponseException.FromHttpStatusCode(result.StatusCode), result);
            }
            return result.Content;
        }

        public override T post<T>(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null)
        {
            throw new NotSupportedException();
        }
    }
}
