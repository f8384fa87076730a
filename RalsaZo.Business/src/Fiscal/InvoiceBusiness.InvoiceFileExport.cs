/*
 * Turns stored invoice records into export files, each an InvoiceFileExport holding a file name,
 * XML text and, for CFe, base64 AD content. GetInvoiceFileExport builds one file: it regenerates
 * unusable XML through InvoiceIssuerBusiness, then either exports the XML as stored or joins the
 * signed document, or a cancellation event, with its protocol under a version-specific Proc root.
 * ListInvoiceFileExport runs it over a batch, and the other batch methods build cancellation
 * files, a TXT wrapper and several CFe selections. Each batch method passes every invoice through
 * AfterGetInvoiceExport and collects failures into a trailing "erros.txt" entry instead of
 * throwing. RecoveryXml fetches a stored envelope by name and returns an empty string on failure.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using System.Linq;
using RalsaZo.Library;
using System.Xml.XPath;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        /// <summary>
        /// Fetches a stored XML file named from the invoice's Danfe value and returns it as text,
        /// with xmlType choosing which file. Any exception from the download or the decoding gives
        /// an empty string. Any xmlType other than Envelope and AnswerEnvelope also gives an empty
        /// string, so callers cannot tell a missing file from an unsupported type.
        /// </summary>
        private string RecoveryXml(InvoiceFileExport invoiceExport, NfXmlTypeEnum xmlType)
        {
            string fileData;
            // Built for each call from the installation attributes and logger of this instance;
            // both switch branches use it for the download.
            var invoiceIssuerBusiness = new InvoiceIssuerBusiness(installAttributes, logger);
            switch (xmlType)
            {
                case NfXmlTypeEnum.Envelope:
                    try
                    {
                        var arquivoXml = invoiceExport.Danfe;
                        var dataExtension = ".xml";

                        // The stored object name is the Danfe value plus ".xml"; for example, a
                        // Danfe of "abc" requests "abc.xml".
                        var dataName = arquivoXml + dataExtension;

                        var downloadResponse = invoiceIssuerBusiness.DownloadXmlS3(dataName);

                        // Encoding.Default depends on the runtime: UTF-8 on .NET Core and later,
                        // the system ANSI code page on .NET Framework. Non-ASCII characters decode
                        // as expected only when that encoding matches the stored bytes.
                        fileData = Encoding.Default.GetString(downloadResponse);
                    }
                    catch
                    {
                        // Any failure, a missing file included, comes back as an empty string
                        // instead of an exception.
                        fileData = string.Empty;
                    }
                    break;
                case NfXmlTypeEnum.AnswerEnvelope:
                    try
                    {
                        // The answer envelope is looked up as the Danfe value, a hyphen, the
                        // enum's description and ".xml".
                        var arquivoXml = invoiceExport.Danfe + "-" + NfXmlTypeEnum.AnswerEnvelope.GetDescription();
                        var dataExtension = ".xml";
                        var dataName = arquivoXml + dataExtension;

                        var downloadResponse = invoiceIssuerBusiness.DownloadXmlS3(dataName);

                        fileData = Encoding.Default.GetString(downloadResponse);
                    }
                    catch
                    {
                        fileData = string.Empty;
                    }
                    break;
                default:
                    return string.Empty;
            }

            return fileData;

        }
        /// <summary>
        /// Runs GetInvoiceFileExport for each invoice and keeps going after a failure. The
        /// exception is logged and its message collected, so one bad invoice does not stop the
        /// rest. Results keep the input order, and a final "erros.txt" entry lists every message
        /// when there were any.
        /// </summary>
        private List<InvoiceFileExport> ListInvoiceFileExport(List<InvoiceFileExport> invoices)
        {
            var listInvoiceFile = new List<InvoiceFileExport>();
            var erros = new List<string>();
            InvoiceFileExport atual = null;

            // Counts repeats of each generated name so that duplicates get distinct names. The
            // first occurrence is stored with 0 and keeps its name, and each later one takes the
            // next number.
            var fileNames = new Dictionary<string, int>();

            foreach (var inv in invoices)
            {
                try
                {
                    atual = GetInvoiceFileExport(inv);
                    if (fileNames.ContainsKey(atual.FileName))
                    {
                        fileNames[atual.FileName]++;
                        // Cuts the name at its last ".xml" and appends the running count, so a
                        // second "x.xml" becomes "x_1.xml" and a third "x_2.xml". The key stays
                        // the original name. A name without ".xml" gives Substring a length of -1
                        // and throws, which the catch turns into an error line.
                        atual.FileName = $"{atual.FileName.Substring(0, atual.FileName.LastIndexOf(".xml"))}_{fileNames[atual.FileName]}" + $".xml";
                    }
                    else
                    {
                        fileNames.Add(atual.FileName, 0);
                    }
                    listInvoiceFile.Add(atual);
                }
                catch (Exception exe)
                {
                    logger.WriteError(exe, $"Erro no processo de exportação de nota -- {exe.Message}", null, MethodBase.GetCurrentMethod());
                    erros.Add(exe.Message);
                }
            }

            // The messages are joined with CRLF into a text entry that travels in the same list as
            // the XML files, always last.
            if (erros.Count > 0)
            {
                atual = new InvoiceFileExport()
                {
                    FileName = "erros.txt",
                    Xml = string.Join("\r\n", erros),
                };
                listInvoiceFile.Add(atual);
            }

            return listInvoiceFile;
        }

        /// <summary>
        /// Builds one export file for an invoice and throws InvalidOperationException when the XML
        /// or required data is missing; batch callers turn that into an error line. NFSe and CFe
        /// return the XML as it stands. For the other models, the signed document or cancellation
        /// event and the protocol XML are joined under a Proc root whose version comes from the
        /// source text.
        /// </summary>
        public InvoiceFileExport GetInvoiceFileExport(InvoiceFileExport invoice)
        {
            InvoiceFileExport response = null;

            // Runs before any check below, so the checks see the invoice as this call leaves it.
            AfterGetInvoiceExport(invoice);

            // XML that contains "distDFeInt" is handled like missing or invalid XML and is
            // regenerated from the stored entity.
            if (string.IsNullOrEmpty(invoice.Xml) || !Application.IsValidXml(invoice.Xml) || invoice.Xml.Contains("distDFeInt"))
            {
                // The entity is reloaded with its XMLs and passed to GenerateXmlInvoiceIssuer.
                // Only a successful response's request XML replaces invoice.Xml, and a failed
                // response aborts this invoice.
                var invoiceEntity = GetWithXmls(invoice.InvoiceID);

                var invoiceIssuerBusiness = new InvoiceIssuerBusiness(installAttributes, logger);
                
                var generateResponse = invoiceIssuerBusiness.GenerateXmlInvoiceIssuer(invoiceEntity, ApplicationEnum.Webobjects);

                if (!generateResponse.success)
                {
                    throw new InvalidOperationException($"Não existe XML para a nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                }
                
                // Writes to the caller's object, so the caller also sees the regenerated XML after
                // this method returns.
                invoice.Xml = generateResponse.file.request.xml;
            }

            // The name is computed once, from model, ID, issue date as yyyyMMdd, number and
            // series, and every return path below reuses it.
            response = new InvoiceFileExport()
            {
                FileName = GetFileNameXml((InvoiceModelEnum)invoice.InvoiceModel, InvoiceExportFileTypesEnum.Xml, invoice.InvoiceID,
                        invoice.IssueDate.ToString("yyyyMMdd"),
                        invoice.InvoiceNumber,
                        invoice.InvoiceSerie),
            };

            // NFSe and CFe skip the envelope assembly entirely.
            if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe || invoice.InvoiceModel == (int)InvoiceModelEnum.CFe)
            {
                response.Xml = invoice.Xml;
                if(invoice.InvoiceModel == (int)InvoiceModelEnum.CFe)
                {
                    // The AD content is the UTF-8 bytes of the XML encoded as base64, and its file
                    // name is the export name prefixed with "AD".
                    response.ADContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(invoice.Xml));
                    response.ADFileName = $"AD{response.FileName}";
                }
                return response;
            }
            else if (string.IsNullOrEmpty(invoice.ProtocolXml) || string.Equals(invoice.ProtocolXml, "Não se aplica."))
            {
                // Reached when the protocol is empty or equals the literal marker text. For these
                // models that means there is no protocol, which is an error except in the case
                // below.
                if (invoice.InvoiceModel != (int)InvoiceModelEnum.CFe)
                {
                    // Only for this ClientId, and only when the XML already contains "protNFe",
                    // the document is exported whole after repairing the listed elements, rather
                    // than being rebuilt from a separate protocol.
                    if(installAttributes.ClientId == 710557 && invoice.Xml.Contains("protNFe"))
                    {
                        // The loop compares each element's qualified Name against these strings,
                        // so a prefixed element such as "ds:DigestValue" would not match.
                        var lista = new List<string>()
                        {
                            "digVal",
                            "DigestValue",
                            "SignatureValue",
                            "X509Certificate",
                            "dhSaiEnt",
                            "dhEmi",
                        };
                        var doc = new XmlDocument();
                        doc.LoadXml(invoice.Xml);
                        var nodeList = doc.SelectNodes("//*");
                        foreach (XmlElement nodeName in nodeList)
                        {
                            if (lista.Contains(nodeName.Name))
                            {
                                // Replaces every space with '+'. Base64 text and "+hh:mm" timezone
                                // offsets contain '+' but no spaces, so a space in these values is
                                // treated as a lost '+'.
                                nodeName.InnerText = nodeName.InnerText.Replace(" ", "+");
                            }
                        }
                        response.Xml = doc.OuterXml;

                        return response;
                    }
                    
                        // Thrown for every remaining model that has no usable protocol, including
                        // this ClientId when its XML lacks "protNFe".
                        throw new InvalidOperationException($"Não existe XML do Protocolo para a nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                }
            }

            // From here on, the model is neither NFSe nor CFe and a protocol is present.
            var xmlNFe = new XmlDocument();
            xmlNFe.LoadXml(invoice.Xml);

            // A root envEvento element marks the XML as an event. The event is then copied whole
            // below, and none of the signature or date repairs run on it.
            var isCancel = xmlNFe.SelectSingleNode("/*[local-name()='envEvento']") != null;

            // The paths start at nfeProc when that text appears anywhere in the XML, otherwise at
            // enviNFe. Their local-name() tests ignore namespaces and prefixes.
            var tagName = invoice.Xml.Contains("nfeProc") ? "nfeProc" : "enviNFe";
            var digestValueXPath = $"/*[local-name()='{tagName}']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']";
            var signatureValueXPath = $"/*[local-name()='{tagName}']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignatureValue']";
            var x509CertificateValueXPath = $"/*[local-name()='{tagName}']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']";
            var dhEmiDateTimeValueXPath = $"/*[local-name()='{tagName}']/*[local-name()='NFe']/*[local-name()='infNFe']/*[local-name()='ide']/*[local-name()='dhEmi']";
            var dhSaintEntDateTimeXPath = $"/*[local-name()='{tagName}']/*[local-name()='NFe']/*[local-name()='infNFe']/*[local-name()='ide']/*[local-name()='dhSaiEnt']";
            var digValDigestValueValueXPath = $"/*[local-name()='{tagName}']/*[local-name()='protNFe']/*[local-name()='digVal']";
            // This selects the whole NFe element under the root, and that element is what gets
            // copied into the new envelope.
            var nfeCompleteXpath = $"/*[local-name()='{tagName}']/*[local-name()='NFe']";
            // Used as the prefix of the wrapper root and of its namespace: "nfe" gives nfeProc.
            var filesCreate = "nfe";

            // CTe paths start from a CTe root instead. The dates sit under infCte, the protocol
            // digest is looked for under enviCTe/protCTe, and the wrapper becomes cteProc.
            if (invoice.InvoiceModel == (int)InvoiceModelEnum.CTe)
            {
                digestValueXPath = $"/*[local-name()='CTe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']";
                signatureValueXPath = $"/*[local-name()='CTe']/*[local-name()='Signature']/*[local-name()='SignatureValue']";
                x509CertificateValueXPath = $"/*[local-name()='CTe']/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']";
                dhEmiDateTimeValueXPath = $"/*[local-name()='CTe']/*[local-name()='infCte']/*[local-name()='ide']/*[local-name()='dhEmi']";
                dhSaintEntDateTimeXPath = $"/*[local-name()='CTe']/*[local-name()='infCte']/*[local-name()='ide']/*[local-name()='dhSaintEnt']";
                digValDigestValueValueXPath = $"/*[local-name()='enviCTe']/*[local-name()='protCTe']/*[local-name()='digVal']";
                nfeCompleteXpath = $"/*[local-name()='CTe']";
                filesCreate = "cte";
            }

            var builder = new StringBuilder();

            // The header always declares UTF-8, whatever the source XML declared.
            builder.Append($"<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");

            // Single quotes are first turned into double, and the whole XML is searched in a fixed
            // order. A document containing versao='4.00' becomes versao="4.00" and gets a 4.00
            // wrapper. One containing both 2.00 and 4.00 gets 2.00, and one with neither is
            // labelled 3.10.
            if(invoice.Xml.Replace("'", "\"").IndexOf("versao=\"2.00\"") > -1)
            {
                builder.Append($"<{filesCreate}Proc versao=\"2.00\" xmlns=\"http://www.portalfiscal.inf.br/{filesCreate}\">");
            }
            else if (invoice.Xml.Replace("'", "\"").IndexOf("versao=\"4.00\"") > -1)
            {
                builder.Append($"<{filesCreate}Proc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/{filesCreate}\">");
            }
            else 
            {
                builder.Append($"<{filesCreate}Proc versao=\"3.10\" xmlns=\"http://www.portalfiscal.inf.br/{filesCreate}\">");
            }

            if (!isCancel)
            {
                // The document's original DigestValue text is looked up inside ProtocolXml and
                // replaced there with its '+' form. This must happen before the document's own
                // value is repaired below, or the search would look for text that is already
                // changed. Failures here, such as an empty DigestValue that String.Replace
                // rejects, are ignored.
                try
                {
                    if (xmlNFe.SelectSingleNode(digestValueXPath) != null)
                        invoice.ProtocolXml = invoice.ProtocolXml.Replace(xmlNFe.SelectSingleNode(digestValueXPath).InnerText, xmlNFe.SelectSingleNode(digestValueXPath).InnerText.Replace(" ", "+"));
                }
                catch { }
                // Each signature and date value is repaired in place, and only when its node
                // exists, so layouts that lack a node pass through unchanged.
                if (xmlNFe.SelectSingleNode(digestValueXPath) != null)
                    xmlNFe.SelectSingleNode(digestValueXPath).InnerText = xmlNFe.SelectSingleNode(digestValueXPath).InnerText.Replace(" ", "+");
                if (xmlNFe.SelectSingleNode(signatureValueXPath) != null)
                    xmlNFe.SelectSingleNode(signatureValueXPath).InnerText = xmlNFe.SelectSingleNode(signatureValueXPath).InnerText.Replace(" ", "+");
                if (xmlNFe.SelectSingleNode(x509CertificateValueXPath) != null)
                    xmlNFe.SelectSingleNode(x509CertificateValueXPath).InnerText = xmlNFe.SelectSingleNode(x509CertificateValueXPath).InnerText.Replace(" ", "+");
                // dhEmi is absent in older layouts, so it is only repaired when present.
                if (xmlNFe.SelectSingleNode(dhEmiDateTimeValueXPath) != null)
                    xmlNFe.SelectSingleNode(dhEmiDateTimeValueXPath).InnerText = xmlNFe.SelectSingleNode(dhEmiDateTimeValueXPath).InnerText.Replace(" ", "+");
                if (xmlNFe.SelectSingleNode(dhSaintEntDateTimeXPath) != null)
                    xmlNFe.SelectSingleNode(dhSaintEntDateTimeXPath).InnerText = xmlNFe.SelectSingleNode(dhSaintEntDateTimeXPath).InnerText.Replace(" ", "+");
                if (xmlNFe.SelectSingleNode(digValDigestValueValueXPath) != null)
                    xmlNFe.SelectSingleNode(digValDigestValueValueXPath).InnerText = xmlNFe.SelectSingleNode(digValDigestValueValueXPath).InnerText.Replace(" ", "+");

                // Without the document node there is nothing to wrap, so this invoice fails as a
                // whole instead of producing an empty envelope.
                var nfeNode = xmlNFe.SelectSingleNode(nfeCompleteXpath);
                if (nfeNode == null)
                {
                    throw new InvalidOperationException($"Nota não possui dados necessários para geração de XML da nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                }
                // OuterXml includes the values repaired above, because they were written into
                // xmlNFe itself.
                builder.Append($"{nfeNode.OuterXml}");
            }
            else
            {
                // The event is copied whole from the root, with none of the repairs above applied.
                var nfeNode = xmlNFe.SelectSingleNode("/*[local-name()='envEvento']");
                if (nfeNode == null)
                {
                    throw new InvalidOperationException($"Nota não possui dados necessários para geração de XML da nota número {invoice.InvoiceNumber}. (id_invoice={invoice.InvoiceID})");
                }
                builder.Append($"{nfeNode.OuterXml}");
            }

            // The protocol is parsed on its own, and LoadXml throws XmlException unless it is
            // well-formed.
            xmlNFe = new XmlDocument();
            xmlNFe.LoadXml(invoice.ProtocolXml);

            // GetElementsByTagName matches names as written, so only unprefixed protNFe or protCTe
            // elements are found, at any depth, and the first match of each is used.
            var protocoloNfe = xmlNFe.GetElementsByTagName("protNFe").Item(0);
            var protocoloCte = xmlNFe.GetElementsByTagName("protCTe").Item(0);
            // When neither element is found, the protocol text is appended exactly as stored.
            if (protocoloNfe == null && protocoloCte == null)
            {
                builder.Append($"{invoice.ProtocolXml}");
            }
            else
            {
                // When both elements are present, protCTe takes precedence.
                if(protocoloCte != null)
                {
                    builder.Append(protocoloCte.OuterXml);
                }
                else
                {
                    builder.Append(protocoloNfe.OuterXml);
                }
            }

            // The closing tag uses the same prefix as the opening one, for example "<nfeProc
            // ...>...</nfeProc>".
            builder.Append($"</{filesCreate}Proc>");

            response.Xml = builder.ToString();

            return response;
        }
        /// <summary>
        /// Builds cancellation files for a batch. NFSe, CFe and XML already containing
        /// procEventoNFe are exported as stored, and the rest are wrapped in procEventoNFe or
        /// procEventoCTe with the event node and the cancellation protocol. A missing CancelXml or
        /// event node adds an error line and skips the invoice. An exception stops the loop: the
        /// files made so far are kept and its message becomes the last error.
        /// </summary>
        private List<InvoiceFileExport> GetFilesXmlCancel(List<InvoiceFileExport> invoices)
        {
            var listInvoiceFile = new List<InvoiceFileExport>();
            var erros = new List<string>();
            InvoiceFileExport atual = null;

            if (erros.Count == 0)
            {
                try
                {
                    foreach (var inv in invoices)
                    {
                        AfterGetInvoiceExport(inv);
                        if (string.IsNullOrEmpty(inv.CancelXml))
                        {
                            erros.Add($"Não existe XML para a nota número {inv.InvoiceNumber}. (id_invoice={inv.InvoiceID})");
                        }
                        else
                        {
                            // The date part of the name is the cancel date, or an empty string
                            // when CancelDate has no value.
                            atual = new InvoiceFileExport()
                            {
                                FileName = GetFileNameXml((InvoiceModelEnum)inv.InvoiceModel, InvoiceExportFileTypesEnum.Xml, inv.InvoiceID,
                                    inv.CancelDate.HasValue ? inv.CancelDate.Value.ToString("yyyyMMdd") : string.Empty,
                                    inv.InvoiceNumber,
                                    inv.InvoiceSerie),
                            };

                            // "procEventoNFe" anywhere in the text marks an event that is already
                            // wrapped, so it passes through as is and is not wrapped twice.
                            if (inv.InvoiceModel == (int)InvoiceModelEnum.NFSe || inv.InvoiceModel == (int)InvoiceModelEnum.CFe || inv.CancelXml.IndexOf("procEventoNFe") > -1)
                            {
                                atual.Xml = inv.CancelXml;
                                listInvoiceFile.Add(atual);
                            }
                            else
                            {
                                var xmlDocument = new XmlDocument();
                                xmlDocument.LoadXml(inv.CancelXml);

                                // Unlike GetInvoiceFileExport, no XML declaration is written
                                // before this wrapper.
                                var builder = new StringBuilder();
                                var xPathTag = string.Empty;

                                if (inv.InvoiceModel == (int)InvoiceModelEnum.CTe)
                                {
                                    // For CTe the event is the root eventoCTe element; for other
                                    // models it is the evento child of the envEvento root.
                                    builder.Append($"<procEventoCTe versao=\"1.00\" xmlns=\"http://www.portalfiscal.inf.br/cte\">");
                                    xPathTag = "/*[local-name()='eventoCTe']";
                                }
                                else
                                {
                                    builder.Append($"<procEventoNFe versao=\"1.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                                    xPathTag = "/*[local-name()='envEvento']/*[local-name()='evento']";
                                }

                                var xmlNode = xmlDocument.SelectSingleNode(xPathTag);

                                if (xmlNode == null)
                                {
                                    erros.Add($"Nota não possui dados necessários para geração de XML [evento] da nota número {inv.InvoiceNumber}. (id_invoice={inv.InvoiceID})");
                                }
                                else
                                {
                                    builder.Append($"{xmlNode.OuterXml}");
                                    // When present, the protocol is appended as raw text. Without
                                    // it, the file holds only the event inside the wrapper.
                                    if (!string.IsNullOrEmpty(inv.CancelProtocolXml))
                                    {
                                        builder.Append($"{inv.CancelProtocolXml}");
                                    }
                                    if (inv.InvoiceModel == (int)InvoiceModelEnum.CTe)
                                    {
                                        builder.Append("</procEventoCTe>");
                                    }
                                    else
                                    {
                                        builder.Append("</procEventoNFe>");
                                    }


                                    atual.Xml = builder.ToString();
                                    // Names are not de-duplicated here, so two cancellations that
                                    // produce the same name give two entries with that name.
                                    listInvoiceFile.Add(atual);
                                }
                            }
                        }

                    }
                }
                catch (Exception exe)
                {
                    logger.WriteError(exe, $"Erro no processo de exportação de nota -- {exe.Message}", null, MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {exe.Message}");
                }
            }

            if (erros.Count > 0)
            {
                atual = new InvoiceFileExport()
                {
                    FileName = "erros.txt",
                    Xml = string.Join("\r\n", erros),
                };
                listInvoiceFile.Add(atual);
            }

            return listInvoiceFile;
        }
        /// <summary>
        /// Wraps each invoice's XML in an NF element inside an NF_EXPORT root and writes one .txt
        /// entry per invoice. Any exception, such as a null Xml reaching Replace, ends the loop and
        /// adds a single error line.
        /// </summary>
        private List<InvoiceFileExport> GetFilesTxt(List<InvoiceFileExport> invoices)
        {
            var listInvoiceFile = new List<InvoiceFileExport>();
            var erros = new List<string>();
            InvoiceFileExport atual = null;

            if (erros.Count == 0)
            {
                try
                {
                    foreach (var inv in invoices)
                    {
                        AfterGetInvoiceExport(inv);

                        // The constructor text and AppendLine("<NF_EXPORT>") share one line, so
                        // the file opens with the declaration followed directly by "<NF_EXPORT>".
                        var builder = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                        builder.AppendLine("<NF_EXPORT>");

                        atual = new InvoiceFileExport();

                        string txt = inv.Xml;
                        // Only these exact declaration spellings are stripped. A declaration with
                        // other spacing, case or attributes stays inside the NF element.
                        txt = txt.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>", "");
                        txt = txt.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                        txt = txt.Replace("<?xml version='1.0' encoding='UTF-8'?>", "");
                        txt = txt.Replace("<?xml version='1.0' encoding='UTF-8'?>", "");
                        builder.AppendLine("<NF>");
                        // AppendLine ends each line with Environment.NewLine, so the line endings
                        // depend on the host system.
                        builder.AppendLine(txt);
                        builder.AppendLine("</NF>");
                        builder.AppendLine("</NF_EXPORT>");
                        // The name comes only from the ID: InvoiceID 42 gives "NFe_Export_42.txt",
                        // so each ID yields one name.
                        atual.FileName = "NFe_Export_" + inv.InvoiceID.ToString() + ".txt";
                        atual.Xml = builder.ToString();
                        listInvoiceFile.Add(atual);

                    }
                }
                catch (Exception exe)
                {
                    logger.WriteError(exe, $"Erro no processo de exportação de nota -- {exe.Message}", null, MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {exe.Message}");
                }
            }

            if (erros.Count > 0)
            {
                atual = new InvoiceFileExport()
                {
                    FileName = "erros.txt",
                    Xml = string.Join("\r\n", erros),
                };
                listInvoiceFile.Add(atual);
            }

            return listInvoiceFile;
        }
        /// <summary>
        /// Exports every CFe with valid XML together with base64 AD content, and adds the
        /// cancellation XML, name and AD content when a cancellation exists. Non-CFe invoices are
        /// skipped silently, while a CFe with missing or invalid XML adds an error line.
        /// </summary>
        private List<InvoiceFileExport> GetFilesCfeFull(List<InvoiceFileExport> invoices)
        {
            var listInvoiceFile = new List<InvoiceFileExport>();
            var erros = new List<string>();
            InvoiceFileExport atual = null;

            var fileNames = new Dictionary<string, int>();

            if (erros.Count == 0)
            {
                try
                {
                    foreach (var inv in invoices)
                    {
                        AfterGetInvoiceExport(inv);
                        if (inv.InvoiceModel == (int)InvoiceModelEnum.CFe)
                        {
                            if (string.IsNullOrEmpty(inv.Xml) || !Application.IsValidXml(inv.Xml))
                            {
                                erros.Add($"Não existe XML para a nota número {inv.InvoiceNumber}. (id_invoice={inv.InvoiceID})");
                            }
                            else
                            {
                                atual = new InvoiceFileExport()
                                {
                                    FileName = GetFileNameXml((InvoiceModelEnum)inv.InvoiceModel, InvoiceExportFileTypesEnum.Xml, inv.InvoiceID,
                                        inv.IssueDate.ToString("yyyyMMdd"),
                                        inv.InvoiceNumber,
                                        inv.InvoiceSerie),
                                };

                                atual.Xml = inv.Xml;
                                atual.ADContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(inv.Xml));
                                // Drops the first four characters of the name and prefixes the
                                // literal text "AD\AD", which sets the AD name inside an AD
                                // folder. For example, "abcd123.xml" gives "AD\AD123.xml". A name
                                // shorter than four characters makes Remove throw.
                                var appendDirection = $"AD\\AD{atual.FileName.Remove(0, 4)}";
                                atual.ADFileName = $"{appendDirection}";

                                if (!string.IsNullOrEmpty(inv.CancelXml))
                                {
                                    atual.CancelXml = inv.CancelXml;
                                    // Built from the same issue date, number and series as the
                                    // main name, but with the XmlCancel file type.
                                    atual.FileCancelName = GetFileNameXml((InvoiceModelEnum)inv.InvoiceModel, InvoiceExportFileTypesEnum.XmlCancel, inv.InvoiceID,
                                        inv.IssueDate.ToString("yyyyMMdd"),
                                        inv.InvoiceNumber,
                                        inv.InvoiceSerie);
                                    atual.ADCancelContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(inv.CancelXml));
                                    appendDirection = $"AD\\AD{atual.FileCancelName.Remove(0, 4)}";
                                    // Overwrites the AD name with the one derived from the
                                    // cancellation name. ADContent still holds the base64 of the
                                    // invoice Xml, while ADCancelContent holds the cancellation.
                                    atual.ADFileName = $"{appendDirection}";
                                }

                                // Renaming runs after the AD names are built, so an entry renamed
                                // to "x_1.xml" keeps the AD name derived from "x.xml".
                                if (fileNames.ContainsKey(atual.FileName))
                                {
                                    fileNames[atual.FileName]++;
                                    atual.FileName = $"{atual.FileName.Substring(0, atual.FileName.LastIndexOf(".xml"))}_{fileNames[atual.FileName]}" + $".xml";
                                }
                                else
                                {
                                    fileNames.Add(atual.FileName, 0);
                                }

                                listInvoiceFile.Add(atual);
                            }
                        }
                    }
                }
                catch (Exception exe)
                {
                    logger.WriteError(exe, $"Erro no processo de exportação de nota -- {exe.Message}", null, MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {exe.Message}");
                }
            }

            if (erros.Count > 0)
            {
                atual = new InvoiceFileExport()
                {
                    FileName = "erros.txt",
                    Xml = string.Join("\r\n", erros),
                };
                listInvoiceFile.Add(atual);
            }
            return listInvoiceFile;
        }
        /// <summary>
        /// Exports only the CFe invoices that have a CancelXml, with the invoice XML and the
        /// cancellation XML on one entry. A CFe with missing or invalid Xml is reported even when
        /// it has no cancellation, and non-CFe invoices are ignored.
        /// </summary>
        private List<InvoiceFileExport> GetFilesCfeCancel(List<InvoiceFileExport> invoices)
        {
            var listInvoiceFile = new List<InvoiceFileExport>();
            var erros = new List<string>();
            InvoiceFileExport atual = null;

            var fileNames = new Dictionary<string, int>();

            if (erros.Count == 0)
            {
                try
                {
                    foreach (var inv in invoices)
                    {
                        AfterGetInvoiceExport(inv);
                        if (inv.InvoiceModel == (int)InvoiceModelEnum.CFe)
                        {
                            if (string.IsNullOrEmpty(inv.Xml) || !Application.IsValidXml(inv.Xml))
                            {
                                erros.Add($"Não existe XML para a nota número {inv.InvoiceNumber}. (id_invoice={inv.InvoiceID})");
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(inv.CancelXml))
                                {
                                    atual = new InvoiceFileExport()
                                    {
                                        FileName = GetFileNameXml((InvoiceModelEnum)inv.InvoiceModel, InvoiceExportFileTypesEnum.Xml, inv.InvoiceID,
                                            inv.IssueDate.ToString("yyyyMMdd"),
                                            inv.InvoiceNumber,
                                            inv.InvoiceSerie),
                                    };

                                    atual.Xml = inv.Xml;
                                    atual.CancelXml = inv.CancelXml;
                                    // The AD content comes from the invoice Xml, not from
                                    // CancelXml, and this AD name has no folder prefix:
                                    // "abcd123.xml" gives "AD123.xml".
                                    atual.ADContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(inv.Xml));
                                    var name = atual.FileName.Remove(0, 4);
                                    atual.ADFileName = $"AD{name}";

                                    // The same numbering as in ListInvoiceFileExport applies to
                                    // FileName only; the AD name keeps the form computed above.
                                    if (fileNames.ContainsKey(atual.FileName))
                                    {
                                        fileNames[atual.FileName]++;
                                        atual.FileName = $"{atual.FileName.Substring(0, atual.FileName.LastIndexOf(".xml"))}_{fileNames[atual.FileName]}" + $".xml";
                                    }
                                    else
                                    {
                                        fileNames.Add(atual.FileName, 0);
                                    }
                                    listInvoiceFile.Add(atual);
                                }
                            }
                        }
                    }
                }
                catch (Exception exe)
                {
                    logger.WriteError(exe, $"Erro no processo de exportação de nota -- {exe.Message}", null, MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {exe.Message}");
                }
            }

            if (erros.Count > 0)
            {
                atual = new InvoiceFileExport()
                {
                    FileName = "erros.txt",
                    Xml = string.Join("\r\n", erros),
                };
                listInvoiceFile.Add(atual);
            }
            return listInvoiceFile;
        }
        /// <summary>
        /// Exports the CFe invoices that have no cancellation. For a CFe with valid XML, it and
        /// GetFilesCfeCancel together select each invoice exactly once.
        /// </summary>
        private List<InvoiceFileExport> GetFilesCfe(List<InvoiceFileExport> invoices)
        {
            var listInvoiceFile = new List<InvoiceFileExport>();
            var erros = new List<string>();
            InvoiceFileExport atual = null;

            var fileNames = new Dictionary<string, int>();

            if (erros.Count == 0)
            {
                try
                {
                    foreach (var inv in invoices)
                    {
                        AfterGetInvoiceExport(inv);
                        // The CancelXml test comes first, so a cancelled CFe is skipped without
                        // its Xml being validated or reported.
                        if (string.IsNullOrEmpty(inv.CancelXml) && inv.InvoiceModel == (int)InvoiceModelEnum.CFe)
                        {
                            if (string.IsNullOrEmpty(inv.Xml) || !Application.IsValidXml(inv.Xml))
                            {
                                erros.Add($"Não existe XML para a nota número {inv.InvoiceNumber}. (id_invoice={inv.InvoiceID})");
                            }
                            else
                            {
                                atual = new InvoiceFileExport()
                                {
                                    FileName = GetFileNameXml((InvoiceModelEnum)inv.InvoiceModel, InvoiceExportFileTypesEnum.Xml, inv.InvoiceID,
                                        inv.IssueDate.ToString("yyyyMMdd"),
                                        inv.InvoiceNumber,
                                        inv.InvoiceSerie),
                                };

                                atual.Xml = inv.Xml;
                                atual.ADContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(inv.Xml));
                                var name = atual.FileName.Remove(0, 4);
                                atual.ADFileName = $"AD{name}";

                                if (fileNames.ContainsKey(atual.FileName))
                                {
                                    fileNames[atual.FileName]++;
                                    atual.FileName = $"{atual.FileName.Substring(0, atual.FileName.LastIndexOf(".xml"))}_{fileNames[atual.FileName]}" + $".xml";
                                }
                                else
                                {
                                    fileNames.Add(atual.FileName, 0);
                                }

                                listInvoiceFile.Add(atual);
                            }
                        }
                    }
                }
                catch (Exception exe)
                {
                    logger.WriteError(exe, $"Erro no processo de exportação de nota -- {exe.Message}", null, MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {exe.Message}");
                }
            }

            if (erros.Count > 0)
            {
                atual = new InvoiceFileExport()
                {
                    FileName = "erros.txt",
                    Xml = string.Join("\r\n", erros),
                };
                listInvoiceFile.Add(atual);
            }

            return listInvoiceFile;
        }
        /// <summary>
        /// Validates the XML of every invoice, whatever its model, so a non-CFe with missing or
        /// invalid XML still adds an error line. Only CFe entries are exported.
        /// </summary>
        private List<InvoiceFileExport> GetFilesCfeBackup(List<InvoiceFileExport> invoices)
        {
            var listInvoiceFile = new List<InvoiceFileExport>();
            var erros = new List<string>();
            InvoiceFileExport atual = null;

            if (erros.Count == 0)
            {
                try
                {
                    foreach (var inv in invoices)
                    {
                        AfterGetInvoiceExport(inv);
                        if (string.IsNullOrEmpty(inv.Xml) || !Application.IsValidXml(inv.Xml))
                        {
                            erros.Add($"Não existe XML para a nota número {inv.InvoiceNumber}. (id_invoice={inv.InvoiceID})");
                        }
                        else
                        {

                            // The name is computed for every valid invoice, but only CFe entries
                            // below are kept.
                            atual = new InvoiceFileExport()
                            {
                                FileName = GetFileNameXml((InvoiceModelEnum)inv.InvoiceModel, InvoiceExportFileTypesEnum.Xml, inv.InvoiceID,
                                        inv.IssueDate.ToString("yyyyMMdd"),
                                        inv.InvoiceNumber,
                                        inv.InvoiceSerie),
                            };

                            if (inv.InvoiceModel == (int)InvoiceModelEnum.CFe)
                            {
                                atual.Xml = inv.Xml;
                                atual.ADContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(inv.Xml));
                                var name = atual.FileName.Remove(0, 4);
                                atual.ADFileName = $"AD{name}";
                                // Names are not de-duplicated here, so equal names reach the
                                // result unchanged and the AD names derived from them are equal
                                // too.
                                listInvoiceFile.Add(atual);
                            }
                        }
                    }
                }
                catch (Exception exe)
                {
                    logger.WriteError(exe, $"Erro no processo de exportação de nota -- {exe.Message}", null, MethodBase.GetCurrentMethod());
                    erros.Add($"Erro no processo de exportação de nota, entre em contado com o suporte -- {exe.Message}");
                }
            }

            if (erros.Count > 0)
            {
                atual = new InvoiceFileExport()
                {
                    FileName = "erros.txt",
                    Xml = string.Join("\r\n", erros),
                };
                listInvoiceFile.Add(atual);
            }

            return listInvoiceFile;
        }
    }
}
