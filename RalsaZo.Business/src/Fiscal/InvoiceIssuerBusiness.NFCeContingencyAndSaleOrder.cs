/*
 * Issues and completes fiscal documents (NFC-e, CF-e, NF-e), either in contingency or from sale
 * orders. The three contingency methods take an invoice that the caller already produced. They
 * record its send, inquire or cancel status, save the QR code or XML through InvoiceBusiness, may
 * email the DANFE, and return a ContingencyNFCE; each one logs and rethrows any failure.
 * ProcessBySaleOrderId builds an invoice for a sale order and may reissue it under another
 * tenant's company, numbering and tax setup. It then sends it, updates the picking order and
 * queues a B2C notification, and throws when emission fails. ProcessUserQueue runs that path for
 * queue items and uploads the outcome to S3, and B2cValidationToIssue asks the B2C integration
 * whether an order may be invoiced.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Common;
using RalsaZo.Business.B2cIntegration;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Person;
using RalsaZo.Business.Queue;
using RalsaZo.Business.Sale;
using RalsaZo.Business.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Partners.PelroTec;
using RalsaZo.Models.Person;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using RalsaZo.Utils.ZenvoVoHelper;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceIssuerBusiness
    {
        #region NFCe Contingência
        /// <summary>
        /// Gera os dados em contigência de uma NF
        /// ATENÇÃO: Qualquer alteração neste método, quando implantada em produção, deve ser testada em pelo menos 1 Retaguarda porque existe um Global Filter do ASP.NET
        /// que faz recarregar o certificado da NFe que está ainda em cache do método solicitado em todas as chamadas subsequentes para solucionar um problema de
        /// certificado não atualizado em alguns clientes. Para idenridficar caso este comportamento ainda exista, chame este método uma segunda vez, e a biblioteca da NFe
        /// vai usar o certificado atualizado. Então, não se esqueça de fazer esse teste ao alterar este método
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        public ContingencyNFCE GenerateContingencyNFCE(Invoice invoice)
        {
            // The company configuration supplies both the certificate credentials used next and
            // the SendEmailNfe flag checked after issuing.
            var company = this.GetCompany();           

            // The certificate is fetched before the try block, so a failure here reaches the
            // caller without being written to the debug log.
            AmazonHelper.GetInstallCertificate(installAttributes.ClientId, company.CertificateNfeName, company.CertificateNfePassword);
            Library.Certificate.GetHttpsCertificate();

            try
            {
                debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");

                // The issuer response carries both the success flag and the DANFE HTML that
                // becomes the returned html and the email body.
                var responseInvoiceIssuer = SendInvoiceIssuer(invoice, ApplicationEnum.RalsaZo);

                if (!responseInvoiceIssuer.success)
                {
                    // Throwing inside the try sends the issuer's description through the catch
                    // below, so it is logged under "NFe" before the caller sees it.
                    throw new InvalidOperationException($"Erro ao gerar NFC-e em contingência -- {responseInvoiceIssuer.description}");
                }

                var resultIssue = new ContingencyNFCE
                {
                    success = true,
                    id_invoice = invoice.InvoiceID,
                    id_invoice_model = invoice.InvoiceModel,
                    html = responseInvoiceIssuer.danfe
                };

                // The invoice is saved back only when it holds a QR code or XML at this point, so
                // those fields are persisted; when both are empty, nothing is written.
                if (!string.IsNullOrEmpty(invoice.QRCode) || !string.IsNullOrEmpty(invoice.Xml))
                {
                    var responseInvoice = new InvoiceBusiness(installAttributes, logger);
                    Stopwatch stopWatch = Stopwatch.StartNew();
                    var result = responseInvoice.SaveInvoice(invoice);
                    debugLog.Write(MethodBase.GetCurrentMethod(), "Atualizar (ds_qr_code, ds_xml) invoice", null, stopWatch.ElapsedMilliseconds);
                }

                // Email is sent only when the company flag equals exactly 1 and the invoice's
                // person has an address; any other flag value skips it.
                if (company.SendEmailNfe == 1 && !string.IsNullOrEmpty(invoice.PersonInvoice.Email))
                {
                    SendConfirmationEmail(invoice, EmailTypeEnum.Issue, responseInvoiceIssuer.danfe, company);
                }

                // Partners are notified after the invoice has been saved, so they receive the
                // stored QR code and XML.
                SendInvoiceToPartners(invoice.InvoiceID);
                
                // Successful runs save the debug log under "ZenvoVo", and failures save it under
                // "NFe".
                debugLog.SaveLog("ZenvoVo");
                return resultIssue;
            }
            catch (Exception ex)
            {
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {ex.Message}", $"Exception: {ex.GetFullExceptionMessage()}", 0);
                debugLog.SaveLog("NFe");
                throw;
            }
        }

        /// <summary>
        /// Rotina para Emissão de NFC-e em Contigência. Chamado pelo RalsaZo para completar as informações de QRCode e xml
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        public ContingencyNFCE CompleteNFCeContigencyCouponOffline(Invoice invoice)
        {
            try
            {
                // The logged line carries model, origin, order key and invoice id, so one call can
                // be traced across the debug log.
                debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");


                // A CF-e is not sent to the issuer here. Its send and inquire results are built
                // locally, marked as successful, and filled from the XML, XML URL and QR code the
                // caller supplied.
                if (invoice.InvoiceModel == (int) InvoiceModelEnum.CFe)
                {
                    var sendResponse = new SendResponse
                    {
                        SentXml = invoice.Xml,
                        SentXmlUrl = invoice.XmlUrl,
                        ReceivedXml = null,
                        Success = true
                    };

                    var inquireResponse = new InquireResponse
                    {
                        SentXml = null,
                        SentXmlUrl = null,
                        ReceivedXml = null,
                        Success = true,
                        Message = "CF-e emitido com sucesso!"
                    };

                    // Send status is saved before inquire status, so the invoice has a recorded
                    // send before the inquiry result that marks it issued.
                    this.SaveSendStatus(invoice, sendResponse.SendResponseToResponseInvoiceIsser(), ApplicationEnum.Pos);

                    // The invoice's own QR code is passed as the inquiry value, so the stored
                    // status reflects what the point of sale produced offline.
                    this.SaveInquireStatus(invoice, invoice.QRCode, inquireResponse.InquireResponseToResponseInvoiceIssuer(), ApplicationEnum.Pos, true);
                }

                var company = this.GetCompany();
                // The NFC-e QR code token id and CSC are copied from the company before the
                // preview is rendered, because the preview's QR code is built with them.
                invoice.QRCodeTokenID = company.QRCodeNfceTokenID;
                invoice.QRCodeTokenCsc = company.QRCodeNfceTokenCsc;
                // Only an HTML preview is generated; nothing is transmitted, and its danfe feeds
                // both the email and the returned html.
                var responseInvoiceIssuer = this.GetHtmlPreviewInvoiceIssuer(invoice, InvoiceGenerationModeEnum.Issue);

                // A CF-e is always saved, even without a QR code or XML, so the statuses recorded
                // above stay tied to a stored invoice.
                if (!string.IsNullOrEmpty(invoice.QRCode) || !string.IsNullOrEmpty(invoice.Xml) || invoice.InvoiceModel == (int) InvoiceModelEnum.CFe)
                {
                    var responseInvoice = new InvoiceBusiness(installAttributes, logger);
                    Stopwatch stopWatch = Stopwatch.StartNew();
                    var result = responseInvoice.SaveInvoice(invoice);
                    debugLog.Write(MethodBase.GetCurrentMethod(), "Atualizar (ds_qr_code, ds_xml) invoice", null, stopWatch.ElapsedMilliseconds);
                }

                // Unlike GenerateContingencyNFCE, this method also requires a non-empty DANFE, so
                // an empty preview result sends no email.
                if (company.SendEmailNfe == 1 && !string.IsNullOrEmpty(invoice.PersonInvoice.Email) && !string.IsNullOrEmpty(responseInvoiceIssuer.danfe))
                {
                    SendConfirmationEmail(invoice, EmailTypeEnum.Issue, responseInvoiceIssuer.danfe, company);
                }

                SendInvoiceToPartners(invoice.InvoiceID);

                // The result is marked successful unconditionally; any failure has already thrown
                // before this point.
                var resultIssue = new ContingencyNFCE
                {
                    success = true,
                    id_invoice = invoice.InvoiceID,
                    id_invoice_model = invoice.InvoiceModel,
                    html = responseInvoiceIssuer.danfe
                };

                debugLog.SaveLog("ZenvoVo");
                return resultIssue;
            }
            catch (Exception ex)
            {
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {ex.Message}", $"Exception: {ex.GetFullExceptionMessage()}", 0);
                debugLog.SaveLog("NFe");
                throw;
            }
        }

        /// <summary>
        /// Método para Cancelamento de NFC-e em Contigência. Chamado pelo RalsaZo para completar as informações de QRCode e xml
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        public ContingencyNFCE CompleteNFCeCancellation(Invoice invoice)
        {
            try
            {
                debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");

                // The company provides the certificate name and password for the issuer cancel
                // call below.
                var company = GetCompany();

                ResponseInvoiceIssuer responseInvoiceIssuer = null;
                // Every model except CF-e is cancelled through the issuer using the company
                // certificate, the install token and a user token chosen by invoice model.
                if (invoice.InvoiceModel != (int) InvoiceModelEnum.CFe)
                {
                    responseInvoiceIssuer = new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger).Cancel(invoice);
                }

                else
                {
                    // For a CF-e, cancellation already happened offline, so success simply means a
                    // cancel XML is present; that XML is used as both request and response,
                    // together with the caller's protocol.
                    responseInvoiceIssuer = new ResponseInvoiceIssuer
                    {
                        success = !string.IsNullOrEmpty(invoice.CancelXml),

                        file = new ResponseInvoiceIssuer.File
                        {
                            request = { xml=invoice.CancelXml },
                            response = { xml=invoice.CancelXml }
                        },

                        protocol = invoice.CancelProtocol
                    };
                }

                // Cancel status is saved from either branch's response, including a CF-e response
                // marked unsuccessful because no cancel XML was given.
                SaveCancelStatus(invoice.InvoiceID, responseInvoiceIssuer);

                // The invoice is saved again only when a cancel XML exists, so that XML is
                // persisted on the invoice.
                if (!string.IsNullOrEmpty(invoice.CancelXml))
                {
                    var responseInvoice = new InvoiceBusiness(installAttributes, logger);
                    Stopwatch stopWatch = Stopwatch.StartNew();
                    var result = responseInvoice.SaveInvoice(invoice);
                    debugLog.Write(MethodBase.GetCurrentMethod(), $"Atualizar (ds_qr_code, ds_xml) invoice", null, stopWatch.ElapsedMilliseconds);
                }


                // The cancellation result carries no html, unlike the two issuing methods.
                var resultIssue = new ContingencyNFCE
                {
                    success = true,
                    id_invoice = invoice.InvoiceID,
                    id_invoice_model = invoice.InvoiceModel
                };

                // Both the success path and the failure path of this method save the debug log
                // under "ZenvoVo".
                debugLog.SaveLog("ZenvoVo");
                return resultIssue;
            }
            catch (Exception ex)
            {
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {ex.Message}", $"Exception: {ex.GetFullExceptionMessage()}", 0);
                debugLog.SaveLog("ZenvoVo");
                throw;
            }
        }

        #endregion

        #region Emitir Nota por SaleOrderId

        /// <summary>
        /// Only NF-S-e invoices take an external number, and only when it is positive. For example,
        /// a value of 0 or null leaves the current number unchanged, and so does any other model.
        /// </summary>
        private void UpdateInvoiceNumber(Invoice invoice, long? invoiceNumber)
        {
            if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe && invoiceNumber.HasValue && invoiceNumber.Value > 0)
            {
                invoice.InvoiceNumber = invoiceNumber;
            }
        }

        /// <summary>
        /// Null and empty input both become string.Empty, so the field is never left null.
        /// </summary>
        private void UpdateAdditionalInformationTax(Invoice invoice, string additionalInformationTax) =>
            invoice.AdditionalInformationTax = !string.IsNullOrEmpty(additionalInformationTax) ? additionalInformationTax : string.Empty;

        /// <summary>
        /// Order of work: load the order, choose the issuing tenant and company, and pick the
        /// emission code. Then build the invoice and, if needed, re-number it for the other tenant.
        /// Send it, restore the original id, update the picking order, and either throw or queue
        /// the B2C notification.
        /// </summary>
        public Invoice ProcessBySaleOrderId(int saleOrderId, string logMessage, PickingOrderSaleOrder pickingOrderSaleOrder = null, SaleOrder saleOrder = null, InvoiceModelEnum invoiceModelEnum = InvoiceModelEnum.NFe, int? defaultEmissionCode = null)
        {
            var emissionStatus = false;
            Invoice invoice = null;
            var logMethod = MethodBase.GetCurrentMethod();
            var logStatusIssue = $"Emissão automática de NF do pedido {saleOrderId}";
            string errorMessageFormatted = null;
            logger.WriteMessage(logMessage, logStatusIssue, logMethod);

            var saleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);
            if (saleOrder == null)
            {
                // A caller that already holds the order passes it in, which skips this load; the
                // delivery address state is needed below for the in-state check.
                saleOrder = saleOrderBusiness.Get(saleOrderId);
            }
            var state = saleOrder.DeliveryAddress.State;

            // A delivery date in the past is moved to now before the invoice is built. For
            // example, yesterday's date becomes the current time; a null date stays null.
            if (saleOrder.DeliveryDate != null && saleOrder.DeliveryDate < DateTime.Now)
                saleOrder.DeliveryDate = DateTime.Now;

            // Configuration id 1 is the default company; it stays the issuer unless a
            // multiple-issuer list exists.
            var company = new CompanyConfigurationBusiness(installAttributes, logger).Get(1);
            InstallAttributes invoiceInstallAttributes = installAttributes;

            // Tenant switching happens only when the company lists several issuers; otherwise the
            // current tenant and company issue the invoice.
            if (company.MultipleInvoiceIssuerList?.Count > 0)
            {
                // Orders from the Lorlatix store, or from B2C platforms 3 or 4, are issued by the
                // PelroTec tenant. The check on B2cSaleOrder is tested first, so an online order
                // never falls through to InvoiceIssuerInstallID.
                if (saleOrder.B2cSaleOrder is not null)
                {
                    // The platform store is resolved from the B2C order number's enum description.
                    var currentB2cPlatformStore = saleOrder.B2cSaleOrder.OrderNumber.GetEnumByDescription<B2cPlatformStoreEnum>();
                    if (currentB2cPlatformStore == B2cPlatformStoreEnum.Lorlatix
                        || saleOrder.B2cSaleOrder.b2cPlatformID == 3
                        || saleOrder.B2cSaleOrder.b2cPlatformID == 4)
                    {
                        invoiceInstallAttributes = InstallAttributes.CreateFake((int)ClientEnum.PelroTec, "jalriniaerp");
                    }
                }
                else if (saleOrder.InvoiceIssuerInstallID is not null && saleOrder.InvoiceIssuerInstallID != installAttributes.ClientId)
                {
                    #region Configuração Nota Omnichannel
                    // Nesta situação a configuração da empresa emissora é obtida através do campo SaleOrder.invoiceissuerinstallid
                    invoiceInstallAttributes = InstallAttributes.CreateFake((int)saleOrder.InvoiceIssuerInstallID);
                    #endregion Configuração Nota Omnichannel
                }

                // The issuing company is the list entry whose InstallID equals the chosen tenant's
                // client id, so a non-switched order picks the current tenant's own entry.
                company = company.MultipleInvoiceIssuerList.FirstOrDefault(x => x.InstallID == invoiceInstallAttributes.ClientId);
            }

            // The default billing state is compared with the delivery state to choose between
            // in-state and out-of-state tax operations.
            var stateFat = company.DefaultFatState;
            // The company address and CFOP list come from the issuing tenant, not the current one.
            var companyAddress = new CompanyAddressBusiness(invoiceInstallAttributes, logger).Get(null, true);
            // Only main CFOPs whose transaction nature is active are kept, and the nature's
            // IsWithinState flag then splits them.
            var taxCfop = new TaxCfopBusiness(invoiceInstallAttributes, logger).TaxCfopListByFinancialOrigin(FinancialOriginsEnum.SaleOrderFromArchitect).Where(aa => aa.IsMain && aa.TransactionNature.IsActive).ToList();
            int? transactionNatureTaxCfopId = null;

            // For example, a billing state of "SP" with delivery to "SP" picks the first in-state
            // CFOP, and delivery to "RJ" picks the first out-of-state one; if none matches, the id
            // is null.
            if (stateFat == state)
            {
                transactionNatureTaxCfopId = taxCfop?.FirstOrDefault(aa => aa.TransactionNature.IsWithinState)?.TransactionNatureTaxCfopID;
            }
            else
            {
                transactionNatureTaxCfopId = taxCfop?.FirstOrDefault(aa => aa.TransactionNature.IsWithinState == false)?.TransactionNatureTaxCfopID;
            }
            // A caller-supplied emission code always replaces the CFOP chosen above.
            transactionNatureTaxCfopId = defaultEmissionCode.HasValue ? defaultEmissionCode.Value : transactionNatureTaxCfopId;

            int invoiceId = 0;

            var pickingOrderBusiness = new PickingOrderBusiness(installAttributes, logger);
            if(pickingOrderSaleOrder is null)
            {
                // The picking order link is looked up when not passed in; if none exists, the
                // carrier fill and the picking order updates below are skipped.
                pickingOrderSaleOrder = pickingOrderBusiness.GetPickingOrderSaleOrderBySaleOrderId(saleOrder.SaleOrderID);
            }
            try
            {
                // The invoice is built under the current tenant. If no emission code was found,
                // the int cast throws here, and the catch records the error while leaving invoice
                // null.
                invoice = new InvoiceBusiness(installAttributes, logger)
                    .BuildInvoice(
                        generationMode: InvoiceGenerationModeEnum.Issue,
                        invoiceModel: invoiceModelEnum,
                        origin: InvoiceOriginEnum.SaleOrder,
                        orderID: saleOrderId,
                        emissionCode: (int)transactionNatureTaxCfopId);
            }

            catch (Exception exc)
            {
                // The error message is kept and later used for the picking order record and the
                // final exception.
                errorMessageFormatted = $"Pedido: {saleOrderId} - Erro ao construir invoice - {exc.Message}";
                logger.WriteError(exc, $"Fila NF - {errorMessageFormatted}", logMessage, MethodBase.GetCurrentMethod());
            }

            // Temporariamente alternando o tenant para o da empresa emissora e reemitindo NF com tax e company desse tenant e depois alterando de volta o tenant para permitir update do pedido.
            if (invoice is not null && invoiceInstallAttributes.ClientId != installAttributes.ClientId)
            {
                var invoiceBusiness = new InvoiceBusiness(invoiceInstallAttributes, logger);
                // The original invoice id is stored and the id is cleared, so the issuing tenant
                // treats the document as new; the id is restored after sending.
                invoiceId = invoice.InvoiceID;
                invoice.InvoiceID = 0;
                invoice.Company = company;
                invoice.CompanyFatAddress = companyAddress;

                // Number and series come from the issuing tenant's sequence; NFS-e uses its own
                // series text, and other types use the numeric series as a string.
                var invoiceNumber = invoiceBusiness.GenerateInvoiceNumber(true, invoice.InvoiceModel, false);
                invoice.InvoiceNumber = invoiceNumber.InvoiceNumberToUse;
                invoice.InvoiceSerie = invoiceNumber.InvoiceType == "NFS-e" ? invoiceNumber.InvoiceSerieNfse : invoiceNumber.InvoiceSerie.ToString();

                // The rebuilt invoice, carrying the issuing company and address, is validated
                // before it is sent.
                invoiceBusiness.ValidateDanfeData(invoice);
            }

            //04082020 -- sempre informar PickingOrderSaleOrder no momento da impressão
            if (pickingOrderSaleOrder is not null && invoice is not null)
            {
                // The carrier is filled only when the B2C order names a carrier and the invoice
                // has no carrier document yet; an existing carrier is left as is.
                if (saleOrder.B2cSaleOrder?.CarrierPersonId is not null
                        && string.IsNullOrEmpty(invoice.InvoiceCarrier.CnpjCpf))
                {
                    var carrierPerson = new SupplierBusiness(installAttributes, logger).Get((int)saleOrder.B2cSaleOrder.CarrierPersonId);
                    // Active addresses are sorted so the default one comes first; otherwise the
                    // first active address is used.
                    var personAddress = carrierPerson.SupplierAddressList
                        .Where(x => x.IsActive)
                        .OrderBy(x => x.IsDefault ? 0 : 1)
                        .FirstOrDefault();

                    // Only digits of the CPF or CNPJ are kept, chosen by whether the carrier is an
                    // individual, and the shipping type is fixed to ProprioDestinatario.
                    invoice.InvoiceCarrier = new InvoiceCarrier
                    {
                        ShippingTypeID = (int)ShippingTypeEnum.ProprioDestinatario,
                        CnpjCpf = carrierPerson.PersonEntityType == PersonEntityTypesEnum.Individual
                                    ? carrierPerson.Cpf.GetNumericCharacters()
                                    : carrierPerson.Cnpj.GetNumericCharacters(),
                        Name = carrierPerson.OfficialName,
                        Ie = carrierPerson.Ie,
                        Address = personAddress.GetAddresDescription(),
                        City = personAddress.City,
                        State = personAddress.State,
                        Zipcode = personAddress.Zipcode
                    };
                }
            }
            //04082020 -- sempre informar PickingOrderSaleOrder no momento da impressão

            ResponseInvoiceIssuer responseInvoiceIssuer = null;
            try
            {
                if (invoice is not null)
                {
                    // Sending uses an issuer bound to the issuing tenant, so certificate and
                    // numbering match the company set on the invoice.
                    responseInvoiceIssuer = new InvoiceIssuerBusiness(invoiceInstallAttributes, logger).SendInvoiceIssuer(invoice);
                }
            }
            catch (Exception exc)
            {
                // A send exception is caught and recorded, so the picking order update below still
                // runs before the method throws at the end.
                errorMessageFormatted = $"Pedido: {saleOrderId} - Erro ao enviar invoice - {exc.Message}";
                logger.WriteError(exc, $"Fila NF - {errorMessageFormatted}", logMessage, MethodBase.GetCurrentMethod());
            }

            // Caso o tenant tenha sido alternado para a empresa emissora, retorna para o original para atualizar a NF emitida e garantir de emitte apenas uma nf
            if (invoiceInstallAttributes.ClientId != installAttributes.ClientId && invoice is not null && responseInvoiceIssuer is not null)
            {
                // The original id is restored and the response's invoice is saved under the
                // current tenant, so the order keeps one invoice record.
                invoice.InvoiceID = invoiceId;
                new InvoiceBusiness(installAttributes, logger).SaveInvoice(responseInvoiceIssuer.invoice, false);
            }

            // A null response, from a build or send failure, counts as failed emission.
            emissionStatus = responseInvoiceIssuer?.success ?? false;
            string successMessage = emissionStatus ? "SUCESSO" : "ERRO";
            if (invoice is not null && string.IsNullOrEmpty(errorMessageFormatted))
            {
                // The summary message is built only when no earlier error was recorded, so a build
                // or send error keeps its own text.
                errorMessageFormatted = $"Pedido: {saleOrderId} - {responseInvoiceIssuer?.description} - DANFE {invoice.Danfe} - Número {invoice.InvoiceNumber}/{invoice.InvoiceSerie} - gerada com {successMessage} em {invoice.IssueDate}";
            }

            logger.WriteMessage(logMessage, $"Fim da emissão automática de NF - {errorMessageFormatted} ", logMethod);

            if (pickingOrderSaleOrder != null)
            {
                string danfe = string.Empty;
                string etiquetaEnderEntrega = string.Empty;

                if (emissionStatus)
                {
                    // On success the DANFE HTML and a delivery address label are both stored on
                    // the picking order.
                    danfe = responseInvoiceIssuer.danfe;
                    etiquetaEnderEntrega = pickingOrderBusiness.PrintDeliveryAddressLabel(pickingOrderSaleOrder.SaleOrderId);
                }
                else if (errorMessageFormatted?.IndexOf("Já existe uma Nota Enviada/Cancelada para o Pedido ID") != -1)
                {
                    // emissionStatus stays false unless the summary lookup finds an issued
                    // invoice, so the method throws at the end when no summary is found or the
                    // found invoice is not issued.
                    emissionStatus = false;
                    // This recovery path handles a sale order that already has a sent invoice: it
                    // looks up the first issue summary for the order and reuses that invoice if
                    // issued.
                    var invoiceIssueSummary = GetInvoiceIssueSummaryList(InvoiceSourceEnum.SaleOrder, saleOrderId).FirstOrDefault();
                    if (invoiceIssueSummary != null)
                    {
                        invoice = new InvoiceBusiness(installAttributes, logger).Get(invoiceIssueSummary.InvoiceID);
                        if (invoice.Issued)
                        {
                            emissionStatus = true;
                            // The DANFE for the existing invoice is re-rendered as a preview,
                            // since no new send response exists.
                            danfe = GetHtmlPreviewInvoiceIssuer(invoice, InvoiceGenerationModeEnum.Issue).danfe;
                            etiquetaEnderEntrega = pickingOrderBusiness.PrintDeliveryAddressLabel(pickingOrderSaleOrder.SaleOrderId);
                        }
                    }
                }
                // The picking order is marked processed only when a DANFE exists and emission
                // succeeded, and the message is stored in either case.
                pickingOrderBusiness.UpdatePickingOrderSaleOrderProcessInfo(pickingOrderSaleOrder.PickingOrderSaleOrderId, danfe, etiquetaEnderEntrega, (!string.IsNullOrEmpty(danfe) & emissionStatus), errorMessageFormatted);

                //07082020 - provisorio
                if (pickingOrderBusiness.PickingOrderCheckPoint(pickingOrderSaleOrder.PickingOrderId))
                {
                    var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);

                    InstallAttributes currentInvoiceInstallAttributes = null;
                    InvoiceIssuerBusiness currentInvoiceIssuerBusiness = null;
                    CompanyConfiguration currentCompanyConfiguration = null;

                    // For this client, orders with an online-store record may have invoices issued
                    // under the PelroTec tenant. Inquire candidates whose company CNPJ matches
                    // that tenant are inquired there, and all others under the current tenant.
                    if (installAttributes.ClientId == 710557
                        && saleOrder.B2cSaleOrder is not null)
                    {
                        // For client id 710557 with a B2C order, an issuer and company
                        // configuration are created for the other tenant, so matching candidates
                        // can be inquired there.
                        currentInvoiceInstallAttributes = InstallAttributes.CreateFake((int)ClientEnum.PelroTec, "jalriniaerp");
                        currentInvoiceIssuerBusiness = new InvoiceIssuerBusiness(currentInvoiceInstallAttributes, logger);
                        currentCompanyConfiguration = new CompanyConfigurationBusiness(currentInvoiceInstallAttributes, logger).Get(1);
                    }

                    try
                    {
                        var currentInvoiceIdList = pickingOrderBusiness.InvoiceGetInquireCandidates(pickingOrderSaleOrder.PickingOrderId);
                        currentInvoiceIdList?.ForEach(invoiceId =>
                        {
                            var invoiceInquireCandidate = invoiceBusiness.Get(invoiceId);
                            // A candidate goes to the other tenant only when its company CNPJ
                            // equals that tenant's CNPJ; every other candidate is inquired under
                            // this instance.
                            if (currentCompanyConfiguration != null && invoiceInquireCandidate.Company.Cnpj == currentCompanyConfiguration.Cnpj)
                            {
                                currentInvoiceIssuerBusiness.InquireInvoiceIssuer(invoiceInquireCandidate);
                            }
                            else
                            {
                                InquireInvoiceIssuer(invoiceInquireCandidate);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // Inquiry failures are only logged, so they never change the emission
                        // result of this order.
                        logger.WriteError(ex, nameof(pickingOrderBusiness.InvoiceGetInquireCandidates), logMessage, MethodBase.GetCurrentMethod());
                    }
                }
                //07082020 - provisorio
            }

            // Failure throws after the picking order has been updated, so the stored error
            // survives the exception.
            if (!emissionStatus)
                throw new Exception($"{responseInvoiceIssuer?.description} - {errorMessageFormatted}");

            var installSummaryInfo = new InstallSummaryInfoBusiness(installAttributes, logger).Get();
            // A B2C queue entry is added only after successful emission, so the platform is told
            // only about issued invoices.
            saleOrderBusiness.InsertQueueToB2C(installSummaryInfo, saleOrderId, UserQueueSourceEnum.SaleInvoice);

            return invoice;
        }

        #endregion

        /// <summary>
        /// Processa uma queue do usuário relacionada a emissão de NF
        /// </summary>
        /// <param name="userQueue">UserQueue com origem da integração</param>
        /// <param name="cancellationToken">Token para indicar cancelamento do processamento</param>
        /// <returns>Objeto de retorno do processamento do item da fila de integração</returns>
        public QueueProcessResponse ProcessUserQueue(UserQueue userQueue, CancellationTokenSource cancellationToken)
        {
            var logMethod = MethodBase.GetCurrentMethod();
            var result = new QueueProcessResponse();
            bool emissionStatus = false;
            string successMessage = "ERRO";
            string dataRequest = null;
            string dataResponse = null;
            Invoice invoice = null;

            // Source data must be filled first, because the log message and the routing below read
            // its Source and SourceId.
            new UserQueueBusiness(installAttributes, logger).FillUserQueueSourceData(userQueue);

            var logMessage = $"Processar fila de NF - Source: {userQueue.SourceData.Source.ToString()} - SourceId: {userQueue.SourceData.SourceId} - UserQueueID: {userQueue.UserQueueID} - OperationTicket: {userQueue.OperationTicket}";

            try
            {
                // Only SaleInvoice items are processed; any other source returns a failed result
                // carrying a null message.
                if (userQueue.SourceData.Source == UserQueueSourceEnum.SaleInvoice)
                {
                    // NF-e is forced as the model, and ProcessBySaleOrderId throws when emission
                    // fails, so reaching the next line means it succeeded.
                    invoice = ProcessBySaleOrderId(userQueue.SourceData.SourceId, logMessage, invoiceModelEnum: InvoiceModelEnum.NFe);

                    emissionStatus = invoice != null;
                    successMessage = emissionStatus ? "SUCESSO" : "ERRO";

                    if (invoice != null)
                    {
                        dataResponse = $"Pedido: {userQueue.SourceData.SourceId} - DANFE {invoice.Danfe} - Número {invoice.InvoiceNumber}/{invoice.InvoiceSerie} - gerada com {successMessage} em {invoice.IssueDate}";
                    }

                    logger.WriteMessage(logMessage, $"Fim da emissão automática de NF - {dataResponse} - UserQueueID: {userQueue.UserQueueID} - OperationTicket: {userQueue.OperationTicket}", logMethod);
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the response message, and the success flag stays
                // false.
                dataResponse = $"Erro ao processar fila - {ex.Message}";
                logger.WriteError(ex, dataResponse, logMessage, MethodBase.GetCurrentMethod());
            }
            finally
            {
                // The finally block always builds the result, so both success and failure are
                // uploaded and returned.
                var dataIntegration = new UserQueueDataIntegration
                {
                    IsSuccess = emissionStatus,
                    DataRequest = dataRequest,
                    DataResponse = dataResponse
                };
                var jsonToSave = JsonHelper.Serialize(dataIntegration);
                // The key is a yyyyMMdd_HHmmss timestamp, then the client id, then a GUID with
                // hyphens removed (32 hex characters), which keeps keys unique within one second.
                var s3Key = $"{DateTime.Now.ToString("yyyyMMdd_HHmmss")}_{installAttributes.ClientId}_{Guid.NewGuid().ToString().Replace("-", "")}";
                result = new QueueProcessResponse
                {
                    IsSuccess = emissionStatus,
                    ResponseMessage = dataResponse,
                    ResponseUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.UserQueueIntegration, installAttributes.ClientId, s3Key, jsonToSave)
                };

                // Only successes are logged here; failures were already written by the catch.
                if (emissionStatus)
                {
                    logger.WriteMessage(logMessage, result.ResponseMessage, logMethod);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks whether the B2C platform allows invoicing the given order, using the B2C
        /// configuration selected by id.
        /// </summary>
        public B2cSaleOrderAllowProcessing B2cValidationToIssue(string ecommerceId, int b2cConfigurationId)
        {
            // The configuration is picked from the full list by id; an unknown id leaves the empty
            // default result returned below.
            var b2cConfig =
                new B2cConfigurationBusiness(installAttributes, logger).GetConfigurationList()
                    .FirstOrDefault(x => x.B2cConfigurationID == b2cConfigurationId);

            var result = new B2cSaleOrderAllowProcessing();
            if (b2cConfig is not null)
            {
                result = new B2cIntegrationBusiness(installAttributes, logger, b2cConfig)
                                .ValidateOrderProcessingAllow(ecommerceId);

                // Any non-null validation result gets its platform message prefixed with the
                // Portuguese refusal text and an HTML line break, so the message can be shown
                // directly in a page.
                if (result != null)
                {
                    result.Message = "Não é possível emitir nota para este pedido, devido à sua situação na plataforma B2C." +
                        $"<br>Situação: {result.Message}";
                }
            }

            return result;
        }
    }
}
