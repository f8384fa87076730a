/*
 * Records the outcome of exchanges with the invoice issuer service as history rows, and updates
 * the invoice, disagreement or manifest record to match. Most public methods follow one pattern.
 * They build a control row for the request that was sent and persist it. They then build a second
 * row from the response, with a status taken from response.code or response.success, and persist
 * that too. Several of them then copy protocol, XML and date fields back onto the parent record.
 * In the invoice and disagreement pairs, the result row is stamped one second after the request
 * row. BeforeSaveInquireStatus prepares the invoice inside SaveInquireStatus.
 * UploadS3InvoiceDisagreementControlXml supplies XML URLs for the disagreement methods.
 * GenerateSendInvoiceControl only builds rows for its caller to persist.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceIssuerBusiness
    {
        /// <summary>
        /// Stores the outcome of a status inquiry as a request row with status InquireCommand and a
        /// result row whose status is mapped from response.code. It then updates the invoice
        /// through BeforeSaveInquireStatus, advances the fiscal numbering when the invoice is
        /// authorized, and saves the invoice when saveInvoice is true. Both rows are persisted even
        /// when the response reports failure, and both are returned in insertion order.
        /// </summary>
        public List<InvoiceControl> SaveInquireStatus
        (
            Invoice invoice,
            string qrCode,
            ResponseInvoiceIssuer response,
            ApplicationEnum application,
            bool? saveInvoice = true)
        {
            debugLog.WriteMethodCall(MethodInfo.GetCurrentMethod(), $"invoiceID={invoice.InvoiceID}");

            // Collects the two persisted rows, request first and result second, for the caller.
            List<InvoiceControl> list = new List<InvoiceControl>();

            // The stopwatch is restarted before each phase, so each debug entry reports only that
            // phase's elapsed milliseconds.
            Stopwatch stopWatch = Stopwatch.StartNew();

            // The request row has no answer yet, so Receipt stays empty and the code is 0. It
            // carries the sent XML inline when present, and always the sent URL in XmlUrl.
            // IssueDate is now plus two seconds, so it precedes the result row stamped at now plus
            // three.
            InvoiceControl invoiceControl = new InvoiceControl()
            {
                InvoiceID = invoice.InvoiceID,
                SendStatusID = (int)InvoiceSendStatusEnum.InquireCommand,
                Xml = response.file?.request?.xml,
                XmlUrl = response.SentXmlUrl,
                Receipt = "",
                LastResponse = "Pedido de consulta",
                LastResponseCode = 0,
                InstallID = installAttributes.ClientId,
                IssueDate = installAttributes.GetNow().AddSeconds(2),
                ApplicationID = (int)application
            };

            // Certificate details are copied only when the response includes them, and UseDesktop
            // is set false alongside them; otherwise those fields keep their defaults.
            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            // Persisted at once, before the response is interpreted, so the request is on record
            // even if a later step throws.
            new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoiceControl);
            list.Add(invoiceControl);

            // Logs the inline request XML when it is non-empty, otherwise the sent XML URL.
            debugLog.Write(MethodInfo.GetCurrentMethod(), "[Inquire] Grava invoice_control do XML enviado", $"XML: {(!string.IsNullOrEmpty(response.file?.request?.xml ?? string.Empty) ? response.file.request.xml : response.SentXmlUrl)}", stopWatch.ElapsedMilliseconds);

            stopWatch = Stopwatch.StartNew();

            // A fresh object is used for the result row, so the request row already in the list is
            // not altered.
            invoiceControl = new InvoiceControl()
            {
                InvoiceID = invoice.InvoiceID
            };

            // A null, empty or non-numeric code becomes ServiceError. For example, code "abc" is
            // treated as ServiceError when choosing the status and is the value stored in
            // LastResponseCode.
            if (!int.TryParse(response.code, out int responseCode))
                responseCode = (int)InvoiceIssuerResponseStatusEnum.ServiceError;

            // Maps the issuer's code to the stored send status. Both cancellation codes collapse
            // to Cancel, and both success codes, in or out of deadline, collapse to Authorized.
            switch (responseCode)
            {
                case (int)InvoiceIssuerResponseStatusEnum.CancelWithProtocol:
                case (int)InvoiceIssuerResponseStatusEnum.CancelOutOfDeadline:
                    invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.Cancel;
                    break;
                case (int)InvoiceIssuerResponseStatusEnum.Denied:
                    invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.Denied;
                    break;
                case (int)InvoiceIssuerResponseStatusEnum.Success:
                case (int)InvoiceIssuerResponseStatusEnum.SuccessOutOfDeadline:
                    invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.Authorized;
                    break;
                // BatchReceived stores InquireCommand again, the same status as the request row,
                // while BatchInProcess stores ReceivedByIssuer.
                case (int)InvoiceIssuerResponseStatusEnum.BatchReceived:
                    invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.InquireCommand;
                    break;
                case (int)InvoiceIssuerResponseStatusEnum.BatchInProcess:
                    invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.ReceivedByIssuer;
                    break;
                case (int)InvoiceIssuerResponseStatusEnum.DuplicatedDocument:
                    invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.DuplicatedDocument;
                    break;
                case (int)InvoiceIssuerResponseStatusEnum.ChronologyDisorder:
                    invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.ChronologyDisorder;
                    break;
                case (int)InvoiceIssuerResponseStatusEnum.UnableToRetrieveNfse:
                    invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.UnableToRetrieveNfse;
                    break;
                case (int)InvoiceIssuerResponseStatusEnum.AlreadyCanceledNfse:
                    invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.AlreadyCanceledNfse;
                    break;
                // Handles any code not listed above. A code of 0 counts as Authorized only when
                // response.success is true. Every other unlisted code, and 0 with success false,
                // becomes Unauthorized; for example, code "0" with success false is stored as
                // Unauthorized.
                default:
                    if (responseCode == 0 && response.success)
                        invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.Authorized;
                    else
                        invoiceControl.SendStatusID = (int)InvoiceSendStatusEnum.Unauthorized;
                    break;
            }

            // The result row keeps the response XML, the protocol as Receipt, and the parsed
            // integer code rather than the raw string.
            invoiceControl.Xml = response.file?.response?.xml;
            invoiceControl.Receipt = response.protocol;
            invoiceControl.LastResponse = response.description;
            invoiceControl.LastResponseCode = responseCode;
            invoiceControl.InstallID = installAttributes.ClientId;
            // Now plus three seconds, one second after the request row, so the result sorts last.
            invoiceControl.IssueDate = installAttributes.GetNow().AddSeconds(3);
            invoiceControl.ApplicationID = (int)application;

            // Same certificate copy as for the request row; each row holds its own copy.
            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            // Persisted before the invoice is touched, so the history keeps the result even if a
            // later step throws on the response XML.
            new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoiceControl);
            list.Add(invoiceControl);

            debugLog.Write(MethodInfo.GetCurrentMethod(), "[Inquire] Grava invoice_control do XML recebido", $"XML: {response.file?.response?.xml}", stopWatch.ElapsedMilliseconds);

            // Must run before the numbering update. It may replace invoice.InvoiceNumber with
            // response.invoiceNumber, and it sets the protocol, cancel fields, protocol XML and QR
            // code that SaveInvoice then stores.
            BeforeSaveInquireStatus(invoice, qrCode, response);

            // Only an Authorized result advances the fiscal configuration numbering for this
            // invoice model, using the invoice number as just set by BeforeSaveInquireStatus.
            if (invoiceControl.SendStatusID == (int)InvoiceSendStatusEnum.Authorized)
                new InvoiceBusiness(installAttributes, logger).UpdateInvoiceNumberFiscalConfiguration(invoice.InvoiceModel, invoice.InvoiceNumber.Value);

            stopWatch = Stopwatch.StartNew();

            // With saveInvoice false, the changes made by BeforeSaveInquireStatus stay on the
            // in-memory invoice only, and the caller must persist it.
            if (saveInvoice.Value)
                new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice, true);

            debugLog.Write(MethodInfo.GetCurrentMethod(), "Atualizar Invoice (ds_qr_code, ds_protocol, nl_invoice)", $"{response.protocol} / {qrCode}", stopWatch.ElapsedMilliseconds);

            return list;
        }

        /// <summary>
        /// Records a cancellation attempt as a request row and a result row, both tagged with the
        /// LojaVirtual application. On success it reloads the invoice and copies the cancellation
        /// XML, URL, protocol and date onto it. On failure only the two history rows are written.
        /// </summary>
        public void SaveCancelStatus(int invoiceID, ResponseInvoiceIssuer response)
        {
            debugLog.WriteMethodCall(MethodInfo.GetCurrentMethod(), $"invoiceID={invoiceID}");

            var stopWatch = Stopwatch.StartNew();

            // The request row is stamped at now and the result row at now plus one second, which
            // keeps their order.
            InvoiceControl invoiceControl = new InvoiceControl()
            {
                InvoiceID = invoiceID,
                SendStatusID = (int)InvoiceSendStatusEnum.SendCommandCancel,
                Xml = response.file?.request?.xml,
                XmlUrl = response.SentXmlUrl,
                Receipt = "",
                LastResponse = "XML enviado para cancelamento",
                LastResponseCode = 0,
                InstallID = installAttributes.ClientId,
                IssueDate = installAttributes.GetNow(),
                ApplicationID = (int)ApplicationEnum.LojaVirtual
            };

            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoiceControl);

            debugLog.Write(MethodInfo.GetCurrentMethod(), "Grava invoice_control resultado", null, stopWatch.ElapsedMilliseconds);

            stopWatch = Stopwatch.StartNew();

            // Status depends only on response.success, not on the code: success gives Cancel, and
            // anything else gives ReturnMessageErrorCancel. An unparsable code is still stored as
            // ServiceError.
            invoiceControl = new InvoiceControl()
            {
                InvoiceID = invoiceID,
                SendStatusID = response.success ? (int)InvoiceSendStatusEnum.Cancel : (int)InvoiceSendStatusEnum.ReturnMessageErrorCancel,
                Xml = response.file?.request?.xml,
                Receipt = response.protocol,
                LastResponse = response.description,
                LastResponseCode = int.TryParse(response.code, out int responseCode) ? responseCode : (int)InvoiceIssuerResponseStatusEnum.ServiceError,
                InstallID = installAttributes.ClientId,
                IssueDate = installAttributes.GetNow().AddSeconds(1),
                ApplicationID = (int)ApplicationEnum.LojaVirtual
            };

            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoiceControl);

            debugLog.Write(MethodInfo.GetCurrentMethod(), "Grava invoice_control resultado", null, stopWatch.ElapsedMilliseconds);

            // Returns here on failure, so the invoice keeps its previous cancellation fields.
            if (!response.success)
                return;

            stopWatch = Stopwatch.StartNew();

            InvoiceBusiness invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            // The invoice is reloaded by ID rather than taken from a caller, so the save below
            // writes the stored state plus the cancel fields.
            var invoice = invoiceBusiness.Get(invoiceID);
            // An existing CancelDate is kept; the current time is used only when none is recorded.
            invoice.CancelDate = invoice.CancelDate ?? installAttributes.GetNow();

            // Each cancel field is overwritten only when the response carries a non-empty value,
            // so a partial response does not blank values already stored.
            if (!string.IsNullOrEmpty(response.file?.request?.xml ?? string.Empty))
                invoice.CancelXml = response.file.request.xml;

            if (!string.IsNullOrEmpty(response.SentXmlUrl ?? string.Empty))
                invoice.CancelXmlUrl = response.SentXmlUrl;

            if (!string.IsNullOrEmpty(response.file?.response?.xml ?? string.Empty))
                invoice.CancelProtocolXml = response.file.response.xml;

            if (!string.IsNullOrEmpty(response.protocol ?? string.Empty))
                invoice.CancelProtocol = response.protocol;

            invoiceBusiness.SaveInvoice(invoice, true);

            debugLog.Write(MethodInfo.GetCurrentMethod(), "Atualizar (ds_xml_cancel, ds_protocol_cancel) invoice", null, stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Records a correction event as a SentXMLCorrection row and a ReturnXMLCorrection row. On
        /// success it writes the correction text, both XMLs, the URL, the protocol, the date and
        /// the next sequence number onto the reloaded invoice. Unlike the cancel path, the result
        /// status is fixed whatever the outcome, and the invoice fields are overwritten without
        /// empty checks.
        /// </summary>
        public void SaveCorrectionStatus(int invoiceID, ResponseInvoiceIssuer response, string correction)
        {
            debugLog.WriteMethodCall(MethodInfo.GetCurrentMethod(), $"invoiceID={invoiceID}");

            var stopWatch = Stopwatch.StartNew();

            // The request row is stamped at now and the result row at now plus one second.
            InvoiceControl invoiceControl = new InvoiceControl()
            {
                InvoiceID = invoiceID,
                SendStatusID = (int)InvoiceSendStatusEnum.SentXMLCorrection,
                Xml = response.file.request.xml,
                XmlUrl = response.SentXmlUrl,
                Receipt = "",
                LastResponse = "XML enviado para correção",
                LastResponseCode = 0,
                InstallID = installAttributes.ClientId,
                IssueDate = installAttributes.GetNow(),
                ApplicationID = (int)ApplicationEnum.LojaVirtual
            };

            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoiceControl);
            debugLog.Write(MethodInfo.GetCurrentMethod(), "Grava invoice_control envio", null, stopWatch.ElapsedMilliseconds);

            stopWatch = Stopwatch.StartNew();

            // The result status stays ReturnXMLCorrection even when the issuer rejects the
            // correction; the outcome shows only in the code and description.
            invoiceControl = new InvoiceControl()
            {
                InvoiceID = invoiceID,
                SendStatusID = (int)InvoiceSendStatusEnum.ReturnXMLCorrection,
                Xml = response.file.response.xml,
                Receipt = response.protocol,
                LastResponse = response.description,
                LastResponseCode = int.TryParse(response.code, out int responseCode) ? responseCode : (int)InvoiceIssuerResponseStatusEnum.ServiceError,
                InstallID = installAttributes.ClientId,
                IssueDate = installAttributes.GetNow().AddSeconds(1),
                ApplicationID = (int)ApplicationEnum.LojaVirtual
            };

            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoiceControl);
            debugLog.Write(MethodInfo.GetCurrentMethod(), "Grava invoice_control resultado", null, stopWatch.ElapsedMilliseconds);

            // Only a successful response changes the invoice.
            if (!response.success)
                return;

            stopWatch = Stopwatch.StartNew();

            InvoiceBusiness invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            var invoice = invoiceBusiness.Get(invoiceID);

            invoice.CorrectionProtocol = response.protocol;
            invoice.CorrectionXml = response.file.request.xml;
            invoice.CorrectionXmlUrl = response.SentXmlUrl;
            invoice.CorrectionProtocolXml = response.file.response.xml;
            // CorrectionDate is the current time at save, not a date read from the response.
            invoice.CorrectionDate = installAttributes.GetNow();
            invoice.Correction = correction;
            // The next sequence is the issuer's sequence plus one when it parses, so "2" gives 3.
            // Otherwise the stored sequence is kept, or 1 when none exists.
            invoice.CorrectionSequence = int.TryParse(response.sequence, out int sequence) ? (sequence + 1) : invoice.CorrectionSequence ?? 1;

            invoiceBusiness.SaveInvoice(invoice, true);

            debugLog.Write(MethodInfo.GetCurrentMethod(), "Atualizar (ds_protocol_correction, ds_xml_correction) invoice", null, stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Records a disagreement event as a sent row and a result row, each pointing at its own S3
        /// copy of the XML. It returns the disagreement's control list as loaded after both
        /// inserts. On success it also updates the disagreement with the justification, the issue
        /// date and the sent XML URL. The rows reuse the correction statuses SentXMLCorrection and
        /// ReturnXMLCorrection.
        /// </summary>
        public List<InvoiceDisagreementControl> SaveDisagreementStatus(int invoiceDisagreementID, ResponseInvoiceIssuer response, string justification)
        {
            // Uploaded before any row is built. An empty result means there was no request XML or
            // the upload failed, and the row is then saved with an empty XmlUrl.
            var responseXMLRequestS3 = UploadS3InvoiceDisagreementControlXml(response.file?.request?.xml);
            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);

            debugLog.WriteMethodCall(MethodInfo.GetCurrentMethod(), $"invoiceID={invoiceDisagreementID}");

            var stopWatch = Stopwatch.StartNew();

            InvoiceDisagreementControl invoiceDisagreementControl = new InvoiceDisagreementControl()
            {
                InvoiceDisagreementID = invoiceDisagreementID,
                SendStatusID = (int)InvoiceSendStatusEnum.SentXMLCorrection,
                Xml = response.file?.request?.xml,
                XmlUrl = responseXMLRequestS3,
                Protocol = "",
                LastResponse = "XML enviado para desacordo",
                LastResponseCode = 0,
                InstallID = installAttributes.ClientId,
                EventDate = installAttributes.GetNow()
            };

            // Disagreement rows take the certificate details, but no UseDesktop flag is set on
            // them.
            if (response.certificateInformation != null)
            {
                invoiceDisagreementControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceDisagreementControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceDisagreementControl.CertificateType = response.certificateInformation.type;
                invoiceDisagreementControl.CertificateSubject = response.certificateInformation.subject;
            }

            new InvoiceBusiness(installAttributes, logger).SaveInvoiceDisagreementControl(invoiceDisagreementControl);
            debugLog.Write(MethodInfo.GetCurrentMethod(), "Grava invoice__disagreement_control envio", null, stopWatch.ElapsedMilliseconds);

            // The response XML gets its own upload and key, so the result row's XmlUrl differs
            // from the request row's.
            responseXMLRequestS3 = UploadS3InvoiceDisagreementControlXml(response.file?.response?.xml);

            stopWatch = Stopwatch.StartNew();

            // The result row is stamped one second after the sent row.
            invoiceDisagreementControl = new InvoiceDisagreementControl()
            {
                InvoiceDisagreementID = invoiceDisagreementID,
                SendStatusID = (int)InvoiceSendStatusEnum.ReturnXMLCorrection,
                Xml = response.file?.response?.xml,
                XmlUrl = responseXMLRequestS3,
                Protocol = response.protocol,
                LastResponse = response.description,
                LastResponseCode = int.TryParse(response.code, out int responseCode) ? responseCode : (int)InvoiceIssuerResponseStatusEnum.ServiceError,
                InstallID = installAttributes.ClientId,
                EventDate = installAttributes.GetNow().AddSeconds(1)
            };

            if (response.certificateInformation != null)
            {
                invoiceDisagreementControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceDisagreementControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceDisagreementControl.CertificateType = response.certificateInformation.type;
                invoiceDisagreementControl.CertificateSubject = response.certificateInformation.subject;
            }

            new InvoiceBusiness(installAttributes, logger).SaveInvoiceDisagreementControl(invoiceDisagreementControl);
            debugLog.Write(MethodInfo.GetCurrentMethod(), "Grava invoice__disagreement_control resultado", null, stopWatch.ElapsedMilliseconds);

            // Loaded after both inserts; its InvoiceDisagreementControl list is what the method
            // returns on both the failure and success paths.
            var invoiceDisagreement = invoiceBusiness.GetInvoiceDisagreement(invoiceDisagreementID);
            if (!response.success)
                return invoiceDisagreement.InvoiceDisagreementControl;

            stopWatch = Stopwatch.StartNew();

            // These fields are set on the loaded disagreement, which is then saved.
            invoiceDisagreement.XmlUrl = response.SentXmlUrl;
            // XmlUrl takes response.SentXmlUrl, not either S3 URL uploaded above, and IssueDate is
            // the current time.
            invoiceDisagreement.IssueDate = installAttributes.GetNow();
            invoiceDisagreement.Justification = justification;
            invoiceBusiness.SaveInvoiceDisagreement(invoiceDisagreement);

            return invoiceDisagreement.InvoiceDisagreementControl;
        }

        /// <summary>
        /// Uploads XML text to the Invoice S3 area under the install's client ID and returns the
        /// resulting URL. Null or empty input skips the upload. A failed upload is logged and its
        /// exception does not reach the caller. In both of these cases the method returns an empty
        /// string.
        /// </summary>
        private string UploadS3InvoiceDisagreementControlXml(string invoiceDisagreementControlXML)
        {
            string invoiceDisagreementControlXMLURL = "";
            if (!string.IsNullOrEmpty(invoiceDisagreementControlXML))
            {
                // The key is a local timestamp to the millisecond, an underscore, the GUID as 32
                // lowercase hex digits without hyphens, and a fixed suffix, so two uploads in the
                // same millisecond still get distinct keys.
                string invoiceDisagreementControlXMLKeyName =
                    $"{DateTime.Now.ToString("yyyyMMdd_HHmmssfff")}_{Guid.NewGuid().ToString().ToLower().Replace("-", "")}_InvoiceDisagreementControl";
                try
                {
                    invoiceDisagreementControlXMLURL = AmazonHelper.UploadText(AmazonHelper.S3Places.Invoice, installAttributes.ClientId, invoiceDisagreementControlXMLKeyName, invoiceDisagreementControlXML);
                }
                catch (Exception ex)
                {
                    string message = $"Invoice S3 Error -- Erro ao gravar Xml _InvoiceDisagreementControl no S3 -- {ex.Message}";
                    this.logger.WriteError(ex, message, null, MethodInfo.GetCurrentMethod());
                }
            }
            return invoiceDisagreementControlXMLURL;
        }

        /// <summary>
        /// Records a disagreement exchange that ended in error. It writes the same sent row as
        /// SaveDisagreementStatus, then a result row with status ReturnMessageErrorCorrection. The
        /// disagreement record itself is never updated here, and the reloaded control list is
        /// returned.
        /// </summary>
        public List<InvoiceDisagreementControl> SaveInvoiceDisagreementControlError(ResponseInvoiceIssuer response, string errorMessage, int invoiceDisagreementID)
        {
            var responseXMLRequestS3 = UploadS3InvoiceDisagreementControlXml(response.file?.request?.xml);
            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);

            debugLog.WriteMethodCall(MethodInfo.GetCurrentMethod(), $"invoiceDisagreementID={invoiceDisagreementID}");

            var stopWatch = Stopwatch.StartNew();

            InvoiceDisagreementControl invoiceDisagreementControl = new InvoiceDisagreementControl()
            {
                InvoiceDisagreementID = invoiceDisagreementID,
                SendStatusID = (int)InvoiceSendStatusEnum.SentXMLCorrection,
                Xml = response.file?.request?.xml,
                XmlUrl = responseXMLRequestS3,
                Protocol = "",
                LastResponse = "XML enviado para desacordo",
                LastResponseCode = 0,
                InstallID = installAttributes.ClientId,
                EventDate = installAttributes.GetNow()
            };

            if (response.certificateInformation != null)
            {
                invoiceDisagreementControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceDisagreementControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceDisagreementControl.CertificateType = response.certificateInformation.type;
                invoiceDisagreementControl.CertificateSubject = response.certificateInformation.subject;
            }

            new InvoiceBusiness(installAttributes, logger).SaveInvoiceDisagreementControl(invoiceDisagreementControl);
            debugLog.Write(MethodInfo.GetCurrentMethod(), "Grava invoice__disagreement_control envio", null, stopWatch.ElapsedMilliseconds);

            // As in SaveDisagreementStatus, the response XML gets a separate upload and URL.
            responseXMLRequestS3 = UploadS3InvoiceDisagreementControlXml(response.file?.response?.xml);

            stopWatch = Stopwatch.StartNew();
            invoiceDisagreementControl = new InvoiceDisagreementControl()
            {
                InvoiceDisagreementID = invoiceDisagreementID,
                SendStatusID = (int)InvoiceSendStatusEnum.ReturnMessageErrorCorrection, // Retorno em erro de comunicação
                Xml = response.file?.response?.xml,
                XmlUrl = responseXMLRequestS3,
                Protocol = response.protocol,
                LastResponse = response.description,
                LastResponseCode = int.TryParse(response.code, out int responseCode) ? responseCode : (int)InvoiceIssuerResponseStatusEnum.ServiceError,
                InstallID = installAttributes.ClientId,
                EventDate = installAttributes.GetNow().AddSeconds(1)
            };

            if (response.certificateInformation != null)
            {
                invoiceDisagreementControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceDisagreementControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceDisagreementControl.CertificateType = response.certificateInformation.type;
                invoiceDisagreementControl.CertificateSubject = response.certificateInformation.subject;
            }

            new InvoiceBusiness(installAttributes, logger).SaveInvoiceDisagreementControl(invoiceDisagreementControl);
            debugLog.Write(MethodInfo.GetCurrentMethod(), "Grava invoice__disagreement_control resultado", null, stopWatch.ElapsedMilliseconds);

            return invoiceBusiness.GetInvoiceDisagreement(invoiceDisagreementID).InvoiceDisagreementControl;
        }

        /// <summary>
        /// Copies inquiry results onto the in-memory invoice without saving it; SaveInquireStatus
        /// persists it afterwards. Cancellation-type codes fill the cancel fields, and all other
        /// codes fill only the protocol. After that, the protocol XML, number, invoice XML and QR
        /// code are filled where the response and invoice allow.
        /// </summary>
        private void BeforeSaveInquireStatus(Invoice invoice, string qrCode, ResponseInvoiceIssuer response)
        {
            // Parsed the same way as in SaveInquireStatus, so both methods act on the same code.
            if (!int.TryParse(response.code, out int responseCode))
                responseCode = (int)InvoiceIssuerResponseStatusEnum.ServiceError;

            switch (responseCode)
            {
                // Denied is grouped with the cancellation codes here. A denied invoice therefore
                // also gets CancelXml, CancelProtocol and CancelDate from the response, while
                // SaveInquireStatus records it with the Denied status.
                case (int)InvoiceIssuerResponseStatusEnum.CancelWithProtocol:
                case (int)InvoiceIssuerResponseStatusEnum.Denied:
                case (int)InvoiceIssuerResponseStatusEnum.CancelOutOfDeadline:
                    {
                        invoice.CancelXml = response.file.response.xml;
                        invoice.CancelProtocol = response.protocol;

                        XmlDocument xml = new XmlDocument();
                        // With the resolver set to null, parsing does not fetch external DTDs or
                        // entities referenced by the response XML.
                        xml.XmlResolver = null;
                        xml.LoadXml(response.file.response.xml);
                        // Using local-name() matches the elements whatever their namespace. The
                        // text of dhRegEvento along this nested path becomes the cancel date.
                        XmlNode node = xml.SelectSingleNode("/*[local-name()='retConsSitNFe']/*[local-name()='procEventoNFe']/*[local-name()='retEvento']/*[local-name()='infEvento']/*[local-name()='dhRegEvento']");
                        // When that element is absent, the cancel date on the response's invoice
                        // object is used instead.
                        if (node != null)
                            invoice.CancelDate = Convert.ToDateTime(node.InnerText);
                        else
                            invoice.CancelDate = response.invoice.CancelDate;
                    }
                    break;

                default:
                    {
                        // An empty protocol leaves any protocol already on the invoice untouched.
                        if (!string.IsNullOrEmpty(response.protocol))
                            invoice.Protocol = response.protocol;
                    }
                    break;
            }

            // Stored for every code, including the cancellation ones, whenever the response
            // carries XML.
            if (!string.IsNullOrEmpty(response.file?.response?.xml ?? string.Empty))
                invoice.ProtocolXml = response.file.response.xml;

            // Only a number above zero replaces the invoice number; otherwise the current number
            // stays.
            if (response.invoiceNumber > 0)
                invoice.InvoiceNumber = response.invoiceNumber;

            // The issuer's XML is adopted only when the invoice has neither inline XML nor a URL
            // and the response succeeded, so existing XML is never replaced.
            if (string.IsNullOrEmpty(invoice.Xml) && string.IsNullOrEmpty(invoice.XmlUrl) && response.success)
                invoice.Xml = response.XML;

            // For NFCe invoices with no QR code supplied, the code is read from the qrCode element
            // under infNFeSupl in the invoice XML, which may have been set just above; if that
            // element is missing, QRCode keeps its old value. In every other case QRCode is
            // overwritten with the argument, so an empty qrCode for a non-NFCe invoice clears it.
            if (string.IsNullOrEmpty(qrCode) && !string.IsNullOrEmpty(invoice.Xml) && invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe)
            {
                XmlDocument invoiceXml = new XmlDocument();
                invoiceXml.XmlResolver = null;
                invoiceXml.LoadXml(invoice.Xml);
                XmlNode node = invoiceXml.SelectSingleNode("/*[local-name()='enviNFe']/*[local-name()='NFe']/*[local-name()='infNFeSupl']/*[local-name()='qrCode']");
                if (node != null)
                    qrCode = invoice.QRCode = node.InnerText;
            }
            else
                invoice.QRCode = qrCode;
        }

        /// <summary>
        /// Records a recipient manifest event as a SentRequest row followed by an AuthorizedEvent
        /// or UnauthorizedEvent row, and returns the second row. The invoice manifest passed in is
        /// not modified.
        /// </summary>
        public InvoiceManifestControl SaveEventManifestStatus(InvoiceManifest invoiceManifest, ResponseInvoiceIssuer response, DateTime sendDate)
        {
            debugLog.WriteMethodCall(MethodInfo.GetCurrentMethod(), $"invoiceManifestID={invoiceManifest.InvoiceID}");

            // ManifestTypeID values 1 to 4 choose the event type named in the request row's
            // description; any other value keeps OperationScience.
            InvoiceManifestEnum invoiceManifestEnum = InvoiceManifestEnum.OperationScience;

            switch (invoiceManifest.ManifestTypeID)
            {
                case 1: invoiceManifestEnum = InvoiceManifestEnum.OperationScience; break;
                case 2: invoiceManifestEnum = InvoiceManifestEnum.ConfirmationOperation; break;
                case 3: invoiceManifestEnum = InvoiceManifestEnum.OperationAwareness; break;
                case 4: invoiceManifestEnum = InvoiceManifestEnum.OperationNotPerformed; break;
                default: break;
            }

            var stopWatch = Stopwatch.StartNew();

            // The request row uses the caller's sendDate as EventDate, while the result row uses
            // the manifest's LastManifestDate.
            InvoiceManifestControl invoiceManifestControl = new InvoiceManifestControl()
            {
                InvoiceManifestID = invoiceManifest.InvoiceManifestID,
                SendStatusID = (int)InvoiceManifestStatusEnum.SentRequest,
                Xml = response.file?.request?.xml,
                XmlUrl = response.SentXmlUrl,
                LastResponse = "Envio de Manifesto do Destinatário: " + invoiceManifestEnum.GetDescription(),
                LastResponseCode = 0,
                InstallID = installAttributes.ClientId,
                EventDate = sendDate
            };

            if (response.certificateInformation != null)
            {
                invoiceManifestControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceManifestControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceManifestControl.CertificateType = response.certificateInformation.type;
                invoiceManifestControl.CertificateSubject = response.certificateInformation.subject;
                invoiceManifestControl.UseDesktop = false;
            }

            new InvoiceBusiness(installAttributes, logger).InvoiceManifestControlInsert(invoiceManifestControl);
            debugLog.Write(MethodInfo.GetCurrentMethod(), "[Send] Grava invoice__manifest_control do XML enviado", $"XML: {(!string.IsNullOrEmpty(response.file?.request?.xml ?? string.Empty) ? response.file.request.xml : response.SentXmlUrl)}", stopWatch.ElapsedMilliseconds);

            stopWatch = Stopwatch.StartNew();

            // The status follows response.success only. An unparsable code is stored as 0 here,
            // not as ServiceError as in the invoice methods.
            invoiceManifestControl = new InvoiceManifestControl()
            {
                InvoiceManifestID = invoiceManifest.InvoiceManifestID,
                Xml = response.file?.response?.xml,
                Protocol = response.protocol,
                SendStatusID = response.success ? (int)InvoiceManifestStatusEnum.AuthorizedEvent : (int)InvoiceManifestStatusEnum.UnauthorizedEvent,
                LastResponse = response.description,
                LastResponseCode = int.TryParse(response.code, out int responseCode) ? responseCode : 0,
                InstallID = installAttributes.ClientId,
                EventDate = invoiceManifest.LastManifestDate
            };

            if (response.certificateInformation != null)
            {
                invoiceManifestControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceManifestControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceManifestControl.CertificateType = response.certificateInformation.type;
                invoiceManifestControl.CertificateSubject = response.certificateInformation.subject;
                invoiceManifestControl.UseDesktop = false;
            }

            new InvoiceBusiness(installAttributes, logger).InvoiceManifestControlInsert(invoiceManifestControl);
            debugLog.Write(MethodInfo.GetCurrentMethod(), "[Send] Grava invoice_manifest_control do XML recebido", $"xmlResponse={response.file?.response?.xml}, xmlUrl={response.SentXmlUrl}", stopWatch.ElapsedMilliseconds);

            return invoiceManifestControl;
        }

        /// <summary>
        /// Builds the send-request row and the issuer's reply row for an invoice but does not
        /// persist them. The caller receives both, request first, and must save them. A successful
        /// reply becomes ReceivedByIssuer and a failed one ReturnIssuerError, and an unparsable
        /// code is stored as 0.
        /// </summary>
        public List<InvoiceControl> GenerateSendInvoiceControl(Invoice invoice, ResponseInvoiceIssuer response, ApplicationEnum application)
        {
            List<InvoiceControl> list = new List<InvoiceControl>();

            #region [ Gerar invoice para envio para a sefaz ]
            // Stamped at now, with the reply row at now plus one second so the pair keeps its
            // order once saved.
            InvoiceControl invoiceControl = new InvoiceControl()
            {
                InvoiceID = invoice.InvoiceID,
                SendStatusID = (int)InvoiceSendStatusEnum.SendCommand,
                Xml = response.file?.request?.xml,
                XmlUrl = response.SentXmlUrl,
                Receipt = "",
                LastResponse = "Envio de Lote/NF",
                LastResponseCode = 0,
                InstallID = installAttributes.ClientId,
                IssueDate = installAttributes.GetNow(),
                ApplicationID = (int)application
            };

            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            list.Add(invoiceControl);
            #endregion

            #region [ Gerar invoice retorno da sefaz sobre o envio do XML ]
            invoiceControl = new InvoiceControl()
            {
                InvoiceID = invoice.InvoiceID,
                SendStatusID = response.success ? (int)InvoiceSendStatusEnum.ReceivedByIssuer : (int)InvoiceSendStatusEnum.ReturnIssuerError,
                Xml = response.file?.response?.xml,
                Receipt = response.protocol,
                LastResponse = response.description,
                LastResponseCode = int.TryParse(response.code, out int responseCode) ? responseCode : 0,
                InstallID = installAttributes.ClientId,
                IssueDate = installAttributes.GetNow().AddSeconds(1),
                ApplicationID = (int)application
            };

            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            list.Add(invoiceControl);
            #endregion

            return list;
        }
    }
}
