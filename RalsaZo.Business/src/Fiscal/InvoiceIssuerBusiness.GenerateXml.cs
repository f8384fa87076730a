/*
 * Runs three fiscal-document flows against an external issuer, `Utils.InvoiceIssuer`, and wraps
 * each result in a `ResponseInvoiceIssuer`. `issueInvoice` and `GenerateXml` first reserve an
 * invoice number and serie, then check the shared safety cache keyed by "InvoiceIssue" and that
 * number so a repeated request is refused. `issueInvoice` then sends the invoice, retries once
 * with a fresh number, saves it, runs the S3 upload, email, partner and stock steps, and updates
 * the numbering configuration. `GenerateXml` may return an invoice recovered from S3 instead of
 * creating a new one. `ProcessSignAndSendResults` skips numbering and only forwards an outside
 * sign-and-send result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Fiscal.Provider;
using RalsaZo.Models.Tax;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceIssuerBusiness
    {
        /// <summary>
        /// Sends an invoice for issue and then carries out everything that follows, returning an
        /// error response early when the issuer's reply yields an error message. `existingInvoice`,
        /// when present, supplies the database ID and the control records kept on the saved
        /// invoice.
        /// </summary>
        private ResponseInvoiceIssuer issueInvoice(Invoice invoice, Invoice existingInvoice, ResponseInvoiceIssuer response, string certificateName, string certificatePassword)
        {
            // This one instance handles both number reservations, the DANFE validation and the
            // final numbering update.
            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            var danfe = "";
            var danfeUrl = "";
            // The first reservation passes false as its first argument; the retry after code "204"
            // passes true.
            var invoiceNumber = invoiceBusiness.GenerateInvoiceNumber(false, invoice.InvoiceModel, true, invoice.InHomologation);

            // Number and serie are replaced only outside contingency: an invoice with a
            // ContingencyDate or ContingencyReason keeps the number it already carries.
            if (invoiceNumber != null && !invoice.ContingencyDate.HasValue && invoice.ContingencyReason == null)
            {
                invoice.InvoiceNumber = invoiceNumber.InvoiceNumberToUse;
                invoice.InvoiceSerie = invoiceNumber.InvoiceSerie.ToString();

                invoice.Danfe = invoiceBusiness.ValidateDanfeData(invoice);
            }

            invoice.IssueDate = Application.GetNow(invoice.CompanyFatAddress.StateUF);

            // A false result from the cache means this number is already in flight, so a second
            // request is refused; the guard is skipped while a debugger is attached. An unnumbered
            // invoice is checked under key 0, so all such invoices share one key.
            if (!CheckAndSetSafetyCache("InvoiceIssue", (int)(invoice.InvoiceNumber ?? 0)) && !Debugger.IsAttached)
                return new ResponseInvoiceIssuer
                {
                    isDuplicateRequest = true,
                    success = false,
                    errors = new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = "Chamada duplicada. Aguarde o retorno da primeira requisição" } }
                };

            invoice.IsOwnIssuer = false;
            invoice.IsOwnIssuer = hasSignature(UpStoreEnum.MonitorNFe);
            Models.Tax.TransactionNature transactionNature = null;

            List<InvoiceItem> items = null;

            // Items and transaction nature are captured before issuing because `invoice` may be
            // replaced by the issuer's copy below, and the stock movement at the end needs these
            // original values.
            if (installAttributes.SourceId == 93 && invoice.InvoiceModel != (int)InvoiceModelEnum.CTe)
            {
                items = invoice.Items;
                transactionNature = invoice.TransactionNature;
            }
            
            // Certificate bytes are loaded only in homologation; otherwise null is passed and the
            // issuer receives only the certificate name and password.
            byte[] clientInstallCert = null;
            if (invoice.InHomologation == true)
            {
                clientInstallCert = AmazonHelper.GetInstallCertificateByte(installAttributes.ClientId, certificateName);
                
            }
            response = new Utils.InvoiceIssuer(certificateName, certificatePassword,
                installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger, invoice.InHomologation, clientInstallCert).Issue(invoice, installAttributes);

            // On code "204" the flow reserves a new number, checks the duplicate guard again under
            // that number and sends a second time with no certificate bytes. The invoice returned
            // with the first reply becomes `existingInvoice`, so its ID and control records are
            // merged in below.
            if (!string.IsNullOrEmpty(response.code) && response.code == "204")
            {
                if (response.invoice != null)
                    existingInvoice = response.invoice;

                invoiceNumber = invoiceBusiness.GenerateInvoiceNumber(true, invoice.InvoiceModel, true, invoice.InHomologation);

                if (invoiceNumber != null)
                {
                    invoice.InvoiceNumber = invoiceNumber.InvoiceNumberToUse;
                    invoice.InvoiceSerie = invoiceNumber.InvoiceSerie.ToString();

                    invoice.Danfe = invoiceBusiness.ValidateDanfeData(invoice);
                }

                if (!CheckAndSetSafetyCache("InvoiceIssue", (int)(invoice.InvoiceNumber ?? 0)) && !Debugger.IsAttached)
                    return new ResponseInvoiceIssuer
                    {
                        isDuplicateRequest = true,
                        success = false,
                        errors = new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = "Chamada duplicada. Aguarde o retorno da primeira requisição" } }
                    };

                response = new Utils.InvoiceIssuer(certificateName, certificatePassword,
                    installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger, invoice.InHomologation, null).Issue(invoice, installAttributes);
            }

            // From here on the issuer's returned invoice, when present, is the one saved, uploaded
            // and returned.
            if (response.invoice != null)
                invoice = response.invoice;

            // The stored ID is kept and the earlier control records are appended after any the
            // issuer returned, so the history is not lost on save.
            if (existingInvoice != null)
            {
                invoice.InvoiceID = existingInvoice.InvoiceID;

                if (invoice.InvoiceControl == null)
                    invoice.InvoiceControl = new List<InvoiceControl>();

                invoice.InvoiceControl.AddRange(existingInvoice.InvoiceControl ?? new List<InvoiceControl>());
            }

            // Saving happens before the error check, so a failed or denied attempt is still
            // stored.
            SaveInvoice(invoice);

            // A DANFE URL is built only when the issuer returned DANFE content without a URL; in
            // every other case both local values stay empty strings.
            if (!string.IsNullOrEmpty(response.danfe) && string.IsNullOrEmpty(response.danfeUrl))
            {
                danfe = response.danfe;
                danfeUrl = GetDanfeUrl(invoice, danfe);
            }

            // A denied invoice updates the numbering configuration here because the error return
            // below would otherwise skip the update at the end.
            if (invoice.Denied)
                invoiceBusiness.UpdateInvoiceNumberFiscalConfiguration(invoice.InvoiceModel, invoice.InvoiceNumber.Value,
                    true, invoice.InHomologation);

            // Any non-empty message ends the flow with contingency false, before upload, email,
            // partner delivery and stock movement.
            var errorMessage = GetInvoiceIssuerErrorMessage(response);

            if (!string.IsNullOrEmpty(errorMessage))
                return new ResponseInvoiceIssuer
                {
                    success = false,
                    errors = new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = errorMessage } },
                    invoice = invoice,
                    invoiceId = invoice.InvoiceID,
                    protocol = response.protocol,
                    code = response.code,
                    danfe = danfe,
                    danfeUrl = danfeUrl,
                    contingencyDate = invoice.ContingencyDate,
                    contingencyReason = invoice.ContingencyReason,
                    contingency = false,
                    inquireProblem = response.inquireProblem
                };
            // The upload method is `async void`, so this call is not awaited and upload errors
            // never reach this method.
            if (invoice.Issued)
            {
                GenerateAndSaveInvoiceInS3(invoice, response.danfe);
            }

            // Email goes out only when the company flag equals 1 and at least one of the two
            // recipient addresses is filled.
            if (invoice.Company.SendEmailNfe == 1 && (!string.IsNullOrEmpty(invoice.PersonInvoice.Email) || !string.IsNullOrEmpty(invoice.PersonInvoice.FiscalRecipientEmail)))
                SendConfirmationEmail(invoice, EmailTypeEnum.Root, response.danfe);
            

            SendInvoiceToPartners(invoice.InvoiceID);

            debugLog.Write(MethodBase.GetCurrentMethod(), $"(Send) success={response.success} / protocol={response.protocol} / codigoRetorno={response.code} / mensagemRetorno={response.description}");
            // Inline XML is dropped once a stored URL exists, and `taxMatrix` is cleared too,
            // keeping the returned invoice small.
            if (!string.IsNullOrEmpty(invoice.XmlUrl) && !string.IsNullOrEmpty(invoice.Xml))
                invoice.Xml = null;
            if (!string.IsNullOrEmpty(invoice.ProtocolXmlUrl) && !string.IsNullOrEmpty(invoice.ProtocolXml))
                invoice.ProtocolXml = null;

            invoice.taxMatrix = null;
            // Requires InvoiceNumber to have a value by now; `.Value` throws on null.
            invoiceBusiness.UpdateInvoiceNumberFiscalConfiguration(invoice.InvoiceModel, invoice.InvoiceNumber.Value,
                true, invoice.InHomologation);

            // Stock movement failures are caught and only logged, so they never change the
            // response returned to the caller.
            if (installAttributes.SourceId == 93 && transactionNature != null && invoice.InvoiceModel != (int)InvoiceModelEnum.CTe)
            {
                try
                {
                    new Business.Stock.StockMovementBusiness(installAttributes, logger).StockMovementInvoiceIssuer(invoice, transactionNature, items);
                }
                catch
                {
                    logger.WriteMessage("Erro ao movimentar estoque:", $"Details - invoice: {invoice} - items{transactionNature}", MethodBase.GetCurrentMethod());
                }

            }
            // When `success` is false, the issuer's description becomes the single error message.
            return new ResponseInvoiceIssuer
            {
                invoice = invoice,
                success = response.success,
                errors = response.success ? null : new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = response.description } },
                invoiceId = invoice.InvoiceID,
                protocol = response.protocol,
                code = response.code,
                danfe = response.danfe,
                danfeUrl = danfeUrl,
                Html = response.danfe,
                description = response.description
            };
        }

        /// <summary>
        /// Prepares an invoice (time zone, tax matrix, number) and asks the issuer to generate its
        /// XML, signing it according to `signXml`. An invoice already found in S3 with an
        /// SendStatusID 61 control record is returned as recovered instead. The `application`
        /// parameter is not read here, and any exception is logged and rethrown.
        /// </summary>
        public ResponseInvoiceIssuer GenerateXml(Invoice invoice, bool? signXml = true, ApplicationEnum application = ApplicationEnum.Backstage)
        {
            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            var response = new ResponseInvoiceIssuer();
            // The certificate name and password come from the company rather than from parameters,
            // unlike in `issueInvoice`.
            var licenseFormat = invoice.Company.CertificateNfeName;
            var licensePassword = invoice.Company.CertificateNfePassword;

            debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");

            try
            {
                invoice.ConfiguredTimeZone = installAttributes.ConfiguredTimeZone;

                // When the installation has no configured time zone, the client time zone is
                // looked up with an empty string.
                if (invoice.ConfiguredTimeZone == null)
                    invoice.ConfiguredTimeZone = DateFunctions.GetClientTimeZone(String.Empty);


                // This issue date is later overwritten by the time for the company's state, set
                // after numbering.
                invoice.IssueDate = installAttributes.GetNow();
                // An existing matrix is reused as is. Otherwise an entry is kept when its
                // homologation flag matches the invoice's (null counts as false) or when it is
                // InSystem. For example, an invoice with InHomologation true keeps an entry with
                // InHomologation null only if that entry is InSystem.
                if (invoice.taxMatrix == null)
                {
                    invoice.taxMatrix = new TaxCalcDataAccess(installAttributes, logger).List(null).Where(x => invoice.InHomologation.GetValueOrDefault() == x.InHomologation.GetValueOrDefault() || x.InSystem).ToList();

                    // Regime 4 narrows the matrix further to entries of that same regime.
                    if (invoice.TaxRegimeID == 4)
                        invoice.taxMatrix = invoice.taxMatrix.Where(x => x.TaxRegimeID == invoice.TaxRegimeID).ToList();
                }

                var originKey = GetOriginkey(invoice);
                var invoiceS3 = getInvoiceByOrderS3(invoice.OriginID, originKey, invoice.InHomologation);

                // Recovery path: the stored invoice gets the local ID found through its OfflineID,
                // is saved and is returned with code "100" and `isRecoveringIssuedInvoice`, with
                // no number reserved and no issuer call.
                if (invoiceS3 != null && invoiceS3.InvoiceControl.Count > 0 && invoiceS3.InvoiceControl.Any(x => x.SendStatusID == 61))
                {
                    invoiceS3.InvoiceID = new InvoiceBusiness(installAttributes, logger).GetInvoiceIDByOfflineID((InvoiceModelEnum)invoiceS3.InvoiceModel, (InvoiceOriginEnum)invoiceS3.OriginID, invoiceS3.OfflineID);
                    SaveInvoice(invoiceS3);
                    var danfeRetrieved = GetHtmlPreviewInvoiceIssuer(invoiceS3, InvoiceGenerationModeEnum.Competence).danfe;
                    return new ResponseInvoiceIssuer
                    {
                        invoice = invoiceS3,
                        success = true,
                        errors = null,
                        invoiceId = invoiceS3.InvoiceID,
                        protocol = invoiceS3.Protocol,
                        code = "100",
                        danfe = danfeRetrieved,
                        danfeUrl = GetDanfeUrl(invoiceS3, danfeRetrieved),
                        Html = danfeRetrieved,
                        description = "Autorizado uso do documento fiscal",
                        isRecoveringIssuedInvoice = true
                    };
                }
                var invoiceId = new InvoiceBusiness(installAttributes, logger).GetInvoiceIDByOfflineID((InvoiceModelEnum)invoice.InvoiceModel, (InvoiceOriginEnum)invoice.OriginID, invoice.OfflineID);

                if (invoiceId > 0)
                    new InvoiceBusiness(installAttributes, logger).Get(invoiceId);
                
                // Same reservation, contingency rule and duplicate guard as in `issueInvoice`, so
                // both flows share the same cache keys.
                var invoiceNumber = invoiceBusiness.GenerateInvoiceNumber(false, invoice.InvoiceModel, true, invoice.InHomologation);

                if (invoiceNumber != null && !invoice.ContingencyDate.HasValue && invoice.ContingencyReason == null)
                {
                    invoice.InvoiceNumber = invoiceNumber.InvoiceNumberToUse;
                    invoice.InvoiceSerie = invoiceNumber.InvoiceSerie.ToString();

                    invoice.Danfe = invoiceBusiness.ValidateDanfeData(invoice);
                }

                invoice.IssueDate = Application.GetNow(invoice.CompanyFatAddress.StateUF);

                if (!CheckAndSetSafetyCache("InvoiceIssue", (int)(invoice.InvoiceNumber ?? 0)) && !Debugger.IsAttached)
                    return new ResponseInvoiceIssuer
                    {
                        isDuplicateRequest = true,
                        success = false,
                        errors = new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = "Chamada duplicada. Aguarde o retorno da primeira requisição" } }
                    };

                invoice.IsOwnIssuer = false;
                invoice.IsOwnIssuer = hasSignature(UpStoreEnum.MonitorNFe);
                
                // No certificate bytes are passed; the issuer receives the certificate name and
                // password and the `signXml` flag.
                response = new Utils.InvoiceIssuer(licenseFormat, licensePassword,
                installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger, invoice.InHomologation, null).GenerateXml(invoice, installAttributes, signXml);


                // The invoice comes from the issuer's reply, but `invoiceId` comes from the input
                // invoice, and `danfeUrl` is always null on this path.
                var responseInvoiceIssuer = new ResponseInvoiceIssuer
                {
                    invoice = response.invoice,
                    success = response.success,
                    errors = response.success ? null : new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = response.description } },
                    invoiceId = invoice.InvoiceID,
                    protocol = response.protocol,
                    code = response.code,
                    danfe = response.danfe,
                    danfeUrl = null,
                    Html = response.danfe,
                    description = response.description,
                    provider = response.provider
                };

                return responseInvoiceIssuer;
            }
            catch (Exception ex)
            {
                // The full exception chain is logged and the debug log saved before `throw;`
                // rethrows with the original stack trace.
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {ex.Message}", $"Exception: {ex.GetFullExceptionMessage()}");
                debugLog.SaveLog("ZenvoVo", true);
                throw;
            }
        }

        /// <summary>
        /// Hands an externally produced provider, certificate and send response to the issuer
        /// without numbering, duplicate guard or save, and wraps the reply in the same shape as
        /// `GenerateXml`. The `application` parameter is not read.
        /// </summary>
        public ResponseInvoiceIssuer ProcessSignAndSendResults(Invoice invoice, Provider provider, string certificate, string xmlSendResponse, ApplicationEnum application = ApplicationEnum.Backstage)
        {
            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            var response = new ResponseInvoiceIssuer();
            var licenseFormat = invoice.Company.CertificateNfeName;
            var licensePassword = invoice.Company.CertificateNfePassword;

            debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");

            try
            {
             response = new Utils.InvoiceIssuer(licenseFormat, licensePassword,
                installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger, invoice.InHomologation, null).ProcessSignAndSendResults(invoice, provider, certificate, xmlSendResponse, installAttributes);


                var responseInvoiceIssuer = new ResponseInvoiceIssuer
                {
                    invoice = response.invoice,
                    success = response.success,
                    errors = response.success ? null : new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = response.description } },
                    invoiceId = invoice.InvoiceID,
                    protocol = response.protocol,
                    code = response.code,
                    danfe = response.danfe,
                    danfeUrl = null,
                    Html = response.danfe,
                    description = response.description,
                    provider = response.provider
                };

                return responseInvoiceIssuer;
            }
            catch (Exception ex)
            {
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {ex.Message}", $"Exception: {ex.GetFullExceptionMessage()}");
                debugLog.SaveLog("ZenvoVo", true);
                throw;
            }
        }

        /// <summary>
        /// Uploads an invoice's files to S3, skipping NFSe and homologation invoices. Without DANFE
        /// content only the XML is uploaded; with it, the PDF, XML and HTML uploads run in
        /// parallel. Because the method is `async void`, callers cannot await it, and every
        /// exception is logged here instead of being thrown.
        /// </summary>
        public async void GenerateAndSaveInvoiceInS3(Invoice invoice, string danfe = null, string xmlType = "")
        {
            try
            {
                if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe)
                    return;

                if (invoice.InHomologation == true)
                {
                    return;
                }

                if (string.IsNullOrEmpty(danfe))
                {
                    await UploadXmlToS3(invoice, xmlType);

                    return;
                }

                // `WhenAll` lets every upload run even if one fails; the first failure then
                // surfaces through the await and is logged by the catch below.
                await Task.WhenAll(new[]
                {
                    UploadXmlPdfToS3(invoice, danfe),
                    UploadXmlToS3(invoice, xmlType),
                    UploadXmlHtmlToS3(invoice, danfe)
                });
            }

            catch (Exception ex)
            {
                logger.WriteError(ex, $"Erro ao fazer upload para o S3 -- InvoiceID = {invoice.InvoiceID} -- {ex.Message }", null, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Returns true only for code "217"; every other code, including null, yields false.
        /// </summary>
        private bool NotIssued(string code)
        {
            return code == "217";
        }

    }
}
