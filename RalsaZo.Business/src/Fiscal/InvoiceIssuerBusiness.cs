/*
 * Builds and exports fiscal document data. It reads sale items and issue summaries through
 * InvoiceIssuerDataAccess, and writes client, item and payment corrections back.
 * GetInvoiceXmlFiles and GetInvoiceXmlIssuedFile load a summary through GetInvoiceXmlSummary and
 * call GenerateXmlInvoiceIssuer when no usable XML is stored. Depending on the document model,
 * they then either pass the stored XML through or wrap the signed NFe and its protocol in an
 * nfeProc envelope. GetInvoiceXmlsZipFile zips those files and, outside homologation, also uploads
 * each one to S3 under its access key, where GetInvoiceXmlsZipFileS3 later finds them. Each
 * operation builds its data-access and business objects fresh from the shared installAttributes
 * and logger.
 */
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using RalsaZo.Utils;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Library.Extensions;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Fiscal {
    /// <summary>
    /// Gera NFe, NFSe e NFCe para emissão da aplicação pela IssuerAPI da RalsaZo.
    /// </summary>
    public partial class InvoiceIssuerBusiness {
        /// <summary>
        /// Built in the constructor from the same installAttributes and logger that every
        /// data-access object in this class receives.
        /// </summary>
        private readonly DebugLog debugLog;
        private readonly InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;

        /// <summary>
        /// Stores the install context and logger. Every public method creates its own
        /// InvoiceIssuerDataAccess from these two, so no connection or cache is held between calls.
        /// </summary>
        public InvoiceIssuerBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger) {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.debugLog = new DebugLog(installAttributes, logger);
        }

        /// <summary>
        /// Retorna os itens do documento de origem para a emissão fiscal.
        /// </summary>
        /// <param name="invoiceSource">Origem do documento fiscal.</param>
        /// <param name="sourceID">ID do documento de origem.</param>
        public List<Item> GetItems(InvoiceSourceEnum invoiceSource, int sourceID) {
            // Items are read straight from the data layer. Which table or record is used depends
            // on invoiceSource together with sourceID.
            InvoiceIssuerDataAccess invoiceIssuerDataAccess = new InvoiceIssuerDataAccess(installAttributes, logger);

            return invoiceIssuerDataAccess.GetItems(invoiceSource, sourceID);
        }

        /// <summary>
        /// Retorna os chaves de acesso, QRCodes e URLs de acesso das notas fiscais geradas para um pedido.
        /// </summary>
        public List<InvoiceIssueSummary> GetInvoiceIssueSummaryList(InvoiceSourceEnum invoiceSource, int sourceID) {
            // Summaries come back with raw Danfe and QRCode text; the loop below adds the image
            // forms the caller displays.
            InvoiceIssuerDataAccess invoiceIssuerDataAccess = new InvoiceIssuerDataAccess(installAttributes, logger);
            List<InvoiceIssueSummary> invoiceIssueSummaries = invoiceIssuerDataAccess.GetInvoiceIssueSummaryList(invoiceSource, sourceID);

            foreach (InvoiceIssueSummary item in invoiceIssueSummaries) {
                if (!string.IsNullOrEmpty(item.Danfe)) {
                    // The barcode is built only when an access key exists. DanfeBarCode stays
                    // unset for summaries without one.
                    item.DanfeBarCode = BarcodeHelper.GetBase64Barcode(item.Danfe);
                }

                if (!string.IsNullOrEmpty(item.QRCode)) {
                    // QRCode is overwritten in place with the base64 image, so the returned object
                    // no longer holds the original QR text.
                    item.QRCode = BarcodeHelper.GetBase64QRcode(item.QRCode);
                }
            }

            return invoiceIssueSummaries;
        }

        /// <summary>
        /// Salva os impostos de um documento fiscal no item de venda após a emissão.
        /// </summary>
        public void UpdateItemsFiscalInfo(List<Item> itemList) {
            // Persists the tax values already set on each Item; nothing here computes or checks
            // them.
            InvoiceIssuerDataAccess invoiceIssuerDataAccess = new InvoiceIssuerDataAccess(installAttributes, logger);

            invoiceIssuerDataAccess.UpdateItemsFiscalInfo(itemList);
        }

        /// <summary>
        /// Updates the client data stored on the source document. A sale order, coupon or invoice
        /// each has its own data-access method, and only the sale-order path also saves
        /// IcmsContributorTypeID. The state registration check runs first and only for legal
        /// entities that sent an IE and a billing address with a state; if any of those is missing,
        /// the IE is saved unchecked.
        /// </summary>
        public void UpdateClientInfo(InvoiceSourceEnum invoiceSource, int sourceID, int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa, ClientAddress billingAddress, ClientAddress deliveryAddress, int IcmsContributorTypeID) {

            //Valida se a IE passada corresponde a algum estado que o cliente já informou.
            if (personEntityType == (int)PersonEntityTypesEnum.Legal &&
                !string.IsNullOrEmpty(ie) &&
                billingAddress != null &&
                !string.IsNullOrEmpty(billingAddress.State) &&
                !Validation.IsIe(billingAddress.State, ie)) {
                // Rejects the whole update before any write, so a bad IE leaves the stored client
                // data untouched.
                throw new Exception("Inscrição Estadual inválida para o endereço de faturamento informado.");
            }

            switch (invoiceSource) {
                case InvoiceSourceEnum.SaleOrder:
                    InvoiceIssuerDataAccess invoiceIssuerDataAccessSaleOrder = new InvoiceIssuerDataAccess(installAttributes, logger);

                    invoiceIssuerDataAccessSaleOrder.UpdateSaleOrderClientInfo(clientID, officialName, personEntityType, cpf, documentNumber, cnpj, ie, suframa, sourceID, billingAddress, deliveryAddress, IcmsContributorTypeID);
                    break;

                case InvoiceSourceEnum.Coupon:
                    InvoiceIssuerDataAccess invoiceIssuerDataAccessCoupon = new InvoiceIssuerDataAccess(installAttributes, logger);

                    invoiceIssuerDataAccessCoupon.UpdateCouponClientInfo(clientID, officialName, personEntityType, cpf, documentNumber, cnpj, ie, suframa, sourceID, billingAddress, deliveryAddress);
                    break;

                case InvoiceSourceEnum.Invoice:
                    InvoiceIssuerDataAccess invoiceIssuerDataAccessInvoice = new InvoiceIssuerDataAccess(installAttributes, logger);

                    invoiceIssuerDataAccessInvoice.UpdateInvoiceClientInfo(clientID, officialName, personEntityType, cpf, documentNumber, cnpj, ie, suframa, sourceID, billingAddress, deliveryAddress);
                    break;

                default:
                    // Any source other than SaleOrder, Coupon or Invoice ends here without saving
                    // anything.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Zips the XML files that GetInvoiceXmlFiles produces for one invoice. When InHomologation
        /// is false, each file with XML is also uploaded to S3 under the install's ClientId. The
        /// zip itself is built the same way in both modes.
        /// </summary>
        public byte[] GetInvoiceXmlsZipFile(int invoiceID, Boolean InHomologation = false) {
            List<InvoiceExportFile> xmlPackageFiles = GetInvoiceXmlFiles(invoiceID);
            Dictionary<string, byte[]> filesToCompress = new Dictionary<string, byte[]>();

            XmlDocument xmlDocument = new XmlDocument();

            // Entries whose Xml is null are neither uploaded nor zipped.
            foreach (InvoiceExportFile item in xmlPackageFiles) {
                if (item.Xml != null) {

                    // The lookup runs against the XmlDocument created above, not against item.Xml.
                    // The two file-name checks below then override the result.
                    string fieldValue = xmlDocument.SelectSingleNode("//*[local-name()='xEvento']")?.InnerText;

                    // The CFe base64 file is named "AD" + Danfe, so it is stored with the
                    // "-AD.xml" suffix.
                    fieldValue = item.FileName.Contains("AD") ? "EncodedXml" : fieldValue;

                    // Checked after "AD", so a name containing both markers is treated as a
                    // cancellation. Cancellation files come from GetInvoiceXmlFiles with a "CNC_"
                    // prefix.
                    fieldValue = item.FileName.Contains("CNC") ? "Cancelamento" : fieldValue;

                    // The S3 key is the access key plus a suffix: "-Cancel.xml" for cancellation,
                    // "-AD.xml" for the encoded CFe, and ".xml" for anything else.
                    // GetInvoiceXmlsZipFileS3 later searches for these same keys.
                    if (!InHomologation) {
                        switch (fieldValue) {
                            case "Cancelamento":
                                AmazonHelper.UploadByteArray(
                                    AmazonHelper.S3Places.FiscalXmlFiles,
                                    installAttributes.ClientId,
                                    (item.Danfe + "-Cancel.xml"),
                                    Encoding.UTF8.GetBytes(item.Xml));
                                break;
                            case "EncodedXml":
                                AmazonHelper.UploadByteArray(
                                    AmazonHelper.S3Places.FiscalXmlFiles,
                                    installAttributes.ClientId,
                                    (item.Danfe + "-AD.xml"),
                                    Encoding.UTF8.GetBytes(item.Xml));
                                break;
                            default:
                                AmazonHelper.UploadByteArray(
                                    AmazonHelper.S3Places.FiscalXmlFiles,
                                    installAttributes.ClientId,
                                    (item.Danfe + ".xml"),
                                    Encoding.UTF8.GetBytes(item.Xml));
                                break;
                        }
                    }

                    // Dictionary.Add throws ArgumentException if two files share a FileName, which
                    // stops the export. Uploads already made for earlier files stay in S3.
                    filesToCompress.Add(item.FileName, Encoding.UTF8.GetBytes(item.Xml));
                }
            }


            // The zip entries are keyed by FileName, with each file's XML text encoded as UTF-8.
            return CompressionHelper.ZipByteArrays(filesToCompress);
        }

        /// <summary>
        /// Rebuilds an export zip from S3 using only the access key. The issue XML is required.
        /// Correction letters 1..correctionSequence, the cancellation and the AD file are optional;
        /// any of these that fails to download is simply left out.
        /// </summary>
        public byte[] GetInvoiceXmlsZipFileS3(string danfe, int correctionSequence) {
            Dictionary<string, byte[]> filesToDecompress = new Dictionary<string, byte[]>();
            string notDocument = danfe;
            string txt = ".xml";
            string filenameType;

            // Produces the same key that GetInvoiceXmlsZipFile uploads in its default case: Danfe
            // + ".xml".
            string name_filename = notDocument + txt;

            try {
                // Only an InvalidOperationException is wrapped with the "no XML in this bucket"
                // message. Any other exception from the download reaches the caller unchanged.
                filesToDecompress.Add(name_filename, DownloadXmlS3(name_filename));
            } catch (InvalidOperationException ex) {
                throw new InvalidOperationException($"Não existe XML disponivel nesse bucket -- ", ex);
            }
            // A single try wraps the whole loop, so the first correction that fails ends the loop.
            // Later sequence numbers are skipped, and the files added before the failure stay in
            // the zip.
            try {
                filenameType = "Correction";
                notDocument = danfe + "-" + filenameType;

                // With correctionSequence 2 and key K, the loop requests "K-Correction001.xml" and
                // then "K-Correction002.xml". With zero or a negative value, no correction is
                // requested.
                for (int i = 1; i <= correctionSequence; i++) {
                    notDocument = danfe + "-" + filenameType + i.ToString().PadLeft(3, '0');
                    txt = ".xml";
                    name_filename = notDocument + txt;

                    filesToDecompress.Add(name_filename, DownloadXmlS3(name_filename));

                }
            } catch {

            }
            // Looks for the "-Cancel.xml" key that the cancellation upload uses; a failed download
            // is ignored.
            try {
                filenameType = "Cancel";
                notDocument = danfe + "-" + filenameType;
                txt = ".xml";
                name_filename = notDocument + txt;

                filesToDecompress.Add(name_filename, DownloadXmlS3(name_filename));
            } catch {

            }
            // Looks for the "-AD.xml" key of the encoded CFe file; a failed download is ignored.
            try {
                filenameType = "AD";
                notDocument = danfe + "-" + filenameType;
                txt = ".xml";
                name_filename = notDocument + txt;

                filesToDecompress.Add(name_filename, DownloadXmlS3(name_filename));
            } catch {

            }




            // The zip entry names match the S3 keys, not the FileName values used in
            // GetInvoiceXmlsZipFile.
            return CompressionHelper.ZipByteArrays(filesToDecompress);
        }

        /// <summary>
        /// Returns the issued XML, with its protocol, as UTF-8 bytes. It throws the same exceptions
        /// as GetInvoiceXmlIssuedFile.
        /// </summary>
        public byte[] GetInvoiceXmlWithProtocolFile(int invoiceID) {
            InvoiceExportFile invoiceExportFile = GetInvoiceXmlIssuedFile(invoiceID);

            return Encoding.UTF8.GetBytes(invoiceExportFile.Xml);
        }

        /// <summary>
        /// Same content as GetInvoiceXmlWithProtocolFile, returned as a string.
        /// </summary>
        public string GetInvoiceXmlWithProtocolTextFile(int invoiceID) {
            InvoiceExportFile invoiceExportFile = GetInvoiceXmlIssuedFile(invoiceID);

            return invoiceExportFile.Xml;
        }

        /// <summary>
        /// Reads the stored summary, then lets InvoiceBusiness.AfterGetInvoiceXmlSummary adjust it.
        /// Every XML builder in this class reads the summary through this method.
        /// </summary>
        private InvoiceXmlSummary GetInvoiceXmlSummary(int invoiceID) {
            InvoiceXmlSummary invoiceXmlSummary = new InvoiceIssuerDataAccess(installAttributes, logger).GetInvoiceXmlSummary(invoiceID);

            InvoiceBusiness invoiceBusiness = new InvoiceBusiness(installAttributes, logger);

            invoiceBusiness.AfterGetInvoiceXmlSummary(invoiceXmlSummary);

            return invoiceXmlSummary;
        }

        /// <summary>
        /// Builds the list of export files for one invoice. For CFe that is the base64 AD file, the
        /// CFe XML and, if present, the cancellation. NFSe and CTe get the stored XML plus any
        /// cancellation. Other models get an nfeProc that joins the signed NFe with its
        /// authorization protocol, plus a procEventoNFe when a cancellation event and its protocol
        /// are both stored.
        /// </summary>
        private List<InvoiceExportFile> GetInvoiceXmlFiles(int invoiceID) {

            List<InvoiceExportFile> xmlPackageFiles = new List<InvoiceExportFile>();


            // Obtém as informações da nota fiscal
            InvoiceXmlSummary invoice = GetInvoiceXmlSummary(invoiceID);


            // A missing XML, or one that is a distDFeInt document, is replaced by XML regenerated
            // through GenerateXmlInvoiceIssuer. If that fails, the method throws instead of
            // exporting nothing.
            if (string.IsNullOrEmpty(invoice.Xml) || invoice.Xml.Contains("distDFeInt")) {

                RalsaZo.Models.Fiscal.Invoice invoiceXml = new DataAccess.Fiscal.InvoiceDataAccess(installAttributes, logger).Get(invoiceID);
                ResponseInvoiceIssuer resposta = new InvoiceIssuerBusiness(installAttributes, logger).GenerateXmlInvoiceIssuer(invoiceXml, ApplicationEnum.UniAdmin);
                if (resposta.success) {
                    invoice.Xml = resposta.file.request.xml;
                } else {
                    throw new Exception("Não existe XML disponivel para este documento fiscal.");
                }

            }


            InvoiceExportFile xmlFile = new InvoiceExportFile();
            // The CFe file names are built from CancelDate rather than IssueDate, and the issue
            // file uses a fixed serie of "0".
            if (invoice.InvoiceModelID == (int)InvoiceModelEnum.CFe) {

                // Gera o nome do arquivo
                xmlFile.FileName = "AD" + invoice.Danfe + ".xml";
                // The AD file holds the UTF-8 XML as base64 text. GetInvoiceXmlsZipFile later
                // encodes that text again as UTF-8, so the zip entry contains the base64
                // characters.
                xmlFile.Xml = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(invoice.Xml));
                xmlFile.Danfe = invoice.Danfe;


                xmlPackageFiles.Add(xmlFile);

                // Gera o nome do arquivo
                xmlFile = new InvoiceExportFile() {
                    FileName = "CFe_" + GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID, InvoiceExportFileTypesEnum.Issue, invoice.CancelDate.ToString("yyyyMMdd"), invoice.InvoiceNumber, "0"),
                    Xml = invoice.Xml,
                    Danfe = invoice.Danfe
                };
                xmlPackageFiles.Add(xmlFile);

                // Gera o nome do arquivo de cancelamento
                if (!string.IsNullOrEmpty(invoice.CancelXml)) {
                    // A cancellation file is added only when CancelXml has content. It is exported
                    // as stored, with no envelope.
                    xmlFile = new InvoiceExportFile() {
                        FileName = "CNC_" + GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID, InvoiceExportFileTypesEnum.Issue, invoice.CancelDate.ToString("yyyyMMdd"), invoice.InvoiceNumber, invoice.InvoiceSerie),
                        Xml = invoice.CancelXml,
                        Danfe = invoice.Danfe
                    };
                    xmlPackageFiles.Add(xmlFile);
                }
            } else {
                // Gera o nome do arquivo de emissão
                xmlFile.FileName = GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID, InvoiceExportFileTypesEnum.Issue, invoice.IssueDate.ToString("yyyyMMdd"), invoice.InvoiceNumber, invoice.InvoiceSerie);

                // NFSe XML is exported exactly as stored, with no protocol assembly.
                if (invoice.InvoiceModelID == (int)InvoiceModelEnum.NFSe) {
                    xmlFile.Xml = invoice.Xml;
                    xmlFile.Danfe = invoice.Danfe;
                    xmlPackageFiles.Add(xmlFile);

                    // Gera o nome do arquivo de cancelamento
                    if (!string.IsNullOrEmpty(invoice.CancelXml)) {
                        xmlFile = new InvoiceExportFile() {
                            FileName = "CNC_" + GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID, InvoiceExportFileTypesEnum.Issue, invoice.CancelDate.ToString("yyyyMMdd"), invoice.InvoiceNumber, invoice.InvoiceSerie),
                            Xml = invoice.CancelXml,
                            Danfe = invoice.Danfe
                        };
                        xmlPackageFiles.Add(xmlFile);
                    }
                } else if (invoice.InvoiceModelID == (int)InvoiceModelEnum.CTe) {
                    // CTe follows the same pass-through path as NFSe.
                    xmlFile.Xml = invoice.Xml;
                    xmlFile.Danfe = invoice.Danfe;
                    xmlPackageFiles.Add(xmlFile);

                    // Gera o nome do arquivo de cancelamento
                    if (!string.IsNullOrEmpty(invoice.CancelXml)) {
                        xmlFile = new InvoiceExportFile() {
                            FileName = "CNC_" + GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID, InvoiceExportFileTypesEnum.Issue, invoice.CancelDate.ToString("yyyyMMdd"), invoice.InvoiceNumber, invoice.InvoiceSerie),
                            Xml = invoice.CancelXml,
                            Danfe = invoice.Danfe
                        };
                        xmlPackageFiles.Add(xmlFile);
                    }
                } else {
                    // The nfeProc envelope below needs a protocol, so without one the export
                    // fails.
                    if (string.IsNullOrEmpty(invoice.Protocol)) {
                        // This ClientId is the single exception: if its stored XML already
                        // contains protNFe, that XML is returned as the only file and any
                        // cancellation is skipped.
                        if (installAttributes.ClientId == 710557 && invoice.Xml.Contains("protNFe")) {
                            xmlFile.Xml = invoice.Xml;
                            xmlFile.Danfe = invoice.Danfe;
                            xmlPackageFiles.Add(xmlFile);

                            return xmlPackageFiles;
                        }
                        throw new Exception("Não existe XML do Protocolo para este documento fiscal.");
                    }

                    // The stored issue XML is parsed so the NFe element and its signature values
                    // can be read and rewritten.
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(invoice.Xml);

                    StringBuilder nfe = new StringBuilder();
                    // The envelope version comes from a text search, with single quotes treated as
                    // double. 2.00 wins if it appears anywhere, then 4.00, and anything else gets
                    // 3.10.
                    if (invoice.Xml.Replace("'", "\"").IndexOf("versao=\"2.00\"") > -1) {
                        nfe.Append("<nfeProc versao=\"2.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                    } else if (invoice.Xml.Replace("'", "\"").IndexOf("versao=\"4.00\"") > -1) {
                        nfe.Append("<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                    } else {
                        nfe.Append("<nfeProc versao=\"3.10\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                    }


                    // The NFe element is found under either an enviNFe root or an existing nfeProc
                    // root. local-name() lets the path match regardless of namespace.
                    string nodoNfe = "";
                    if (invoice.Xml.IndexOf("enviNFe") > -1) {
                        nodoNfe = "/*[local-name()='enviNFe']/*[local-name()='NFe']";
                    } else if (invoice.Xml.IndexOf("nfeProc") > -1) {
                        nodoNfe = "/*[local-name()='nfeProc']/*[local-name()='NFe']";
                    }

                    // Spaces in the DigestValue are turned back into '+'. The protocol string is
                    // patched first, because the search must use the still-spaced value read from
                    // the NFe before that node is rewritten on the next line.
                    invoice.Protocol = invoice.Protocol.Replace(xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText, xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText.Replace(" ", "+"));

                    // The same space-to-'+' correction is applied to the DigestValue,
                    // SignatureValue and X509Certificate text inside the NFe. This changes
                    // objNFe.OuterXml, which is appended below.
                    xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText = xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText.Replace(" ", "+");
                    xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText = xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText.Replace(" ", "+");
                    xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText = xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText.Replace(" ", "+");

                    XmlNode objNFe = xmlDocument.SelectSingleNode(nodoNfe);
                    // If the first digVal found in the issue XML contains spaces, the same value
                    // is corrected inside the protocol text too.
                    var objDigestValue = xmlDocument.GetElementsByTagName("digVal").Item(0);
                    if (objDigestValue != null && objDigestValue.InnerText.Contains(" ")) {
                        invoice.Protocol = invoice.Protocol.Replace(objDigestValue.InnerText, objDigestValue.InnerText.Replace(" ", "+"));
                        xmlDocument.LoadXml(invoice.Protocol);
                    }

                    if (objNFe == null) {
                        throw new Exception("Documento fiscal não possui dados necessários para geração de XML.");
                    }

                    // The corrected NFe element becomes the first child of nfeProc.
                    nfe.Append(objNFe.OuterXml);

                    xmlDocument = new XmlDocument();
                    // The protocol is parsed again. If it contains a protNFe element, only that
                    // element is appended; otherwise the whole protocol text goes in as it is.
                    xmlDocument.LoadXml(invoice.Protocol);
                    objNFe = xmlDocument.GetElementsByTagName("protNFe").Item(0);

                    if (objNFe == null) {
                        nfe.Append(invoice.Protocol);
                    } else {
                        nfe.Append(objNFe.OuterXml);
                    }

                    nfe.Append("</nfeProc>");

                    // Only Environment.NewLine sequences are removed; other whitespace inside the
                    // XML stays.
                    xmlFile.Xml = nfe.Replace(Environment.NewLine, string.Empty).ToString();
                    xmlFile.Danfe = invoice.Danfe;

                    xmlPackageFiles.Add(xmlFile);

                    // Gera o XML do protocolo de cancelamento
                    if (!string.IsNullOrEmpty(invoice.CancelXml) && !string.IsNullOrEmpty(invoice.CancelProtocol)) {
                        // Cancellation is exported only when both the event XML and its protocol
                        // exist. It is named like the issue file, with a "CNC_" prefix and
                        // CancelDate.
                        xmlFile = new InvoiceExportFile() {
                            FileName = "CNC_" + GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID, InvoiceExportFileTypesEnum.Issue, invoice.CancelDate.ToString("yyyyMMdd"), invoice.InvoiceNumber, invoice.InvoiceSerie),
                            Danfe = invoice.Danfe
                        };

                        xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(invoice.CancelXml);

                        nfe = new StringBuilder();
                        // procEventoNFe wraps the evento element taken from the envEvento request,
                        // followed by the raw CancelProtocol text.
                        nfe.Append("<procEventoNFe versao=\"1.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");

                        objNFe = xmlDocument.SelectSingleNode("/*[local-name()='envEvento']/*[local-name()='evento']");

                        // If CancelXml has no envEvento/evento element, no cancellation file is
                        // added and no error is raised.
                        if (objNFe != null) {
                            nfe.Append(objNFe.OuterXml);
                            nfe.Append(invoice.CancelProtocol);
                            nfe.Append("</procEventoNFe>");

                            xmlFile.Xml = nfe.ToString();

                            xmlPackageFiles.Add(xmlFile);
                        }
                    }
                }
            }

            return xmlPackageFiles;
        }
        /// <summary>
        /// Returns the stored XML, or freshly generated XML when none is stored. Unlike the export
        /// builders, it does not treat a distDFeInt document as missing, and it adds no protocol.
        /// </summary>
        public string GetInvoiceXml(int invoiceID) {
            // Obtém as informações da nota fiscal
            InvoiceXmlSummary invoice = GetInvoiceXmlSummary(invoiceID);


            if (string.IsNullOrEmpty(invoice.Xml)) {
                RalsaZo.Models.Fiscal.Invoice invoiceXml = new DataAccess.Fiscal.InvoiceDataAccess(installAttributes, logger).Get(invoiceID);
                ResponseInvoiceIssuer resposta = new InvoiceIssuerBusiness(installAttributes, logger).GenerateXmlInvoiceIssuer(invoiceXml, ApplicationEnum.UniAdmin);
                if (resposta.success) {
                    invoice.Xml = resposta.file.request.xml;
                } else {
                    throw new Exception("Não existe XML disponivel para este documento fiscal.");
                }

            }

            return invoice.Xml;
        }
        /// <summary>
        /// Builds a single issue file for GetInvoiceXmlWithProtocolFile and
        /// GetInvoiceXmlWithProtocolTextFile. It follows the same assembly as GetInvoiceXmlFiles,
        /// but without cancellation files and without setting Danfe.
        /// </summary>
        private InvoiceExportFile GetInvoiceXmlIssuedFile(int invoiceID) {
            InvoiceExportFile invoiceExportFile = new InvoiceExportFile();

            InvoiceExportFile xmlFile = new InvoiceExportFile();

            // Obtém as informações da nota fiscal
            InvoiceXmlSummary invoice = GetInvoiceXmlSummary(invoiceID);


            // Regenerates the XML under the same conditions as GetInvoiceXmlFiles and throws if
            // generation fails.
            if (string.IsNullOrEmpty(invoice.Xml) || invoice.Xml.Contains("distDFeInt")) {
                RalsaZo.Models.Fiscal.Invoice invoiceXml = new DataAccess.Fiscal.InvoiceDataAccess(installAttributes, logger).Get(invoiceID);
                ResponseInvoiceIssuer resposta = new InvoiceIssuerBusiness(installAttributes, this.logger).GenerateXmlInvoiceIssuer(invoiceXml, ApplicationEnum.UniAdmin);
                if (resposta.success) {
                    invoice.Xml = resposta.file.request.xml;
                } else {
                    throw new Exception("Não existe XML disponivel para este documento fiscal.");
                }

            }
            // For CFe, the stored XML is returned as is, named from CancelDate with serie "0".
            if (invoice.InvoiceModelID == (int)InvoiceModelEnum.CFe) {
                // Gera o nome do arquivo
                xmlFile = new InvoiceExportFile() {
                    FileName = "CFe_" + GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID, InvoiceExportFileTypesEnum.Issue, invoice.CancelDate.ToString("yyyyMMdd"), invoice.InvoiceNumber, "0"),
                    Xml = invoice.Xml,
                };
                invoiceExportFile = xmlFile;
            } else {
                // Gera o nome do arquivo de emissão
                xmlFile.FileName = GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID, InvoiceExportFileTypesEnum.Issue, invoice.IssueDate.ToString("yyyyMMdd"), invoice.InvoiceNumber, invoice.InvoiceSerie);

                // Only NFSe is passed through here. CTe and every other model go through the
                // protocol assembly below.
                if (invoice.InvoiceModelID == (int)InvoiceModelEnum.NFSe) {
                    xmlFile.Xml = invoice.Xml;
                    invoiceExportFile = xmlFile;
                } else {

                    // The same ClientId exception as in GetInvoiceXmlFiles returns the stored XML
                    // when it already holds protNFe.
                    if (string.IsNullOrEmpty(invoice.Protocol)) {
                        if (installAttributes.ClientId == 710557 && invoice.Xml.Contains("protNFe")) {

                            xmlFile.Xml = invoice.Xml;
                            invoiceExportFile = xmlFile;

                            return invoiceExportFile;
                        }
                        throw new Exception("Não existe XML do Protocolo para este documento fiscal.");
                    }

                    // Same steps as GetInvoiceXmlFiles: choose the envelope version, find the NFe,
                    // restore '+' in the signature values and in the protocol, then append the NFe
                    // and either protNFe or the raw protocol.
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(invoice.Xml);

                    StringBuilder nfe = new StringBuilder();
                    if (invoice.Xml.Replace("'", "\"").IndexOf("versao=\"2.00\"") > -1) {
                        nfe.Append("<nfeProc versao=\"2.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                    } else if (invoice.Xml.Replace("'", "\"").IndexOf("versao=\"4.00\"") > -1) {
                        nfe.Append("<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                    } else {
                        nfe.Append("<nfeProc versao=\"3.10\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                    }

                    string nodoNfe = "";
                    if (invoice.Xml.IndexOf("enviNFe") > -1) {
                        nodoNfe = "/*[local-name()='enviNFe']/*[local-name()='NFe']";
                    } else if (invoice.Xml.IndexOf("nfeProc") > -1) {
                        nodoNfe = "/*[local-name()='nfeProc']/*[local-name()='NFe']";
                    }

                    // As above, the protocol must be patched while the DigestValue still holds its
                    // spaced value.
                    invoice.Protocol = invoice.Protocol.Replace(xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText, xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText.Replace(" ", "+"));

                    xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText = xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText.Replace(" ", "+");
                    xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText = xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText.Replace(" ", "+");
                    xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText = xmlDocument.SelectSingleNode(nodoNfe + "/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText.Replace(" ", "+");

                    XmlNode objNFe = xmlDocument.SelectSingleNode(nodoNfe);
                    var objDigestValue = xmlDocument.GetElementsByTagName("digVal").Item(0);
                    if (objDigestValue != null && objDigestValue.InnerText.Contains(" ")) {
                        invoice.Protocol = invoice.Protocol.Replace(objDigestValue.InnerText, objDigestValue.InnerText.Replace(" ", "+"));
                        xmlDocument.LoadXml(invoice.Protocol);
                    }

                    if (objNFe == null) {
                        throw new Exception("Documento fiscal não possui dados necessários para geração de XML.");
                    }

                    // The nfeProc result holds the NFe followed by the protocol element.
                    nfe.Append(objNFe.OuterXml);

                    xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(invoice.Protocol);
                    // protNFe is used when it exists; otherwise the whole protocol string is
                    // embedded.
                    objNFe = xmlDocument.GetElementsByTagName("protNFe").Item(0);
                    if (objNFe == null) {
                        nfe.Append(invoice.Protocol);
                    } else {
                        nfe.Append(objNFe.OuterXml);
                    }

                    nfe.Append("</nfeProc>");
                    // Newlines are stripped before the file is returned, as in the multi-file
                    // export.
                    xmlFile.Xml = nfe.Replace(Environment.NewLine, string.Empty).ToString();
                    invoiceExportFile = xmlFile;
                }
            }

            // An empty InvoiceExportFile is never returned: every branch either assigns xmlFile or
            // throws.
            return invoiceExportFile;
        }
        /// <summary>
        /// Retorna o nome do documento
        /// </summary>
        private string GetFileNameXml(InvoiceModelEnum model, InvoiceExportFileTypesEnum type, string dateString, long invoiceNumber, string invoiceSerie) {
            // Builds the export file name from model, date string, serie and number. Numbers of up
            // to nine digits are passed through FormatLength(9); for NFSe and CTe, longer numbers
            // are written in full.
            switch (model) {
                case InvoiceModelEnum.NFCe:
                    // NFCe and CFe names separate every part with underscores, and add
                    // "_Cancelamento" when type is Cancel.
                    return string.Format("NFCe_{0}_{1}_{2}{3}.xml", dateString, invoiceSerie, invoiceNumber.FormatLength(9), type == InvoiceExportFileTypesEnum.Cancel ? "_Cancelamento" : "");
                case InvoiceModelEnum.CFe:
                    return string.Format("CFe_{0}_{1}_{2}{3}.xml", dateString, invoiceSerie, invoiceNumber.FormatLength(9), type == InvoiceExportFileTypesEnum.Cancel ? "_Cancelamento" : "");
                case InvoiceModelEnum.NFSe:
                    // The NFSe and CTe formats have no {3} placeholder, so the cancel suffix never
                    // appears in these names. Date, serie and number run together with no
                    // separators.
                    return string.Format("NFSe_{0}{1}{2}.xml", dateString, invoiceSerie, invoiceNumber.ToString().Length > 9 ? invoiceNumber.ToString() : invoiceNumber.FormatLength(9), type == InvoiceExportFileTypesEnum.Cancel ? "_Cancelamento" : "");
                case InvoiceModelEnum.CTe:
                    return string.Format("CTe_{0}{1}{2}.xml", dateString, invoiceSerie, invoiceNumber.ToString().Length > 9 ? invoiceNumber.ToString() : invoiceNumber.FormatLength(9), type == InvoiceExportFileTypesEnum.Cancel ? "_Cancelamento" : "");
                default:
                    // Every other model, NFe included, writes date and serie together, then an
                    // underscore and the number.
                    return string.Format("NFe_{0}{1}_{2}{3}.xml", dateString, invoiceSerie, invoiceNumber.FormatLength(9), type == InvoiceExportFileTypesEnum.Cancel ? "_Cancelamento" : "");
            }
        }

        /// <summary>
        /// Atualiza informações invalidas
        /// </summary>
        public void UpdateInvalidInfo(InvoiceSourceEnum invoiceSource, int sourceID, DateTime? deliveryDate) {
            // Saves a corrected delivery date on the source document; a null deliveryDate is
            // passed to the data layer unchanged.
            InvoiceIssuerDataAccess invoiceIssuerDataAccess = new InvoiceIssuerDataAccess(this.installAttributes, this.logger);

            invoiceIssuerDataAccess.UpdateInvoiceInfo(invoiceSource, sourceID, deliveryDate);
        }

        /// <summary>
        /// Atualiza informações invalidas de parcelas dentro da ordem de venda
        /// </summary>
        /// <param name="saleOrderInstallments"></param>
        public void UpdateInvalidPaymentInfo(List<SaleOrderInstallment> saleOrderInstallments) {
            // Saves the corrected installment list as received; no validation is done here.
            InvoiceIssuerDataAccess invoiceIssuerDataAccess = new InvoiceIssuerDataAccess(this.installAttributes, this.logger);

            invoiceIssuerDataAccess.UpdateInvoicePaymentInfo(saleOrderInstallments);
        }
    }
}
