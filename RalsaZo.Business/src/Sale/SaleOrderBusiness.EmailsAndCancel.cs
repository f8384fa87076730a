/*
 * Turns a sale order into printable HTML or PDF and emails, and drives billing, cancellation,
 * delivery and returns of the order. Printing and both emails fill HTML templates by replacing
 * "[Name]" tokens, then show or hide the two footer credit blocks marked by-free and by, based on
 * product signatures and the white-label flag. Bill, Cancel and Return first write through
 * SaleOrderDataAccess and then queue a DeleteAndInsert and an Insert message to the accumulated
 * index with the order's issue date. Cancel undoes payment-gateway, e-commerce and carrier
 * transactions before the local cancellation and stock reversal. Each call builds fresh business
 * and data-access objects from the shared installAttributes and logger.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Partners.PaymentGateway;
using RalsaZo.Business.Partners;
using RalsaZo.Business.Stock;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Models.AccumulatedIndex;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Stock;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using RalsaZo.Business.Marketplace;
using RalsaZo.Erp.Interfaces.Logging;
using ContentType = System.Net.Mime.ContentType;

namespace RalsaZo.Business.Sale
{
    public partial class SaleOrderBusiness
    {
        /// <summary>
        /// Returns the filled HTML when returnHtml is true. Otherwise it renders a PDF and uploads
        /// it to S3, returning whatever UploadByteArray returns. Every token "[Prop]" is replaced
        /// by the value of the SaleOrderPrintable property with that name. The (string) cast means
        /// every public property of SaleOrderPrintable must be a string, or an InvalidCastException
        /// is thrown. A null property value removes its token, because string.Replace treats a null
        /// replacement as empty.
        /// </summary>
        public string GetPrintableSaleOrder(int saleOrderID, bool returnHtml)
        {
            var saleOrderPrintable = GetSaleOrderPrintable(saleOrderID);

            var Template = Application.GetHtmlTemplate("SaleOrderTemplate.html", installAttributes.SourceId);

            foreach (var prop in saleOrderPrintable.GetType().GetProperties())
            {
                Template = Template.Replace("[" + prop.Name + "]", (string)prop.GetValue(saleOrderPrintable, null));
            }

            var hasProdSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.AgendaOnlineV2);
            var hasContratoSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.RalsaZo_Contrato);
            var isWhiteLabel = installAttributes.IsWhiteLabel;

            if (hasProdSignature || hasContratoSignature)
            {
                // These replacements match the exact attribute text in the template. The first
                // prepends display: none; to the by-free block, and the second strips display:
                // none; from the by block so that it shows. If the spacing or quoting in the
                // template differs, nothing matches and the footer stays as authored.
                Template = Template.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                Template = Template.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }

            // Runs after the signature check and hides both blocks, so white label wins over a
            // signature. When both apply, the by block unhidden above is hidden again. The by-free
            // style then carries display: none; twice, which CSS treats like once.
            if (isWhiteLabel)
            {
                Template = Template.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                Template = Template.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }

            if (returnHtml)
            {
                return Template;
            }

            var companyConfiguration = new CompanyConfigurationDataAccess(installAttributes, logger).Get();
            var filename = $"Pedido de Venda {saleOrderID}";
            // DefaultPrintFormat is cast straight to PaperSizeEnum, so the stored company value
            // must match one of its members. The last argument, "Pedido: {id}", goes to the PDF
            // renderer.
            var pdfDocument = PDF.HtmlToPdf(Template, filename, null, 14, 14, 3.5, 3.5, (PaperSizeEnum)companyConfiguration.DefaultPrintFormat, $"Pedido: {saleOrderID}");
            var extension = "pdf";
            // "Pedido de Venda 42" becomes "pedido-de-venda-42". The upload key then gets the
            // current tick count and ".pdf" appended, so successive prints of the same order are
            // stored under different names.
            filename = filename.ToLower().Replace(' ', '-');

            //Envia o PDF para a Amazon
            return AmazonHelper.UploadByteArray(AmazonHelper.S3Places.PrintableDocument, installAttributes.ClientId,
                $"{filename}-{DateTime.Now.Ticks}.{extension}", pdfDocument);
        }

        /// <summary>
        /// Emails the order: the SaleOrder.html body filled from the same printable data, a PDF of
        /// the printable template on an 80mm custom page, and the PDF of every installment billet
        /// that has a URL. Any failure, including a bad address, a download or a send error, is
        /// logged and rethrown as InvalidOperationException carrying only the original message.
        /// </summary>
        public void SendSaleOrderEmails(int saleOrderID, string email, string emailCC, string emailPlus)
        {
            // An Attachment reads its stream when the mail is sent, so streams must stay open
            // until SendEmail returns. The variable is reassigned for each attachment, and the
            // finally block disposes the stream it holds at the end.
            MemoryStream memoryStream = null;

            try
            {
                var filename = $"Pedido_Venda_{saleOrderID}.pdf";
                var title = $"Pedido de Venda {saleOrderID}";

                SaleOrder sale;
                // The out overload also yields the SaleOrder itself, which is needed below for its
                // installments and billets.
                var saleOrderPrintable = GetSaleOrderPrintable(saleOrderID, out sale);
                var emailTemplate = Application.GetEmailTemplate("SaleOrder.html", installAttributes.SourceId);
                var template = Application.GetHtmlTemplate("SaleOrderTemplate.html", installAttributes.SourceId);

                foreach (var prop in saleOrderPrintable.GetType().GetProperties())
                {
                    emailTemplate = emailTemplate.Replace("[" + prop.Name + "]", (string)prop.GetValue(saleOrderPrintable, null));
                    template = template.Replace("[" + prop.Name + "]", (string)prop.GetValue(saleOrderPrintable, null));
                }

                var hasProdSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.AgendaOnlineV2);
                var hasContratoSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.RalsaZo_Contrato);
                var isWhiteLabel = installAttributes.IsWhiteLabel;

                if (hasProdSignature || hasContratoSignature)
                {
                    emailTemplate = emailTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    emailTemplate = emailTemplate.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");

                    template = template.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    template = template.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
                }

                if (isWhiteLabel)
                {
                    emailTemplate = emailTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    emailTemplate = emailTemplate.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");

                    template = template.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    template = template.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
                }

                var attachments = new List<Attachment>();

                // The order PDF is attached only when the printable template exists and is not
                // empty. Billets can still be attached without it.
                if (!string.IsNullOrEmpty(template))
                {
                    memoryStream = new MemoryStream(PDF.HtmlToPdf(template, title, null, 1.5, 1.5, 0, 0, PaperSizeEnum.Custom80mm, ""));
                    var attachment = new Attachment(memoryStream, new ContentType("application/pdf"));

                    attachment.ContentDisposition.FileName = filename;

                    attachments.Add(attachment);
                }

                // Installments must not be null here, since Any() on null throws, and that would
                // surface through the catch.
                if (sale.Installments.Any())
                {
                    // Only installments whose billet has a non-empty URL are downloaded. The
                    // attachment is named after the payment type plus a position, for example
                    // "(2/3)" for the second of three, with no file extension.
                    var billets = sale.Installments.Where(x => x.Billet != null && !string.IsNullOrEmpty(x.Billet.Url));
                    billets?.ToList().ForEach(Installment =>
                     {
                         memoryStream = new MemoryStream(DownloadFileS3(Installment.Billet.Url));
                         var attachment = new Attachment(memoryStream, new ContentType("application/pdf"));

                         attachment.ContentDisposition.FileName = $"{Installment.PaymentType.Name} ({Installment.InstallmentNumber}/{Installment.InstallmentCount})";

                         attachments.Add(attachment);
                     });
                }

                var config = EmailConfig.CreateFromAppSettings();
                // The sender is the redirect address for this install's domain and source.
                // MailAddress throws on a null, empty or malformed email, so the To address is
                // required. CC and the extra address are added only when they are non-empty.
                config.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                config.ToAddressList.Add(new MailAddress(email));

                if (!string.IsNullOrEmpty(emailCC))
                    config.CCAddressList.Add(new MailAddress(emailCC));

                if (!string.IsNullOrEmpty(emailPlus))
                    config.CCAddressList.Add(new MailAddress(emailPlus));

                // Uses the alternative company name when one is set, otherwise the official name.
                // With an alternative name "Loja" and order 42, the subject is "Loja - Pedido de
                // Venda 42".
                var subject = ((string.IsNullOrEmpty(saleOrderPrintable.CompanyAlternativeName)) ?
                               saleOrderPrintable.CompanyOfficialName : saleOrderPrintable.CompanyAlternativeName) + " - " + title;

                Application.SendEmail(logger, config, subject, emailTemplate, true, attachments);
            }
            catch (Exception ex)
            {
                // The original exception is logged here with its stack. The thrown
                // InvalidOperationException does not wrap it as an inner exception.
                logger.WriteError(ex, $"Erro ao enviar e-mail do pedido de venda -- {ex.Message}", null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Erro ao enviar e-mail do pedido de venda -- {ex.Message}");
            }
            finally
            {
                memoryStream?.Dispose();
            }
        }

        public void UpdateTrackingCode(int saleOrderID, string trackingCode)
        {
            new SaleOrderDataAccess(installAttributes, logger).UpdateTrackingCode(saleOrderID, trackingCode);
        }

        /// <summary>
        /// Sends the tracking-code email with no attachments, filling each token explicitly from
        /// the company configuration and the arguments. A null trackingCode, URL or clientName
        /// removes its token from the body. The footer handling, the recipient rules and the error
        /// wrapping are the same as in SendSaleOrderEmails.
        /// </summary>
        public void SendTrackingCodeEmails(int saleOrderID, string email, string emailCC, string emailPlus, string trackingCode, string trackingCodeUrl, string clientName)
        {
            try
            {
                var company = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
                var emailTemplate = Application.GetEmailTemplate("SaleOrderTrackingCode.html", installAttributes.SourceId);
                // The logo is filled with the S3 logo URL for this client. The official and
                // alternative names are passed through FormatOrEmpty with an empty fallback.
                emailTemplate = emailTemplate.Replace("[CompanyLogo]", AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId));
                emailTemplate = emailTemplate.Replace("[CompanyOfficialName]", Application.FormatOrEmpty(company.OfficialName, ""));
                emailTemplate = emailTemplate.Replace("[CompanyAlternativeName]", Application.FormatOrEmpty(company.AlternativeName, ""));
                emailTemplate = emailTemplate.Replace("[SaleOrderID]", saleOrderID.ToString());
                emailTemplate = emailTemplate.Replace("[TrackingCode]", trackingCode);
                emailTemplate = emailTemplate.Replace("[TrackingCodeUrl]", trackingCodeUrl);
                emailTemplate = emailTemplate.Replace("[Name]", clientName);

                var hasProdSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.AgendaOnlineV2);
                var hasContratoSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.RalsaZo_Contrato);
                var isWhiteLabel = installAttributes.IsWhiteLabel;

                if (hasProdSignature || hasContratoSignature)
                {
                    emailTemplate = emailTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    emailTemplate = emailTemplate.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
                }

                if (isWhiteLabel)
                {
                    emailTemplate = emailTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    emailTemplate = emailTemplate.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
                }

                var config = EmailConfig.CreateFromAppSettings();
                config.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                config.ToAddressList.Add(new MailAddress(email));

                if (!string.IsNullOrEmpty(emailCC))
                    config.CCAddressList.Add(new MailAddress(emailCC));

                if (!string.IsNullOrEmpty(emailPlus))
                    config.CCAddressList.Add(new MailAddress(emailPlus));

                var attachments = new List<Attachment>();

                // For example, with no alternative name, official name "ACME" and order 42, the
                // subject is "ACME - Código de Rastreamento - Pedido de Venda - 42".
                var subject = $"{(string.IsNullOrEmpty(company.AlternativeName) ? company.OfficialName : company.AlternativeName)} - Código de Rastreamento - Pedido de Venda - {saleOrderID}";

                Application.SendEmail(logger, config, subject, emailTemplate, true, attachments);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Erro ao enviar e-mail do track do pedido de venda -- {ex.Message}", null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Erro ao enviar e-mail do track do pedido de venda -- {ex.Message}");
            }
        }

        /// <summary>
        /// Bills the order in the data layer and then re-reads it. For Plus-origin orders that
        /// returned billets, it issues them, stores the grouped PDF URL on the returned order and
        /// links each installment to its billet by SaleOrderInstallmentID; an installment with no
        /// match gets null. It then queues the accumulated-index update. If Mercado Pago is
        /// enabled, it creates a partner transaction for each installment using the configured
        /// Mercado Pago payment type. The billet and transaction assignments are set on the
        /// returned object.
        /// </summary>
        public SaleOrder Bill(int saleOrderID, DateTime? billingDate = null)
        {
            var billets = new SaleOrderDataAccess(installAttributes, logger).Bill(saleOrderID, billingDate);

            var date = DateTime.Now;
            // The order is read after the data-access Bill, so its IssueDate and Installments are
            // the values stored after billing.
            var sale = Get(saleOrderID);
            var oldIssueDate = sale.IssueDate;
            var operation = $"Pedido faturado id={saleOrderID}";

            if (billets != null && billets.Count > 0 && sale.Origin == SaleOrderOriginEnum.Plus)
            {
                //Gera os boletos
                billets = new BilletBusiness(installAttributes, logger).IssueBilletList(billets, sale.Installments);

                //Gera o agrupador dos boletos
                sale.BilletGroupdUrl = new BilletBusiness(installAttributes, logger).CreateBilletPdfGroup(billets);

                //Insere as referencias do boleto na Sale.SaleOrderInstallment
                sale.Installments.ForEach(x => { x.Billet = billets.FirstOrDefault(y => y.SaleOrderInstallmentID == x.SaleOrderInstallmentID); });
            }

            // The two messages share the same timestamp, issue date and operation label, and are
            // sent DeleteAndInsert first, then Insert. Cancel and Return queue the same pair in
            // the same order.
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.DeleteAndInsert, date, oldIssueDate, operation);
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.Insert, date, oldIssueDate, operation);

            // Cria transação de recebimento com o Mercado Pago
            var config = new CompanyConfigurationBusiness(installAttributes, logger).Get();
            if (config.PartnerMercadoPago)
            {
                // Only installments whose PaymentTypeID equals the configured Mercado Pago payment
                // type are sent. Other installments keep their PartnerTransaction unchanged.
                var saleOrderInstallment = sale.Installments.Where(x => x.PaymentTypeID == config.MercadoPagoPaymentTypeID).ToList();
                if (saleOrderInstallment != null && saleOrderInstallment.Count > 0)
                {
                    var mercadoPago = new MercadoPagoBusiness(installAttributes, logger);
                    foreach (var payment in saleOrderInstallment)
                    {
                        payment.PartnerTransaction = mercadoPago.CreateTransactionFromSaleOrderInstallment(payment, config);
                    }
                }
            }

            return sale;
        }

        public List<Billet> GetBillets(int saleOrderID)
        {
            return new SaleOrderDataAccess(installAttributes, logger).GetBillets(saleOrderID);
        }

        public List<Billet> IssueBillets(int saleOrderID)
        {
            // This reads the billets stored for the order and issues them, with the order's
            // installments as Bill passes them.
            var billets = new SaleOrderBusiness(installAttributes, logger).GetBillets(saleOrderID);
            // When no order is found, Get returns null and null installments are passed on to
            // IssueBilletList.
            return new BilletBusiness(installAttributes, logger).IssueBilletList(billets, Get(saleOrderID)?.Installments);
        }

        public List<UnavailableSaleOrderItem> BillChecStockAvailability(int saleOrderID)
        {
            return new SaleOrderDataAccess(installAttributes, logger).BillChecStockAvailability(saleOrderID);
        }

        /// <summary>
        /// Reads the order before anything changes, then cancels external transactions. A failure
        /// there throws before the local cancellation, stock reversal or index update happen. The
        /// stock reversal is skipped while the order is still in Onbudgeting; that status is taken
        /// from the copy read before cancelling. The issue date for the index is read again after
        /// the cancellation.
        /// </summary>
        public void Cancel(int saleOrderID, decimal? cancelValue, bool? payed, int? paymentTypeID, int? stockLocationID, DateTime? eventDate, bool? isWebHookPayFaster)
        {
            var order = new SaleOrderDataAccess(installAttributes, logger).Get(saleOrderID);

            CancelTransation(order, isWebHookPayFaster);

            new SaleOrderDataAccess(installAttributes, logger).Cancel(saleOrderID, cancelValue, payed, paymentTypeID, eventDate);

            if (!order.Status.Equals(SaleOrderStatusEnum.Onbudgeting))
                new StockMovementBusiness(installAttributes, logger)
                    .SaleOrderCancelStockMovement(order, stockLocationID, eventDate, StockMovementTypeEnum.SaleCancel);

            var date = DateTime.Now;
            var oldIssueDate = Get(saleOrderID).IssueDate;
            var operation = $"Pedido cancelado id={saleOrderID}";

            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.DeleteAndInsert, date, oldIssueDate, operation);
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.Insert, date, oldIssueDate, operation);
        }

        /// <summary>
        /// The form the integrations call (marketplace, e-commerce, gateway webhooks): no value, payment,
        /// stock location or date given.
        /// </summary>
        public void Cancel(int saleOrder)
        {
            Cancel(saleOrder, null, null, null, null, null, null);
        }

        /// <summary>
        /// Runs the PayFaster, e-commerce and carrier cancellations in that order. The first one
        /// that throws stops the rest and the whole Cancel.
        /// </summary>
        private void CancelTransation(SaleOrder order, bool? isWebHookPayFaster)
        {
            CancelPayFaster(order, isWebHookPayFaster);
            CancelEcommerce(order);
            CancelCarrier(order);
        }

        /// <summary>
        /// Calls PayFaster only for Payfaster-origin orders that have a transaction id, and only
        /// when the call is not from a PayFaster webhook; a null flag counts as not from a webhook.
        /// It is also skipped when the first installment uses the payment type whose EcfAlias is
        /// BOLETOPAYFASTER. The id must parse as an int; a parse failure is inside the try and is
        /// wrapped too.
        /// </summary>
        private void CancelPayFaster(SaleOrder order, bool? isWebHookPayFaster)
        {
            if (!string.IsNullOrEmpty(order.PaymentTransactionId) && order.Origin == SaleOrderOriginEnum.Payfaster && isWebHookPayFaster != true)
            {
                var paymentBoletoPayFaster = new PaymentTypeBusiness(installAttributes, logger).ListAll().Where(x => "BOLETOPAYFASTER".Equals(x.EcfAlias)).FirstOrDefault();

                // Only the first installment is checked, and its PaymentType must be loaded.
                // Without that payment type configured, the check is false and the remote cancel
                // is called.
                var hasPaymentPayFasterBolico = order.Installments != null && order.Installments.Count() > 0 &&
                                         paymentBoletoPayFaster != null && order.Installments[0].PaymentType.PaymentTypeID == paymentBoletoPayFaster.PaymentTypeID;
                try
                {
                    if (!hasPaymentPayFasterBolico)
                        CancelTransactionPayfaster(Convert.ToInt32(order.PaymentTransactionId));
                }
                catch (Exception ex)
                {
                    throw new Exception($"Erro ao cancelar a transação no Payfaster -- {ex.Message}");
                }
            }
        }

        private void CancelEcommerce(SaleOrder order)
        {
            // Applies only when the install's SourceId is 1 and the order came from e-commerce.
            // The PicPay partner cancel runs when any installment has PaymentTypeID 9, and it
            // receives the order id as a string.
            if (installAttributes.SourceId == 1 && order.Origin == SaleOrderOriginEnum.ECommerce)
            {
                if (order.Installments.Any(x => x.PaymentTypeID == 9))
                {
                    new PicPayBusiness(installAttributes, logger).CancelPartner(order.SaleOrderID.ToString(), PartnerTransactionOriginEnum.SaleOrder);
                }
            }
        }

        private void CancelCarrier(SaleOrder order)
        {
            // Applies only to e-commerce orders whose shipping method id is 9. It cancels the
            // purchased shipping tags through MelhorEnvioBusiness.
            if (order.Origin == SaleOrderOriginEnum.ECommerce && order.EcommerceShippingMethodID == 9)
            {
                var melhorEnvioBusiness = new MelhorEnvioBusiness(installAttributes, logger);
                melhorEnvioBusiness.CancelTagsPurchase(order);
            }
        }

        /// <summary>
        /// Records the delivery entirely as a SaleDelivery stock movement. The optional invoice
        /// number, series and emission date are passed through unchanged.
        /// </summary>
        public void Delivery(List<SaleOrderDeliveryItem> saleOrderDeliveryItemList, int stockLocationID, string observation, DateTime deliveryDate, int? deliveryInvoiceNumber = null, string deliveryInvoiceSerieNumber = null, DateTime? deliveryInvoiceEmissionDate = null)
        {
            new StockMovementBusiness(installAttributes, logger)
                .SaleOrderDeliveryStockMovement(saleOrderDeliveryItemList, stockLocationID, observation, deliveryDate, deliveryInvoiceNumber,
                deliveryInvoiceSerieNumber, deliveryInvoiceEmissionDate, StockMovementTypeEnum.SaleDelivery);
        }

        /// <summary>
        /// Brings the returned items back into stock first, then records the return, its value and
        /// payment in the data layer, and finally queues the index update. The operation label
        /// reads "Pedido cancelado", the same text as Cancel.
        /// </summary>
        public void Return(int saleOrderID, List<SaleOrderReturnItem> saleOrdeReturnItemList, int userID, decimal returnValue, DateTime eventDate,
            int paymentTypeID, bool payed, int StockLocationID)
        {
            var saleOrderDataAccess = new SaleOrderDataAccess(installAttributes, logger);
            new StockMovementBusiness(installAttributes, logger)
                .SaleOrderReturnStockMovement(saleOrdeReturnItemList, eventDate, saleOrderID, StockLocationID, StockMovementTypeEnum.SaleReturn); // Dá entrada no estoque

            saleOrderDataAccess.Return(saleOrdeReturnItemList, userID, returnValue, eventDate, paymentTypeID, payed);

            var date = DateTime.Now;
            var oldIssueDate = Get(saleOrderID).IssueDate;
            var operation = $"Pedido cancelado id={saleOrderID}";

            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.DeleteAndInsert, date, oldIssueDate, operation);
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.Insert, date, oldIssueDate, operation);
        }

        public void CheckIsDone(int saleOrderID)
        {
            new SaleOrderDataAccess(installAttributes, logger).CheckIsDone(saleOrderID);
        }

        public void UpdateObservation(int saleOrderID, string observation)
        {
            new SaleOrderDataAccess(installAttributes, logger).UpdateObservation(saleOrderID, observation);
        }

        public void UpdateClientInfo(int saleOrderID, int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj,
            string ie, string suframa)
        {
            new SaleOrderDataAccess(installAttributes, logger).UpdateClientInfo(saleOrderID, clientID, officialName, personEntityType, cpf, documentNumber,
                cnpj, ie, suframa);
        }

        public void UpdateBillingAddress(int saleOrderID, ClientAddress billingAddress)
        {
            new SaleOrderDataAccess(installAttributes, logger).UpdateBillingAddress(saleOrderID, billingAddress);
        }

        public void UpdateDeliveryAddress(int saleOrderID, ClientAddress deliveryAddress)
        {
            new SaleOrderDataAccess(installAttributes, logger).UpdateDeliveryAddress(saleOrderID, deliveryAddress);
        }

        /// <summary>
        /// Items with a FragmentationID and a positive QtdFragmentation have AvailableStock scaled
        /// by that quantity and rounded to 3 decimals with .NET's default to-even rounding. For
        /// example, 0.12345 × 10 = 1.2345 gives 1.234. The objects are changed in place inside the
        /// returned list; all other items come back unchanged.
        /// </summary>
        public List<SaleOrderDeliveryItem> GetItemsToDelivery(int saleOrderID, int stockLocationID)
        {
            var itens = new SaleOrderDataAccess(installAttributes, logger).GetItemsToDelivery(saleOrderID, stockLocationID);

            var fragment = itens.Where(item => item.FragmentationID > 0);
            decimal estoque = 0;

            foreach (var item in fragment)
            {
                if (item.QtdFragmentation > 0)
                {
                    estoque = item.AvailableStock * item.QtdFragmentation.Value;
                    item.AvailableStock = Math.Round(estoque, 3);
                }
            }

            return itens;
        }

        /// <summary>
        /// Posts to "{domain}v1/transactions/{id}/cancel" with the marketplace payment token as a
        /// bearer header and a JSON body holding the id as a string. Because the domain is joined
        /// directly, it must end with a slash. On a failed response, it throws an Exception whose
        /// message is the response body, which CancelPayFaster then wraps. Otherwise it returns
        /// true.
        /// </summary>
        private bool CancelTransactionPayfaster(int transactionPayfasterId)
        {
            var token = new MarketplaceOrderBusiness(installAttributes, logger).GetMarketplacePaymentToken();

            var request = new RestRequest
            {
                RequestFormat = DataFormat.Json,
                Method = Method.Post
            };

            var jwtBearer = $"Bearer {token}";
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("authorization", jwtBearer);

            var _Log = new
            {
                IdTransactionPayfaster = transactionPayfasterId.ToString()
            };

            var jsn_body = JsonHelper.Serialize(_Log, true, true, false);

            request.AddJsonBody(jsn_body, "application/json");

            var client = new RestClient($"{PayfasterHelper.GetApiPayFasterDomain()}v1/transactions/{transactionPayfasterId}/cancel");
            var response = client.Execute(request);

            if (response == null || response.IsSuccessful == false || response.ErrorException != null)
            {
                throw new Exception(response.Content);
            }

            return true;
        }

        /// <summary>
        /// Convenience overload for callers that need only the printable data and not the
        /// SaleOrder.
        /// </summary>
        private SaleOrderPrintable GetSaleOrderPrintable(int saleOrderID)
        {
            SaleOrder saleOrderNull;
            return GetSaleOrderPrintable(saleOrderID, out saleOrderNull);
        }
    }
}
