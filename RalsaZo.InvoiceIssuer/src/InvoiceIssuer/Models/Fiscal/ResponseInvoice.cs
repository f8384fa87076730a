/*
 * Builds one response object for a fiscal document operation, holding its status, code,
 * description, protocol, the request and response XML in `file`, and certificate details. Each
 * constructor covers one situation: an error only, a request echo, an XML generator result, a GTIN
 * product list, certificate details alone, or a parsed provider response. The response constructor
 * looks up element names from the provider's configured response pattern to get success, code,
 * description and protocol. It then adjusts them for NFS-e, Migrate and DFe consult providers and
 * for the configured method. `SetSuccess` reads `code`, so its result depends on which code was
 * set before each call. Finally it picks `file.request.xml` from a downloaded URL, a configured
 * outer node, or the sent request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal.Response;
using RalsaZo.InvoiceIssuer.Models.Validation;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Interfaces.Security.Certificates;
using Newtonsoft.Json;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class ResponseInvoice
    {
        /// <summary>
        /// Migrate response codes that set `processing` to true; when the response is also
        /// successful, any of them is rewritten to "104".
        /// </summary>
        private static readonly string[] MigrateProcessingCodes = new[] { "104", "108", "113" };

        public bool success { get; set; }
        public string name { get; set; }
        public string protocol { get; set; }
        public string description { get; set; }
        public string errorCorrection { get; set; }
        public string eventMessage { get; set; }
        public string eventDate { get; set; }
        public string qrcode { get; set; } //NFC-e
        public string danfe { get; set; } //NFe
        public string code { get; set; }
        public string protocolDate { get; set; }
        public string sequence { get; set; } //Número da Correção
        public string taxMessage { get; set; }
        public List<ResponseAlert> alerts { get; set; }
        public long? invoiceNumber { get; set; }
        public bool? processing { get; set; }
        public bool? inquireProblem { get; set; }
        /// <summary>
        /// Only constructors assign this; several constructors leave it null, so callers cannot
        /// assume a `File` is present.
        /// </summary>
        public File file { get; private set; }
        public CertificateInformation certificateInformation { get; set; }
        public Invoice invoice { get; set; }
        public string invoiceData { get; set; }
        /// <summary>
        /// Filled only for the "Consult" method: one decompressed XML string per returned document,
        /// whatever its schema.
        /// </summary>
        public List<string> InvoiceConsultXmls { get; set; }
        public string XML { get; set; }
        public string SentXmlUrl { get; set; }
        public string responseXMLUrl { get; set; }
        public List<DFe> dfe { get; set; }
        /// <summary>
        /// For "Consult", holds the NSU of the last document whose NSU parsed as a number; it stays
        /// 0 when none did.
        /// </summary>
        public long nsu { get; set; }
        /// <summary>
        /// Taken from `ultNSU` when a DFe template returns code "656", or from `maxNSU` after a
        /// consult batch; empty when the element is absent.
        /// </summary>
        public string nsuMax { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public List<ErrorMessage> errors { get; set; }
        public Provider provider { get; set; }
        public List<FiscalProduct> fiscalProductList { get; set; }

        /// <summary>
        /// Construtor para criar resposta apenas com erro
        /// </summary>
        public ResponseInvoice(HttpStatusCode httpStatusCode, string errorMessage)
        {
            // `success` below follows the status alone, so an error built with `HttpStatusCode.OK`
            // still counts as a success.
            HttpStatusCode = httpStatusCode;
            errors = new List<ErrorMessage>
            {
                new ErrorMessage(errorMessage),
            };
            success = HttpStatusCode == HttpStatusCode.OK;
            // Created so callers can read `file.request` and `file.response` without a null check
            // on this path.
            file = new File();
        }

        /// <summary>
        /// Construtor para criar resposta apenas com erros
        /// </summary>
        public ResponseInvoice(HttpStatusCode httpStatusCode, List<ErrorMessage> errorMessages)
        {
            HttpStatusCode = httpStatusCode;

            if (errorMessages == null)
            {
                // A null list becomes an empty one so later code can add to `errors`; `success`
                // keeps its default of false.
                errorMessages = new List<ErrorMessage>();
            }

            errors = errorMessages;
        }

        //Requests/Success
        public ResponseInvoice(Provider provider)
        {
            //Verificar se o provider se encontra nulo
            if (provider == null)
            {
                // Without a provider only the status is set; `success` stays false and `name`,
                // `code` and `description` stay null.
                HttpStatusCode = HttpStatusCode.BadRequest;
                return;
            }

            // `code` is still null here, so "Inquire" and "InquireInvoice" fall to the default
            // branch and get code "100".
            SetSuccess(provider.config.method);
            HttpStatusCode = HttpStatusCode.OK;
            success = true;
            name = provider.name;
        }

        //Requests
        public ResponseInvoice(Provider provider, XmlDocument requestXml, RalsaZo.Interfaces.Security.Certificates.ICertificate certificate)
        {
            // Both inputs are needed because the qrCode lookup and the echoed `file` contents come
            // from `requestXml`.
            if (provider == null || requestXml == null)
            {
                HttpStatusCode = HttpStatusCode.BadRequest;
                return;
            }

            HttpStatusCode = HttpStatusCode.OK;
            success = false;
            // `errors` is never set before this point on a new object, so this always creates an
            // empty list.
            errors = errors ?? new List<ErrorMessage>();
            // Searches the sent document by local name, so any namespace matches, and strips CDATA
            // markers from the text; without a qrCode element the value is empty.
            qrcode = requestXml.SelectSingleNode("//*[local-name()='qrCode']") != null ? requestXml.SelectSingleNode("//*[local-name()='qrCode']").InnerText.Replace("<![CDATA[", "").Replace("]]>", "") : string.Empty; //Obtendo o qrcode do envio do cupom

            success = true;
            // Unlike the response constructor, success is assumed, so the method's standard code
            // and description are always applied here.
            SetSuccess(provider.config.method);
            name = provider.name;

            file = new File();
            file.request.xml = requestXml.OuterXml;
            // Json.NET marks attributes with an "@" prefix; removing it after a quote turns
            // `{"@Id":"1"}` into `{"Id":"1"}`.
            file.request.json = JsonConvert.SerializeXmlNode(requestXml).Replace("\"@", "\"");
            // The response side copies the request, since this path has no provider reply.
            file.response.xml = requestXml.OuterXml;
            file.response.json = JsonConvert.SerializeXmlNode(requestXml).Replace("\"@", "\"");
            // `certificate` is read with no null check, unlike `provider` and `requestXml`.
            certificateInformation = new CertificateInformation(certificate.X509Certificate);
        }

        //Error For XML Generation
        public ResponseInvoice(string xml)
        {
            // An empty generator result is reported as BadRequest with a fixed message and no
            // `file`.
            if (string.IsNullOrEmpty(xml))
            {
                success = false;
                HttpStatusCode = HttpStatusCode.BadRequest;
                errors = new List<ErrorMessage>
                {
                new ErrorMessage("Conteúdo retornado pelo gerador do XML vazio!")
                };
                return;
            }

            file = new File();
            // The generated XML goes into the request slot, since it is what would be sent.
            file.request.xml = xml;

            success = true;
            HttpStatusCode = HttpStatusCode.OK;
        }

        /// <summary>
        /// Response for XML GTIN
        /// </summary>
        public ResponseInvoice(List<FiscalProduct> fiscalProductList)
        {
            // Null and empty lists are both rejected with the same message; no list is stored
            // then.
            if (fiscalProductList == null || fiscalProductList.Count == 0)
            {
                success = false;
                HttpStatusCode = HttpStatusCode.BadRequest;
                errors = new List<ErrorMessage>
                {
                    new ErrorMessage("Lista de GTINs não pode ser nula ou vazia!")
                };
                return;
            }

            this.fiscalProductList = fiscalProductList;
            success = true;
            HttpStatusCode = HttpStatusCode.OK;
        }

        //Certificate information
        public ResponseInvoice(X509Certificate2 certificate)
        {
            // Only certificate details are set; `success` stays false and `HttpStatusCode` keeps
            // its default value.
            certificateInformation = new CertificateInformation(certificate);
        }

        //Responses
        public ResponseInvoice(Provider provider, XmlNode responseXml, XmlDocument request, RalsaZo.Interfaces.Security.Certificates.ICertificate certificate)
        {
            // All three are needed: the provider supplies the pattern names, `responseXml` is
            // parsed and `request` supplies the qrCode and the fallback request XML.
            if (provider == null || responseXml == null || request == null)
            {
                HttpStatusCode = HttpStatusCode.BadRequest;
                return;
            }

            HttpStatusCode = HttpStatusCode.OK;
            // Starts as false and changes only through the checks below, so a response that
            // matches no success rule stays unsuccessful.
            success = false;
            name = provider.name;
            file = new File();
            errors = errors ?? new List<ErrorMessage>();

            #region Remove first level node if it is a CDATA            

            // Some providers wrap the real reply as CDATA text in the first child; it is parsed
            // into a new document and its root replaces `responseXml`, so every later lookup sees
            // the inner XML.
            if (provider.config.pattern.response != null &&
                provider.config.pattern.response.useCDATAFirstNode &&
                responseXml.FirstChild.NodeType == XmlNodeType.CDATA)
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(responseXml.FirstChild.Value);
                responseXml = xmlDoc.DocumentElement;
            }

            #endregion

            // A root element named like the configured error node ends parsing early with
            // `success` false, keeping only the error text in `file.response.xml`.
            if (responseXml.LocalName.Equals(provider.config.pattern.nodeNameOutError))
            {
                file.response.xml = responseXml.InnerXml;

                if (provider.name == "NFSEMigrate")
                {
                    // Migrate errors are reported as "code - description", e.g. code "E10" with
                    // text "Invalid" gives "E10 - Invalid".
                    code = responseXml.SelectSingleNode("//*[local-name()='Codigo']").EmptyOrInnerText();
                    description = $"{code} - {responseXml.SelectSingleNode("//*[local-name()='Descricao']").EmptyOrInnerText()}";
                    return;
                }

                var nodesResult = responseXml.SelectNodes("//*[local-name()='xMotivo']");
                // All `xMotivo` texts are joined when any exist; otherwise the whole inner text of
                // the error node becomes the description.
                description = nodesResult.Count > 0 ? nodesResult.ConcatTextFromXmlNodeList() : responseXml.InnerText;
                return;
            }

            //Retirar NodeType XmlDeclaration para que no xml final não fique a tag xml duplicada, já que o xml principal já contém a tag
            foreach (XmlNode cNode in responseXml)
            {
                if (cNode.NodeType == XmlNodeType.XmlDeclaration)
                {
                    responseXml.RemoveChild(cNode);
                }
            }

            // Removing the request's declaration matters because `request.OuterXml` may become
            // `file.request.xml` below.
            foreach (XmlNode cNode in request)
            {
                if (cNode.NodeType == XmlNodeType.XmlDeclaration)
                {
                    request.RemoveChild(cNode);
                }
            }

            // Each pattern field names an element by local name; when the response pattern is null
            // the query uses an empty name, which matches no element, so the list is empty.
            var successNodeList = responseXml.SelectNodes($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.success : string.Empty)}']");
            var protocolNodeList = responseXml.SelectNodes($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.protocol : string.Empty)}']");
          
            //obtendo o nProt para o evento do provider DriveNfe
            if (responseXml.SelectSingleNode($"//*[local-name()='procEventoNFe']") != null)
            {
                XmlNode node;
                // `protNFe` is preferred over `detEvento` when both exist.
                if (responseXml.SelectSingleNode("//*[local-name()='protNFe']") != null)
                {
                    node = responseXml.SelectSingleNode("//*[local-name()='protNFe']");
                }
                else
                {
                    node = responseXml.SelectSingleNode("//*[local-name()='detEvento']");
                }
                XmlDocument xmlDocA = new XmlDocument();
                // The node is copied into its own document because a "//" query on a node searches
                // the whole owner document; the copy limits the `nProt` search to the chosen node.
                xmlDocA.LoadXml(node.OuterXml);
                protocolNodeList = xmlDocA.SelectNodes("//*[local-name()='nProt']");
            }

            var descriptionNodeList = responseXml.SelectNodes($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.description : string.Empty)}']");
            var codeNodeList = responseXml.SelectNodes($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.code : string.Empty)}']");
            // The element name here is fixed rather than taken from the pattern; it feeds
            // `sequence` for "InquireInvoice".
            var sequenceNodeList = responseXml.SelectNodes($"//*[local-name()='nSeqEvento']");
            var invoiceNumberNodeList = responseXml.SelectNodes($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.numeroNF : string.Empty)}']");
            var requestXMLOuterNode = responseXml.SelectNodes($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.responseXMLOuterNode : string.Empty)}']");
            var responseXMLUrlNode = responseXml.SelectNodes($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.responseXMLUrl : string.Empty)}']");
            var protocolDateNode = responseXml.SelectNodes($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.protocolDate : string.Empty)}']");
            // Like the lookups above, a null response pattern yields no expected value, so
            // success is false here.
            success = HasExpectedValue(successNodeList, provider.config.pattern.response?.valueSuccess);
            // `protocol` and `protocolDate` come from the configured elements; the NFS-e branches
            // below may replace `protocol`.
            protocol = protocolNodeList.EmptyOrInnerText(false);
            protocolDate = protocolDateNode.EmptyOrInnerDate(false);
            description = descriptionNodeList.ConcatTextFromXmlNodeList();
            // Each part is empty when its element is absent, so the combined description below may
            // end in blank lines.
            eventMessage = responseXml.SelectSingleNode($"//*[local-name()='xEvento']") == null ? string.Empty : $"Evento : {responseXml.SelectSingleNode($"//*[local-name()='xEvento']").InnerText}.";
            eventDate = responseXml.SelectSingleNode($"//*[local-name()='dhRegEvento']") == null ? string.Empty : $"Data do Evento: {responseXml.SelectSingleNode($"//*[local-name()='dhRegEvento']").InnerText}.";
            //obter o código pelo node list correto
            if (provider.name.Equals("NFSE2611606"))
            {
                // This provider takes the first unrecognized code from several code elements;
                // every other provider uses the last code seen, unless an early-return code
                // appears first.
                code = GetMultipleCodeInNodeList(codeNodeList);
            }
            else
            {
                code = GetCodeInNodeList(codeNodeList);
            }
            // For example, description "Rejected" with event "X" and date "Y" becomes "Rejected.",
            // then "Evento : X." and "Data do Evento: Y." on separate lines; `SetSuccess` may
            // later replace it.
            description = $"{description}.{System.Environment.NewLine}{eventMessage}{System.Environment.NewLine}{eventDate}";
            // The template check is case-sensitive, so only templates containing "DFe" reach this
            // branch.
            if (provider.config.template.Contains("DFe") && code == "656")
            {
                var respDocUltNsu = new XmlDocument();
                var responseUltNsu = responseXml.SelectSingleNode($"//*[local-name()='retDistDFeInt']");
                // The owner document's markup is reloaded into a new document, and `ultNSU` is
                // then searched across the whole reply, not only inside `retDistDFeInt`.
                respDocUltNsu.LoadXml(responseUltNsu.OwnerDocument.InnerXml);

                string ultNsu = respDocUltNsu.SelectSingleNode($"//*[local-name()='ultNSU']")?.InnerText != null
                               ? respDocUltNsu.SelectSingleNode($"//*[local-name()='ultNSU']").InnerText
                               : string.Empty;
                nsuMax = ultNsu;
            }
            // Reads the alerts before `taxMessage`, which is left empty when the code matches the
            // "authorized with alert" status.
            alerts = ReadAlerts(responseXml);

            #region Obter xMsg

            var xmsgNode = responseXml.SelectSingleNode("//*[local-name()='xMsg']");
            // For any other code, the first `xMsg` anywhere in the response becomes the tax
            // message.
            taxMessage = code == EnumTools.GetDescription(EnumCStat.AutorizadoComAlerta)
                      ? string.Empty
                      : XmlTools.EmptyOrInnerText(xmsgNode); //Pegando o nó xMsg(Mensagem do SEFAZ) dependendo do provider
            #endregion

            #region Obter a url do xml de retorno

            // Only the first matching node is used; its text is handled after the method switch.
            if (!responseXMLUrlNode.IsEmptyNode())
            {
                responseXMLUrl = responseXMLUrlNode[0].InnerText;
            }

            #endregion

            #region Obter o QrCODE

            // The QR code comes from the sent request, not the response, since that is where it is
            // built.
            XmlNode qrCodeNode = request.SelectSingleNode("//*[local-name()='qrCode']");
            qrcode = qrCodeNode != null ? qrCodeNode.InnerText.Replace("<![CDATA[", "").Replace("]]>", "") : string.Empty; //Obtendo o qrcode do envio do cupom
            #endregion          


            //Verificar se é uma NFS-e
            if (IsNFSe(provider))
            {
                //Verificar se é Migrate
                if (name == "NFSEMigrate")
                {
                    // Runs before the processing checks, so a failed Migrate reply gets its code
                    // and description from the first status tag that has one.
                    CheckMigrateErrors(responseXml);

                    // For send and inquiry methods, the processing codes and "105" and "101" count
                    // as success even when no success value matched.
                    if (IsMigrateSendOrInquire(provider.config.method))
                    {
                        //Verifica Success em caso de processamento
                        if (MigrateProcessingCodes.Contains(code) || code == "105" || code == "101")
                        {
                            success = true;
                        }
                    }

                    if (success)
                    {
                        if (protocolNodeList.Count > 0)
                        {
                            // Same source as the earlier `protocol`, but without the options used
                            // by `EmptyOrInnerText`; here the first node's text is taken directly.
                            protocol = protocolNodeList.Item(0).InnerText;
                        }
                    }

                    if (MigrateProcessingCodes.Contains(code))
                    {
                        processing = true;

                        if (success)
                        {
                            // Normalized to "104" so that `SetSuccess` below maps it, for
                            // "Inquire"/"InquireInvoice", to the processing description with code
                            // "105".
                            code = "104";
                        }
                    }
                }
                else
                {
                    // Correction texts from `Correcao` elements are appended to the description
                    // only on non-Migrate NFS-e responses.
                    var correctionNode = responseXml.SelectNodes("//*[local-name()='Correcao']");

                    if (correctionNode.Count > 0)
                    {
                        description += correctionNode.ConcatTextFromXmlNodeList();
                    }

                    // With no protocol element, the protocol falls back to the first non-empty
                    // `Id` attribute on the success nodes.
                    if (string.IsNullOrEmpty(protocol) && successNodeList.Count > 0)
                    {
                        for (var index = 0; index < successNodeList.Count; index++)
                        {
                            protocol = successNodeList.Item(index)?.Attributes["Id"]?.Value;

                            if (!string.IsNullOrEmpty(protocol))
                            {
                                break;
                            }
                        }
                    }

                    // A protocol with no code counts as success, even if no success value matched.
                    if (!string.IsNullOrEmpty(protocol) && string.IsNullOrEmpty(code))
                    {
                        success = true;
                    }
                }
            }

            //Obter Nota número
            var invoiceNumberString = invoiceNumberNodeList.EmptyOrInnerText(true);

            if (!string.IsNullOrEmpty(invoiceNumberString))
            {
                // `long.Parse` expects plain digits; any other text in the invoice-number element
                // makes it throw.
                invoiceNumber = long.Parse(invoiceNumberString);
            }

            //Definir Description e Code dependendo do método
            if (success)
            {
                // Runs after `code` is final, so for inquiries the mapping depends on it: "101"
                // keeps the cancel text, "104"/"105" become "105", anything else becomes "100".
                SetSuccess(provider.config.method);
            }

            switch (provider.config.method)
            {
                // "InquireSituation" has no branch in `SetSuccess`, so a processed batch keeps its
                // own code and description and only `success` becomes true.
                case "InquireSituation":
                    //Verificar se houve sucesso na busca
                    if (code == EnumTools.GetDescription(EnumBatchStatus.Processed)
                        || code == EnumTools.GetDescription(EnumBatchStatus.ProcessedWithErrors))
                    {
                        SetSuccess(provider.config.method);
                        success = true;
                    }
                    break;
                case "InquireInvoice":
                    // A cancellation element with a `DataHora` child marks the invoice as
                    // cancelled and sets its cancel date; without `DataHora` nothing changes.
                    if (responseXml.SelectSingleNode("//*[local-name()='NfseCancelamento']") != null)
                    {
                        var cancelDate = responseXml.SelectSingleNode("//*[local-name()='DataHora']");

                        if (cancelDate != null)
                        {
                            success = true;
                            code = "101";
                            // This runs after `SetSuccess`, so the fixed text is what callers see.
                            description = "NFSe está cancelada";

                            invoice = new Invoice();
                            // `Convert.ToDateTime` uses the current culture, so the date text must
                            // parse under it.
                            invoice.CancelDate = Convert.ToDateTime(cancelDate.InnerText);
                        }
                    }

                    // Only inquiries of a single invoice return the event sequence number.
                    sequence = sequenceNodeList.EmptyOrInnerText(false);

                    // A provider with neither a success element nor a success value configured has
                    // no success rule, so any reply not already successful is accepted, with an
                    // empty protocol.
                    if (!success
                        && string.IsNullOrEmpty(provider.config.pattern.response?.success)
                        && string.IsNullOrEmpty(provider.config.pattern.response?.valueSuccess))
                    {
                        success = true;
                        protocol = string.Empty;
                        SetSuccess(provider.config.method);
                    }

                    // A description that already equals the standard inquiry text is passed
                    // through `SetSuccess` once more so that code and description are reset
                    // together.
                    if (description == EnumTools.GetDescription(EnumSuccessResponse.Inquire))
                    {
                        SetSuccess(provider.config.method);
                    }
                    break;
                case "Consult":
                    //Gerar lista do retorno do consult
                    var distDfInt = responseXml.SelectSingleNode("//*[local-name()='loteDistDFeInt']");
                    // For consults, success is set again from the code nodes alone, replacing
                    // every earlier result.
                    success = codeNodeList.BooleanFromValue(provider.config.pattern.response?.valueSuccess);
                    //create consult xml(procNFe/resNFe) list
                    InvoiceConsultXmls = new List<string>();

                    if (distDfInt != null)
                    {
                        // `DeserializeObject` is an extension from `Utility.Tools`; it maps the
                        // `loteDistDFeInt` XML onto `LoteDistDFeInt` and its `DocZip` list.
                        LoteDistDFeInt distDFeInt = distDfInt.OuterXml.DeserializeObject<LoteDistDFeInt>();
                        dfe = new List<DFe>();
                        foreach (DocZip docZip in distDFeInt.DocZip)
                        {
                            if (long.TryParse(docZip.NSU, out long nsuData))
                            {
                                //Propriedade utilizada quando não encontrar nenhuma nota (chClass == 0)
                                nsu = nsuData;
                            }

                            // Each document is Base64 text of compressed bytes; it is decoded,
                            // decompressed and turned into a string before any schema check.
                            var invoiceXmlDecompressed = ByteTools.GetStringFromByte(ByteTools.Decompress(Convert.FromBase64String(docZip.Text)));
                            InvoiceConsultXmls.Add(invoiceXmlDecompressed);

                            // Only these two schemas produce `DFe` entries; documents of other
                            // schemas appear only in `InvoiceConsultXmls`.
                            if (docZip.Schema == "procNFe_v4.00.xsd" || docZip.Schema == "resNFe_v1.01.xsd")
                            {

                                var getInvoiceXmlDecompressed = new XmlDocument();
                                getInvoiceXmlDecompressed.LoadXml(invoiceXmlDecompressed);

                                if (docZip.Schema == "procNFe_v4.00.xsd")
                                {
                                    // Element names come from the pattern, so a provider without a
                                    // response pattern matches none of them and gets null values.
                                    XmlNode totalNode = getInvoiceXmlDecompressed.SelectSingleNode($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.total : string.Empty)}']");
                                    XmlNode keyNode = getInvoiceXmlDecompressed.SelectSingleNode($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.key : string.Empty)}']");
                                    XmlNode issuerNode = getInvoiceXmlDecompressed.SelectSingleNode($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.issuer : string.Empty)}']");
                                    XmlNode issuerDateNode = getInvoiceXmlDecompressed.SelectSingleNode($"//*[local-name()='{(provider.config.pattern.response != null ? provider.config.pattern.response.issuerDate : string.Empty)}']");

                                    // The issuer node goes through JSON and back into a plain
                                    // object with "@" prefixes removed, so callers get a JSON
                                    // structure, not XML.
                                    dfe.Add(new DFe
                                    {
                                        nsu = docZip.NSU,
                                        xml = invoiceXmlDecompressed,
                                        total = totalNode != null ? totalNode.InnerText : null,
                                        issuer = JsonConvert.DeserializeObject(JsonConvert.SerializeXmlNode(issuerNode, Newtonsoft.Json.Formatting.Indented)?.Replace("\"@", "\"")),
                                        issuerDate = issuerDateNode != null ? issuerDateNode.InnerText : null,
                                        key = keyNode.Attributes["Id"] != null ? keyNode.Attributes["Id"].Value : string.Empty,
                                    });
                                }

                                if (docZip.Schema == "resNFe_v1.01.xsd")
                                {
                                    // Summary documents carry only the access key, and an empty
                                    // string when `chNFe` is missing.
                                    var invoiceKey = getInvoiceXmlDecompressed.SelectSingleNode("//*[local-name()='chNFe']")?.InnerText
                                                     ?? string.Empty;

                                    dfe.Add(new DFe
                                    {
                                        nsu = docZip.NSU,
                                        invoiceKey = invoiceKey,
                                    });
                                }
                            }
                        }

                        var respDocMaxNsu = new XmlDocument();
                        // As with `ultNSU`, the whole reply is reloaded and searched for `maxNSU`.
                        respDocMaxNsu.LoadXml(distDfInt.OwnerDocument.InnerXml);
                        string maxNsu = respDocMaxNsu.SelectSingleNode($"//*[local-name()='maxNSU']")?.InnerText != null
                                       ? respDocMaxNsu.SelectSingleNode($"//*[local-name()='maxNSU']").InnerText
                                       : string.Empty;
                        nsuMax = maxNsu;
                    }

                    break;
                case "Cancel":

                    break;
                default:

                    break;
            }

            // Stores the response after CDATA unwrapping and declaration removal, not the raw
            // reply.
            file.response.xml = responseXml.OuterXml;

            /**
                Montando o file.request.xml
                Se tiver o nó responseXMLUrl preenchido, efetuar requisição pra url em questão e pegar o XML de lá, se não conseguir fazer a requisição e obter o XML correto, registrar o erro
                Se o not outerXMLNode preenchido,pegar o nó de lá
                Senão XML será o mesmo do enviado
             */
            if (!string.IsNullOrEmpty(responseXMLUrl))
            {
                try
                {
                    var xmlReceived = new XmlDocument();
                    // When the value is not an absolute URI nothing is downloaded and the text
                    // itself is parsed as XML below.
                    var valid = Uri.TryCreate(responseXMLUrl, UriKind.Absolute, out Uri uriResult);

                    if (valid)
                    {
                        var wbClient = new System.Net.WebClient();
                        // Downloads the whole body into memory before the format check.
                        byte[] receivedFile = wbClient.DownloadData(responseXMLUrl);

                        // A zipped body is searched for its first entry with "nfse" in the name,
                        // ignoring case; a plain body is read as UTF-8.
                        if (IsZipFile(receivedFile))
                        {
                            using (var memoryStream = new System.IO.MemoryStream(receivedFile))
                            using (var zipArchive = new System.IO.Compression.ZipArchive(memoryStream))
                            {
                                // If no entry matches, `responseXMLUrl` still holds the URL, so
                                // `LoadXml` throws and the error is recorded in the catch below.
                                var entry = zipArchive.Entries.FirstOrDefault(x => x.Name.ToLower().Contains("nfse"));
                                if (entry != null)
                                {
                                    using (var entryStream = entry.Open())
                                    using (var outputMemoryStream = new System.IO.MemoryStream())
                                    {
                                        entryStream.CopyTo(outputMemoryStream);
                                        byte[] receivedBytes = outputMemoryStream.ToArray();
                                        // From here on `responseXMLUrl` holds the downloaded XML
                                        // instead of the address.
                                        responseXMLUrl = Encoding.UTF8.GetString(receivedBytes);
                                    }
                                }
                            }
                        }
                        else
                        {
                            responseXMLUrl = Encoding.UTF8.GetString(receivedFile);
                        }
                    }

                    xmlReceived.LoadXml(responseXMLUrl);
                    file.request.xml = xmlReceived.DocumentElement.OuterXml;
                }
                catch (Exception ex)
                {
                    // A failed download or parse leaves `success` unchanged and only adds an
                    // error; `file.request.xml` is then not set on this path.
                    errors.Add(new ErrorMessage($"Não foi possivel fazer o download do XML de resposta. {ex.Message}"));
                }
            }
            else
            {
                // The configured outer node is used only on success, and only the inner XML of its
                // first match; otherwise the sent request is stored without its declaration.
                file.request.xml = (success && !requestXMLOuterNode.IsEmptyNode()) ? requestXMLOuterNode[0].InnerXml : request.OuterXml;
            }

            file.request.json = null;
            // Parsed responses keep XML only; unlike the request-echo constructor, no JSON is
            // produced.
            file.response.json = null;

            certificateInformation = new CertificateInformation(certificate.X509Certificate);
        }
        /// <summary>
        /// Checks the first four bytes for a zip header: 'P' and 'K', then any listed third byte
        /// with any listed fourth byte, each byte checked on its own; inputs shorter than four
        /// bytes are never zip.
        /// </summary>
        public bool IsZipFile(byte[] bytes)
        {
            // Check for minimum zip file byte length
            if (bytes.Length < 4) { return false; }

            using (var memoryStream = new System.IO.MemoryStream(bytes))
            using (var reader = new System.IO.BinaryReader(memoryStream))
            {
                // Read the first 4 bytes
                var signature = reader.ReadBytes(4);

                // Check for the "PK\x03\x04" signature used by zip files
                if (signature[0] == 0x50 && signature[1] == 0x4B && (signature[2] == 0x03 || signature[2] == 0x05 || signature[2] == 0x07) && (signature[3] == 0x04 || signature[3] == 0x06 || signature[3] == 0x08))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Replaces `code` and `description` with fixed values per method, e.g. "Send" gives "103"
        /// and "Event" gives "135"; unlisted methods leave both unchanged.
        /// </summary>
        private void SetSuccess(string responseMethod)
        {
            switch (responseMethod)
            {
                case "Send":
                    description = EnumTools.GetDescription(EnumSuccessResponse.Send); code = "103";
                    break;
                case "InquireInvoice":
                case "Inquire":
                    // Inquiries keep the state found in the reply: "101" stays a cancellation,
                    // "104" and "105" both become "105" with the processing text, and any other
                    // code, null included, becomes "100".
                    switch (code)
                    {
                        case "101":
                            description = EnumTools.GetDescription(EnumSuccessResponse.Cancel); code = "101";
                            break;
                        case "104":
                        case "105":
                            description = EnumTools.GetDescription(EnumSuccessResponse.Processing); code = "105";
                            break;
                        default:
                            description = EnumTools.GetDescription(EnumSuccessResponse.Inquire); code = "100";
                            break;
                    }
                    break;
                case "SkipNumber":
                    description = EnumTools.GetDescription(EnumSuccessResponse.SkipNumber); code = "102";
                    break;
                case "Event":
                    description = EnumTools.GetDescription(EnumSuccessResponse.Event); code = "135";
                    break;
                case "Cancel":
                    description = EnumTools.GetDescription(EnumSuccessResponse.Cancel); code = "101";
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Collects `xMsg` elements that are direct children of `infProt`, pairing each with the
        /// preceding `cMsg` as its code.
        /// </summary>
        private static List<ResponseAlert> ReadAlerts(XmlNode responseXml)
        {
            var protMessages = responseXml.SelectNodes("//*[local-name()='infProt']/*[local-name()='xMsg']");
            var alerts = new List<ResponseAlert>();

            foreach (XmlNode protMessage in protMessages)
            {
                XmlNode status = protMessage.PreviousSibling;

                // Skips whitespace, comments and other non-element siblings so formatted XML still
                // finds the preceding element.
                while (status != null && status.NodeType != XmlNodeType.Element)
                {
                    status = status.PreviousSibling;
                }

                alerts.Add(new ResponseAlert
                {
                    code = status != null && status.LocalName == "cMsg" ? status.InnerText.Trim() : string.Empty,
                    message = protMessage.InnerText.Trim(),
                });

                // At most five alerts are kept; further messages are ignored.
                if (alerts.Count == 5)
                {
                    break;
                }
            }

            // Returns null rather than an empty list, so callers must check for null.
            return alerts.Count > 0 ? alerts : null;
        }
        /// <summary>
        /// A null or empty expected value always gives false, so providers without one rely on the
        /// other success rules.
        /// </summary>
        private bool HasExpectedValue(XmlNodeList nodeList, string expectedValues)
        {
            if (string.IsNullOrEmpty(expectedValues))
            {
                return false;
            }

            // The configured value may list several accepted values, e.g. "100,150" becomes
            // ["100", "150"], which are passed together to each node's check.
            string[] expectedValuesArray = expectedValues.Split(',');

            foreach (var item in nodeList)
            {
                if (((XmlNode)item).BooleanFromValue(expectedValuesArray))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Walks every code node: "101", "151", "110" and "302" return at once, while any other
        /// value overwrites `code`, so the last one wins. For example, "150" then "101" returns
        /// "101", and "100" then "215" returns "215".
        /// </summary>
        private string GetCodeInNodeList(XmlNodeList nodeList)
        {
            string code = string.Empty;
            foreach (var item in nodeList)
            {
                string codigo = ((XmlNode)item).EmptyOrInnerText();
                //EnviNFSe SEFAZ-PE pula um número de Nota Fiscal em caso de código 100 ou 150(Lote processado), 
                //por isso esse bloco implementado para sobressair o código de erro 101(Nota cancelada)
                switch (codigo)
                {
                    case "100":
                    case "120":
                    case "150":
                        code = ((XmlNode)item).EmptyOrInnerText();
                        break;
                    case "101":
                    case "151":
                        //NFSE2611606
                        return ((XmlNode)item).EmptyOrInnerText();
                    case "110":
                    case "302":
                        return ((XmlNode)item).EmptyOrInnerText();
                    default:
                        code = ((XmlNode)item).EmptyOrInnerText();
                        break;
                }
            }
            return code;
        }
        /// <summary>
        /// Same early returns as `GetCodeInNodeList`, but the first code outside the listed values
        /// wins: "215", "100", "300" returns "215", while "100", "150" returns "150".
        /// </summary>
        private string GetMultipleCodeInNodeList(XmlNodeList nodeList)
        {
            string code = string.Empty;
            List<string> lstCode = new List<string>();
            foreach (var item in nodeList)
            {
                string codigo = ((XmlNode)item).EmptyOrInnerText();
                //EnviNFSe SEFAZ-PE pula um número de Nota Fiscal em caso de código 100 ou 150(Lote processado), 
                //por isso esse bloco implementado para sobressair o código de erro 101(Nota cancelada)
                switch (codigo)
                {
                    case "100":
                    case "150":
                        code = ((XmlNode)item).EmptyOrInnerText();
                        break;
                    case "101":
                    case "151":
                        //NFSE2611606
                        return ((XmlNode)item).EmptyOrInnerText();
                    case "110":
                    case "302":
                        return ((XmlNode)item).EmptyOrInnerText();
                    default:
                        code = ((XmlNode)item).EmptyOrInnerText();
                        lstCode.Add(code);
                        break;
                }
            }

            // The first collected code replaces whatever the loop left in `code`.
            if (lstCode.Count > 0)
            {
                code = lstCode.FirstOrDefault();
            }

            return code;
        }
        /// <summary>
        /// Acts only on failed responses and tries `SitCodigo`, then `DocSitCodigo`, then `Codigo`;
        /// the first non-empty code sets "code - description", and if all are empty both stay
        /// empty.
        /// </summary>
        private void CheckMigrateErrors(XmlNode responseXml)
        {
            if (!success)
            {
                code = string.Empty;
                description = string.Empty;
                code = responseXml.SelectSingleNode("//*[local-name()='SitCodigo']").EmptyOrInnerText();

                if (!string.IsNullOrEmpty(code))
                {
                    description = $"{code} - {responseXml.SelectSingleNode("//*[local-name()='SitDescricao']").EmptyOrInnerText()}";
                    return;
                }

                code = responseXml.SelectSingleNode("//*[local-name()='DocSitCodigo']").EmptyOrInnerText();

                if (!string.IsNullOrEmpty(code))
                {
                    //DocSitDescricao tem preferencia sobre as demais tags
                    description = $"{code} - {responseXml.SelectSingleNode("//*[local-name()='DocSitDescricao']").EmptyOrInnerText()}";
                    return;
                }

                code = responseXml.SelectSingleNode("//*[local-name()='Codigo']").EmptyOrInnerText();

                if (!string.IsNullOrEmpty(code))
                {
                    description = $"{code} - {responseXml.SelectSingleNode("//*[local-name()='Descricao']").EmptyOrInnerText()}";
                    return;
                }
            }
        }
        private static bool IsMigrateSendOrInquire(string method)
        {
            // Exact, case-sensitive method names; "InquireSituation" is not included.
            return method == "Send" || method == "Inquire" || method == "InquireInvoice";
        }
        private bool IsNFSe(Provider provider)
        {
            // Case-sensitive: only templates containing lowercase "nfse" count as NFS-e.
            return provider.config.template.Contains("nfse");
        }
    }
}
