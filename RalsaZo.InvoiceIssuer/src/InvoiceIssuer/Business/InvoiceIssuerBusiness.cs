/*
 * Carries out fiscal document operations (tax calculation, SAT XML, sending, inquiry, events, skip
 * numbers, generation without sending, DANFE and desktop results) against the provider chosen for
 * each document. Most public methods wrap their work in RunAsync or Run, which turn
 * FiscalBuildException, CommunicationException and argument-style exceptions into a failed
 * ResponseInvoice. Send paths resolve the provider from a Config filled from the document and
 * method, validate and build the data with BuildInvoice, then render, sign and schema-check the
 * body in SendAsync and SignAndCheck before Post hands it to the provider service. Generation-only
 * paths stop before Post. The request and its invoice are mutated along the way (config,
 * MethodRequest, provider, result fields), and the invoice is returned in response.invoice.
 */
using Microsoft.Extensions.Configuration;
using RalsaZo.Interfaces.Logging;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Interfaces.Business;
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.InvoiceIssuer.Models.Constructor;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal.Base;
using RalsaZo.InvoiceIssuer.Models.Security.Certificates;
using RalsaZo.InvoiceIssuer.Models.Validation;
using RalsaZo.InvoiceIssuer.Models.Validation.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace RalsaZo.InvoiceIssuer.Business
{
    /// <summary>
    /// Fiscal document operations. Each one finds the provider of the document, renders its body
    /// from the provider template, signs it, checks it against the schema and, unless it only
    /// generates the XML, sends it; rejections, validation messages and communication failures come
    /// back in the response, not as exceptions.
    /// </summary>
    public class InvoiceIssuerBusiness : IInvoiceIssuerBusiness
    {
        private readonly IProviderService _providerService;
        private readonly ILoggerFennovio _loggerFennovio;
        /// <summary>
        /// Passed on to every BuildInvoice and DanfeBusiness this class creates, so both read the
        /// same settings.
        /// </summary>
        private readonly IConfiguration _configuration;

        public InvoiceIssuerBusiness(IProviderService providerService, ILoggerFennovio loggerFennovio, IConfiguration configuration = null)
        {
            _providerService = providerService;
            _loggerFennovio = loggerFennovio;
            // A null configuration falls back to the settings file, so the field is never null
            // after construction.
            _configuration = configuration ?? LoadSettings();
        }

        /// <summary>
        /// Without a configuration, the flat key/value file SoapClient/config/settings.json next to
        /// the assembly supplies it (empty when the file is absent).
        /// </summary>
        private static IConfiguration LoadSettings()
        {
            // Resolved under the executable's folder with forward slashes, independent of the
            // working directory.
            var path = $@"{IOTools.GetExecutableFolderPath()}/SoapClient/config/settings.json";
            // Deserialized as Dictionary<string, string>, so the file must be a single JSON object
            // whose values are strings.
            var settings = System.IO.File.Exists(path)
                ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(path))
                : new Dictionary<string, string>();
            // The in-memory provider makes each key readable as _configuration["key"].
            return new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
        }

        #region Tax and SAT

        /// <summary>
        /// When ValidationTax rejects the invoice, the response is BadRequest with its messages and
        /// no calculation runs; otherwise the result of CalculateTax is returned. CalcWhenMatrix
        /// relies on this same path.
        /// </summary>
        public CalcResponse Calc(RequestInvoice request)
        {
            var validation = new ValidationTax().Validation(request?.invoice);
            if (!validation.isValid)
                return new CalcResponse(HttpStatusCode.BadRequest, ToErrors(validation));
            return new CalcResponse(request.invoice.CalculateTax());
        }

        /// <summary>
        /// Taxes are recalculated first when the invoice carries a tax matrix; the SAT XML is only
        /// generated, never sent.
        /// </summary>
        public ResponseInvoice GenerateSatXml(RequestInvoice request)
        {
            return Run(() =>
            {
                CalcWhenMatrix(request.invoice);
                var xml = NewSat(request).GenerateSendXml(request);
                return new ResponseInvoice(xml) { invoice = request.invoice };
            });
        }

        public ResponseInvoice GenerateSatXmlCancel(RequestInvoice request)
        {
            // Unlike GenerateSatXml, no tax calculation runs before the cancel XML is produced.
            return Run(() => new ResponseInvoice(NewSat(request).GenerateCancelXml(request)) { invoice = request.invoice });
        }

        #endregion

        #region Send, inquire, cancel, event, skip number

        /// <summary>
        /// isSyncEmission 1 selects SendSynchronous; any other value, such as 0 or 2, selects Send.
        /// </summary>
        public Task<ResponseInvoice> CalcAndSendAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, int isSyncEmission = 0)
        {
            return RunAsync(async () =>
            {
                CalcWhenMatrix(request.invoice);
                // The flag is stored on the invoice before SendInvoiceAsync builds the document
                // from it.
                request.invoice.IsSyncEmission = isSyncEmission;
                var method = isSyncEmission == 1 ? EnumMethodRequest.SendSynchronous : EnumMethodRequest.Send;
                var response = await SendInvoiceAsync(requestInfoFennovio, request, method);

                var invoice = request.invoice;
                // Request XML and QR code are copied even when the send failed, so the invoice
                // keeps what was sent.
                invoice.Xml = response.file?.request?.xml;
                invoice.QRCode = response.qrcode;
                if (response.success)
                {
                    // A reply without a protocol keeps the protocol the invoice already had.
                    invoice.Protocol = string.IsNullOrEmpty(response.protocol) ? invoice.Protocol : response.protocol;
                    invoice.ProtocolXml = response.file?.response?.xml;
                    // Both flags are assigned, not only set: code "100" gives Issued, "110", "301"
                    // or "302" give Denied, and any other code leaves both false even if they were
                    // true before.
                    invoice.Issued = response.code == "100";
                    invoice.Denied = response.code == "110" || response.code == "301" || response.code == "302";
                    // A DANFE is produced only for an issued invoice, and only when its provider
                    // has a DANFE template.
                    if (invoice.Issued)
                        AddDanfe(requestInfoFennovio, response, invoice);
                }
                response.invoice = invoice;
                return response;
            });
        }

        public Task<ResponseInvoice> IssueAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            // The invoice's own IsSyncEmission chooses synchronous or normal sending; a missing
            // value or missing invoice gives 0.
            return CalcAndSendAsync(requestInfoFennovio, request, request.invoice?.IsSyncEmission ?? 0);
        }

        [Obsolete("Descontinuado (D33): use CalcAndSendAsync ou IssueAsync. O método nunca chega ao provedor e termina sempre em InvalidOperationException; a rota POST v1/InvoiceIssuer/Send responde 501 sem chamá-lo.")]
        public Task<ResponseInvoice> SendAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            throw new InvalidOperationException("SendAsync foi descontinuado: use CalcAndSendAsync ou IssueAsync.");
        }

        /// <summary>
        /// Status of an issued document by its access key: 100 marks it issued, 101 cancelled.
        /// </summary>
        public Task<ResponseInvoice> InquireAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return RunAsync(async () =>
            {
                // The Inquire method builds the document from the invoice, so its access key must
                // already be set.
                var response = await SendInvoiceAsync(requestInfoFennovio, request, EnumMethodRequest.Inquire);
                var invoice = request.invoice;
                // Only a successful "100" marks the invoice issued and adds the DANFE; unlike
                // CalcAndSendAsync, other codes leave the existing flags untouched.
                if (response.success && response.code == "100")
                {
                    invoice.Issued = true;
                    invoice.Protocol = string.IsNullOrEmpty(response.protocol) ? invoice.Protocol : response.protocol;
                    AddDanfe(requestInfoFennovio, response, invoice);
                }
                // A successful "101" sets Canceled without clearing Issued.
                if (response.success && response.code == "101")
                    invoice.Canceled = true;
                response.invoice = invoice;
                return response;
            });
        }

        /// <summary>
        /// Same call as InquireAsync, kept under a second name.
        /// </summary>
        public Task<ResponseInvoice> InquireIssueAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return InquireAsync(requestInfoFennovio, request);
        }

        public Task<ResponseInvoice> InquireInvoiceAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            // Uses the InquireInvoice method and copies nothing from the reply into the invoice.
            return RunAsync(async () => WithInvoice(await SendInvoiceAsync(requestInfoFennovio, request, EnumMethodRequest.InquireInvoice), request.invoice));
        }

        /// <summary>
        /// Status and registered events of a document, read from the status inquiry reply.
        /// </summary>
        public async Task<InvoiceEventsResponse> InquireInvoiceEventsAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            // Going through InquireAsync means a "100" or "101" reply also updates the invoice
            // flags and builds its DANFE.
            var inquire = await InquireAsync(requestInfoFennovio, request);
            var result = new InvoiceEventsResponse { success = inquire.success, description = inquire.description, HttpStatusCode = inquire.HttpStatusCode, situationCode = inquire.code, events = new List<InvoiceEventsResponse.InvoiceEvent>() };
            // Without reply XML the result carries only the status fields and an empty event list.
            if (string.IsNullOrEmpty(inquire.file?.response?.xml))
                return result;

            // XmlResolver is null so loading resolves no external DTDs or entities.
            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(inquire.file.response.xml);
            // local-name() matches regardless of namespace prefix; "//" returns the first xMotivo
            // in document order anywhere in the reply.
            result.situationDescription = document.SelectSingleNode("//*[local-name()='xMotivo']").EmptyOrInnerText();
            // dhRecbto is searched only inside protNFe; when it is missing or unparsable,
            // authorizationDate stays unset.
            if (DateTimeOffset.TryParse(document.SelectSingleNode("//*[local-name()='protNFe']//*[local-name()='dhRecbto']").EmptyOrInnerText(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var authorizationDate))
                result.authorizationDate = authorizationDate;
            // Each infEvento directly under a retEvento becomes one event entry.
            foreach (XmlNode infEvento in document.SelectNodes("//*[local-name()='retEvento']/*[local-name()='infEvento']"))
            {
                // The path has no "//", so only direct children of this infEvento are read.
                Func<string, string> text = name => infEvento.SelectSingleNode($"*[local-name()='{name}']").EmptyOrInnerText();
                result.events.Add(new InvoiceEventsResponse.InvoiceEvent
                {
                    type = int.TryParse(text("tpEvento"), out var type) ? type : 0,
                    sequence = int.TryParse(text("nSeqEvento"), out var sequence) ? sequence : 0,
                    code = text("cStat"),
                    description = text("xMotivo"),
                    protocol = text("nProt"),
                    registrationDate = DateTimeOffset.TryParse(text("dhRegEvento"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null,
                });
            }
            return result;
        }

        /// <summary>
        /// Cancellation event of an issued document (request.incident, or one made from the
        /// invoice's key, protocol and CancelReason).
        /// </summary>
        public Task<ResponseInvoice> CancelAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return RunAsync(async () =>
            {
                // SendEventAsync first validates the invoice for Cancel and then sends either
                // request.incident or a cancellation event built from the invoice.
                var response = await SendEventAsync(requestInfoFennovio, request, EnumMethodRequest.Cancel, EnumEventType.Cancelamento);
                var invoice = request.invoice;
                if (response.success)
                {
                    // CancelDate is the local clock at the moment the reply is handled, not a time
                    // read from the reply.
                    invoice.Canceled = true;
                    invoice.CancelDate = DateTime.Now;
                    invoice.CancelProtocol = response.protocol;
                    invoice.CancelXml = response.file?.request?.xml;
                    invoice.CancelProtocolXml = response.file?.response?.xml;
                }
                response.invoice = invoice;
                return response;
            });
        }

        /// <summary>
        /// Correction letter (or, with eventMethod, another event) of an issued document.
        /// </summary>
        public Task<ResponseInvoice> EventAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, EnumMethodRequest eventMethod = EnumMethodRequest.Event)
        {
            return RunAsync(async () =>
            {
                // The event type passed is always Correcao; it only matters when NewEvent builds
                // the event because request.incident is absent.
                var response = await SendEventAsync(requestInfoFennovio, request, eventMethod, EnumEventType.Correcao);
                var invoice = request.invoice;
                // The invoice may be null here when the caller supplied request.incident directly.
                if (response.success && invoice != null)
                {
                    invoice.CorrectionDate = DateTime.Now;
                    invoice.CorrectionProtocol = response.protocol;
                    invoice.CorrectionXml = response.file?.request?.xml;
                    invoice.CorrectionProtocolXml = response.file?.response?.xml;
                }
                response.invoice = invoice;
                return response;
            });
        }

        /// <summary>
        /// Voids (inutiliza) the range of request.skipNumber.
        /// </summary>
        public Task<ResponseInvoice> SkipNumberAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return RunAsync(async () =>
            {
                // Validation runs before any provider lookup, so an invalid range returns
                // BadRequest without contacting anything.
                var validation = new ValidationSkipNumber().Validation(request.skipNumber);
                if (!validation.isValid)
                    return Invalid(validation);
                // The skip number is both the fiscal record used to find the provider and the data
                // rendered into the body; no QR code is added.
                return await SendAsync(requestInfoFennovio, request, request.skipNumber, null, EnumMethodRequest.SkipNumber, request.skipNumber, false);
            });
        }

        public Task<ResponseInvoice> ConsultAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return RunAsync(async () =>
            {
                // Same pattern as SkipNumberAsync: validate request.consult, then render and post
                // it with itself as the data.
                var validation = new ValidationConsult().Validation(request.consult);
                if (!validation.isValid)
                    return Invalid(validation);
                return await SendAsync(requestInfoFennovio, request, request.consult, null, EnumMethodRequest.Consult, request.consult, false);
            });
        }

        /// <summary>
        /// Sends the invoice with the given method number, e.g. a contingency document.
        /// </summary>
        public Task<ResponseInvoice> ContingencyAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, int method)
        {
            // Casting an int to the enum performs no range check, so any number reaches
            // SendInvoiceAsync as the method.
            return RunAsync(async () => WithInvoice(await SendInvoiceAsync(requestInfoFennovio, request, (EnumMethodRequest)method), request.invoice));
        }

        #endregion

        #region Generation only

        /// <summary>
        /// Offline NFC-e (emission type 9): signed XML with its QR code, not sent.
        /// </summary>
        public Task<ResponseInvoice> GenerateContingencyAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return RunAsync(async () =>
            {
                var invoice = request.invoice;
                // The contingency date keeps an existing value, otherwise falls back to the issue
                // date, otherwise the current time.
                invoice.ContingencyDate = invoice.ContingencyDate ?? invoice.IssueDate ?? DateTime.Now;
                // A new invoice (the desktop's offline NFC-e) comes with its number reserved in NextInvoiceNumber
                if (invoice.InvoiceNumber.GetValueOrDefault() == 0)
                    invoice.InvoiceNumber = invoice.NextInvoiceNumber;
                // Taxes are recalculated after the number is fixed, when a tax matrix is present.
                CalcWhenMatrix(invoice);
                // Send only selects the provider and the build rules; GenerateInvoiceXmlAsync
                // never posts, and when signing it passes the invoice so an NFC-e gets its QR
                // code.
                var response = await GenerateInvoiceXmlAsync(requestInfoFennovio, request, EnumMethodRequest.Send);
                if (response.success)
                {
                    response.invoiceNumber = invoice.InvoiceNumber;
                    invoice.Xml = response.file.request.xml;
                    // The QR code is read back from the qrCode element that SignAndCheck inserted
                    // into the generated XML.
                    invoice.QRCode = ReadQRCode(invoice.Xml);
                    response.qrcode = invoice.QRCode;
                    AddDanfe(requestInfoFennovio, response, invoice);
                }
                response.invoice = invoice;
                return response;
            });
        }

        /// <summary>
        /// Cancellation event XML of an offline NFC-e, signed when a certificate is given, kept in
        /// invoice.CancelXml for sending later.
        /// </summary>
        public Task<ResponseInvoice> GenerateContingencyCancelAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return RunAsync(async () =>
            {
                var incident = request.incident ?? NewEvent(request.invoice, EnumEventType.Cancelamento);
                // Signing and schema checking happen only when the request carries a certificate;
                // otherwise the rendered body is kept unsigned.
                var response = await GenerateAsync(requestInfoFennovio, request, incident, EnumMethodRequest.Cancel, incident, request.certificate != null);
                // The generated XML is kept on the invoice so it can be sent after the document is
                // issued online.
                request.invoice.CancelXml = response.file?.request?.xml;
                response.invoice = request.invoice;
                return response;
            });
        }

        public Task<ResponseInvoice> GenerateXmlAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return RunAsync(async () => WithInvoice(await GenerateInvoiceXmlAsync(requestInfoFennovio, request, EnumMethodRequest.Send), request.invoice));
        }

        public Task<ResponseInvoice> GenerateEventXmlAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return RunAsync(async () =>
            {
                // Without an explicit event, a correction event is built from the invoice.
                var incident = request.incident ?? NewEvent(request.invoice, EnumEventType.Correcao);
                // A cancellation-type event is rendered with the Cancel method; every other type
                // uses Event.
                var method = incident.Type == (int)EnumEventType.Cancelamento ? EnumMethodRequest.Cancel : EnumMethodRequest.Event;
                // signXml null counts as true, so the XML is signed unless the caller explicitly
                // sends false.
                return await GenerateAsync(requestInfoFennovio, request, incident, method, incident, request.signXml != false);
            });
        }

        public Task<ResponseInvoice> GenerateSkipNumberXmlAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            return RunAsync(async () =>
            {
                var validation = new ValidationSkipNumber().Validation(request.skipNumber);
                if (!validation.isValid)
                    return Invalid(validation);
                // Validated like SkipNumberAsync, then rendered and optionally signed, but never
                // posted.
                return await GenerateAsync(requestInfoFennovio, request, request.skipNumber, EnumMethodRequest.SkipNumber, request.skipNumber, request.signXml != false);
            });
        }

        /// <summary>
        /// Signs request.Xml at nodeSign with the PKCS#12 file nameCert.
        /// </summary>
        public Task<ResponseInvoice> SignXmlAsync(RequestInfoFennovio requestInfoFennovio, RequestSignXml request)
        {
            return RunAsync(() =>
            {
                // The PKCS#12 file is opened from its path with the given password, and its key is
                // loaded as exportable.
                var certificate = new PKCS12Certificate { CertificatePath = request.nameCert, Password = request.passwordCert, X509Certificate = new X509Certificate2(request.nameCert, request.passwordCert, X509KeyStorageFlags.Exportable) };
                // A minimal provider is built in place; only the name of the node to sign is set
                // in its pattern.
                var provider = new Provider { config = new Models.Configuration.Environment { pattern = new Pattern { nodeNameSign = request.nodeSign } } };
                // The signed XML is returned without schema validation and without sending.
                return Task.FromResult(new ResponseInvoice(_providerService.Sign(provider, request.Xml, certificate)));
            });
        }

        /// <summary>
        /// DANFE (HTML) of the invoice from its provider's template; an NFC-e with a QR code
        /// prints it.
        /// </summary>
        public async Task<GenerateDanfeRequest> GenerateDanfeAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request)
        {
            // This method is not wrapped in RunAsync; its own catches map failures to a
            // GenerateDanfeRequest instead of a ResponseInvoice.
            try
            {
                var invoice = request.invoice;
                AssertionConcern.AssertArgumentNotNull(invoice, "Objeto invoice obrigatório.");
                // The billing address's IBGE codes take precedence over the invoice's own state
                // and city codes when the address is present.
                var state = invoice.CompanyFatAddress != null ? invoice.CompanyFatAddress.StateIbgeCode : (int)invoice.StateCode;
                var city = invoice.CompanyFatAddress != null ? invoice.CompanyFatAddress.CityIbgeCode : invoice.CityCode;
                var provider = await _providerService.GetProviderAsync(requestInfoFennovio, invoice.InvoiceModel, state, city);
                // The template is chosen from TemplateType before the document is built.
                provider.setDanfeTemplate(invoice.TemplateType);
                invoice.provider = provider;
                // Building with InquireInvoice runs that method's validation; its messages arrive
                // at the FiscalBuildException catch below.
                var data = Build(invoice, EnumMethodRequest.InquireInvoice);
                // In homologation a SAT receipt names the SAT's issuer (AutonomousSAT.CompanyCnpj/CompanyIe)
                if (data is Models.Constructor.Fiscal.AutonomousSAT sat)
                {
                    sat.IssuerCNPJ = request.satIssuerCNPJ;
                    sat.IssuerIE = request.satIssuerIE;
                }
                return new GenerateDanfeRequest(new DanfeBusiness(_configuration).Generate(requestInfoFennovio, invoice, data));
            }
            catch (FiscalBuildException ex)
            {
                return new GenerateDanfeRequest(HttpStatusCode.BadRequest, ex.Errors);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is NotImplementedException || ex is NotSupportedException)
            {
                // Only the second group of exceptions is logged; validation failures are returned
                // without logging.
                _loggerFennovio?.WriteError(requestInfoFennovio, ex, ex.Message, null, MethodBase.GetCurrentMethod());
                return new GenerateDanfeRequest(HttpStatusCode.BadRequest, ex.Message);
            }
        }

        #endregion

        #region Providers, NFS-e issuers and desktop results

        public async Task<ResponseProviderEnabled> CheckProviderEnabledAsync(RequestInfoFennovio requestInfoFennovio, RequestProviderEnabled request)
        {
            var response = new ResponseProviderEnabled();
            // The three models are looked up one after another for the same state and city; a
            // model without a provider gives a null name.
            response.nfeProviderName = await ProviderNameAsync(requestInfoFennovio, EnumInvoiceModel.NFe, request);
            response.nfceProviderName = await ProviderNameAsync(requestInfoFennovio, EnumInvoiceModel.NFCe, request);
            response.nfseProviderName = await ProviderNameAsync(requestInfoFennovio, EnumInvoiceModel.NFSe, request);
            // The enabled flags follow the names: a found provider gives 1, a missing one gives 0.
            response.nfeProviderEnabled = response.nfeProviderName != null ? 1 : 0;
            response.nfceProviderEnabled = response.nfceProviderName != null ? 1 : 0;
            response.nfseProviderEnabled = response.nfseProviderName != null ? 1 : 0;
            return response;
        }

        /// <summary>
        /// Sends the GTIN list to the provider of request.config (method Consult).
        /// </summary>
        public Task<ResponseInvoice> ConsultGTINAsync(RequestInfoFennovio requestInfoFennovio, GTINRequest request)
        {
            return RunAsync(async () =>
            {
                // The provider comes from request.config as supplied, without SetConfig filling it
                // from a document.
                var provider = await _providerService.GetProviderAsync(requestInfoFennovio, request.config);
                // sign true makes Post sign the rendered body with request.certificate; no schema
                // validation runs and no HTTP client option is passed.
                return Post(requestInfoFennovio, provider, _providerService.GenerateBody(requestInfoFennovio, provider, request, request.certificate), request.certificate, null, true);
            });
        }

        public Task<ResponseInvoice> RegisterNFSeIssuerAsync(RequestInfoFennovio requestInfoFennovio, IssuerData request)
        {
            return RunAsync(async () =>
            {
                // The provider is chosen by the request's environment alone.
                var provider = await _providerService.GetNFseRegiterProviderAsync(requestInfoFennovio, request.environment);
                // A certificate is loaded only when nameCert is set; without one, the body is
                // posted unsigned.
                var certificate = string.IsNullOrEmpty(request.nameCert) ? null : new PKCS12Certificate { CertificatePath = request.nameCert, Password = request.passwordCert, X509Certificate = new X509Certificate2(request.nameCert, request.passwordCert) };
                return Post(requestInfoFennovio, provider, _providerService.GenerateBody(requestInfoFennovio, provider, request, certificate), certificate, null, certificate != null);
            });
        }

        /// <summary>
        /// Reads the provider reply that the desktop got for the request it sent.
        /// </summary>
        public Task<ResponseInvoice> ProcessDesktopResultsAsync(RequestInfoFennovio requestInfoFennovio, RequestProcessDesktopResults request)
        {
            return RunAsync(async () =>
            {
                // The cast to BaseFiscal lets ?? pick between two different types: the invoice
                // when present, otherwise the skip number.
                var fiscal = (BaseFiscal)request.invoice ?? request.SkipNumber;
                var provider = request.provider;
                // A provider sent by the desktop is used as is; only without one is it resolved
                // from a config filled from the document and methodRequest.
                if (provider == null)
                {
                    var config = request.config ?? new Config();
                    config.SetConfig(fiscal, request.methodRequest);
                    provider = await _providerService.GetProviderAsync(requestInfoFennovio, config);
                }
                var documentRequest = new XmlDocument { XmlResolver = null };
                documentRequest.LoadXml(request.xmlRequest);
                // The certificate, when given, is Base64 data loaded without a password.
                var certificate = string.IsNullOrEmpty(request.certificate) ? null : new PKCS12Certificate { X509Certificate = new X509Certificate2(Convert.FromBase64String(request.certificate)) };
                // No request is sent here; the provider service interprets the reply the desktop
                // already received for xmlRequest.
                var response = _providerService.ProcessResult(requestInfoFennovio, provider, request.xmlRequest, documentRequest, certificate, request.xmlResponse);
                response.invoice = request.invoice;
                return response;
            });
        }

        public Task<ResponseInvoice> ProcessDesktopSkipNumberResultsAsync(RequestInfoFennovio requestInfoFennovio, RequestProcessDesktopResults request)
        {
            // The method is overwritten on the caller's request object before delegating, whatever
            // it held before.
            request.methodRequest = EnumMethodRequest.SkipNumber;
            return ProcessDesktopResultsAsync(requestInfoFennovio, request);
        }

        #endregion

        #region Private

        /// <summary>
        /// Builds, validates and sends the invoice with method.
        /// </summary>
        private async Task<ResponseInvoice> SendInvoiceAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, EnumMethodRequest method)
        {
            var invoice = request.invoice;
            AssertionConcern.AssertRequestTrue(invoice != null, "Objeto invoice obrigatório.");
            // MethodRequest is set before the provider lookup so SetConfig reads the method on the
            // invoice too; Build sets it again.
            invoice.MethodRequest = method;
            var provider = await GetInvoiceProviderAsync(requestInfoFennovio, request, method);
            var body = Build(invoice, method);
            // The resolved provider is passed in, so SendAsync skips its own lookup; addQRCode is
            // true only for an NFC-e.
            return await SendAsync(requestInfoFennovio, request, invoice, provider, method, body, invoice.InvoiceModel == EnumInvoiceModel.NFCe);
        }

        private async Task<ResponseInvoice> GenerateInvoiceXmlAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, EnumMethodRequest method)
        {
            var invoice = request.invoice;
            AssertionConcern.AssertRequestTrue(invoice != null, "Objeto invoice obrigatório.");
            invoice.MethodRequest = method;
            var provider = await GetInvoiceProviderAsync(requestInfoFennovio, request, method);
            var body = Build(invoice, method);
            // Rendering happens before signing, and signing is skipped only when signXml is
            // explicitly false.
            var xml = _providerService.GenerateBody(requestInfoFennovio, provider, body, request.certificate, request.userToken);
            if (request.signXml != false)
                xml = SignAndCheck(requestInfoFennovio, provider, xml, request.certificate, invoice);
            return new ResponseInvoice(xml);
        }

        private async Task<Provider> GetInvoiceProviderAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, EnumMethodRequest method)
        {
            var invoice = request.invoice;
            // A missing config is created and kept on the request, so later calls with the same
            // request reuse the filled config.
            request.config = request.config ?? new Config();
            request.config.SetConfig(invoice, method);
            var provider = await _providerService.GetProviderAsync(requestInfoFennovio, request.config);
            // Stored on the invoice because AddDanfe checks invoice.provider.danfe to decide
            // whether a DANFE can be made.
            invoice.provider = provider;
            return provider;
        }

        /// <summary>
        /// Runs the validation of method on the invoice and builds the document; validation
        /// messages end in a FiscalBuildException.
        /// </summary>
        private Models.Constructor.Base.BaseAutonomous Build(Invoice invoice, EnumMethodRequest method)
        {
            // The method is set before BuildInvoice is created so validation follows that method's
            // rules.
            invoice.MethodRequest = method;
            var build = new BuildInvoice(invoice, _configuration);
            // Create runs only on a valid build; for example, messages "A" and "B" become a
            // FiscalBuildException whose message is "A; B", which RunAsync returns as BadRequest.
            if (!build.IsValid())
                throw new FiscalBuildException(build.Messages().Select(x => new ErrorMessage(x.message)).ToList());
            return build.Create();
        }

        private async Task<ResponseInvoice> SendEventAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, EnumMethodRequest method, EnumEventType eventType)
        {
            var invoice = request.invoice;
            if (invoice != null)
            {
                // The built document is discarded; the call only runs the invoice validation, with
                // any method other than Cancel validated as Event.
                Build(invoice, method == EnumMethodRequest.Cancel ? EnumMethodRequest.Cancel : EnumMethodRequest.Event);
            }
            // An explicit request.incident wins; otherwise NewEvent requires an invoice.
            var incident = request.incident ?? NewEvent(invoice, eventType);
            // The event is both the fiscal record for provider lookup and the template data; no
            // provider is given, and no QR code is added.
            return await SendAsync(requestInfoFennovio, request, incident, null, method, incident, false);
        }

        /// <summary>
        /// Event of the invoice: its key, protocol and company, the cancel reason or the
        /// correction text, sequence CorrectionSequence (1 when unset).
        /// </summary>
        private static Event NewEvent(Invoice invoice, EnumEventType eventType)
        {
            AssertionConcern.AssertRequestTrue(invoice != null, "Objeto invoice obrigatório.");
            // The event date is the current local time, formatted with its offset; a correction
            // uses CorrectionSequence or 1, a cancellation always uses sequence 1.
            var incident = new Event
            {
                InvoiceModel = invoice.InvoiceModel,
                Environment = invoice.Environment,
                StateCode = invoice.CompanyFatAddress != null ? (EnumState)invoice.CompanyFatAddress.StateIbgeCode : invoice.StateCode,
                CityCode = invoice.CompanyFatAddress != null ? invoice.CompanyFatAddress.CityIbgeCode : invoice.CityCode,
                InstallID = invoice.InstallID,
                InvoiceID = invoice.InvoiceID,
                Type = (int)eventType,
                Cnpj = invoice.Company?.Cnpj.CleanDocument(),
                Danfe = invoice.Danfe,
                EventDate = DateTime.Now,
                Date = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"),
                Sequence = eventType == EnumEventType.Correcao ? invoice.CorrectionSequence ?? 1 : 1,
                StateUf = invoice.CompanyFatAddress?.StateUF,
                InHomologation = invoice.Environment == EnumEnvironment.Homologation,
            };
            // A cancellation carries the authorization protocol and the cancel reason; every other
            // event type carries only the correction text.
            if (eventType == EnumEventType.Cancelamento)
            {
                incident.Protocol = invoice.Protocol;
                incident.Justification = invoice.CancelReason;
            }
            else
            {
                incident.Correction = invoice.Correction;
            }
            return incident;
        }

        /// <summary>
        /// Renders, signs and checks the body of fiscal, then posts it to the provider.
        /// </summary>
        private async Task<ResponseInvoice> SendAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, BaseFiscal fiscal, Provider provider, EnumMethodRequest method, object data, bool addQRCode)
        {
            // Without a provider, it is resolved from the request's config filled from fiscal and
            // method, and stored on fiscal.
            if (provider == null)
            {
                request.config = request.config ?? new Config();
                request.config.SetConfig(fiscal, method);
                provider = await _providerService.GetProviderAsync(requestInfoFennovio, request.config);
                fiscal.provider = provider;
            }
            var body = _providerService.GenerateBody(requestInfoFennovio, provider, data, request.certificate, request.userToken);
            // signXml null or true signs and schema-checks; only an explicit false sends the body
            // as rendered.
            if (request.signXml != false)
                body = SignAndCheck(requestInfoFennovio, provider, body, request.certificate, addQRCode ? request.invoice : null);
            // sign is false because the body is already signed here, or was left unsigned on
            // purpose.
            return Post(requestInfoFennovio, provider, body, request.certificate, request.httpClient, false);
        }

        private async Task<ResponseInvoice> GenerateAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, BaseFiscal fiscal, EnumMethodRequest method, object data, bool sign)
        {
            // Unlike SendAsync, the resolved provider is not stored on fiscal.
            request.config = request.config ?? new Config();
            request.config.SetConfig(fiscal, method);
            var provider = await _providerService.GetProviderAsync(requestInfoFennovio, request.config);
            var body = _providerService.GenerateBody(requestInfoFennovio, provider, data, request.certificate, request.userToken);
            // Nothing is posted; the caller gets the rendered body, signed and checked only when
            // sign is true.
            return new ResponseInvoice(sign ? SignAndCheck(requestInfoFennovio, provider, body, request.certificate, null) : body);
        }

        private string SignAndCheck(RequestInfoFennovio requestInfoFennovio, Provider provider, string body, ICertificate certificate, Invoice qrCodeInvoice)
        {
            // The QR code is added after signing because it goes into infNFeSupl, a sibling
            // outside the signed infNFe; schema validation runs last on the complete XML.
            var signed = _providerService.Sign(provider, body, certificate);
            if (qrCodeInvoice != null && qrCodeInvoice.InvoiceModel == EnumInvoiceModel.NFCe)
                signed = AddQRCode(signed, qrCodeInvoice, provider);
            _providerService.SchemaValidation(requestInfoFennovio, provider, signed);
            return signed;
        }

        private ResponseInvoice Post(RequestInfoFennovio requestInfoFennovio, Provider provider, string body, ICertificate certificate, Models.Enumeration.Net.HttpClients? httpClient, bool sign)
        {
            // Only callers whose body is not yet signed pass sign true.
            if (sign)
                body = _providerService.Sign(provider, body, certificate);
            // A compressed copy is made only when needCompression is exactly true; null or false
            // passes null.
            var compressed = provider.config.needCompression == true ? _providerService.CompressString(body) : null;
            // The uncompressed body is logged before the request is made.
            _loggerFennovio?.WriteMessage(requestInfoFennovio, "Request -- xml", body, MethodBase.GetCurrentMethod());
            return _providerService.Request(requestInfoFennovio, provider, body, compressed, certificate, httpClient);
        }

        /// <summary>
        /// Adds infNFeSupl to a signed NFC-e: the QR code (version 2) of urlQRCode with the key,
        /// environment, CSC id and the SHA-1 of those plus the CSC; offline (emission type 9) it
        /// also carries the day of issue, the total and the digest value. urlChave is urlQRCodeForm.
        /// </summary>
        private static string AddQRCode(string signedXml, Invoice invoice, Provider provider)
        {
            // PreserveWhitespace keeps the signed content byte for byte, since reformatting it
            // would no longer match the signature digest.
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            document.LoadXml(signedXml);
            var infNFe = (XmlElement)document.SelectSingleNode("//*[local-name()='infNFe']");
            // A document without infNFe is returned unchanged.
            if (infNFe == null)
                return signedXml;

            // Searches all descendants of infNFe and takes the first match.
            Func<string, string> text = name => infNFe.SelectSingleNode($".//*[local-name()='{name}']").EmptyOrInnerText();
            // The access key is the Id attribute with "NFe" removed.
            var key = infNFe.GetAttribute("Id").Replace("NFe", string.Empty);
            // Leading zeros are dropped from the CSC id, so "000001" becomes "1".
            var cscId = (invoice.QRCodeTokenID ?? string.Empty).TrimStart('0');
            string parameters;
            if (text("tpEmis") == "9")
            {
                // Two-digit day of the issue timestamp; the 5th day of the month gives "05".
                var day = DateTimeOffset.Parse(text("dhEmi"), CultureInfo.InvariantCulture).Day.ToString("00");
                // The first DigestValue in the document is decoded from Base64 and written as
                // uppercase hex without dashes, so a 20-byte digest gives 40 characters.
                var digestHex = BitConverter.ToString(Convert.FromBase64String(document.SelectSingleNode("//*[local-name()='DigestValue']").EmptyOrInnerText())).Replace("-", string.Empty);
                // With key K, environment 2, day "05", total 10.00, digest D and CSC id 1, this
                // gives "K|2|2|05|10.00|D|1".
                parameters = $"{key}|2|{text("tpAmb")}|{day}|{text("vNF")}|{digestHex}|{cscId}";
            }
            else
            {
                // Online form: key K, environment 2 and CSC id 1 give "K|2|2|1".
                parameters = $"{key}|2|{text("tpAmb")}|{cscId}";
            }
            string hash;
            using (var sha1 = SHA1.Create())
            {
                // The CSC is hashed together with the parameters but never appears in the URL; the
                // hash is 40 uppercase hex characters.
                hash = BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(parameters + invoice.QRCodeTokenCsc))).Replace("-", string.Empty);
            }

            // Both new elements use infNFe's namespace so the schema accepts them.
            var supl = document.CreateElement("infNFeSupl", infNFe.NamespaceURI);
            // The QR code URL is urlQRCode + "?p=" + parameters + "|" + hash, wrapped in CDATA.
            supl.AppendChild(document.CreateElement("qrCode", infNFe.NamespaceURI)).AppendChild(document.CreateCDataSection($"{provider.config.urlQRCode}?p={parameters}|{hash}"));
            // urlChave becomes empty when the provider has no urlQRCodeForm.
            supl.AppendChild(document.CreateElement("urlChave", infNFe.NamespaceURI)).InnerText = provider.config.urlQRCodeForm ?? string.Empty;
            // Placed immediately after infNFe, ahead of any sibling that follows it.
            infNFe.ParentNode.InsertAfter(supl, infNFe);
            return document.OuterXml;
        }

        /// <summary>
        /// The DANFE (HTML) of an invoice whose provider has a DANFE template.
        /// </summary>
        private void AddDanfe(RequestInfoFennovio requestInfoFennovio, ResponseInvoice response, Invoice invoice)
        {
            // Building again with InquireInvoice leaves the invoice's MethodRequest set to
            // InquireInvoice after the DANFE is made.
            if (invoice.provider?.danfe != null)
                response.danfe = new DanfeBusiness(_configuration).Generate(requestInfoFennovio, invoice, Build(invoice, EnumMethodRequest.InquireInvoice));
        }

        private static string ReadQRCode(string xml)
        {
            // Reads the first qrCode element in the document, whatever its namespace.
            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            return document.SelectSingleNode("//*[local-name()='qrCode']").EmptyOrInnerText();
        }

        private async Task<string> ProviderNameAsync(RequestInfoFennovio requestInfoFennovio, EnumInvoiceModel model, RequestProviderEnabled request)
        {
            try
            {
                // Only ProviderNotSupportedException is turned into null; any other failure of the
                // lookup propagates to the caller.
                return (await _providerService.GetProviderAsync(requestInfoFennovio, model, request.StateCode, request.CityCode)).name;
            }
            catch (ProviderNotSupportedException)
            {
                return null;
            }
        }

        private Sat NewSat(RequestInvoice request)
        {
            return new Sat(request.satIssuerCNPJ, request.satIssuerIE, request.satSoftwareHouseCNPJ, request.satLayoutVersion);
        }

        /// <summary>
        /// Taxes are calculated when the invoice carries its tax matrix.
        /// </summary>
        private void CalcWhenMatrix(Invoice invoice)
        {
            // The null check comes first, so a missing invoice fails even when no matrix is
            // involved.
            AssertionConcern.AssertRequestTrue(invoice != null, "Objeto invoice obrigatório.");
            // A null or empty matrix means the invoice's own tax values are used unchanged.
            if (invoice.taxMatrix == null || invoice.taxMatrix.Count == 0)
                return;
            // Reuses Calc's validation and calculation; its errors are rethrown so RunAsync
            // reports them as BadRequest.
            var calc = Calc(new RequestInvoice { invoice = invoice });
            if (calc.errors != null && calc.errors.Count > 0)
                throw new FiscalBuildException(calc.errors);
        }

        /// <summary>
        /// Attaches the caller's invoice to a reply that did not set it.
        /// </summary>
        private static ResponseInvoice WithInvoice(ResponseInvoice response, Invoice invoice)
        {
            response.invoice = invoice;
            return response;
        }

        private static List<ErrorMessage> ToErrors(ValidationResult validation)
        {
            return validation.messages.Select(x => new ErrorMessage(x.message)).ToList();
        }

        private static ResponseInvoice Invalid(ValidationResult validation)
        {
            // The description joins all messages with "; ", for example "A; B".
            return new ResponseInvoice(HttpStatusCode.BadRequest, ToErrors(validation)) { description = string.Join("; ", validation.messages.Select(x => x.message)) };
        }

        private ResponseInvoice Run(Func<ResponseInvoice> action)
        {
            // action runs inside the lambda RunAsync invokes within its try, so its exceptions are
            // mapped too; the task is already complete, so GetResult does not wait.
            return RunAsync(() => Task.FromResult(action())).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Validation, request and communication failures become a failed response carrying the
        /// messages (BadRequest, or BadGateway for the provider's link).
        /// </summary>
        private async Task<ResponseInvoice> RunAsync(Func<Task<ResponseInvoice>> action)
        {
            // Any exception type not caught below propagates to the caller unchanged.
            try
            {
                return await action();
            }
            catch (FiscalBuildException ex)
            {
                return new ResponseInvoice(HttpStatusCode.BadRequest, ex.Errors) { description = ex.Message };
            }
            catch (CommunicationException ex)
            {
                // Logged without request info, keeping the provider's reply text alongside the
                // error.
                _loggerFennovio?.WriteError(null, ex, ex.Message, ex.ProviderResponse, MethodBase.GetCurrentMethod());
                // Failures talking to the provider are reported as BadGateway rather than
                // BadRequest.
                return new ResponseInvoice(HttpStatusCode.BadGateway, ex.Message) { description = ex.Message };
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is NotImplementedException || ex is NotSupportedException)
            {
                _loggerFennovio?.WriteError(null, ex, ex.Message, null, MethodBase.GetCurrentMethod());
                return new ResponseInvoice(HttpStatusCode.BadRequest, ex.Message) { description = ex.Message };
            }
        }

        /// <summary>
        /// Validation messages of a document that could not be built.
        /// </summary>
        private class FiscalBuildException : Exception
        {
            /// <summary>
            /// The full list of validation messages, returned as the response errors.
            /// </summary>
            public List<ErrorMessage> Errors { get; }

            /// <summary>
            /// The exception message joins the messages with "; ", matching the description that
            /// Invalid builds.
            /// </summary>
            public FiscalBuildException(List<ErrorMessage> errors) : base(string.Join("; ", errors.Select(x => x.message)))
            {
                Errors = errors;
            }
        }

        #endregion
    }
}
