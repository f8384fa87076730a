/*
 * Emails a customer about an issued or cancelled fiscal document (NF-e, NFC-e, CF-e, CT-e or
 * NFS-e), and records what happened when an invoice was sent to the issuer. SendConfirmationEmail
 * chooses a subject and HTML template from the e-mail type and invoice model, fills the template's
 * bracketed placeholders, and attaches an optional PDF rendered from caller HTML plus an XML that
 * BuildExportXmlNFe assembles. BuildExportXmlNFe merges the invoice's sent document with the
 * protocol from its authorized InvoiceControl row into one distribution document. SaveSendStatus
 * writes two InvoiceControl rows per send attempt and copies the returned XML and key back onto
 * the invoice. CheckAndSetSafetyCache is a short-lived Redis guard keyed by install and invoice
 * number.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Xml;
using ApplicationEnum = RalsaZo.Models.Common.ApplicationEnum;
using InvoiceModelEnum = RalsaZo.Models.Fiscal.InvoiceModelEnum;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceIssuerBusiness
    {
        /// <summary>
        /// Metodo que envia e-mail para o cliente caso as opções de envio de e-mail estejam selecionadas / habilitadas no cadastro da empresa
        /// </summary>
        /// <param name="invoice"></param>
        /// <param name="html"></param>
        /// <param name="tipoEmail"></param> 
        public void SendConfirmationEmail(Invoice invoice, EmailTypeEnum tipoEmail, string html = "", ICompanyInvoice company = null)
        {
            ////Tenta buscar parametros de FiscalConfig
            MemoryStream pdfStream = null;
            // Both attachment streams are declared outside the try block so the finally clause can
            // dispose them on every path, including the early return when the customer has no
            // e-mail address.
            MemoryStream xmlStream = null;
            // Declared outside the try block so the catch block can put whatever XML was already
            // built into its error log.
            string attach_xml = null;

            try
            {
                // A company passed in by the caller skips the database load; only a null argument
                // triggers GetCompany.
                if (company == null)
                    company = this.GetCompany();

                // Display name used in most subjects: AlternativeName when it is set, otherwise
                // Name.
                string company_name = string.IsNullOrEmpty(company.AlternativeName) ? company.Name : company.AlternativeName;

                string subject;
                string template;
                string attach_name = null;
                string subject_suffix;
                string recipientEmail = string.Empty;

                // recipientEmail stays empty unless a fiscal configuration exists with
                // SendInvoiceEmail true. When it is filled, it becomes the sender's display name
                // and blanks the company address, phone and e-mail placeholders further down.
                FiscalBusiness fiscalBusiness = new FiscalBusiness(this.installAttributes, this.logger);
                var fiscalConfig = fiscalBusiness.GetFiscalConfig();
                if (fiscalConfig != null && fiscalConfig.SendInvoiceEmail == true)
                    recipientEmail = fiscalConfig.FiscalRecipientEmail;

                // Every model except NFS-e gets its attachment XML here, for both send and cancel
                // e-mails. BuildExportXmlNFe throws when the invoice has no XML, which ends the
                // method in the catch block with no mail sent. NFS-e send takes invoice.Xml in the
                // switch below, and NFS-e cancel gets no XML attachment.
                if (invoice.InvoiceModel != (int)InvoiceModelEnum.NFSe)
                    attach_xml = this.BuildExportXmlNFe(invoice);

                // A value that passes the CNPJ check gets the 14-digit mask, so 12345678000195
                // renders as 12.345.678/0001-95. Anything else gets the 11-digit mask, so
                // 12345678901 renders as 123.456.789-01.
                string z_company_cnpj = string.Format(Validation.IsCnpj(invoice.Company.Cnpj.ToString()) ? @"{0:00\.000\.000\/0000\-00}" : @"{0:000\.000\.000\-00}", invoice.Company.Cnpj);
             
                // Optional parts are dropped together with their separators. Street "Rua A",
                // number "10", no complement and quarter "Centro" give "Rua A, 10 - Centro -
                // City/UF". City and state are always present.
                string z_company_fat_address = invoice.CompanyFatAddress.StreetName + (!string.IsNullOrEmpty(invoice.CompanyFatAddress.StreetNumber) ? ", " + invoice.CompanyFatAddress.StreetNumber : "") +
                                              (!string.IsNullOrEmpty(invoice.CompanyFatAddress.AddressComplement) ? ", " + invoice.CompanyFatAddress.AddressComplement : "") + (!string.IsNullOrEmpty(invoice.CompanyFatAddress.Quarter) ? " - " + invoice.CompanyFatAddress.Quarter : "") + " - " +
                                              invoice.CompanyFatAddress.City + "/" + invoice.CompanyFatAddress.StateUF;
                // This label fills [ReferenceNumberLabel] and is not part of the subject. An
                // origin other than these four throws before any template is loaded.
                switch (invoice.OriginID)
                {
                    case (int)OriginTypeEnum.Order:
                        subject_suffix = string.Format("Pedido Nº: {0}", invoice.OriginKey);
                        break;
                    case (int)OriginTypeEnum.Coupon:
                        subject_suffix = string.Format("Cupom Nº: {0}", invoice.OriginKey);
                        break;
                    case (int)OriginTypeEnum.OtherDocumentary:
                        subject_suffix = string.Format("Outra NF Nº: {0}", invoice.OriginKey);
                        break;
                    case (int)OriginTypeEnum.Purchase:
                        subject_suffix = string.Format("Pedido de compra Nº: {0}", invoice.OriginKey);
                        break;
                    default:
                        throw new InvalidOperationException("Modelo de e-mail não implementado");
                }

                // Subject, template file and attachment base name depend on the e-mail type and
                // the invoice model. Only Send and Cancel are handled; any other type or model
                // throws and is logged by the catch block.
                if (tipoEmail == EmailTypeEnum.Send)
                {
                    switch ((InvoiceModelEnum)invoice.InvoiceModel)
                    {
                        // For NFS-e the stored invoice.Xml replaces the attachment XML, and the
                        // invoice number, not Danfe, names the files. The subject uses
                        // company.AlternativeName as it is, without the Name fallback.
                        case InvoiceModelEnum.NFSe:
                            attach_xml = invoice.Xml;
                            attach_name = "NFSe" + invoice.InvoiceNumber;
                            subject = string.Format("{0} - NFSe Nº {1} [EMITIDA] - {2}",
                                company.AlternativeName, invoice.InvoiceNumber, invoice.Company.OfficialName);
                            template = Application.GetEmailTemplate(@"Invoice\NFSeSend.html", this.installAttributes.SourceId);
                            break;

                        case InvoiceModelEnum.NFe:
                            // Attachment names combine a model prefix with the access key, e.g.
                            // Danfe K gives "NFeK", and the files become "NFeK.pdf" and
                            // "NFeK.xml".
                            attach_name = "NFe" + invoice.Danfe;
                            subject = string.Format("{0} - NF-e Nº {1} [EMITIDA] - {2}",
                                company_name, invoice.InvoiceNumber, invoice.Company.OfficialName);
                            template = Application.GetEmailTemplate(@"Invoice\NFeSend.html", this.installAttributes.SourceId);
                            break;

                        case InvoiceModelEnum.NFCe:
                            attach_name = "NFC-e" + invoice.Danfe;
                            subject = string.Format("{0} - NFC-e Nº {1} [EMITIDA] - {2}",
                                company_name, invoice.InvoiceNumber, invoice.Company.OfficialName);
                            template = Application.GetEmailTemplate(@"Invoice\NFCeSend.html", this.installAttributes.SourceId);
                            break;

                        case InvoiceModelEnum.CFe:
                            attach_name = "CFe" + invoice.Danfe;
                            subject = string.Format("{0} - CFe Nº {1} [EMITIDA] - {2}",
                                company_name, invoice.InvoiceNumber, invoice.Company.OfficialName);
                            template = Application.GetEmailTemplate(@"Invoice\CFeSend.html", installAttributes.SourceId);
                            break;

                        case InvoiceModelEnum.CTe:
                            attach_name = "CTe" + invoice.Danfe;
                            subject = string.Format("{0} - CT-e Nº {1} [EMITIDA] - {2}",
                                company_name, invoice.InvoiceNumber, invoice.Company.OfficialName);
                            template = Application.GetEmailTemplate(@"Invoice\CTeSend.html", installAttributes.SourceId);
                            break;
                        default:
                            throw new InvalidOperationException("Modelo de e-mail não implementado");
                    }
                }
                else if (tipoEmail == EmailTypeEnum.Cancel)
                {
                    switch ((InvoiceModelEnum)invoice.InvoiceModel)
                    {
                        case InvoiceModelEnum.NFe:
                            // Most cancel names add a trailing "C" to the send name, so an NF-e
                            // with Danfe K gives "NFeKC".
                            attach_name = "NFe" + invoice.Danfe + "C";
                            subject = string.Format("{0} - NF-e Nº {1} [CANCELADA] - {2}",
                                company_name, invoice.InvoiceNumber, invoice.Company.OfficialName);
                            template = Application.GetEmailTemplate(@"Invoice\NFeCancel.html", installAttributes.SourceId);
                            break;

                        case InvoiceModelEnum.NFCe:
                            attach_name = "NFCe" + invoice.Danfe + "C";
                            subject = string.Format("{0} - NFCe Nº {1} [CANCELADA] - {2}",
                                company_name, invoice.InvoiceNumber, invoice.Company.OfficialName);
                            template = Application.GetEmailTemplate(@"Invoice\NFCeCancel.html", installAttributes.SourceId);
                            break;

                        case InvoiceModelEnum.CFe:
                            attach_name = "CFe" + invoice.Danfe + "C";
                            subject = string.Format("{0} - CFe Nº {1} [CANCELADA] - {2}",
                                company_name, invoice.InvoiceNumber, invoice.Company.OfficialName);
                            template = Application.GetEmailTemplate(@"Invoice\CFeCancel.html", installAttributes.SourceId);
                            break;

                        case InvoiceModelEnum.CTe:
                            attach_name = "CTe" + invoice.Danfe;
                            subject = string.Format("{0} - CT-e Nº {1} [CANCELADA] - {2}",
                                company_name, invoice.InvoiceNumber, invoice.Company.OfficialName);
                            template = Application.GetEmailTemplate(@"Invoice\CTeCancel.html", installAttributes.SourceId);
                            break;

                        // Uses ServiceInvoiceNumber in the subject when its text is not blank,
                        // otherwise InvoiceNumber. The file name is always built from
                        // InvoiceNumber.
                        case InvoiceModelEnum.NFSe:
                            attach_name = "RPS" + invoice.InvoiceNumber + "C";
                            subject = company_name + " - NFSe Nº " +
                                      (! string.IsNullOrWhiteSpace(invoice.ServiceInvoiceNumber.ToString()) ? invoice.ServiceInvoiceNumber : invoice.InvoiceNumber) +
                                      " [CANCELADA] - " + invoice.Company.OfficialName;
                            template = Application.GetEmailTemplate(@"Invoice\NFSeCancel.html", installAttributes.SourceId);
                            break;

                        default:
                            throw new InvalidOperationException("Modelo de e-mail não implementado");
                    }
                }
                else
                {
                    throw new InvalidOperationException("Modelo de e-mail não implementado");
                }

                // Both signature lookups run because '|' does not short-circuit. Either signature
                // hides the free-plan credit block.
                bool hideUpStoreProductCommunicationInformation =
                    new InstallSummaryInfoBusiness(this.installAttributes, this.logger).HasRalsaZoProductSignature(UpStoreEnum.Enterprise) |
                    new InstallSummaryInfoBusiness(this.installAttributes, this.logger).HasRalsaZoProductSignature(UpStoreEnum.LICENSE_ONLINE_OFFLINE); //Se for licença online não tem link ida publicidade no email

                bool isWhiteLabel = this.installAttributes.IsWhiteLabel;

                // These edits work by exact text matching on the template's inline style
                // attributes. A template whose markup differs even in spacing is left unchanged.
                // The first line hides the "by-free" block and the second un-hides the "by" block.
                if (hideUpStoreProductCommunicationInformation)
                {
                    template = template = template.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    template = template = template.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
                }

                // White-label installs hide both credit blocks. When both flags are set, the
                // second pass adds another display:none to each block, so both end up hidden.
                if (isWhiteLabel)
                {
                    template = template = template.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    template = template = template.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
                }

                // Each placeholder is replaced wherever it occurs. A null replacement value, such
                // as a missing Danfe or date, removes the placeholder instead of failing.
                template = template.Replace("[ReferenceNumberLabel]", subject_suffix);
                template = template.Replace("[InvoiceNumber]", invoice.InvoiceNumber.ToString());
                template = template.Replace("[ServiceInvoiceNumber]", invoice.ServiceInvoiceNumber == null ? null : invoice.ServiceInvoiceNumber.ToString());
                template = template.Replace("[InvoiceDanfe]", invoice.Danfe);
                template = template.Replace("[InvoiceQRCode]", invoice.QRCode);
                // Dates render as day/month/year followed by 24-hour hours and minutes.
                template = template.Replace("[InvoiceIssueDate]", invoice.IssueDate == null ? null : ((DateTime)invoice.IssueDate).ToString("dd/MM/yyyy HH:mm"));
                template = template.Replace("[InvoiceCancelProtocol]", invoice.CancelProtocol);
                template = template.Replace("[InvoiceCancelDate]", invoice.CancelDate == null ? null : ((DateTime)invoice.CancelDate).ToString("dd/MM/yyyy HH:mm"));

                template = template.Replace("[CompanyLogo]", AmazonHelper.GetUrlCompanyLogo(this.installAttributes.ClientId));
                template = template.Replace("[ClientName]", invoice.PersonInvoice.OfficialName);

                // Models other than these five never reach this switch, because the earlier switch
                // throws for them. The default branch therefore leaves nothing unreplaced in
                // practice.
                switch ((InvoiceModelEnum)invoice.InvoiceModel)
                {
                    case InvoiceModelEnum.NFe:
                        {
                            template = template.Replace("[InvoiceModel]", "NFe");
                        }
                        break;

                    case InvoiceModelEnum.NFSe:
                        {
                            template = template.Replace("[InvoiceModel]", "NFSe");
                        }
                        break;

                    case InvoiceModelEnum.NFCe:
                        {
                            template = template.Replace("[InvoiceModel]", "NFCe");
                        }
                        break;

                    case InvoiceModelEnum.CFe:
                        {
                            template = template.Replace("[InvoiceModel]", "CFe");
                        }
                        break;

                    case InvoiceModelEnum.CTe:
                        {
                            template = template.Replace("[InvoiceModel]", "CTe");
                        }
                        break;
                    default:
                        { }
                        break;
                }

                template = template.Replace("[CompanyName]", invoice.Company.OfficialName);
                template = template.Replace("[CompanyCnpj]", z_company_cnpj);
                // With a fiscal recipient e-mail configured, the company's address, phone and
                // e-mail are left out of the body.
                template = template.Replace("[CompanyAddress]", !string.IsNullOrEmpty(recipientEmail) ? string.Empty : z_company_fat_address);
                template = template.Replace("[CompanyPhone]", !string.IsNullOrEmpty(recipientEmail) ? string.Empty : invoice.Company.Phone);
                template = template.Replace("[CompanyEmail]", !string.IsNullOrEmpty(recipientEmail) ? string.Empty : invoice.Company.Email);
                template = template.Replace("[AttachmentName]", attach_name);

                Attachment oAttachmentDANFE = null;
                // A PDF is attached only when the caller supplied HTML. It is rendered on A4 with
                // the invoice's print orientation and named after attach_name.
                if (!string.IsNullOrEmpty(html))
                {
                    pdfStream =
                        new MemoryStream(RalsaZo.Utils.PDF.HtmlToPdf(html, attach_name,
                            invoice.PrintOrientationID, 1.5, 1.5, 0, 0, PaperSizeEnum.A4, ""));
                    oAttachmentDANFE = new Attachment(pdfStream, new System.Net.Mime.ContentType("application/pdf"));
                    oAttachmentDANFE.ContentDisposition.FileName = attach_name + ".pdf";
                }

                Attachment oAttachmentXML = null;
                // The XML text is encoded as UTF-8 bytes and attached as text/xml under the same
                // base name as the PDF.
                if (!string.IsNullOrEmpty(attach_xml))
                {
                    xmlStream = new MemoryStream(Encoding.UTF8.GetBytes(attach_xml));
                    oAttachmentXML = new Attachment(xmlStream, new System.Net.Mime.ContentType("text/xml"));
                    oAttachmentXML.ContentDisposition.FileName = attach_name + ".xml";
                }

                // The sender address comes from the install's domain and source. Its display name
                // is recipientEmail when set, otherwise the company's e-mail.
                var emailConfig = EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress(RalsaZo.Utils.Application.GetEmailRedirectClient(installAttributes.Domain, this.installAttributes.SourceId), !string.IsNullOrEmpty(recipientEmail) ? recipientEmail : company.Email);
                // A fixed blind-copy address is added to every message this method sends.
                emailConfig.BCCAddressList.Add(new MailAddress("nfe@mailer.example"));
                // Without a PersonInvoice no mail is sent and nothing is logged.
                if (invoice.PersonInvoice != null)
                {
                    string personEmail = string.Empty;

                    if (!string.IsNullOrWhiteSpace(invoice.PersonInvoice.Email))
                    {
                        personEmail = invoice.PersonInvoice.Email;
                    }

                    // FiscalRecipientEmail, when not blank, overrides the person's general Email.
                    if (!string.IsNullOrWhiteSpace(invoice.PersonInvoice.FiscalRecipientEmail))
                    {
                        personEmail = invoice.PersonInvoice.FiscalRecipientEmail;
                    }

                    // With no usable address the method returns quietly; the finally block still
                    // disposes any streams already created.
                    if (string.IsNullOrWhiteSpace(personEmail))
                    {
                        return;
                    }

                    // Several recipients can be separated by semicolons: "a@x;b@y" adds two
                    // addresses. An empty or malformed entry, such as the empty text after a
                    // trailing ';', makes MailAddress throw, and the catch block logs the error
                    // without sending.
                    var toAddresses = personEmail.Split(';');
                    for (int i = 0; i < toAddresses.Length; i++)
                    {
                        emailConfig.ToAddressList.Add(new MailAddress(toAddresses[i]));
                    }

                    // The PDF, when present, is attached before the XML.
                    var attachList = new List<Attachment>();
                    if (oAttachmentDANFE != null)
                    {
                        attachList.Add(oAttachmentDANFE);
                    }

                    if (oAttachmentXML != null)
                    {
                        attachList.Add(oAttachmentXML);
                    }

                    // The streams behind the attachments must stay open until this call returns,
                    // which is why disposal waits for the finally block.
                    Application.SendEmail(this.logger, emailConfig, subject, template, attachments: attachList);
                }
            }
            catch (Exception ex)
            {
                // Any failure is written to both logs together with the built XML and the caller's
                // HTML, and is not rethrown. Callers cannot tell from the method whether a mail
                // went out.
                this.logger.WriteError(ex,
                    $"Erro no envio da NFe por e-mail -- id_invoice: {invoice.InvoiceID}",
                    $"Exception: {ex.GetFullExceptionMessage()} / xml enviado: {attach_xml} / html: {html}",
                    MethodBase.GetCurrentMethod());

                this.debugLog.Write(MethodBase.GetCurrentMethod(),
                    $"Erro no envio da nota por e-mail -- Exception: {ex.Message}",
                    $"Exception: {ex.GetFullExceptionMessage()} / xml enviado: {attach_xml} / html: {html}");
            }
            finally
            {
                // Disposal runs after the send or failure. Disposing earlier would leave the
                // attachments reading from closed streams.
                pdfStream?.Dispose();
                xmlStream?.Dispose();
            }
        }

        /// <summary>
        /// Método que recebe uma invoice e retorna o Xml correspondente conforme cada possibilidade de situação (Se possui Xml, poderá ter um Xml de cancelamento, poderá ter uma carta de correção)
        /// </summary>
        /// <param name="invoice"></param>
        private string BuildExportXmlNFe(Invoice invoice)
        {
            // Reloads the invoice's control rows and overwrites invoice.InvoiceControl with them,
            // a side effect callers can see afterwards.
            var control = new InvoiceDataAccess(this.installAttributes, this.logger);
            invoice.InvoiceControl = control.InvoiceControlList(invoice.InvoiceID);

            // When the XML is not held in memory, it is downloaded through AmazonHelper from the
            // invoice storage location named by XmlUrl.
            if (string.IsNullOrEmpty(invoice.Xml))
                invoice.Xml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.Invoice, this.installAttributes.ClientId, invoice.XmlUrl);

            // Still no XML after the download means nothing can be attached, so the method throws
            // and SendConfirmationEmail logs the error.
            if (string.IsNullOrEmpty(invoice.Xml))
                throw new InvalidOperationException($"Não existe XML para a nota.\r\nInvoice={invoice.InvoiceID}");

            // CF-e XML is returned unchanged, without any wrapping.
            if (invoice.InvoiceModel == (int)InvoiceModelEnum.CFe)
                return invoice.Xml.ToString();

            // Only the first row with the InvoiceAuthorized status supplies the protocol. With no
            // such row, the plain document is returned.
            var invoiceControl = invoice.InvoiceControl.FirstOrDefault(x => x.SendStatusID.GetValueOrDefault() == (int)InvoiceControlSendStatusEnum.InvoiceAuthorized);
            if (invoiceControl == null)
                return invoice.Xml;

            var stringBuilder = new StringBuilder();
            // With one control row or none, the stored XML is returned as is and no merge is
            // attempted.
            if (invoice.InvoiceControl.Count <= 1 && !string.IsNullOrEmpty(invoice.Xml))
                return invoice.Xml;

            // An authorized row that carries neither inline XML nor a URL has no protocol to
            // merge, so the plain document is returned.
            if (string.IsNullOrEmpty(invoiceControl.Xml) && string.IsNullOrEmpty(invoiceControl.XmlUrl) && !string.IsNullOrEmpty(invoice.Xml))
                return invoice.Xml;

            var xmlOut = new XmlDocument();
            var xmlIn = new XmlDocument();
            // xmlOut is loaded from the sent document before the branch below can replace
            // invoice.Xml, so it always holds the sent document.
            xmlOut.LoadXml(invoice.Xml);

            if (!string.IsNullOrEmpty(invoiceControl.Xml))
            {
                xmlIn.LoadXml(invoiceControl.Xml);
            }
            else if (!string.IsNullOrEmpty(invoiceControl.XmlUrl))
            {
                // The downloaded protocol text overwrites invoice.Xml. When this branch runs, the
                // version test below reads this protocol text.
                invoice.Xml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.Invoice, this.installAttributes.ClientId, invoiceControl.XmlUrl);
                xmlIn.LoadXml(invoice.Xml);
            }

            switch (invoice.InvoiceModel)
            {
                case (int)InvoiceModelEnum.NFe:
                case (int)InvoiceModelEnum.NFCe:

                    // Single quotes are first normalized to double quotes, so versao='4.00' also
                    // matches. 2.00 and 4.00 are recognized explicitly; anything else produces a
                    // 3.10 wrapper.
                    if (invoice.Xml.Replace("'", "\"").IndexOf("versao=\"2.00\"") > -1)
                        stringBuilder.Append("<nfeProc versao=\"2.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                    else if (invoice.Xml.Replace("'", "\"").IndexOf("versao=\"4.00\"") > -1)
                        stringBuilder.Append("<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                    else
                        stringBuilder.Append("<nfeProc versao=\"3.10\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");

                    // Base64 values use '+' and never spaces, so every space is turned back into
                    // '+', e.g. "ab cd" becomes "ab+cd". If the node is missing, SelectSingleNode
                    // returns null and this line throws before the explicit checks below.
                    xmlIn.SelectSingleNode("//*[local-name()='protNFe']/*[local-name()='infProt']/*[local-name()='digVal']").InnerText = xmlIn.SelectSingleNode("//*[local-name()='protNFe']/*[local-name()='infProt']/*[local-name()='digVal']").InnerText.Replace(" ", "+");

                    // The same space-to-plus repair is applied to the signature's digest,
                    // signature value and certificate. The absolute paths require the sent
                    // document's root to be enviNFe.
                    xmlOut.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText = xmlOut.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText.Replace(" ", "+");
                    xmlOut.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText = xmlOut.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText.Replace(" ", "+");
                    xmlOut.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText = xmlOut.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText.Replace(" ", "+");

                    // Only the NFe element is kept, not its enviNFe batch wrapper. The result is
                    // an nfeProc holding NFe followed by protNFe.
                    XmlNode xNFe = xmlOut.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']");

                    if (xNFe == null)
                        throw new InvalidOperationException("Não é possível gerar xml de distribuição, pois não existe a tag 'NFe'");

                    stringBuilder.Append(xNFe.OuterXml);

                    // The protocol may sit at any depth of the response document.
                    XmlNode xNFeProc = xmlIn.SelectSingleNode("//*[local-name()='protNFe']");

                    if (xNFeProc == null)
                        throw new InvalidOperationException("Não é possível gerar xml de distribuição, pois não existe a tag 'protNFe'");

                    stringBuilder.Append(xNFeProc.OuterXml);
                    stringBuilder.Append("</nfeProc>");
                    break;
                // CT-e follows the same repair-and-wrap steps, but the sent document's root is CTe
                // itself rather than a batch.
                case (int)InvoiceModelEnum.CTe:
                    xmlIn.SelectSingleNode("//*[local-name()='protCTe']/*[local-name()='infProt']/*[local-name()='digVal']").InnerText = xmlIn.SelectSingleNode("//*[local-name()='protCTe']/*[local-name()='infProt']/*[local-name()='digVal']").InnerText.Replace(" ", "+");

                    xmlOut.SelectSingleNode("/*[local-name()='CTe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText = xmlOut.SelectSingleNode("/*[local-name()='CTe']/*[local-name()='Signature']/*[local-name()='SignedInfo']/*[local-name()='Reference']/*[local-name()='DigestValue']").InnerText.Replace(" ", "+");
                    xmlOut.SelectSingleNode("/*[local-name()='CTe']/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText = xmlOut.SelectSingleNode("/*[local-name()='CTe']/*[local-name()='Signature']/*[local-name()='SignatureValue']").InnerText.Replace(" ", "+");
                    xmlOut.SelectSingleNode("/*[local-name()='CTe']/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText = xmlOut.SelectSingleNode("/*[local-name()='CTe']/*[local-name()='Signature']/*[local-name()='KeyInfo']/*[local-name()='X509Data']/*[local-name()='X509Certificate']").InnerText.Replace(" ", "+");

                    XmlNode xCTe = xmlOut.SelectSingleNode("/*[local-name()='CTe']");

                    if (xCTe == null)
                        throw new InvalidOperationException("Não é possível gerar xml de distribuição, pois não existe a tag 'CTe'");

                    // The wrapper copies the versao attribute of infCte. If that attribute is
                    // missing, the value is null and the wrapper is written with versao="".
                    var cteVersion = xCTe.SelectSingleNode("*[local-name()='infCte']")?.Attributes?["versao"]?.Value;
                    stringBuilder.Append($"<cteProc versao=\"{cteVersion}\" xmlns=\"http://www.portalfiscal.inf.br/cte\">");
                    stringBuilder.Append(xCTe.OuterXml);

                    XmlNode xCTeProc = xmlIn.SelectSingleNode("//*[local-name()='protCTe']");

                    if (xCTeProc == null)
                        throw new InvalidOperationException("Não é possível gerar xml de distribuição, pois não existe a tag 'protCTe'");

                    stringBuilder.Append(xCTeProc.OuterXml);
                    stringBuilder.Append("</cteProc>");
                    break;
            }
            // Models not handled by the switch leave the builder empty and return "".
            // SendConfirmationEmail treats that as no XML attachment.
            return stringBuilder.ToString();
        }

        private bool CheckAndSetSafetyCache(string keyPrefix, int invoiceNumber)
        {
            // With a debugger attached, the guard always allows the call and neither reads nor
            // writes the cache.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                return true;
            }

            // The key combines prefix, install and invoice number, e.g. prefix "Send", install 7
            // and invoice 123 give "Send_7_123".
            string redisKey = $"{keyPrefix}_{this.installAttributes.ClientId}_{invoiceNumber}";

            string lastCacheValue = RalsaZo.Utils.RedisHelper.GetCacheString(logger, redisKey);

            // Any non-empty value stored under the key means the same operation ran within the
            // last 30 seconds, so the guard answers false.
            if (!string.IsNullOrEmpty(lastCacheValue))
            {
                return false;
            }

            // The key is stored with the prefix as its value and expires after 30 seconds, after
            // which the guard answers true again.
            RalsaZo.Utils.RedisHelper.SetCacheString(logger, redisKey, keyPrefix, TimeSpan.FromSeconds(30));

            return true;
        }

        /// <summary>
        /// Loads the full company record through CompanyDataAccess. SendConfirmationEmail uses it
        /// when no company is passed in.
        /// </summary>
        private ICompanyInvoice GetCompany()
        {
            return new CompanyDataAccess(this.installAttributes, this.logger).GetFull();
        }

        /// <summary>
        /// Gerar registro na InvoiceControl para informar status de envio da NF-e
        /// </summary>
        /// <param name="invoice"></param>
        /// <param name="response"></param>
        /// <param name="application"></param>
        public InvoiceControl SaveSendStatus(Invoice invoice, ResponseInvoiceIssuer response, ApplicationEnum application)
        {
            // Each phase restarts the stopwatch, so every debug entry reports only its own step's
            // duration.
            this.debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceID={invoice.InvoiceID}");

            var watch = System.Diagnostics.Stopwatch.StartNew();
            
            // First row: records the send itself with the request XML inline or by URL, a zero
            // response code and an empty receipt.
            var invoiceControl = new InvoiceControl
            {
                InvoiceID = invoice.InvoiceID,
                SendStatusID = (int)InvoiceControlSendStatusEnum.InvoiceSend,
                Xml = response.file?.request?.xml,
                XmlUrl = response.SentXmlUrl,
                Receipt = "",
                LastResponse = "Envio de Lote/NF",
                LastResponseCode = 0,
                InstallID = installAttributes.ClientId,
                IssueDate = installAttributes.GetNow(),
                ApplicationID = (int)application
            };

            // Certificate details are copied only when the response carries them; UseDesktop is
            // set to false in the same case.
            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            // The send row is saved before the issuer's answer is recorded.
            new InvoiceBusiness(this.installAttributes, this.logger).SaveInvoiceControl(invoiceControl);

            debugLog.Write(MethodBase.GetCurrentMethod(), 
                $"[Send] Grava invoice_control do XML enviado", 
                $"XML: {(!string.IsNullOrEmpty(response.file?.request?.xml ?? string.Empty) ? response.file?.request?.xml : response.SentXmlUrl)}",
                watch.ElapsedMilliseconds);

            // When the request XML or its URL is present, both are copied onto the invoice and
            // saved. If only the URL came back, invoice.Xml becomes null, and BuildExportXmlNFe
            // later downloads the XML from XmlUrl.
            if (!string.IsNullOrEmpty(response.file?.request?.xml ?? string.Empty) || !string.IsNullOrEmpty(response.SentXmlUrl))
            {
                watch = System.Diagnostics.Stopwatch.StartNew();
                invoice.Xml = response.file?.request?.xml;
                invoice.XmlUrl = response.SentXmlUrl;
                new InvoiceBusiness(this.installAttributes, this.logger).SaveInvoice(invoice, true);
                debugLog.Write(MethodBase.GetCurrentMethod(), 
                    $"[invoice] Atualizar xml/danfe", $"Xml={response.file?.request?.xml}, XmlUrl={response.SentXmlUrl}, Danfe={invoice.Danfe}", watch.ElapsedMilliseconds);
            }

            //Alimentar tabela invoice_control com retorno do xml

            watch = System.Diagnostics.Stopwatch.StartNew();

            // Second row: success or error status, response XML, protocol as receipt and the
            // issuer's description. A numeric code string such as "100" is stored as 100; a
            // non-numeric or null code is stored as 0. Its IssueDate is taken from a fresh clock
            // reading plus one second, so it is always at least one second later than the send
            // row's.
            invoiceControl = new InvoiceControl
            {
                InvoiceID = invoice.InvoiceID,
                SendStatusID = response.success ? (int)InvoiceControlSendStatusEnum.InvoiceIssuerSuccess : (int)InvoiceControlSendStatusEnum.InvoiceIssuerError,
                Xml = response.file?.response?.xml,
                Receipt = response.protocol,
                LastResponse = response.description,
                LastResponseCode = int.TryParse(response.code, out var code) ? code : 0,
                InstallID = installAttributes.ClientId,
                IssueDate = installAttributes.GetNow().AddSeconds(1),
                ApplicationID = (int)application
            };

            // The same certificate copy is applied to the response row.
            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            new InvoiceBusiness(this.installAttributes, this.logger).SaveInvoiceControl(invoiceControl);

            debugLog.Write(MethodBase.GetCurrentMethod(), 
                $"[Send] Grava invoice_control do XML recebido", 
                $"xmlResponse={response.file?.response?.xml}, xmlUrl={response.SentXmlUrl}",
                watch.ElapsedMilliseconds);

            //Alimentar tabela invoice com a chave da nota retorna pelo middleware
            if (!string.IsNullOrEmpty(response.invoiceKey))
            {
                // A returned key replaces Danfe on the in-memory invoice and is persisted through
                // UpdateInvoiceDanfe.
                invoice.Danfe = response.invoiceKey;
                new InvoiceBusiness(this.installAttributes, this.logger).UpdateInvoiceDanfe(invoice.InstallID, invoice.Danfe);
            }

            // Returns the response row, not the send row.
            return invoiceControl;
        }
    }
}
