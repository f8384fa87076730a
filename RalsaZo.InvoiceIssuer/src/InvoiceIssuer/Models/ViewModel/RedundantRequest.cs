/*
 * Sends requests through an ordered list of transport providers and falls back to the next one
 * when the current one throws or answers with the handshake marker. Timeout, certificate, header
 * and SOAP body settings are copied to every provider so that any of them can take over. The
 * shared enumerator only moves forward, so after a fallback, later posts start at the provider it
 * reached. Only the string post is supported here; the get overloads and the generic post throw.
 */
using RalsaZo.Interfaces.Logging;
using RalsaZo.Interfaces.Security.Certificates;
using System;
using System.Collections.Generic;

namespace RalsaZo.InvoiceIssuer.Models.ViewModel
{
    public class RedundantRequest : Request
    {
        private List<Request> _requestProviders;
        /// <summary>
        /// Points at the provider in use. It starts on the first provider and only post advances
        /// it.
        /// </summary>
        private IEnumerator<Request> _requestEnumerator;
        private int _timeout;

        public RedundantRequest(string urlBase, ILoggerFennovio loggerFennovio = null) : base(urlBase, loggerFennovio)
        {
            _requestProviders = new List<Request>();
            _requestProviders.Add(new RestSharpRequest(urlBase, loggerFennovio));
            _requestProviders.Add(new CURLRequest(urlBase, loggerFennovio));
            _requestEnumerator = _requestProviders.GetEnumerator();
            // Places the enumerator on the first provider so that Current is valid for the first
            // post.
            _requestEnumerator.MoveNext();
        }

        public override int Timeout
        {
            get
            {
                return _timeout;    
            }

            set
            {
                // Every provider gets the same value and _timeout mirrors it. The getter returns 0
                // until this setter runs.
                _requestProviders.ForEach(requestProvider => _timeout = requestProvider.Timeout = value);
            }
        }
        
        public override void addCertificate(ICertificate certificate)
        {
            _requestProviders.ForEach(requestProvider => requestProvider.addCertificate(certificate));
        }

        public override void addHeader(string key, string value)
        {
            _requestProviders.ForEach(requestProvider => requestProvider.addHeader(key, value));
        }
        
        public override void addSoapBody(string body, string contentType)
        {
            _requestProviders.ForEach(requestProvider => requestProvider.addSoapBody(body, contentType));
        }

        public override string get(RequestInfoFennovio requestInfoFennovio, string urlPath)
        {
            // Not supported by this wrapper, so callers have to use the string post.
            throw new NotSupportedException();
        }

        public override T get<T>(RequestInfoFennovio requestInfoFennovio, string urlPath)
        {
            throw new NotSupportedException();
        }

        public override string post(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null)
        {
            try
            {
                // The transport details of the provider that answered are copied onto this wrapper
                // so callers can read them.
                var response = _requestEnumerator.Current.post(requestInfoFennovio, urlPath, body);
                LastTransportTimedOut = _requestEnumerator.Current.LastTransportTimedOut;
                LastResponseDetails = _requestEnumerator.Current.LastResponseDetails;
                // A provider that cannot connect answers with the handshake marker instead of
                // throwing, so the next provider is tried for it too. When that one fails as well,
                // the caller gets the marker with the transport details of the provider that gave it.
                var markerProvider = _requestEnumerator.Current;
                if (SoapResponseMarkers.InvalidHandShake.Equals(response) && _requestEnumerator.MoveNext())
                {
                    try
                    {
                        return post(requestInfoFennovio, urlPath, body);
                    }
                    catch (Exception)
                    {
                        LastTransportTimedOut = markerProvider.LastTransportTimedOut;
                        LastResponseDetails = markerProvider.LastResponseDetails;
                    }
                }
                return response;
            }
            catch (Exception ex)
            {                
                // With two providers, if the first throws, its details are kept, MoveNext lands on
                // the second and post runs again. If the second also throws, MoveNext returns
                // false and the exception goes to the caller.
                LastTransportTimedOut = _requestEnumerator.Current.LastTransportTimedOut;
                LastResponseDetails = _requestEnumerator.Current.LastResponseDetails;
                if (_requestEnumerator.MoveNext()) 
                {                    
                    return post(requestInfoFennovio, urlPath, body);
                }
                throw ex;
            }
        }
        
        public override T post<T>(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null)
        {
            throw new NotSupportedException();
        }
    }
}
