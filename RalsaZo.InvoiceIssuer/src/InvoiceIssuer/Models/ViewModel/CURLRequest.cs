/*
 * Sends SOAP POST requests through a CURLClient, handing the timeout, certificates and headers
 * straight to that client. addSoapBody sets the Content-Type header and stores a default body,
 * which post sends when it gets no body of its own. GET and the typed overloads throw
 * NotSupportedException.
 */
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.Interfaces.Logging;
using RalsaZo.Interfaces.Net;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.Interoperability.Net;
using RalsaZo.Interoperability.Wrappers.CURL;
using System;
using System.Net;
using System.Reflection;

namespace RalsaZo.InvoiceIssuer.Models.ViewModel
{
    public class CURLRequest : Request
    {
        private CURLClient _curlClient;
        private string _body;

        public override int Timeout
        {
            get
            {
                return _curlClient.Timeout;
            }

            set
            {
                _curlClient.Timeout = value;
            }
        }

        public CURLRequest(string urlBase, ILoggerFennovio loggerFennovio = null) : base(urlBase, loggerFennovio)
        {
            _curlClient = new CURLClient();
        }

        public override void addCertificate(ICertificate certificate)
        {
            _curlClient.AddCertificate(certificate);
        }

        public override void addHeader(string key, string value)
        {
            _curlClient.AddHeader(key, value);
        }

        /// <summary>
        /// Without a content type the header falls back to application/soap+xml. The body is only
        /// stored here and is sent later by post.
        /// </summary>
        public override void addSoapBody(string body, string contentType = null)
        {
            if (!String.IsNullOrEmpty(contentType))
            {
                _curlClient.AddHeader("Content-Type", contentType);
            }
            else
            {
                _curlClient.AddHeader("Content-Type", "application/soap+xml");
            }
            _body = body;
        }

        public override string get(RequestInfoFennovio requestInfoFennovio, string urlPath)
        {
            throw new NotSupportedException();
        }

        public override T get<T>(RequestInfoFennovio requestInfoFennovio, string urlPath)
        {
            throw new NotSupportedException();
        }

        public override string post(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null)
        {
            // Base URL and path are joined by plain concatenation, so the path must carry any
            // separator it needs. For example, base "a/ws" and path "svc" give "a/wssvc".
            var absoluteUrl = GetAbsoluteUrl(urlPath);
            _loggerFennovio?.WriteMessage(requestInfoFennovio, "CURLRequest POST Request", body, MethodBase.GetCurrentMethod());
            CURLResponse result = _curlClient.PostInsecure(absoluteUrl, body ?? _body);
            _loggerFennovio?.WriteMessage(requestInfoFennovio, "CURLRequest POST Response", String.Format("Perform Code: {0}; HttpStatusCode: {1}", result.Code, result.HttpStatusCode), MethodBase.GetCurrentMethod());
            // A curl failure code is checked before the HTTP status. After that, any status other
            // than 200 throws, so a 201 or 204 is treated as an error too.
            if (result.Code != CURLCode.CURLE_OK)
            {
                throw ResponseException.FromCURLCode(result.Code);
            }
            else if (result.HttpStatusCode != HttpStatusCode.OK)
            {
                throw ResponseException.FromHttpStatusCode(result.HttpStatusCode);
            }
            return result.Response;
        }

        public override T post<T>(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null)
        {
            throw new NotSupportedException();
        }

        private string GetAbsoluteUrl(string relativeUrl)
        {                
            return _urlBase + relativeUrl;
        }
    }
}
