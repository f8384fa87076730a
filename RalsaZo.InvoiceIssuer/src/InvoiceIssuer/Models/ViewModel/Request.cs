/*
 * Request is the abstract base for the HTTP clients. Derived classes implement the certificate,
 * header, body, get and post members, while this base holds the base URL and optional logger. The
 * static GetHttpClient factory maps a HttpClients value to CURLRequest, RestSharpRequest or
 * RedundantRequest, and uses RestSharpRequest when no value is given.
 */
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Net;
using RalsaZo.Interfaces.Net;
using RalsaZo.Interfaces.Logging;
using System;
using HttpClients = RalsaZo.InvoiceIssuer.Models.Enumeration.Net.HttpClients;

namespace RalsaZo.InvoiceIssuer.Models.ViewModel
{
    public abstract class Request : IHttpClient
    {
        protected string _urlBase;
        protected readonly ILoggerFennovio _loggerFennovio;
        public abstract int Timeout { get; set; }

        public abstract void addCertificate(RalsaZo.Interfaces.Security.Certificates.ICertificate certificate);

        public abstract void addHeader(string key, string value);
        
        public abstract void addSoapBody(string body, string contentType);

        public abstract string get(RequestInfoFennovio requestInfoFennovio, string urlPath);

        public abstract T get<T>(RequestInfoFennovio requestInfoFennovio, string urlPath);

        public abstract string post(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null);

        public abstract T post<T>(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null);

        /// <summary>
        /// The setter is protected, so only this class or a derived client can record the last
        /// response.
        /// </summary>
        public virtual string LastResponseDetails { get; protected set; }

        public virtual bool LastTransportTimedOut { get; protected set; }

        public Request(string urlBase, ILoggerFennovio loggerFennovio = null)
        {
            // A null or empty base URL throws here, so every instance holds a non-empty _urlBase.
            if (String.IsNullOrEmpty(urlBase))
            {
                throw new InvalidOperationException("URL é obrigatório.");
            }
            _urlBase = urlBase;
            // This may stay null, since the parameter defaults to null.
            _loggerFennovio = loggerFennovio;
        }

        public static Request GetHttpClient(string urlBase, HttpClients? httpClient, ILoggerFennovio loggerFennovio = null)
        {
            if (httpClient == null)
            {
                return new RestSharpRequest(urlBase, loggerFennovio);
            }
            switch (httpClient)
            {
                case HttpClients.CURL: 
                    return new CURLRequest(urlBase, loggerFennovio);
                case HttpClients.RestSharp: 
                    return new RestSharpRequest(urlBase, loggerFennovio);
                case HttpClients.Redundant: 
                    return new RedundantRequest(urlBase, loggerFennovio);
            }
            // Reached only for a value outside the three cases, such as an integer cast to
            // HttpClients.
            throw new InvalidRequestException($"Cliente HTTP inválido: {httpClient}. Informe CURL, RestSharp ou Redundant, ou omita o campo.");
        }
    }
}
