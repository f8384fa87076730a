/*
 * Registers bank payment slips for sale-order and work-order installments with an external SOAP
 * service, then renders a printable HTML slip and uploads it. The constructor loads the company,
 * its addresses, the partner billet configuration and the financial account that configuration
 * names; the entry builders and the slip renderer all read these fields. CreateBillet turns a
 * billet into key/value entries, exchanges them for a ticket through GetTicket, registers that
 * ticket with RegisterBillet, and copies the registration result onto the billet. Both SOAP calls
 * use a client certificate, build their bodies with GetEnvelope and parse replies with
 * DeserializeObject. Saving the configuration stamps setup dates, and a reminder message is raised
 * once after the setup deadline passes.
 */
using RalsaZo.DataAccess.Financial;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Galrator;
using RalsaZo.Models.Person;
using RalsaZo.Models.Report;
using RalsaZo.Models.Sale;
using RalsaZo.Models.WorkOrder;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Xml;
using RalsaZo.Models.General.InternalMessages;
using RalsaZo.Business.General;
using RalsaZo.Models.Configuration;
using RalsaZo.DataAccess.Configuration;
using System.Globalization;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Partners
{
    /// <summary>
    /// Holds per-install state loaded at construction, so an instance reflects the company,
    /// address, configuration and account data as they were when it was created.
    /// </summary>
    public class GalratorBusiness
    {
        #region Vars

        private readonly string ApiTicketUrl = "https://ymbdlb.galrator.com.br/dl-ticket-services/TicketEndpointService";
        private readonly string ApiRegisterBilletUrl = "https://ymbcash.galrator.com.br/ymbsrv/CobrancaV3EndpointService";
        /// <summary>
        /// "P" in production and "T" otherwise; this value is sent as the environment flag and also
        /// decides whether the NSU gets a "TST" prefix.
        /// </summary>
        private readonly string ApiEnvironment = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? "P" : "T";
        private readonly InstallAttributes installAttributes;
        private readonly PartnersBusiness partnersBusiness;
        private readonly ILogger logger;
        /// <summary>
        /// Loaded lazily from the partner's config JSON and null while the partner is not
        /// configured; entry building, registration and slip rendering all dereference it.
        /// </summary>
        private GalratorBilletConfig billetConfig;
        private Company company;
        private List<CompanyAddress> companyAddress;
        /// <summary>
        /// Only loaded when a billet configuration exists; SaveBankSlipS3 reads its agency number
        /// and digit.
        /// </summary>
        private FinancialAccount account;

        #endregion Vars

        #region Constructor

        /// <summary>
        /// Does all its lookups eagerly, so each new instance queries the company, addresses,
        /// partner config and account.
        /// </summary>
        public GalratorBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(this.installAttributes, this.logger);
            this.company = new CompanyDataAccess(installAttributes, logger).Get();
            companyAddress = new CompanyAddressDataAccess(installAttributes, logger).List();
            // Must run before the account lookup because the account ID comes from the
            // configuration; it is called without sendMessage, so constructing never raises the
            // reminder.
            GetBilletConfig();
            if (billetConfig != null)
            {
                account = new FinancialAccountDataAccess(installAttributes, logger).Get(billetConfig.FinancialAccountID);
            }

        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the cached configuration, reading it on first use; if no partner record exists
        /// the field stays null and the lookup is retried on the next call. With sendMessage set it
        /// may also raise the reminder, which can save the configuration.
        /// </summary>
        public GalratorBilletConfig GetBilletConfig(bool sendMessage = false)
        {
            if (billetConfig == null)
            {
                var companyPartnerGalratorBillet = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.GalratorBillet);
                if (companyPartnerGalratorBillet != null)
                {
                    billetConfig = JsonHelper.Deserialize<GalratorBilletConfig>(companyPartnerGalratorBillet.ConfigJson);
                }
            }

            if (sendMessage)
                SendInternalMessage();

            return billetConfig;
        }

        /// <summary>
        /// On first save (CreatedDate still MinValue) it stamps CreatedDate and sets EndDate five
        /// business days ahead; e.g. saved on a Friday, EndDate is the next Friday. On later saves,
        /// once both station and transmission codes are filled, SetupCompleteDate is stamped a
        /// single time. The parameter shadows the cached field, so the cache changes only when the
        /// caller passes the field itself, as SendInternalMessage does.
        /// </summary>
        public GalratorBilletConfig SaveBilletConfig(GalratorBilletConfig billetConfig)
        {
            if (billetConfig.CreatedDate == DateTime.MinValue)
            {
                billetConfig.CreatedDate = DateTime.Now;
                billetConfig.EndDate = this.AddBusinessDays(DateTime.Now, 5);
            }
            else if (!string.IsNullOrEmpty(billetConfig.StationCode) && !string.IsNullOrEmpty(billetConfig.TransmissionCode))
            {
                if (!billetConfig.SetupCompleteDate.HasValue)
                {
                    billetConfig.SetupCompleteDate = DateTime.Now;
                }
            }

            var companyParteners = partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.GalratorBillet, JsonHelper.Serialize(billetConfig), null, true);
            // Returns a fresh object deserialized from the stored JSON rather than the instance
            // passed in.
            return JsonHelper.Deserialize<GalratorBilletConfig>(companyParteners.ConfigJson);
        }

        /// <summary>
        /// Any exception in entry building, ticketing, registration or upload is logged and
        /// swallowed, and the billet is returned as far as it got. If registration throws, no
        /// partner fields are set; if the upload throws, PartnerID, OurNumber, Status and Linecode
        /// are set but Url and Json are not. Callers must inspect those fields to detect failure.
        /// </summary>
        public Billet CreateBillet(Billet billet, SaleOrderInstallment installment)
        {
            try
            {
                var entryData = GetEntryData(billet, installment);
                var ticket = GetTicket(entryData);

                // The installment's EventID seeds the NSU here and is also sent as the billet's
                // own number in the entries.
                var registraTituloResponse = RegisterBillet(ticket.ticket, installment.EventID.ToString());
                billet.PartnerID = (int)PartnersEnum.GalratorBillet;
                billet.OurNumber = registraTituloResponse.titulo?.nossoNumero;
                billet.Status = registraTituloResponse.situacao;
                billet.Linecode = registraTituloResponse.titulo?.linDig;
                billet.Url = SaveBankSlipS3(registraTituloResponse: registraTituloResponse, billet: billet);
                billet.Json = JsonHelper.Serialize(registraTituloResponse);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Galrator - CreateBillet", "Erro ao criar boleto galrator", System.Reflection.MethodInfo.GetCurrentMethod());
            }

            return billet;
        }

        /// <summary>
        /// Same flow as the sale-order overload; only the installment type differs, which selects
        /// the matching GetEntryData overload.
        /// </summary>
        public Billet CreateBillet(Billet billet, WorkOrderInstallment installment)
        {
            try
            {
                var entryData = GetEntryData(billet, installment);
                var ticket = GetTicket(entryData);

                var registraTituloResponse = RegisterBillet(ticket.ticket, installment.EventID.ToString());
                billet.PartnerID = (int)PartnersEnum.GalratorBillet;
                billet.OurNumber = registraTituloResponse.titulo?.nossoNumero;
                billet.Status = registraTituloResponse.situacao;
                billet.Linecode = registraTituloResponse.titulo?.linDig;
                billet.Url = SaveBankSlipS3(registraTituloResponse: registraTituloResponse, billet: billet);
                billet.Json = JsonHelper.Serialize(registraTituloResponse);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Galrator - CreateBillet", "Erro ao criar boleto galrator", System.Reflection.MethodInfo.GetCurrentMethod());
            }

            return billet;
        }

        /// <summary>
        /// Posts a registraTitulo envelope carrying the ticket and configured station code over a
        /// certificate-authenticated client with no timeout. Success requires both a successful
        /// HTTP response and a situacao of "00"; otherwise it throws, with the service's error
        /// description in the second case.
        /// </summary>
        public RegistraTituloResponse RegisterBillet(string ticket, string eventID)
        {
            var certificateCollection = new X509CertificateCollection();
            certificateCollection.Add(GetCertificate());

            var client = new RestClient(new RestClientOptions(ApiRegisterBilletUrl) { MaxTimeout = -1, ClientCertificates = certificateCollection });

            var request = new RestRequest("", Method.Post) { RequestFormat = DataFormat.Xml };
            request.AddHeader("SOAPAction", "http://impl.webservice.v3.ymb.app.bsbr.altec.com/");
            request.AddHeader("Content-Type", "text/xml;charset=UTF-8");
            request.AddParameter("Accept-Encoding", "UTF-8", ParameterType.HttpHeader, true);

            // The NSU is EventID plus today's ddMMyyyy, prefixed with "TST" outside production;
            // e.g. event 123 in test gives "TST123" followed by the date, so the same event
            // registered twice on one day repeats the NSU.
            var dto = new Dto
            {
                nsu = (ApiEnvironment == "T" ? "TST" : string.Empty) + eventID + DateTime.Now.ToString("ddMMyyyy"),
                dtNsu = DateTime.Now.ToString("ddMMyyyy"),
                estacao = billetConfig.StationCode,
                ticket = ticket,
                tpAmbiente = ApiEnvironment
            };
            var body = GetEnvelope(dto, "registraTitulo", "http://impl.webservice.v3.ymb.app.bsbr.altec.com/");
            request.AddParameter("application/xml", body, ParameterType.RequestBody, true);

            logger.WriteEvent($"Galrator - Registrar boleto - {request.Method} Request", $"URL: {ApiTicketUrl} - Content: {body}");

            var watch = Stopwatch.StartNew();
            var response = client.Execute(request);
            watch.Stop();

            if (!response.IsSuccessful)
            {
                logger.WriteEvent($"Galrator - Erro ao registrar boleto", $"URL: {ApiTicketUrl} - StatusCode: {response.StatusCode} - Content : {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), elapsedTime: watch.ElapsedMilliseconds);
                throw new Exception("Galrator - Erro ao registrar boleto");
            }

            // The result is read from the first element named "return" in the SOAP reply.
            var registraTituloResponse = DeserializeObject<RegistraTituloResponse>(response.Content, "return");
            if (!response.IsSuccessful || registraTituloResponse.situacao != "00")
            {
                logger.WriteEvent($"Galrator - Erro ao registrar boleto", $"URL: {ApiTicketUrl} - StatusCode: {response.StatusCode} - Content : {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), elapsedTime: watch.ElapsedMilliseconds);
                throw new Exception(registraTituloResponse.descricaoErro);
            }

            logger.WriteEvent($"Galrator - Registrar boleto - {request.Method} Response", $"URL: {ApiTicketUrl} - StatusCode: {response.StatusCode} - Content : {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), elapsedTime: watch.ElapsedMilliseconds);

            return registraTituloResponse;
        }

        /// <summary>
        /// Skips when there is no configuration, when the message was already shown, or before
        /// EndDate's calendar day, so the reminder appears from EndDate onward. Setting
        /// DisplayedMessage and saving keeps later calls from adding it again. If AddUserMessage
        /// throws, the flag is not set and a later call tries again. Errors are logged and never
        /// propagate to GetBilletConfig's caller.
        /// </summary>
        private void SendInternalMessage()
        {
            if (billetConfig == null || billetConfig.DisplayedMessage || DateTime.Now.Date < billetConfig.EndDate.Date) return;

            try
            {
                var internalMessage = new InternalMessage
                {
                    ID = Guid.NewGuid().ToString(),
                    Read = false,
                    LinkTitle = "CONFIGURAR",
                    LinkUrl = "#/payment_type/detail/7",
                    Message = $"Comece a emitir boletos",
                    Body = $"Só falta inserir os códigos de transmissão e estação que você recebeu por e-mail "
                };

                new InternalMessageBusiness(installAttributes, logger).AddUserMessage(internalMessage, 1);
                billetConfig.DisplayedMessage = true;
                SaveBilletConfig(billetConfig);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"SendInternalMessage - Erro ao criar alerta galrator {installAttributes.ClientId} - {ex.Message}", null, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Returns DateTime X Business days from the given date
        /// https://stackoverflow.com/questions/1044688/add-10-business-days-excluding-weekends-to-current-date?rq=1
        /// </summary>
        /// <param name="current">DateTime to start with</param>
        /// <param name="days">Amount of Business Days to Add</param>
        private DateTime AddBusinessDays(DateTime current, int days)
        {
            // Steps one calendar day at a time in the direction of the sign and counts only
            // weekdays. From a Friday with 5 it lands on the next Friday, and from a Saturday with
            // 1 on Monday. With zero days it returns the input unchanged. Only weekends are
            // skipped.
            int sign = Math.Sign(days);
            int unsignedDays = Math.Abs(days);
            int addedDays = 0;
            while (addedDays < unsignedDays)
            {
                current = current.AddDays(sign);
                if (current.DayOfWeek == DayOfWeek.Saturday || current.DayOfWeek == DayOfWeek.Sunday) continue;
                addedDays++;
            }

            return current;
        }

        /// <summary>
        /// Wraps the entries in a TicketRequest with expiracao 100 and sistema "YMB", posts it as a
        /// "create" envelope and requires retCode 0. A null entry list is serialized without any
        /// dados.
        /// </summary>
        public TicketResponse GetTicket(List<Entry> entryData = null)
        {
            var certificateCollection = new X509CertificateCollection();
            certificateCollection.Add(GetCertificate());

            var client = new RestClient(new RestClientOptions(ApiTicketUrl) { MaxTimeout = -1, ClientCertificates = certificateCollection });

            var request = new RestRequest("", Method.Post) { RequestFormat = DataFormat.Xml };
            request.AddHeader("SOAPAction", "http://impl.webservice.dl.app.bsbr.altec.com/");
            request.AddHeader("Content-Type", "text/xml;charset=UTF-8");
            request.AddParameter("Accept-Encoding", "UTF-8", ParameterType.HttpHeader, true);

            var ticketRequest = new TicketRequest { dados = entryData, expiracao = 100, sistema = "YMB" };
            var body = GetEnvelope(ticketRequest, "create", "http://impl.webservice.dl.app.bsbr.altec.com/");
            request.AddParameter("application/xml", body, ParameterType.RequestBody, true);

            logger.WriteEvent($"Galrator - Get Ticket - {request.Method} Request", $"URL: {ApiTicketUrl} - Content: {body}");

            var watch = Stopwatch.StartNew();
            var response = client.Execute(request);
            watch.Stop();

            if (!response.IsSuccessful)
            {
                logger.WriteEvent($"Galrator - Erro ao obter Ticket", $"URL: {ApiTicketUrl} - StatusCode: {response.StatusCode} - Content : {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), elapsedTime: watch.ElapsedMilliseconds);
                throw new Exception("Galrator - Erro ao obter Ticket");
            }

            // Without a tag name the reply is located by the element named after TicketResponse
            // itself.
            var ticketResponse = DeserializeObject<TicketResponse>(response.Content);
            if (!response.IsSuccessful || ticketResponse.retCode != 0)
            {
                logger.WriteEvent($"Galrator - Erro ao obter Ticket", $"URL: {ApiTicketUrl} - StatusCode: {response.StatusCode} - Content : {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), elapsedTime: watch.ElapsedMilliseconds);
                throw new Exception("Galrator - Erro ao obter Ticket");
            }

            logger.WriteEvent($"Galrator - Get Ticket - {request.Method} Response", $"URL: {ApiTicketUrl} - StatusCode: {response.StatusCode} - Content : {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), elapsedTime: watch.ElapsedMilliseconds);

            return ticketResponse;
        }

        /// <summary>
        /// Reloads the .pfx file on every call, so each SOAP request re-imports the certificate. It
        /// is imported into the machine key set.
        /// </summary>
        private X509Certificate2 GetCertificate()
        {
            var certificate = new X509Certificate2();
            var certificatePath = Application.GetFilePath("certificateGalrator.pfx");
            certificate.Import(certificatePath, "CERTIFICATE_PASSWORD", X509KeyStorageFlags.MachineKeySet);
            return certificate;
        }

        /// <summary>
        /// Builds Envelope in the SOAP namespace, then Body, then an operation element in the
        /// service namespace, and places the XmlSerializer output of value inside that operation.
        /// The XML declaration is omitted because it cannot appear inside an element.
        /// </summary>
        private string GetEnvelope<T>(T value, string endpoint, string namespaceURI) where T : class
        {
            var xmlDoc = new XmlDocument();
            var rootNode = xmlDoc.CreateElement("Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlDoc.AppendChild(rootNode);
            var bodyNode = xmlDoc.CreateElement("Body", string.Empty);
            rootNode.AppendChild(bodyNode);
            var operationNode = xmlDoc.CreateElement(endpoint, namespaceURI);
            bodyNode.AppendChild(operationNode);
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            using (var writer = new Business.Carrier.Correios.UTF8StringWriter())
            using (var xwriter = XmlWriter.Create(writer, new XmlWriterSettings() { Encoding = System.Text.Encoding.UTF8, OmitXmlDeclaration = true }))
            {
                serializer.Serialize(xwriter, value);
                operationNode.InnerXml = writer.ToString();
            }

            // Body was created with an empty namespace, so the DOM writes xmlns="" on it; removing
            // that lets Body fall under the envelope's default namespace in the sent text.
            return xmlDoc.OuterXml.Replace("Body xmlns=\"\"", "Body");
        }

        /// <summary>
        /// Parses with no XmlResolver, so external resources are not fetched. It deserializes the
        /// first element whose name matches tagName, or T's type name when none is given. If no
        /// element matches, the indexer yields null and reading OuterXml throws.
        /// </summary>
        private T DeserializeObject<T>(string xml, string tagName = null)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(new System.IO.StringReader(xml));
            var node = doc.GetElementsByTagName(tagName ?? typeof(T).Name)[0];
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            using (var reader = new System.IO.StringReader(node.OuterXml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Builds generic Billet entry object
        /// </summary>
        private List<Entry> GetEntryData(Billet billet, SaleOrderInstallment installment)
        {
            // Produces the ordered key/value entries the ticket service expects; the sale-order
            // and work-order overloads are field-for-field identical and must be changed together.
            var entryData = new List<Entry>();

            string payerDocument = string.Empty;
            // Keeps only digits, so "123.456.789-01" becomes 11 digits and a null or blank
            // document becomes an empty string.
            if (!string.IsNullOrWhiteSpace(billet.Document)) { payerDocument = Regex.Replace(billet.Document, @"[^\d]", ""); }

            entryData.Add(new Entry("CONVENIO.COD-BANCO", "0033"));
            entryData.Add(new Entry("CONVENIO.COD-CONVENIO", billetConfig.AgreementNumber));
            // Fourteen or more digits are sent as document type "02" and anything shorter as "01";
            // the 11-digit example above gives "01".
            entryData.Add(new Entry("PAGADOR.TP-DOC", payerDocument.Length >= 14 ? "02" : "01"));
            entryData.Add(new Entry("PAGADOR.NUM-DOC", payerDocument));
            entryData.Add(new Entry("PAGADOR.NOME", billet.Name));
            entryData.Add(new Entry("PAGADOR.ENDER", billet.Street));
            entryData.Add(new Entry("PAGADOR.BAIRRO", billet.District));
            entryData.Add(new Entry("PAGADOR.CIDADE", billet.City));
            entryData.Add(new Entry("PAGADOR.UF", billet.State));
            // Zipcode has no null check here, so a missing zipcode throws and CreateBillet returns
            // the billet unregistered.
            entryData.Add(new Entry("PAGADOR.CEP", billet.Zipcode.Replace("-", "")));
            entryData.Add(new Entry("TITULO.SEU-NUMERO", installment.EventID.ToString()));
            entryData.Add(new Entry("TITULO.DT-EMISSAO", DateTime.Now.ToString("ddMMyyyy")));
            entryData.Add(new Entry("TITULO.DT-VENCTO", billet.ExpireDate.ToString("ddMMyyyy")));
            entryData.Add(new Entry("TITULO.ESPECIE", billetConfig.DocumentType));
            // The value is rounded to two decimal places and sent in cents, so 150.5 gives
            // "15050" and 150 gives "15000".
            entryData.Add(new Entry("TITULO.VL-NOMINAL", Convert.ToInt32(decimal.Round(billet.Value, 2) * 100).ToString()));
            entryData.Add(new Entry("TITULO.TP-PAGAMENTO", billetConfig.BilletPaymentType));
            entryData.Add(new Entry("TITULO.TP-DESC", "0"));
            entryData.Add(new Entry("TITULO.QT-PARCIAIS", "10"));
            entryData.Add(new Entry("MENSAGEM", billet.Description));
            entryData.Add(new Entry("TITULO.ACEITE", installment.IsAccepted ? "S" : "N"));
            entryData.Add(new Entry("TITULO.TP-PROTESTO", installment.ToProtest ? "2" : "0"));

            // The protest-days entry is only added when a value exists, while the fine-days entry
            // falls back to "0".
            if (installment.DaysToProtest.HasValue)
                entryData.Add(new Entry("TITULO.QT-DIAS-PROTESTO", installment.DaysToProtest.ToString()));

            if (installment.PaymentCondition.DaysToFines.HasValue)
                entryData.Add(new Entry("TITULO.QT-DIAS-MULTA", installment.PaymentCondition.DaysToFines.ToString()));
            else
                entryData.Add(new Entry("TITULO.QT-DIAS-MULTA", "0"));

            if (installment.PaymentCondition.PercentFines.HasValue)
                entryData.Add(new Entry("TITULO.PC-MULTA", Convert.ToInt32(Math.Round(installment.PaymentCondition.PercentFines.Value, 2) * 100).ToString()));

            return entryData;
        }

        /// <summary>
        /// Builds generic Billet entry object
        /// </summary>
        private List<Entry> GetEntryData(Billet billet, WorkOrderInstallment installment)
        {
            // Mirrors the sale-order overload for work-order installments, building the same
            // entries from the same billet and installment fields.
            var entryData = new List<Entry>();

            string payerDocument = string.Empty;
            if (!string.IsNullOrWhiteSpace(billet.Document)) { payerDocument = Regex.Replace(billet.Document, @"[^\d]", ""); }

            entryData.Add(new Entry("CONVENIO.COD-BANCO", "0033"));
            entryData.Add(new Entry("CONVENIO.COD-CONVENIO", billetConfig.AgreementNumber));
            entryData.Add(new Entry("PAGADOR.TP-DOC", payerDocument.Length >= 14 ? "02" : "01"));
            entryData.Add(new Entry("PAGADOR.NUM-DOC", payerDocument));
            entryData.Add(new Entry("PAGADOR.NOME", billet.Name));
            entryData.Add(new Entry("PAGADOR.ENDER", billet.Street));
            entryData.Add(new Entry("PAGADOR.BAIRRO", billet.District));
            entryData.Add(new Entry("PAGADOR.CIDADE", billet.City));
            entryData.Add(new Entry("PAGADOR.UF", billet.State));
            entryData.Add(new Entry("PAGADOR.CEP", billet.Zipcode.Replace("-", "")));
            entryData.Add(new Entry("TITULO.SEU-NUMERO", installment.EventID.ToString()));
            entryData.Add(new Entry("TITULO.DT-EMISSAO", DateTime.Now.ToString("ddMMyyyy")));
            entryData.Add(new Entry("TITULO.DT-VENCTO", billet.ExpireDate.ToString("ddMMyyyy")));
            entryData.Add(new Entry("TITULO.ESPECIE", billetConfig.DocumentType));
            // Rounded to two decimals and sent in cents, as in the sale-order overload: 150.5
            // gives "15050".
            entryData.Add(new Entry("TITULO.VL-NOMINAL", Convert.ToInt32(decimal.Round(billet.Value, 2) * 100).ToString()));
            entryData.Add(new Entry("TITULO.TP-PAGAMENTO", billetConfig.BilletPaymentType));
            entryData.Add(new Entry("TITULO.TP-DESC", "0"));
            entryData.Add(new Entry("TITULO.QT-PARCIAIS", "10"));
            entryData.Add(new Entry("MENSAGEM", billet.Description));
            entryData.Add(new Entry("TITULO.ACEITE", installment.IsAccepted ? "S" : "N"));
            entryData.Add(new Entry("TITULO.TP-PROTESTO", installment.ToProtest ? "2" : "0"));

            if (installment.DaysToProtest.HasValue)
                entryData.Add(new Entry("TITULO.QT-DIAS-PROTESTO", installment.DaysToProtest.ToString()));

            if (installment.PaymentCondition.DaysToFines.HasValue)
                entryData.Add(new Entry("TITULO.QT-DIAS-MULTA", installment.PaymentCondition.DaysToFines.ToString()));
            else
                entryData.Add(new Entry("TITULO.QT-DIAS-MULTA", "0"));

            if (installment.PaymentCondition.PercentFines.HasValue)
                entryData.Add(new Entry("TITULO.PC-MULTA", Convert.ToInt32(Math.Round(installment.PaymentCondition.PercentFines.Value, 2) * 100).ToString()));

            return entryData;
        }

        /// <summary>
        /// Fills a dynamic bag whose keys match [key] placeholders in the HTML template,
        /// substitutes them, uploads the page and returns the upload result, which CreateBillet
        /// stores as the billet URL. It relies on the registration reply having titulo and pagador.
        /// </summary>
        public string SaveBankSlipS3(RegistraTituloResponse registraTituloResponse, Billet billet)
        {
            dynamic parameters = new ExpandoObject();
            // Splits a 47-character line into groups of 5, 5, 5, 6, 5, 6, 1 and 14 and joins them
            // with dots and spaces. A line of any other shape does not match and is left
            // unchanged.
            parameters.linha_digitavel = Regex.Replace(registraTituloResponse.titulo.linDig, @"(\w{5})(\w{5})(\w{5})(\w{6})(\w{5})(\w{6})(\w{1})(\w{14})", "$1.$2 $3.$4 $5.$6 $7 $8");

            // Only the first company address is used.
            parameters.beneficiario_nome = company.AlternativeName + " - CNPJ: " + company.CNPJ + " " + companyAddress[0]?.CompanyFullAddress;
            parameters.cod_agencia_beneficiario = account.AgencyNumber + " - " + account.AgencyDigit + " / " + billetConfig.AgreementNumber;
            parameters.data_emissao = formatDate(registraTituloResponse.titulo.dtEmissao);
            parameters.data_vencimento = formatDate(registraTituloResponse.titulo.dtVencto);
            parameters.pagador_nome = registraTituloResponse.pagador.nome;
            parameters.numero_documento = registraTituloResponse.titulo.seuNumero;
            parameters.nosso_numero = registraTituloResponse.titulo.nossoNumero;
            // Formatted with Brazilian number style, so 1234.5 becomes "1.234,50".
            parameters.valor_documento = billet.Value.ToString("N", new CultureInfo("pt-BR"));
            // The species value from the reply is turned into its DocumentTypeEnum member name for
            // display.
            parameters.especie_documento = Enum.Parse(typeof(DocumentTypeEnum), registraTituloResponse.titulo.especie).ToString();
            parameters.aceite = registraTituloResponse.titulo.aceito;
            parameters.pagador_endereco = registraTituloResponse.pagador.ender + " - " + registraTituloResponse.pagador.bairro;
            parameters.pagador_cep = registraTituloResponse.pagador.cep + " - " + registraTituloResponse.pagador.cidade + ", " + registraTituloResponse.pagador.uf;
            parameters.mensagem = registraTituloResponse.titulo.mensagem;
            parameters.barcode_image = $"data:image/jpeg;base64,{BarcodeHelper.GetBase64Barcode(registraTituloResponse.titulo.cdBarra)}";

            string html = Application.GetHtmlTemplate("BankSlipTemplate.html", this.installAttributes.SourceId);
            // Every value is cast to string and HTML-encoded before replacing its [key]
            // placeholder, so all bag entries must be strings.
            foreach (KeyValuePair<string, object> parameter in parameters)
                html = html.Replace($"[{parameter.Key}]", System.Net.WebUtility.HtmlEncode((string)parameter.Value));

            // The name combines the client ID, the trimmed own number and a timestamp, which keeps
            // separate uploads for the same billet apart.
            string fileName = $"{installAttributes.ClientId}_{registraTituloResponse.titulo.seuNumero.Trim()}_{DateTime.Now.ToString("yyyymmddhhmmss")}_billet.html";
            return AmazonHelper.UploadText(AmazonHelper.S3Places.NewsImages, installAttributes.ClientId, fileName, html);



        }

        /// <summary>
        /// Reformats a ddMMyyyy string by slicing, so "12345678" becomes "12/34/5678"; input
        /// shorter than four characters throws.
        /// </summary>
        private string formatDate(string _date)
        {
            return _date.Substring(0, 2) + "/" + _date.Substring(2, 2) + "/" + _date.Substring(4);
        }

        #endregion Methods
    }
}
