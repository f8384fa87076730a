/*
 * Sends a SOAP request with a client certificate to a provider's web service and turns the reply
 * into a ResponseInvoice. Request first rejects an expired certificate and parses the body. It
 * then has buildRequest wrap the body in the provider's envelope and posts it, and hands the reply
 * text to ProcessResult. ProcessResult maps handshake failures, empty or non-XML replies and
 * missing nodes to typed exceptions, can unwrap an encoded inner document, and finds the result
 * node by local name. Communication exceptions from ProcessResult go through WithTransportCause,
 * which reads the transport state of the same Request object that did the post.
 */
using RalsaZo.Interfaces.Logging;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Interfaces.Business;
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Net;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.ViewModel;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using System;
using System.Net;
using System.Xml;

namespace RalsaZo.InvoiceIssuer.Business
{
    public class SoapClient : ISoapClient
    {
        #region Private Properties
        /// <summary>
        /// Passed to the Request factory in buildRequest.
        /// </summary>
        private readonly ILoggerFennovio _loggerFennovio;
        #endregion

        #region CTor
        public SoapClient(ILoggerFennovio loggerFennovio)
        {
            _loggerFennovio = loggerFennovio;
        }
        #endregion

        #region Public
        /// <summary>
        /// Only exceptions thrown by ProcessResult are refined; anything thrown by LoadXml,
        /// buildRequest or post reaches the caller unchanged.
        /// </summary>
        public ResponseInvoice Request(RequestInfoFennovio requestInfoFennovio, Provider provider, string bodyRequest, string bodyCompressed, ICertificate certificate, HttpClients? httpClient)
        {
            // A null body fails here, before the certificate or the XML is looked at.
            AssertionConcern.AssertArgumentNotNull(bodyRequest, "Corpo da requisição é obrigatório");

            // Certificado vencido: falha antes de abrir a conexão.
            if (certificate.X509Certificate.NotAfter <= DateTime.UtcNow)
            {
                // The check uses <=, so a certificate whose NotAfter equals the current UTC
                // instant is already rejected.
                throw new InvalidCertificateException(string.Format("O certificado digital utilizado está vencido. Atualize o seu certificado e tente novamente. Data de vencimento do seu certificado: {0}", certificate.X509Certificate.NotAfter.ToString("dd/MM/yyyy")));
            }

            var documentRequest = new XmlDocument();
            // Parsing before the post makes a malformed body throw before any connection, and the
            // parsed document is reused for the payload and for ResponseInvoice.
            documentRequest.LoadXml(bodyRequest);

            var request = buildRequest(requestInfoFennovio, provider, bodyRequest, bodyCompressed, certificate, documentRequest, httpClient);
            var response = request.post(requestInfoFennovio, string.Empty, null);

            try
            {
                return ProcessResult(requestInfoFennovio, provider, bodyRequest, documentRequest, certificate, response);
            }
            catch (CommunicationException ex)
            {
                // Refina timeout de transporte e anexa o metadado de HTTP da resposta recebida
                var refined = WithTransportCause(ex, request);

                // When WithTransportCause returns the same instance, a bare throw keeps its
                // original stack trace; a newly built timeout exception is thrown instead.
                if (ReferenceEquals(refined, ex)) throw;
                throw refined;
            }
        }
        #endregion

        #region Internal
        // Falha de conexão causada por timeout de transporte registrado pelo Request vira ResponseTimeoutException.
        // Toda exceção de comunicação recebe o metadado de HTTP da resposta que chegou, quando houver.
        internal static CommunicationException WithTransportCause(CommunicationException exception, Request request)
        {
            // Only connection failures are upgraded; other communication exception types keep
            // their type even when the transport timed out.
            if (exception is ResponseConnectionException && request.LastTransportTimedOut)
            {
                // The new exception is built from the original, so the returned reference differs
                // and Request throws it instead of rethrowing.
                exception = new ResponseTimeoutException(exception);
            }

            // Runs for both the upgraded and the original exception, so a timeout also carries any
            // recorded response details.
            AttachProviderResponse(exception, request.LastResponseDetails);

            return exception;
        }

        // Só anexa o detalhe de transporte quando a exceção ainda não traz a resposta do provedor.
        internal static void AttachProviderResponse(CommunicationException exception, string transportDetails)
        {
            // A null exception is ignored, and a ProviderResponse already set by ProcessResult,
            // such as the raw reply, is not overwritten.
            if (exception != null && String.IsNullOrEmpty(exception.ProviderResponse)
                                  && !String.IsNullOrEmpty(transportDetails))
            {
                exception.ProviderResponse = transportDetails;
            }
        }


        /// <exception cref="RalsaZo.InvoiceIssuer.Exceptions.ResponseConnectionException">Link is broken. Unable to communicate with the invoice webservice</exception>
        /// <exception cref="RalsaZo.InvoiceIssuer.Exceptions.ResponseInvalidContentException">A resposta do provedor nao e um XML valido ou nao contem os elementos esperados</exception>
        public ResponseInvoice ProcessResult(RequestInfoFennovio requestInfoFennovio, Provider provider, string bodyRequest,
            XmlDocument documentRequest, ICertificate certificate, string response)
        {
            // Handshake inválido configurado como resposta esperada do provedor: em vez de falha,
            // devolve processing=true para que o status seja consultado novamente.
            if ("InvalidHandShake".Equals(response)
                && !String.IsNullOrEmpty(provider.config.invalidResponse)
                && provider.config.invalidResponse.Equals(response))
            {
                // Builds an HTTP 502 result that still carries the sent XML in file.request.xml,
                // with code FENNOVIO9001.
                return new ResponseInvoice(HttpStatusCode.BadGateway, "Não foi possível verificar o status de emissão do documento fiscal junto a SEFAZ.")
                {
                    file = { request = { xml = bodyRequest } },
                    description = "Tente novamente.",
                    processing = true,
                    code = "FENNOVIO9001"
                };
            }

            // For any other provider, InvalidHandShake becomes a connection failure, which Request
            // can turn into a timeout through WithTransportCause.
            if ("InvalidHandShake".Equals(response))
            {
                throw new ResponseConnectionException(null);
            }

            // Null, empty or whitespace replies; ProviderResponse gets a placeholder because there
            // is no text to attach.
            if (String.IsNullOrWhiteSpace(response))
            {
                throw new ResponseInvalidContentException("vazio", null) { ProviderResponse = "(resposta vazia)" };
            }

            if (!XmlTools.IsXml(response))
            {
                throw new ResponseInvalidContentException("que não é um XML válido", null) { ProviderResponse = response };
            }

            var document = new XmlDocument();
            // A null XmlResolver stops the parser from resolving external entities or DTDs that
            // the reply refers to.
            document.XmlResolver = null;
            document.LoadXml(response);
            // Finds the first element named Codigo at any depth, ignoring namespace prefixes; code
            // 117 throws a plain Exception, which Request's CommunicationException handler does
            // not refine.
            var codigoNode = document.SelectSingleNode("//*[local-name()='Codigo']");
            if (codigoNode != null && codigoNode.InnerText == "117")
            {
                //código 117: a nota fiscal ainda não foi processada pela prefeitura
                throw new Exception("Não foi possível verificar o status da nota fiscal junto a prefeitura.");
            }
            XmlNode documentResponse;

            // For encoded replies the result sits inside one node's content, and that content
            // becomes the document for the remaining lookups.
            if (provider.config.pattern.responseIsEncoded)
            {
                // An empty nodeResultEncoded fails here, since it would produce an XPath that
                // names no element.
                AssertionConcern.AssertArgumentNotNullEmpty(provider.config.pattern.nodeResultEncoded, "Para respostas encodadas, deve ser definido o nó que contém o conteúdo encodado!");
                var responseSearch = document.SelectSingleNode(string.Format("//*[local-name()='{0}']", provider.config.pattern.nodeResultEncoded));
                if (responseSearch == null)
                {
                    throw new ResponseInvalidContentException($"sem o nó de resposta esperado ('{provider.config.pattern.nodeResultEncoded}'), possivelmente uma página de erro ou uma resposta de falha do servidor", null) { ProviderResponse = response };
                }
                // For NFSEMigrate, the CDATA markers are removed so the wrapped markup is parsed
                // as elements.
                if (provider.name == "NFSEMigrate")
                {
                    responseSearch.InnerXml = responseSearch.InnerXml.Replace("<![CDATA[", "").Replace("]]>", "");
                }
                var innerDocument = new XmlDocument();
                innerDocument.XmlResolver = null;
                try
                {
                    // First try the inner content as plain XML, then as HTML-escaped XML, for
                    // example "&lt;a&gt;" decoded to "<a>".
                    innerDocument.LoadXml(responseSearch.InnerXml);
                }
                catch
                {
                    try
                    {
                        innerDocument.LoadXml(WebUtility.HtmlDecode(responseSearch.InnerXml));
                    }
                    catch (Exception ex)
                    {
                        // The exception carries the outer reply, not the inner content, in
                        // ProviderResponse.
                        throw new ResponseInvalidContentException("cujo conteúdo codificado não é um XML válido", ex) { ProviderResponse = response };
                    }
                }

                // From here on, lookups run against the inner document; the outer envelope is no
                // longer used.
                document = innerDocument;
            }

            // Tries nodeNameOut, then nodeNameOutError, then nodeNameOutReturn, and takes the
            // first element found at any depth by local name, so a success node wins over an error
            // node when both exist.
            documentResponse = (document.SelectSingleNode(string.Format("//*[local-name()='{0}']", provider.config.pattern.nodeNameOut)) ?? (document.SelectSingleNode(string.Format("//*[local-name()='{0}']", provider.config.pattern.nodeNameOutError)) ?? document.SelectSingleNode(string.Format("//*[local-name()='{0}']", provider.config.pattern.nodeNameOutReturn))));
            if (documentResponse == null)
            {
                // Reached only when none of the three names is found; the raw reply is attached.
                throw new ResponseInvalidContentException($"sem o nó de retorno esperado ('{provider.config.pattern.nodeNameOut}'), possivelmente uma página de erro ou uma resposta de falha do servidor", null) { ProviderResponse = response };
            }

            if (provider.config.pattern.isEncoding)
            {
                try
                {
                    // Escaped markup is held as text: its decoded text is parsed in a fragment
                    // first, so invalid content throws before the node is changed and control goes
                    // to the decode fallback. Content that already holds elements is kept.
                    if (documentResponse.SelectSingleNode("*") == null)
                    {
                        var fragment = documentResponse.OwnerDocument.CreateDocumentFragment();
                        fragment.InnerXml = documentResponse.InnerText;
                        documentResponse.InnerXml = fragment.InnerXml;
                    }
                }
                catch
                {
                    try
                    {
                        // Fallback that HTML-decodes the node's markup in place, for example
                        // &lt;x/&gt; to <x/>; if that fails too, the error carries the raw reply.
                        documentResponse.InnerXml = WebUtility.HtmlDecode(documentResponse.InnerXml);
                    }
                    catch (Exception ex)
                    {
                        throw new ResponseInvalidContentException("cujo conteúdo codificado não é um XML válido", ex) { ProviderResponse = response };
                    }
                }
            }


            // ResponseInvoice receives the provider, the found node, the parsed request and the
            // certificate, and reads the node's content itself.
            return new ResponseInvoice(provider, documentResponse, documentRequest, certificate);
        }

        /// <summary>
        /// Prepares the HTTP request with timeout, client certificate, SOAPAction header and
        /// envelope body, but sends nothing.
        /// </summary>
        public Request buildRequest(RequestInfoFennovio requestInfoFennovio, Provider provider, string bodyRequest, string bodyCompressedRequest, ICertificate certificate, XmlDocument documentRequest, HttpClients? httpClient)
        {
            // The factory gets the optional HttpClients choice, which may be null.
            var request = global::RalsaZo.InvoiceIssuer.Models.ViewModel.Request.GetHttpClient(provider.config.url, httpClient, _loggerFennovio);

            request.Timeout = RequestTimeouts.ResponseMilliseconds;
            request.addCertificate(certificate);

            // SOAPAction sem aspas: namespace + "/" + método.
            request.addHeader("SOAPAction",
                provider.config.pattern.urlTargetNameSpace
                + (provider.config.pattern.urlTargetNameSpace.EndsWith("/") ? "" : "/")
                + provider.config.pattern.method);


            // With getHashFromBody the caller's body text is kept exactly; otherwise the parsed
            // document's OuterXml is used, which may differ in formatting.
            var content = !provider.config.pattern.getHashFromBody ? documentRequest.OuterXml : bodyRequest;

            if (provider.config.pattern.isEncoding)
            {
                // content reaches the envelope only here, HTML-escaped so it sits as text, for
                // example <a> becomes &lt;a&gt;; without isEncoding the unescaped bodyRequest is
                // used.
                bodyRequest = WebUtility.HtmlEncode(content);
            }

            var envelope = provider.config.pattern.envelope;
            // The compressed body is used only when needCompression is true; null or false selects
            // bodyRequest, so compressed bodies skip the escaping above.
            var bodyRequestFinal = !provider.config.needCompression.HasValue || !provider.config.needCompression.Value
                ? bodyRequest
                : bodyCompressedRequest;
            // The envelope is a format string with {0} for the body, so any literal braces in it
            // must be doubled or string.Format throws FormatException.
            var body = string.Format(envelope, bodyRequestFinal);

            request.addSoapBody(body, provider.config.pattern.contentType);

            return request;
        }
        #endregion
    }
}
