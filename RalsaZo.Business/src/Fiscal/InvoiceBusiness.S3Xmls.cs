/*
 * Moves invoice-related XML text between entity fields and S3 storage through AmazonHelper, always
 * under the COMMON_Context place and installAttributes.ClientId, and reads NF-e style XML for
 * import. The AfterGet methods fill each empty text field from its stored URL, and they log and
 * rethrow on failure. The BeforeSave and Upload methods push non-empty text up, keep any URL
 * already set, and clear the text so only the URL is stored; they report failure as false rather
 * than throwing. SaveXmlInvoiceDisabling returns the URL, or an empty string.
 * ImportStringFromStream checks that the XML has the expected element structure, projects its
 * fields and returns the document text as re-serialized by XDocument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Linq;
using RalsaZo.Models;
using RalsaZo.Utils;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Configuration;
using System.Reflection;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Business.Configuration;
using RalsaZo.Library.TEF;
using RalsaZo.Extensions;
using RalsaZo.Library;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        #region UPLOAD e BUSCA dos XMLs dos S3

        /// <summary>
        /// Atualiza string do XML com dados que estão no S3, alimenta os campos de XML e Protocol baseado no InvoiceXmlSummary
        /// </summary>
        /// <param name="invoiceXmlSummary"></param>
        public void AfterGetInvoiceXmlSummary(InvoiceXmlSummary invoiceXmlSummary)
        {

            //Busca XML do S3
            if (String.IsNullOrEmpty(invoiceXmlSummary.Xml) && !String.IsNullOrEmpty(invoiceXmlSummary.XmlUrl))
            {
                // Runs only when Xml is empty and XmlUrl is set, so text that is already loaded is
                // never overwritten, and a summary with neither value stays unchanged. The four
                // fields follow the same pattern one after another, so the first failed download
                // stops the method and leaves the later fields untouched.
                try
                {
                    //xml normal
                    invoiceXmlSummary.Xml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, invoiceXmlSummary.XmlUrl, null);
                }
                catch (Exception ex)
                {
                    // The message carries the underlying exception text, and the InvoiceID goes
                    // into the log's extra-data argument so the failing record can be traced.
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao obter Xml InvoiceXmlSummary do S3 -- {0}", ex.Message);
                    logger.WriteError(ex, exMessage, string.Format($"invoiceXmlSummaryID={invoiceXmlSummary.InvoiceID}"), System.Reflection.MethodBase.GetCurrentMethod());
                  
                    // Wraps and rethrows instead of returning partly filled data; callers get
                    // InvalidOperationException with the original exception as InnerException, and
                    // any fields downloaded before the failure stay assigned on the object.
                    throw new InvalidOperationException(exMessage, ex);
                }
            }


            // The cancellation XML uses the same rule: it is fetched only when CancelXml is empty
            // and CancelXmlUrl is non-empty.
            if (String.IsNullOrEmpty(invoiceXmlSummary.CancelXml) && !String.IsNullOrEmpty(invoiceXmlSummary.CancelXmlUrl))
            {
                try
                {
                    //xml cancelamento
                    invoiceXmlSummary.CancelXml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, invoiceXmlSummary.CancelXmlUrl, null);
                }
                catch (Exception ex)
                {
                    // This text differs from the plain-XML message only by "Cancel", so the two
                    // failures can be told apart in the log.
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao obter Xml Cancel InvoiceXmlSummary do S3 -- {0}", ex.Message);
                    logger.WriteError(ex, exMessage, string.Format($"invoiceXmlSummaryID={invoiceXmlSummary.InvoiceID}"), System.Reflection.MethodBase.GetCurrentMethod());

                    throw new InvalidOperationException(exMessage, ex);
                }
            }

            // The authorization protocol is fetched only when Protocol is empty and ProtocolUrl
            // holds a value.
            if (String.IsNullOrEmpty(invoiceXmlSummary.Protocol) && !String.IsNullOrEmpty(invoiceXmlSummary.ProtocolUrl))
            {
                try
                {
                    //protocolo da invoice
                    invoiceXmlSummary.Protocol = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, invoiceXmlSummary.ProtocolUrl, null);
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao obter Xml Protocol InvoiceXmlSummary do S3 -- {0}", ex.Message, string.Format($"invoiceXmlSummaryID={invoiceXmlSummary.InvoiceID}"));
                    logger.WriteError(ex, exMessage, null, System.Reflection.MethodBase.GetCurrentMethod());

                    throw new InvalidOperationException(exMessage, ex);
                }
            }

            // This is the last field. When the method returns normally, each of the four fields
            // either holds text or is still empty because its URL was empty.
            if (String.IsNullOrEmpty(invoiceXmlSummary.CancelProtocol) && !String.IsNullOrEmpty(invoiceXmlSummary.CancelProtocolUrl))
            {
                try
                {
                    //protocolo do cancelamento da invoice
                    invoiceXmlSummary.CancelProtocol = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, invoiceXmlSummary.CancelProtocolUrl, null);
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao obter Xml Protocol Cancel InvoiceXmlSummary do S3 -- {0}", ex.Message, string.Format($"invoiceXmlSummaryID={invoiceXmlSummary.InvoiceID}"));
                    logger.WriteError(ex, exMessage, null, System.Reflection.MethodBase.GetCurrentMethod());

                    throw new InvalidOperationException(exMessage, ex);
                }
            }
        }


        /// <summary>
        /// Atualiza string do XML com dados que estão no S3, alimenta os campos de XML e Protocol baseado no InvoiceExport
        /// </summary>
        /// <param name="invoiceExport"></param>
        public void AfterGetInvoiceExport(InvoiceExportWithXmls invoiceExport)
        {

            //Busca XML do S3
            if (String.IsNullOrEmpty(invoiceExport.Xml) && !String.IsNullOrEmpty(invoiceExport.XmlUrl))
            {
                // Mirrors AfterGetInvoiceXmlSummary field for field, but on InvoiceExportWithXmls,
                // whose protocol fields are ProtocolXml and CancelProtocolXml. The log wording is
                // the same as in the summary method, so the method recorded by GetCurrentMethod is
                // what distinguishes the two.
                try
                {
                    //xml normal
                    invoiceExport.Xml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, invoiceExport.XmlUrl, null);
                }
                catch (Exception ex)
                {
                    // The InvoiceID of the export goes into the extra-data argument, labelled the
                    // same way as in the summary method.
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao obter Xml InvoiceXmlSummary do S3 -- {0}", ex.Message);
                    logger.WriteError(ex, exMessage, string.Format($"invoiceXmlSummaryID={invoiceExport.InvoiceID}"), System.Reflection.MethodBase.GetCurrentMethod());

                    throw new InvalidOperationException(exMessage, ex);
                }
            }


            // The cancellation XML is fetched only when it is empty and a URL exists; a failure
            // here leaves both protocol fields unfetched.
            if (String.IsNullOrEmpty(invoiceExport.CancelXml) && !String.IsNullOrEmpty(invoiceExport.CancelXmlUrl))
            {
                try
                {
                    //xml cancelamento
                    invoiceExport.CancelXml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, invoiceExport.CancelXmlUrl, null);
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao obter Xml Cancel InvoiceXmlSummary do S3 -- {0}", ex.Message);
                    logger.WriteError(ex, exMessage, string.Format($"invoiceXmlSummaryID={invoiceExport.InvoiceID}"), System.Reflection.MethodBase.GetCurrentMethod());

                    throw new InvalidOperationException(exMessage, ex);
                }
            }

            // The protocol download reads from ProtocolXmlUrl and writes into ProtocolXml.
            if (String.IsNullOrEmpty(invoiceExport.ProtocolXml) && !String.IsNullOrEmpty(invoiceExport.ProtocolXmlUrl))
            {
                try
                {
                    //protocolo da invoice
                    invoiceExport.ProtocolXml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, invoiceExport.ProtocolXmlUrl, null);
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao obter Xml Protocol InvoiceXmlSummary do S3 -- {0}", ex.Message, string.Format($"invoiceXmlSummaryID={invoiceExport.InvoiceID}"));
                    logger.WriteError(ex, exMessage, null, System.Reflection.MethodBase.GetCurrentMethod());

                    throw new InvalidOperationException(exMessage, ex);
                }
            }

            // The cancellation protocol comes last; it is skipped when CancelProtocolXml already
            // has text or its URL is empty.
            if (String.IsNullOrEmpty(invoiceExport.CancelProtocolXml) && !String.IsNullOrEmpty(invoiceExport.CancelProtocolXmlUrl))
            {
                try
                {
                    //protocolo do cancelamento da invoice
                    invoiceExport.CancelProtocolXml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, invoiceExport.CancelProtocolXmlUrl, null);
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao obter Xml Protocol Cancel InvoiceXmlSummary do S3 -- {0}", ex.Message, string.Format($"invoiceXmlSummaryID={invoiceExport.InvoiceID}"));
                    logger.WriteError(ex, exMessage, null, System.Reflection.MethodBase.GetCurrentMethod());

                    throw new InvalidOperationException(exMessage, ex);
                }
            }
        }

        /// <summary>
        /// Faz upload do xml para o S3 e retorna true se deu tudo certo, false se deu merda
        /// </summary>
        /// <param name="invoiceControl"></param>
        /// <returns></returns>
        public bool BeforeSaveInvoiceControl(InvoiceControl invoiceControl)
        {
            // Null or empty Xml means there is nothing to upload, so the method returns true and
            // leaves XmlUrl as it is.
            if (!String.IsNullOrEmpty(invoiceControl.Xml))
            {
                // The name is the timestamp in yyyyMMdd_HHmmssfff format, an underscore, the
                // Guid's 32 lowercase hex digits with the dashes removed, and the suffix
                // _InvoiceControl; a time of 14:05:09.123 gives the part _140509123. The Guid
                // keeps two saves in the same millisecond from getting the same name.
                var xmlFileName = string.Format("{0}_{1}_InvoiceControl", DateTime.Now.ToString("yyyyMMdd_HHmmssfff"), Guid.NewGuid().ToString().ToLower().Replace("-", ""));

                try
                {
                    // An existing XmlUrl is kept and no upload happens, so saving an entity that
                    // already points at a stored copy does not create a second object, and the
                    // name built above goes unused.
                    if (string.IsNullOrEmpty(invoiceControl.XmlUrl))
                    {
                        invoiceControl.XmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, xmlFileName, invoiceControl.Xml, null);
                    }
                    // Xml is cleared whether or not an upload happened, so the entity is persisted
                    // with only the URL; AfterGetInvoiceControl reloads the text from XmlUrl when
                    // it is needed.
                    invoiceControl.Xml = null;
                }
                catch (Exception ex)
                {
                    // On failure the error is logged and false is returned without throwing. Xml
                    // stays populated because the line that clears it was skipped, which leaves
                    // the caller to decide whether to save anyway.
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao gravar Xml InvoiceControl no S3 -- {0}", ex.Message);
                    logger.WriteError(ex, exMessage, null, System.Reflection.MethodBase.GetCurrentMethod());

                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Faz upload do InvoiceManifestControl.Xml para o S3 e retorna true se deu tudo certo, false se deu merda
        /// </summary>
        /// <param name="invoiceManifestControl"></param>
        /// <returns></returns>
        public bool BeforeSaveInvoiceManifestControl(InvoiceManifestControl invoiceManifestControl)
        {
            // Same rules as BeforeSaveInvoiceControl: empty Xml returns true, an existing XmlUrl
            // blocks a new upload, and Xml is cleared after a successful step.
            if (!string.IsNullOrEmpty(invoiceManifestControl.Xml))
            {
                // The _InvoiceManifestControl suffix tells these objects apart from other XML
                // kinds that share the same timestamp and Guid naming scheme.
                var xmlFileName = string.Format("{0}_{1}_InvoiceManifestControl", DateTime.Now.ToString("yyyyMMdd_HHmmssfff"), Guid.NewGuid().ToString().ToLower().Replace("-", ""));

                try
                {
                    if (string.IsNullOrEmpty(invoiceManifestControl.XmlUrl))
                    {
                        invoiceManifestControl.XmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, xmlFileName, invoiceManifestControl.Xml, null);
                    }
                    // Xml is cleared even when an existing XmlUrl skipped the upload, so that only
                    // the URL is persisted.
                    invoiceManifestControl.Xml = null;
                }
                catch (Exception ex)
                {
                    // An upload failure is logged and turned into a false result; XmlUrl and Xml
                    // keep their values from before the call.
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao gravar Xml InvoiceManifestControl no S3 -- {0}", ex.Message);
                    logger.WriteError(ex, exMessage, null, System.Reflection.MethodBase.GetCurrentMethod());

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Faz upload do Invoice.Xml para o S3, guarda a url em ReferenceXmlUrl e retorna true se deu tudo certo, false se deu merda
        /// </summary>
        /// <param name="invoiceReference"></param>
        /// <returns></returns>
        public bool UploadInvoiceReference(Invoice invoiceReference)
        {
            // Unlike the control entities, the URL is stored in ReferenceXmlUrl rather than
            // XmlUrl, while the text still comes from Invoice.Xml.
            if (!String.IsNullOrEmpty(invoiceReference.Xml))
            {
                var xmlFileName = string.Format("{0}_{1}_InvoiceReference", DateTime.Now.ToString("yyyyMMdd_HHmmssfff"), Guid.NewGuid().ToString().ToLower().Replace("-", ""));

                try
                {
                    // A non-empty ReferenceXmlUrl skips the upload, so an invoice that already has
                    // a stored reference copy keeps that URL.
                    if (string.IsNullOrEmpty(invoiceReference.ReferenceXmlUrl))
                    {
                        invoiceReference.ReferenceXmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, xmlFileName, invoiceReference.Xml, null);
                    }
                    // After this line Invoice.Xml is null, so any later code that needs the XML
                    // text must read it through ReferenceXmlUrl.
                    invoiceReference.Xml = null;
                }
                catch (Exception ex)
                {
                    // The failure is logged without the invoice identifier, and false is returned
                    // instead of an exception.
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao gravar Xml InvoiceReference no S3 -- {0}", ex.Message);
                    logger.WriteError(ex, exMessage, null, System.Reflection.MethodBase.GetCurrentMethod());

                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Builds a new InvoiceDataAccess on each call, using this instance's installAttributes and
        /// logger, and returns its list unchanged.
        /// </summary>
        public IList<InvoiceDisabling> GetInvoiceNumberToDisablingList() 
        {
            return new InvoiceDataAccess(installAttributes, logger).GetInvoiceNumberToDisablingList();
        }

        /// <summary>
        /// Uploads a disabling XML and returns its storage URL. It returns an empty string when xml
        /// is null or empty or when the upload fails, so callers must test the result for emptiness
        /// rather than catch an exception.
        /// </summary>
        public string SaveXmlInvoiceDisabling(string xml) 
        {
            string fileName = string.Empty;
            string exMessage = string.Empty;
            string url = string.Empty;

            if (!String.IsNullOrEmpty(xml)) 
            {
                // Uses the same timestamp-plus-Guid naming scheme, with the suffix
                // _InvoiceDisablingControl.
                fileName = string.Format("{0}_{1}_InvoiceDisablingControl", DateTime.Now.ToString("yyyyMMdd_HHmmssfff"), Guid.NewGuid().ToString().ToLower().Replace("-", ""));

                try
                {
                    if (!string.IsNullOrEmpty(xml))
                    {
                        url = AmazonHelper.UploadText(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, fileName, xml, null);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, and url keeps its initial empty
                    // value.
                    exMessage = string.Format("Invoice Disabling S3 Error -- Erro ao gravar Xml InvoiceDisablingControl no S3 -- {0}", ex.Message);
                    logger.WriteError(ex, exMessage, null, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            // Either the URL returned by UploadText or string.Empty.
            return url;
        }


        /// <summary>
        /// Busca string do XML com dados que estão no S3, alimenta o campo de XML baseado no InvoiceControl
        /// </summary>
        /// <param name="invoiceControl"></param>
        public void AfterGetInvoiceControl(InvoiceControl invoiceControl)
        {
            //Busca XML do S3
            if (string.IsNullOrEmpty(invoiceControl.Xml) && !string.IsNullOrEmpty(invoiceControl.XmlUrl))
            {
                // Loads the text only when Xml is empty and XmlUrl is set; this is the counterpart
                // of BeforeSaveInvoiceControl, which clears Xml after upload.
                try
                {
                    invoiceControl.Xml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.COMMON_Context, installAttributes.ClientId, invoiceControl.XmlUrl, null);
                }
                catch (Exception ex)
                {
                    // Unlike the save side, a failed read is not reported as a return value: it is
                    // logged and rethrown as InvalidOperationException.
                    var exMessage = string.Format("Invoice S3 Error -- Erro ao obter Xml InvoiceControl do S3 -- {0}", ex.Message);
                    logger.WriteError(ex, exMessage, null, System.Reflection.MethodBase.GetCurrentMethod());

                    throw new InvalidOperationException(exMessage, ex);
                }
            }
        }

        /// <summary>
        /// Delegates to CreateInvoiceForCte with origin InvoiceOriginEnum.ReferenceXml and passes
        /// the stream on as received.
        /// </summary>
        public Invoice ImportReferenceXml(Stream stream)
        {
            return CreateInvoiceForCte(stream, InvoiceOriginEnum.ReferenceXml);
        }

        /// <summary>
        /// Takes XML from invoiceXml, or from stream when invoiceXml is null or empty; in that case
        /// stream must be non-null and seekable. The method validates the NF-e element structure
        /// and returns the parsed document as a string.
        /// </summary>
        public string ImportStringFromStream(Stream stream = null, string invoiceXml = "")
        {
            // Loads company configuration record 1 through CompanyConfigurationBusiness, using
            // this instance's install attributes and logger.
            var companyConfigurationBusiness = new CompanyConfigurationBusiness(installAttributes, logger);
            var companyConfiguration = companyConfigurationBusiness.Get(1);

            var xml = invoiceXml;
            XDocument document = null;

            // A non-empty invoiceXml takes priority. Otherwise the stream is rewound first,
            // because it may already have been read, and its whole content is read and trimmed.
            // Trimming removes leading whitespace, which would otherwise make XDocument.Parse
            // reject an XML declaration. The reader is not disposed, so the caller's stream stays
            // open.
            if (string.IsNullOrEmpty(xml))
            {
                stream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(stream);
                xml = reader.ReadToEnd().Trim();
            }

            // Malformed text makes Parse throw XmlException, which propagates to the caller.
            document = XDocument.Parse(xml);

            // All nine checks must hold, matching by local name so that namespaces and prefixes
            // are ignored. infNFe must exist, with ide, emit and dest as its direct children.
            // enderEmit must sit under emit and enderDest under dest, prod and imposto under some
            // det, and ICMSTot under total. Each Any call rescans the whole document.
            var Invoice = document.Descendants().Any(x => x.Name.LocalName == "infNFe") &&
                          document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide") &&
                          document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit") &&
                          document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "emit"  && x.Name.LocalName == "enderEmit") &&
                          document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest") &&
                          document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "dest" && x.Name.LocalName == "enderDest") &&
                          document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod") &&
                          document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto") &&
                          document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "total"   && x.Name.LocalName == "ICMSTot");

            // Any missing piece of the structure stops the import with InvalidOperationException
            // carrying _MSG_invalid_xml.
            if (!Invoice)
                throw new InvalidOperationException(_MSG_invalid_xml);

            // Returns the Value of the first child with that local name, or an empty string when
            // there is none; an nNF child holding 123 yields "123".
            Func<IEnumerable<XElement>, string, string> getString = (elements, name) => elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? "" : elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
            // Falls back to DateTime.Today when the element is missing or empty. Otherwise it uses
            // Convert.ToDateTime under the current culture, which shifts a value carrying a UTC
            // offset to local time and throws FormatException on text it cannot parse.
            Func<IEnumerable<XElement>, string, DateTime> getDateTime = (elements, name) => elements.FirstOrDefault(x => x.Name.LocalName == name) == null || string.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value) ? DateTime.Today : Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            // Parses with InvariantCulture, so "10.50" reads as 10.5 whatever the server culture
            // is; a missing element gives 0.0, and non-numeric text throws FormatException.
            Func<IEnumerable<XElement>, string, double> getDouble = (elements, name) => elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? 0.0 : Convert.ToDouble(elements.FirstOrDefault(x => x.Name.LocalName == name).Value, System.Globalization.CultureInfo.InvariantCulture);
            // A missing element gives 0, and otherwise Convert.ToInt32 is used, so a CFOP of
            // "5102" becomes 5102 and non-numeric text throws.
            Func<IEnumerable<XElement>, string, int> getInt = (elements, name) => elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? 0 : Convert.ToInt32(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);

            // Single sections use FirstOrDefault, so ide, emit, dest and entrega are null when
            // absent. item, produtoServico, imposto and duplicates are lists in document order.
            // totals uses First, which cannot fail here because ICMSTot under total was checked
            // above. CreationDate takes dhEmi when present, otherwise dhSaiEnt, otherwise today.
            // Address lookups use Element in the parent's namespace. imposto items get their
            // number from their parent det, which is how they line up with the item list.
            var invoiceXMLModel = new
            {
                ide = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide").Select(ide => new
                {
                    Number = getString(ide.Elements(), "nNF"),
                    InvoiceSerie = getString(ide.Elements(), "serie"),
                    CreationDate = !string.IsNullOrEmpty(getString(ide.Elements(), "dhEmi")) ? getDateTime(ide.Elements(), "dhEmi") : getDateTime(ide.Elements(), "dhSaiEnt"),
                    ExitDate = getDateTime(ide.Elements(), "dhSaiEnt"),
                    FiscalOperationProtection = getString(ide.Elements(), "natOp"),
                    Environment = getString(ide.Elements(), "tpAmb"),
                }).FirstOrDefault(),
                emit = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit").Select(emit => new
                {
                    CNPJ = getString(emit.Elements(), "CNPJ"),
                    CPF = getString(emit.Elements(), "CPF"),
                    Name = getString(emit.Elements(), "xNome"),
                    FantasyName = getString(emit.Elements(), "xFant"),
                    Gri = getString(emit.Elements(), "IE"),
                    Address = new
                    {
                        Name = getString(emit.Element(emit.Name.Namespace + "enderEmit").Elements(), "xLgr"),
                        Number = getString(emit.Element(emit.Name.Namespace + "enderEmit").Elements(), "nro"),
                        Complement = getString(emit.Element(emit.Name.Namespace + "enderEmit").Elements(), "xCpl"),
                        Neighborhood = getString(emit.Element(emit.Name.Namespace + "enderEmit").Elements(), "xBairro"),
                        TownCode = getString(emit.Element(emit.Name.Namespace + "enderEmit").Elements(), "cMun"),
                        Town = getString(emit.Element(emit.Name.Namespace + "enderEmit").Elements(), "xMun"),
                        State = getString(emit.Element(emit.Name.Namespace + "enderEmit").Elements(), "UF"),
                        ZipCode = getString(emit.Element(emit.Name.Namespace + "enderEmit").Elements(), "CEP"),
                        Phone = getString(emit.Element(emit.Name.Namespace + "enderEmit").Elements(), "phone"),
                    }
                }).FirstOrDefault(),
                dest = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest").Select(dest => new
                {
                    CNPJ = getString(dest.Elements(), "CNPJ"),
                    CPF = getString(dest.Elements(), "CPF"),
                    Name = getString(dest.Elements(), "xNome"),
                    Gri = getString(dest.Elements(), "IE"),
                    Address = new
                    {
                        Name = getString(dest.Element(dest.Name.Namespace + "enderDest").Elements(), "xLgr"),
                        Number = getString(dest.Element(dest.Name.Namespace + "enderDest").Elements(), "nro"),
                        Complement = getString(dest.Element(dest.Name.Namespace + "enderDest").Elements(), "xCpl"),
                        Neighborhood = getString(dest.Element(dest.Name.Namespace + "enderDest").Elements(), "xBairro"),
                        TownCode = getString(dest.Element(dest.Name.Namespace + "enderDest").Elements(), "cMun"),
                        Town = getString(dest.Element(dest.Name.Namespace + "enderDest").Elements(), "xMun"),
                        State = getString(dest.Element(dest.Name.Namespace + "enderDest").Elements(), "UF"),
                        ZipCode = getString(dest.Element(dest.Name.Namespace + "enderDest").Elements(), "CEP"),
                        Phone = getString(dest.Element(dest.Name.Namespace + "enderDest").Elements(), "phone"),
                    },
                    Email = getString(dest.Elements(), "email"),
                }).FirstOrDefault(),
                entrega = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "entrega").Select(entrega => new
                {
                    CNPJ = getString(entrega.Elements(), "CNPJ"),
                    CPF = getString(entrega.Elements(), "CPF"),
                    Street = getString(entrega.Elements(), "xLgr"),
                    Number = getString(entrega.Elements(), "nro"),
                    Complement = getString(entrega.Elements(), "xCpl"),
                    Neighborhood = getString(entrega.Elements(), "xBairro"),
                    Town = getString(entrega.Elements(), "xMun"),
                    State = getString(entrega.Elements(), "UF"),
                }).FirstOrDefault(),
                item = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "det")
                            .Select(det =>
                            new
                            {
                                item = GetItemNumber(det),
                            }).ToList(),
                produtoServico = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod").Select(prod => new
                {
                    Code = getString(prod.Elements(), "cProd"),
                    BarCode = getString(prod.Elements(), "cEAN"),
                    Name = getString(prod.Elements(), "xProd"),
                    Cfop = getInt(prod.Elements(), "CFOP"),
                    Unit = getString(prod.Elements(), "uCom"),
                    Quantity = getDouble(prod.Elements(), "qCom"),
                    Ncm = getString(prod.Elements(), "NCM"),
                    UnitPrice = getDouble(prod.Elements(), "vUnCom"),
                    Amount = getDouble(prod.Elements(), "vProd"),
                    DiscountAmount = getDouble(prod.Elements(), "vDesc"),
                    TaxableUnit = getString(prod.Elements(), "uTrib"),
                    Cest = getString(prod.Elements(), "CEST"),
                    TaxableQuantity = getDouble(prod.Elements(), "qTrib"),
                    TaxableUnitPrice = getDouble(prod.Elements(), "vUnTrib"),
                    TaxableBarCode = getString(prod.Elements(), "cEANTrib"),
                }).ToList(),
                imposto = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto")
                            .Select(imposto =>
                            new
                            {
                                item = GetItemNumber(imposto.Parent),
                                totalTaxes = getDouble(imposto.Elements(), "vTotTrib"),
                            }).ToList(),
                duplicates = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "dup").Select(det => new
                {
                    DueDate = getDateTime(det.Elements(), "dVenc"),
                    Amount = getDouble(det.Elements(), "vDup"),
                    AmountReference = getString(det.Elements(), "nDup"),
                }).ToList(),
                totals = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot").Select(total => new
                {
                    baseCalcIcms = getDouble(total.Elements(), "vBC"),
                    icmsValue = getDouble(total.Elements(), "vICMS"),
                    baseCalcIcmsSt = getDouble(total.Elements(), "vBCST"),
                    icmsStvalue = getDouble(total.Elements(), "vST"),
                    totalProductAmount = getDouble(total.Elements(), "vProd"),
                    freightAmount = getDouble(total.Elements(), "vFrete"),
                    discountAmount = getDouble(total.Elements(), "vDesc"),
                    ipiValue = getDouble(total.Elements(), "vIPI"),
                    othersExpensesAmount = getDouble(total.Elements(), "vOutro"),
                    Total = getDouble(total.Elements(), "vNF"),
                }).First(),
            };

            // When the XML has no dup entries under cobr, one installment is added, dated at the
            // issue date and covering the whole vNF total: vNF 150.00 gives a single entry of
            // 150.0 labelled as a single installment.
            if (invoiceXMLModel.duplicates.Count < 1)
                invoiceXMLModel.duplicates.Add(new { DueDate = invoiceXMLModel.ide.CreationDate, Amount = invoiceXMLModel.totals.Total, AmountReference = "IMPORTAÇÃO DE XML - PARCELA UNICA" });

            // The text returned is the parsed XDocument's ToString, not the input, so it comes
            // back indented and without the XML declaration.
            return document.ToString();
        }

    }
}
