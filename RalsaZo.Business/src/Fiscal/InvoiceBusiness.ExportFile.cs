/*
 * Builds export packages of fiscal invoice documents for a date range and returns them as zip
 * bytes, either directly or through a background queue job that uploads the zip. ExportFile
 * chooses one of three builders: authorised XML, cancellation XML or TXT. Each builder loads
 * invoices through InvoiceDataAccess and turns each one into a named InvoiceExportFile.
 * Per-invoice problems and caught exceptions are collected as messages and appended as one extra
 * "erros.txt" entry, so a bad invoice does not stop the export. GetFileNameXml supplies the shared
 * naming scheme, and a per-call dictionary of used names appends numeric suffixes so zip entries
 * stay distinct. Smaller helpers prepare a CTe invoice, update numbering configuration and
 * dispatch XML-based invoice generation.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        #region Exportação e listagem de arquivos

        /// <summary>
        /// Builds export entries from an already loaded invoice list rather than a date range. Only
        /// invoices flagged IsImported are kept, and CFe invoices are skipped. The stored XML is
        /// used as is, with no nfeProc wrapping. Invoices that are not imported are dropped
        /// silently, while imported ones with missing or invalid XML only produce an error line.
        /// </summary>
        private List<InvoiceFileExport> GetFilesXmlImport(List<InvoiceFileExport> invoices)
        {
            List<InvoiceFileExport> rv = new List<InvoiceFileExport>();
            List<string> erros = new List<string>();
            InvoiceFileExport doc = null;
            // Maps each base file name already handed out to the number of repeats seen so far; it
            // is used to make names unique within this one call.
            var nomesArquivos = new Dictionary<string, int>();

            if (erros.Count == 0)
            {
                try
                {
                    foreach (var invoice in invoices)
                    {
                        // Runs for every invoice, including ones skipped just below, before any of
                        // its fields are checked.
                        AfterGetInvoiceExport(invoice);

                        if (invoice.InvoiceModel == (int)InvoiceModelEnum.CFe)
                            continue;

                        // A null IsImported counts as false, so such invoices are left out without
                        // an error message.
                        if (invoice.IsImported.GetValueOrDefault() == true)
                        {
                            if (string.IsNullOrEmpty(invoice.Xml) || !RalsaZo.Utils.Application.IsValidXml(invoice.Xml))
                            {
                                erros.Add($"Não existe XML para a nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                                continue;
                            }

                            // ADContent is the XML's UTF-8 bytes as Base64 text, a second copy of
                            // the same document that is paired with the main file.
                            doc = new InvoiceFileExport
                            {
                                FileName = GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModel,
                                                          InvoiceExportFileTypesEnum.Xml,
                                                          invoice.InvoiceID,
                                                          invoice.IssueDate.ToString("yyyyMMdd"),
                                                          invoice.InvoiceNumber,
                                                          invoice.InvoiceSerie,
                                                          false),
                                Xml = invoice.Xml,
                                ADContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(invoice.Xml))
                            };
                            // Drops the first four characters of the generated name. For the
                            // default prefix "NFe_", a name such as "NFe_7_..." becomes "7_...",
                            // and the AD name then becomes "ADSAT\AD7_...".
                            var name = doc.FileName.Remove(0, 4); // remove NFe
                            // The AD name is built from the name before any duplicate suffix is
                            // added below.
                            doc.ADFileName = $"ADSAT\\AD{name}";
                            // The first use of a name stores 0 and keeps it unchanged. A second
                            // invoice that produces the same name raises the count to 1 and
                            // becomes "..._1.xml", and a third becomes "..._2.xml".
                            if (nomesArquivos.ContainsKey(doc.FileName))
                            {
                                nomesArquivos[doc.FileName] = nomesArquivos[doc.FileName] + 1;
                                doc.FileName = doc.FileName.Substring(0, doc.FileName.LastIndexOf(".xml"))
                                                 + $"_{nomesArquivos[doc.FileName]}.xml";
                            }
                            else
                            {
                                nomesArquivos.Add(doc.FileName, 0);
                            }
                            rv.Add(doc);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the loop. Entries already added are kept, and the message
                    // is reported through erros.txt.
                    logger.WriteError(exception: ex, message: $"Erro no processo de exportação de nota -- {ex.Message}", details: null, method:  MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {ex.Message}");
                }
            }

            // Error messages travel inside the result list as a pseudo-file whose text sits in
            // Xml, one message per CRLF-separated line.
            if (erros.Count > 0)
            {
                doc = new InvoiceFileExport
                {
                    FileName = "erros.txt",
                    Xml = String.Join("\r\n", erros)
                };
                rv.Add(doc);
            }

            return rv;
        }

        /// <summary>
        /// Builds "&lt;prefix&gt;_&lt;invoiceID&gt;_&lt;date&gt;_&lt;serie&gt;_&lt;number&gt;.xml".
        /// The prefix is NFCe, CFe or CTe for those models, and NFe for every other model value.
        /// The number goes through FormatLength(9). Only the XmlCancel type adds "_Cancelamento"
        /// before the extension. The isSat argument does not affect the result.
        /// </summary>
        private string GetFileNameXml(InvoiceModelEnum model, InvoiceExportFileTypesEnum type, int invoiceID, string dateString, long invoiceNumber, string invoiceSerie, bool isSat = false)
        {
            switch (model)
            {
                case InvoiceModelEnum.NFCe:
                    return $"NFCe_{invoiceID}_{dateString}_{invoiceSerie}_{invoiceNumber.FormatLength(9)}{(type == InvoiceExportFileTypesEnum.XmlCancel ? "_Cancelamento" : "")}.xml";

                case InvoiceModelEnum.CFe:
                    return $"CFe_{invoiceID}_{dateString}_{invoiceSerie}_{invoiceNumber.FormatLength(9)}{(type == InvoiceExportFileTypesEnum.XmlCancel ? "_Cancelamento" : "")}.xml";

                case InvoiceModelEnum.CTe:
                    return $"CTe_{invoiceID}_{dateString}_{invoiceSerie}_{invoiceNumber.FormatLength(9)}{(type == InvoiceExportFileTypesEnum.XmlCancel ? "_Cancelamento" : "")}.xml";

                default:
                    return $"NFe_{invoiceID}_{dateString}_{invoiceSerie}_{invoiceNumber.FormatLength(9)}{(type == InvoiceExportFileTypesEnum.XmlCancel ? "_Cancelamento" : "")}.xml";
            }
        }

        /// <summary>
        /// Builds the entries for the chosen export type and zips them in memory, keyed by file
        /// name. It returns null only when the builder returns no entries at all. An invalid range
        /// or an empty period still yields a zip that holds just erros.txt. Any type other than the
        /// three handled ones throws ArgumentException.
        /// </summary>
        public byte[] ExportFile(InvoiceExportFileTypesEnum type, DateTime startDate, DateTime endDate)
        {
            // The elapsed time is logged with the event after zipping. No log entry is written
            // when null is returned.
            Stopwatch timeWatch = Stopwatch.StartNew();
            var files = new List<InvoiceExportFile>();
            switch (type)
            {
                case InvoiceExportFileTypesEnum.Xml:
                    // Each builder runs on a fresh InvoiceBusiness built from the same
                    // installAttributes and logger.
                    files = new InvoiceBusiness(installAttributes, logger).GetFilesXml(startDate, endDate);
                    break;
                case InvoiceExportFileTypesEnum.XmlCancel:
                    files = new InvoiceBusiness(installAttributes, logger).GetFilesXmlCancel(startDate, endDate);
                    break;
                case InvoiceExportFileTypesEnum.Txt:
                    files = new InvoiceBusiness(installAttributes, logger).GetFilesTxt(startDate, endDate);
                    break;
                default:
                    throw new ArgumentException("type");
            }

            if (files.Count == 0)
            {
                return null;
            }
            else
            {
                Dictionary<string, byte[]> filesDict = new Dictionary<string, byte[]>();
                foreach (var file in files)
                {
                    // Entries whose Xml is null are left out of the zip.
                    if (file.Xml != null)
                    {
                        // Dictionary.Add throws on a repeated key, so the builders' name suffixing
                        // is what keeps two invoices from clashing here. Such an exception is not
                        // caught in this method.
                        filesDict.Add(file.FileName, Encoding.UTF8.GetBytes(file.Xml));
                        if (!string.IsNullOrEmpty(file.ADFileName) && !string.IsNullOrEmpty(file.ADContent))
                        {
                            // The AD entry is stored as the UTF-8 bytes of the Base64 text, so
                            // that zip file holds Base64 rather than raw XML.
                            filesDict.Add(file.ADFileName, Encoding.UTF8.GetBytes(file.ADContent));
                        }
                    }                    
                }

                var zipBytes = CompressionHelper.ZipByteArrays(filesDict);
                logger.WriteEvent("exportação arquivo - NFe", $"type={type}, startDate={startDate.ToString("dd/MM/yyyy")}, endDate={endDate.ToString("dd/MM/yyyy")}", MethodBase.GetCurrentMethod(), timeWatch.ElapsedMilliseconds);
                return zipBytes;
            }
        }

        /// <summary>
        /// Builds one XML file per authorised invoice in the range. CFe invoices and invoices with
        /// the Invalido model are exported as stored, and CFe also gets an AD companion file. Every
        /// other model is wrapped in an nfeProc root together with its stored protocol XML. Each
        /// invoice without usable XML, protocol or required node adds an error line and is skipped.
        /// </summary>
        private List<InvoiceExportFile> GetFilesXml(DateTime startDate, DateTime endDate)
        {
            List<InvoiceExportFile> rv = new List<InvoiceExportFile>();
            List<string> erros = new List<string>();
            InvoiceExportFile doc = null;
            var nomesArquivos = new Dictionary<string, int>();

            // Compares against the current date and time, so a start later today is rejected,
            // while a start earlier today is accepted.
            if (startDate > DateTime.Now)
            {
                erros.Add($"Data inicial ({startDate.ToString("dd/MM/yyyy")}) é inválida, essa data deve ser menor que a data de hoje");
            }

            if (erros.Count == 0)
            {
                try
                {
                    // Only the date parts are passed. The final argument false selects the
                    // non-cancellation query, unlike the cancellation builder.
                    var invoices = new InvoiceDataAccess(installAttributes, logger).InvoiceExportWithXmlsList(startDate.Date, endDate.Date, false);
                    if (invoices.Count == 0)
                    {
                        // No early return here: the empty loop that follows leaves this single
                        // message, so the export becomes a zip holding just erros.txt.
                        erros.Add($"Nenhuma nota encontrada no período entre {startDate.ToString("dd/MM/yyyy")} e {endDate.ToString("dd/MM/yyyy")}");
                    }

                    foreach (var invoice in invoices)
                    {
                        AfterGetInvoiceExport(invoice);

                        // IsValidXml must pass before the XmlDocument.LoadXml call further down,
                        // which would throw on malformed text and abort the whole loop.
                        if (string.IsNullOrEmpty(invoice.Xml) || !RalsaZo.Utils.Application.IsValidXml(invoice.Xml))
                        {
                            erros.Add($"Não existe XML para a nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                            continue;
                        }

                        doc = new InvoiceExportFile();
                        // The .Value reads assume the issue date and number are present. A null
                        // value throws, which ends the loop through the catch.
                        doc.FileName = GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID,
                                                      InvoiceExportFileTypesEnum.Xml,
                                                      invoice.InvoiceID,
                                                      invoice.InvoiceIssueDate.Value.ToString("yyyyMMdd"),
                                                      invoice.InvoiceNumber.Value,
                                                      invoice.InvoiceSerie,
                                                      false);

                        if (invoice.InvoiceModelID == (int)InvoiceModelEnum.CFe || invoice.InvoiceModelID == (int)InvoiceModelEnum.Invalido)
                        {
                            doc.Xml = invoice.Xml;
                            if (invoice.InvoiceModelID == (int)InvoiceModelEnum.CFe)
                            {
                                doc.ADContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(invoice.Xml));
                                // The AD name is taken before the duplicate suffix below is
                                // applied.
                                doc.ADFileName = $"AD{doc.FileName}";
                            }
                            if (nomesArquivos.ContainsKey(doc.FileName))
                            {
                                nomesArquivos[doc.FileName] = nomesArquivos[doc.FileName] + 1;
                                doc.FileName = doc.FileName.Substring(0, doc.FileName.LastIndexOf(".xml")) + $"_{nomesArquivos[doc.FileName]}.xml";
                            }
                            else
                            {
                                nomesArquivos.Add(doc.FileName, 0);
                            }
                            rv.Add(doc);
                        }
                        else
                        {
                            // The name is reserved before the protocol and node checks. An invoice
                            // skipped by those checks still takes up a slot, so the next invoice
                            // with the same name gets a suffix.
                            if (nomesArquivos.ContainsKey(doc.FileName))
                            {
                                nomesArquivos[doc.FileName] = nomesArquivos[doc.FileName] + 1;
                                doc.FileName = doc.FileName.Substring(0, doc.FileName.LastIndexOf(".xml")) + $"_{nomesArquivos[doc.FileName]}.xml";
                            }
                            else
                            {
                                nomesArquivos.Add(doc.FileName, 0);
                            }

                            if (string.IsNullOrEmpty(invoice.ProtocolXml))
                            {
                                erros.Add($"Não existe XML do Protocolo para a nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                                continue;
                            }

                            XmlDocument xmlDoc = new XmlDocument();
                            // Setting XmlResolver to null stops LoadXml from resolving external
                            // DTDs or entities referenced by the stored XML.
                            xmlDoc.XmlResolver = null;
                            xmlDoc.LoadXml(invoice.Xml);
                            // Checks whether the document root is an envEvento message rather than
                            // an enviNFe batch. Each kind has its own node extracted below.
                            bool isEnvEvento = xmlDoc.SelectSingleNode("/*[local-name()='envEvento']") != null;

                            StringBuilder xml = new StringBuilder();
                            // Single quotes are turned into double quotes so that both quoting
                            // styles match. "2.00" is checked before "4.00", and anything else
                            // gets a "3.10" wrapper. The first version string found anywhere in
                            // the text decides.
                            if (invoice.Xml.Replace("'", "\"").IndexOf("versao=\"2.00\"") > -1)
                            {
                                xml.Append("<nfeProc versao=\"2.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                            }
                            else if (invoice.Xml.Replace("'", "\"").IndexOf("versao=\"4.00\"") > -1)
                            {
                                xml.Append("<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                            }
                            else
                            {
                                xml.Append("<nfeProc versao=\"3.10\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                            }

                            if (!isEnvEvento)
                            {
                                // Without this check, the chained SelectSingleNode(...).InnerText
                                // calls below would throw NullReferenceException and end the whole
                                // export loop.
                                if (xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']") == null)
                                {
                                    erros.Add($"Nota não possui dados necessários para geração de XML [NFe] da nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                                    continue;
                                }
                                // The protocol text is updated first, while the DigestValue node
                                // still holds its original text. That lets Replace find the old
                                // value and swap in the version with spaces turned into '+'. Doing
                                // the node update first would make the search string already
                                // corrected, so nothing would be replaced.
                                invoice.ProtocolXml = invoice.ProtocolXml.Replace(xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText,
                                    xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText.Replace(" ", "+"));
                                // Spaces are turned back into '+' in the Base64 signature fields:
                                // digest, signature value and certificate. These lines assume the
                                // Signature, SignedInfo, Reference and KeyInfo nodes all exist.
                                xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText =
                                    xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText.Replace(" ", "+");
                                xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText =
                                    xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText.Replace(" ", "+");
                                xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText =
                                    xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText.Replace(" ", "+");
                                // digVal is optional, so it is only rewritten when the node is
                                // present.
                                if (xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='protNFe']/*[local-name()='digVal']") != null)
                                {
                                    xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='protNFe']/*[local-name()='digVal']").InnerText =
                                        xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='protNFe']/*[local-name()='digVal']").InnerText.Replace(" ", "+");
                                }

                                var nodeNfe = xmlDoc.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']");
                                // A document without NFe is already reported and skipped before
                                // the signature fields above are read.
                                if (nodeNfe == null)
                                {
                                    erros.Add($"Nota não possui dados necessários para geração de XML [NFe] da nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                                    continue;
                                }
                                // Only the NFe element is copied. The enviNFe envelope and its
                                // other children are dropped, and the edits above are carried in
                                // OuterXml.
                                xml.Append(nodeNfe.OuterXml);
                            }
                            else
                            {
                                var nodeEvento = xmlDoc.SelectSingleNode("/*[local-name()='envEvento']");
                                if (nodeEvento == null)
                                {
                                    erros.Add($"Nota não possui dados necessários para geração de XML da nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                                    continue;
                                }
                                // For event documents, the whole envEvento root is copied
                                // unchanged, with no signature rewriting.
                                xml.Append(nodeEvento.OuterXml);
                            }
                            // The protocol is appended as raw text after the document node, inside
                            // the same nfeProc root.
                            xml.Append(invoice.ProtocolXml);

                            xml.Append("</nfeProc>");

                            doc.Xml = xml.ToString();
                            rv.Add(doc);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged with the requested range. The invoices processed before
                    // the failure keep their entries.
                    logger.WriteError(exception: ex, 
                                      message: $"Erro no processo de exportação de nota -- {ex.Message}", 
                                      details: $"StartDate={startDate.ToString("dd/MM/yyyy")}, EndDate={endDate.ToString("dd/MM/yyyy")}", 
                                      method:  MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {ex.Message}");
                }
            }

            if (erros.Count > 0)
            {
                doc = new InvoiceExportFile();
                doc.FileName = "erros.txt";
                doc.Xml = String.Join("\r\n", erros);
                rv.Add(doc);
            }

            return rv;
        }

        /// <summary>
        /// Builds one file per cancelled invoice in the range. The stored cancel XML is used as is
        /// for CFe, Invalido, or text that already contains "procEventoNFe". Otherwise the evento
        /// node is wrapped in a procEventoNFe root with the cancellation protocol. There is no
        /// duplicate-name tracking, so repeated names reach ExportFile unchanged.
        /// </summary>
        private List<InvoiceExportFile> GetFilesXmlCancel(DateTime startDate, DateTime endDate)
        {
            var rv = new List<InvoiceExportFile>();
            List<string> erros = new List<string>();
            InvoiceExportFile doc = null;

            // Only calendar dates are compared here, so any start time on today's date passes.
            if (startDate.Date > DateTime.Now.Date)
            {
                erros.Add($"Data inicial ({startDate.ToString("dd/MM/yyyy")}) é inválida, essa data deve ser menor que a data de hoje");
            }

            if (erros.Count == 0)
            {
                try
                {
                    // The dates are passed with their time parts, and true selects cancelled
                    // invoices.
                    var invoices = new InvoiceDataAccess(installAttributes, logger).InvoiceExportWithXmlsList(startDate, endDate, true);

                    if (invoices.Count == 0)
                    {
                        erros.Add($"Nenhuma nota encontrada no período entre {startDate.ToString("dd/MM/yyyy")} e {endDate.ToString("dd/MM/yyyy")}");
                    }

                    foreach (var invoice in invoices)
                    {
                        AfterGetInvoiceExport(invoice);

                        // Only emptiness is checked. Malformed cancel XML throws in LoadXml below
                        // and ends the loop through the catch.
                        if (string.IsNullOrEmpty(invoice.CancelXml))
                        {
                            erros.Add($"Não existe XML para a nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                            continue;
                        }

                        doc = new InvoiceExportFile();
                        // The name uses the Xml type, so it carries no "_Cancelamento" suffix. The
                        // date part comes from the cancel date, and a null cancel date or number
                        // throws.
                        doc.FileName = GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModelID,
                                                      InvoiceExportFileTypesEnum.Xml,
                                                      invoice.InvoiceID,
                                                      invoice.InvoiceCancelDate.Value.ToString("yyyyMMdd"),
                                                      invoice.InvoiceNumber.Value,
                                                      invoice.InvoiceSerie,
                                                      false);

                        // A text search for "procEventoNFe" anywhere in the cancel XML is enough
                        // to treat it as already complete.
                        if (invoice.InvoiceModelID == (int)InvoiceModelEnum.CFe || invoice.InvoiceModelID == (int)InvoiceModelEnum.Invalido || invoice.CancelXml.IndexOf("procEventoNFe") > -1)
                        {
                            doc.Xml = invoice.CancelXml;
                            rv.Add(doc);
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(invoice.CancelProtocolXml))
                            {
                                erros.Add($"Não existe XML do Protocolo para a nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                                continue;
                            }

                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.XmlResolver = null;
                            xmlDoc.LoadXml(invoice.CancelXml);

                            StringBuilder xml = new StringBuilder();
                            xml.Append("<procEventoNFe versao=\"1.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");

                            // Only the first evento child of an envEvento root is used. A document
                            // with another root fails this lookup and is reported.
                            var nodeEvento = xmlDoc.SelectSingleNode("/*[local-name()='envEvento']/*[local-name()='evento']");
                            if (nodeEvento == null)
                            {
                                erros.Add($"Nota não possui dados necessários para geração de XML [evento] da nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                                continue;
                            }

                            xml.Append(nodeEvento.OuterXml);
                            xml.Append(invoice.CancelProtocolXml);
                            xml.Append("</procEventoNFe>");

                            doc.Xml = xml.ToString();
                            rv.Add(doc);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.WriteError(exception: ex, 
                                      message: $"Erro no processo de exportação de nota -- {ex.Message}",
                                      details: $"StartDate={startDate.ToString("dd/MM/yyyy")}, EndDate={endDate.ToString("dd/MM/yyyy")}",
                                      method:  MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {ex.Message}");
                }
            }

            if (erros.Count > 0)
            {
                doc = new InvoiceExportFile();
                doc.FileName = "erros.txt";
                doc.Xml = String.Join("\r\n", erros);
                rv.Add(doc);
            }

            return rv;
        }

        /// <summary>
        /// Builds one ".txt" file per invoice in the range, each wrapping that invoice's stored XML
        /// in NF_EXPORT and NF elements. The ids come from a comma-separated string, and each
        /// invoice is reloaded with its XMLs. An invoice without a number is reported, logged and
        /// skipped.
        /// </summary>
        private List<InvoiceExportFile> GetFilesTxt(DateTime startDate, DateTime endDate)
        {
            var rv = new List<InvoiceExportFile>();
            List<string> erros = new List<string>();
            InvoiceExportFile doc = null;

            if (startDate > DateTime.Now)
            {
                erros.Add($"Data inicial ({startDate.ToString("dd/MM/yyyy")}) é inválida, essa data deve ser menor que a data de hoje");
            }

            // The id lookup runs even when the start date was already rejected above. Its result
            // is only used when there are no errors.
            var idsInvoices = new InvoiceDataAccess(installAttributes, logger).GetInvoiceListByPeriod(InvoiceExportFileTypesEnum.Txt, startDate, endDate);

            if (String.IsNullOrEmpty(idsInvoices))
            {
                erros.Add($"Nenhuma nota encontrada no período entre {startDate.ToString("dd/MM/yyyy")} e {endDate.ToString("dd/MM/yyyy")}");
            }

            if (erros.Count == 0)
            {
                try
                {
                    // Drops the last character of the id list before splitting. For example,
                    // "12,15," becomes "12,15", which yields ids 12 and 15.
                    idsInvoices = idsInvoices.Remove(idsInvoices.Length - 1, 1);

                    // Convert.ToInt32 throws on any token that is not a number. The catch then
                    // reports it, and no files from this call are produced.
                    foreach (var id in idsInvoices.Split(',').Select(x => Convert.ToInt32(x)).ToArray())
                    {
                        // Each id is loaded separately, one data access call per invoice.
                        var invoice = new InvoiceBusiness(installAttributes, logger).GetWithXmls(id);

                        if (!invoice.InvoiceNumber.HasValue)
                        {
                            erros.Add($"Encontrada uma nota sem o número, será ignorada. (id_invoice={id})");
                            logger.WriteError(exception: null, 
                                              message: $"Erro na exportação de txt da nota. Nota inválida, não possui o número de nota.", 
                                              details: $"invoice={id}", 
                                              method:  MethodBase.GetCurrentMethod());
                            continue;
                        }

                        // The StringBuilder starts with the declaration text, and AppendLine adds
                        // "<NF_EXPORT>" right after it on the same line.
                        StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                        xml.AppendLine("<NF_EXPORT>");

                        doc = new InvoiceExportFile();

                        string invoiceXml = invoice.Xml;
                        // The declaration is removed from the invoice XML so the combined text has
                        // only the declaration at its top. Only the exact spellings listed are
                        // matched.
                        invoiceXml = invoiceXml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>", "");
                        invoiceXml = invoiceXml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                        invoiceXml = invoiceXml.Replace("<?xml version='1.0' encoding='UTF-8'?>", "");
                        invoiceXml = invoiceXml.Replace("<?xml version='1.0' encoding='UTF-8'?>", "");

                        xml.AppendLine("<NF>");
                        xml.AppendLine(invoiceXml);
                        xml.AppendLine("</NF>");
                        xml.AppendLine("</NF_EXPORT>");
                        // The name uses the invoice id, so repeated ids in the list would produce
                        // duplicate keys in ExportFile.
                        doc.FileName = "NFe_Export_" + id.ToString() + ".txt";
                        doc.Xml = xml.ToString();
                        rv.Add(doc);
                    }
                }
                catch (Exception ex)
                {
                    logger.WriteError(exception: ex, 
                                      message: $"Erro no processo de exportação de nota -- {ex.Message}", 
                                      details:  $"StartDate={startDate.ToString("dd/MM/yyyy")}, EndDate={endDate.ToString("dd/MM/yyyy")}", 
                                      method:  MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {ex.Message}");
                }
            }

            if (erros.Count > 0)
            {
                doc = new InvoiceExportFile();
                doc.FileName = "erros.txt";
                doc.Xml = String.Join("\r\n", erros);
                rv.Add(doc);
            }

            return rv;
        }

        #endregion

        #region Export em background

        /// <summary>
        /// Queue handler that exports a request in the background and uploads the resulting zip. A
        /// null zip counts as success with a "no data" message and nothing is uploaded. Any
        /// exception is caught, logged with the queue id and returned as a failure message, so this
        /// method does not throw to the queue.
        /// </summary>
        public QueueProcessResponse BackgroundProcessXmlExportQueue(string queueID, string requestJson)
        {
            var rv = new QueueProcessResponse();
            BackgroundProcessExportXmlRequest request = null;
            try
            {
                // A payload that deserialises to null is turned into an exception, so it goes
                // through the same failure path as other errors.
                request = JsonHelper.Deserialize<BackgroundProcessExportXmlRequest>(requestJson);
                if (request == null)
                {
                    throw new InvalidOperationException("Deserialize requestJson resultou em BackgroundProcessExportXmlRequest=null");
                }
                var xmlExportZip = ExportXMLs(request);
                if (xmlExportZip == null)
                {
                    rv.IsSuccess = true;
                    rv.ResponseMessage = $"Não existem dados para esse período";
                    return rv;
                }
                // The object name includes queueID, so each queue job gets its own zip. The URL
                // that UploadByteArray returns is given back to the caller in ResponseUrl.
                var urlDownload = AmazonHelper.UploadByteArray(AmazonHelper.S3Places.ERP, installAttributes.ClientId, $"exportacao_xml-{queueID}.zip", xmlExportZip, null);

                rv.IsSuccess = true;
                rv.ResponseUrl = urlDownload;
                return rv;
            }
            catch (Exception ex)
            {
                var errorMessage = $"Erro ao processar Exportação de XML em background -- {ex.Message}";
                logger.WriteError(exception: ex, 
                                  message: errorMessage, 
                                  details: $"QueueID={queueID}", 
                                  method:  MethodBase.GetCurrentMethod());
                rv.IsSuccess = false;
                rv.ResponseMessage = errorMessage;
                return rv;
            }
        }


        /// <summary>
        /// Same export and error handling as the queue handler, but the zip bytes are returned in
        /// the response instead of being uploaded. Errors are logged with the client id.
        /// </summary>
        public InvoiceXmlDownload XmlExportMonitor(BackgroundProcessExportXmlRequest request)
        {
            var rv = new InvoiceXmlDownload();
            try
            {
                var xmlExportZip = ExportXMLs(request);
                if (xmlExportZip == null)
                {
                    rv.IsSuccess = true;
                    rv.ResponseMessage = $"Não existem dados para esse período";
                    return rv;
                }

                rv.IsSuccess = true;
                rv.InvoiceZipContent = xmlExportZip;
                return rv;
            }
            catch (Exception ex)
            {
                var errorMessage = $"Erro ao processar Exportação de XML via monitor -- {ex.Message}";
                logger.WriteError(exception: ex, 
                                  message: errorMessage, 
                                  details: $"InstallID={installAttributes.ClientId}", 
                                  method: MethodBase.GetCurrentMethod());
                rv.IsSuccess = false;
                rv.ResponseMessage = errorMessage;
                return rv;
            }
        }

        #endregion

        /// <summary>
        /// Passes the numbering update straight to the data layer. The inHomologation value may be
        /// null.
        /// </summary>
        public void UpdateInvoiceNumberFiscalConfiguration(int invoiceModel, long invoiceNumber, bool incrementNumber = false, bool? inHomologation = false)
        {
            new InvoiceDataAccess(installAttributes, logger).UpdateInvoiceNumberFiscalConfiguration(invoiceModel, invoiceNumber, incrementNumber, inHomologation);
        }

        /// <summary>
        /// Prepares an unsaved CTe invoice with one zero-value item of amount 1 and the company as
        /// carrier. The company must have a billing address; otherwise it throws before the carrier
        /// is built. OperationTypeID is fixed at 2.
        /// </summary>
        public Invoice BuildInvoiceForCte()
        {
            Invoice invoice = new Invoice();
            invoice.InvoiceModel = (int)InvoiceModelEnum.CTe;
            invoice.OperationTypeID = 2;
            invoice.OriginID = (int)InvoiceOriginEnum.SaleOrder;

            // The item is obtained from ItemBusiness.CreateFakeItemForCte, and its ItemID is
            // copied onto the invoice line.
            Item itemFakeCte = new ItemBusiness(installAttributes, logger).CreateFakeItemForCte();
            invoice.Items = new List<InvoiceItem> { new InvoiceItem() { Value = 0, Amount = 1, Item = itemFakeCte, ItemID = itemFakeCte.ItemID } };

            Company company = new CompanyBusiness(installAttributes, logger).GetFull();
            if (company.BillingAddress == null)
            {
                throw new ArgumentNullException("Para completar essa operação, é necessário cadastrar o endereço de faturamento da empresa.");
            }

            // The carrier fields copy the company's tax identifiers and billing address. The whole
            // address object is also kept in CarrierAddress.
            invoice.InvoiceCarrier = new InvoiceCarrier()
            {
                CnpjCpf = company.CNPJ,
                Name = company.AlternativeName,
                Ie = company.IE,
                Crt = company.CrtNumber,
                Address = company.BillingAddress.Address,
                City = company.BillingAddress.City,
                State = company.BillingAddress.State,
                Zipcode = company.BillingAddress.Zipcode,
                CarrierAddress = company.BillingAddress,
            };
            return invoice;
        }

        /// <summary>
        /// Dispatches XML-based invoice generation by model. Only NFe and NFCe are handled; any
        /// other model value returns without doing anything.
        /// </summary>
        public void GenerateInvoiceFromXml(string xml, int orderID, int invoiceID, InvoiceOriginEnum orderOrigin, InvoiceModelEnum invoiceModelID)
        {
            switch (invoiceModelID)
            {
                case (InvoiceModelEnum.NFe):
                    {
                        GenerateInvoiceNFeFromXml(xml, orderID, invoiceID, orderOrigin);
                        break;
                    }
                case (InvoiceModelEnum.NFCe):
                    {
                        GenerateInvoiceNFCeFromXml(xml, orderID, invoiceID, orderOrigin);
                        break;
                    }

            }
        }
    }
}
