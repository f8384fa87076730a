/*
 * Coordinates purchase orders. Reads, filters and state changes (save, bill, cancel, receive,
 * return, consignment) go to PurchaseOrderDataAccess and to the stock, supplier, catalog and
 * invoice business classes, and each change to purchase or cash figures then sends
 * accumulated-index queue messages. NF-e XML is parsed into an unsaved Budget order: products
 * become order lines when a catalog item is found, and unknown products are parked as ImportItems
 * that Save turns into catalog items on the first insert. Printable HTML is filled by reflection
 * over PurchaseOrderPrintable and feeds both the uploaded PDF and the e-mail attachment, while
 * NPOI writes spreadsheet exports. Collaborators are created per call from the installAttributes
 * and logger pair, and those two fields are the only state the class holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.DataAccess.Purchase;
using RalsaZo.Models.Purchase;
using RalsaZo.Library.Extensions;
using RalsaZo.Utils;
using RalsaZo.Library;
using RalsaZo.Models.Person;
using RalsaZo.Models.Configuration;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Person;
using RalsaZo.Models.Stock;
using RalsaZo.Business.Stock;
using RalsaZo.Models.Tax;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Models.Location;
using RalsaZo.Business.Location;
using RalsaZo.Business.Fiscal;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Business.Partners.Venddor;
using RalsaZo.Models.Catalog;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Business.Catalog;
using RalsaZo.Models.AccumulatedIndex;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Extensions;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Business.B2cIntegration;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.DataAccess.Location;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Purchase
{
    /// <summary>
    /// Keeps no per-order state, so each public method can be called on its own. Methods that
    /// return an order reload it through Get, so callers receive the stored values rather than the
    /// object they passed in.
    /// </summary>
    public class PurchaseOrderBusiness
    {
        /// <summary>
        /// Install-scoped context passed unchanged to every data access and business object created
        /// here. It also supplies the client id, source id, domain, white-label flag and the
        /// install's current time used by the methods below.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Handed to every collaborator. It is also used directly to log e-mail failures and the
        /// consignment transfer messages.
        /// </summary>
        private readonly ILogger logger;


        /// <summary>
        /// Neither argument is checked for null; both are stored and reused for every collaborator
        /// built later.
        /// </summary>
        public PurchaseOrderBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Busca os dados de um pedido de compra
        /// </summary>
        public PurchaseOrder Get(Int32 purchaseOrderID)
        {
            // Returns whatever the data access returns. Several methods here read properties of
            // this result without a null check, so they expect the ID to exist.
            return new PurchaseOrderDataAccess(installAttributes, logger).Get(purchaseOrderID);
        }

        /// <summary>
        /// Retorna uma lista de pedido de compra
        /// </summary>
        public List<PurchaseOrder> List()
        {
            // Loads every purchase order in one call, with no paging or filtering applied here.
            return new PurchaseOrderDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Busca os dados de um pedido de compra
        /// </summary>
        public PagedList<PurchaseOrder> GetPagedList(
            Int32 page = 1,
            Int32 pageSize = 20,
            String searchTerm = null,
            Int32? status = null,
            String officialName = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            DateTime? billingDateFrom = null,
            DateTime? billingDateTo = null,
            DateTime? cancelDateFrom = null,
            DateTime? cancelDateTo = null,
            DateTime? deliveryDateFrom = null,
            DateTime? deliveryDateTo = null,
            Double? minTotalValue = null,
            Double? maxTotalValue = null,
            String productName = null)
        {
            // Passes each filter through in the same order it was received; null filters are left
            // for the data access to interpret. Page defaults to 1 and pageSize to 20 rows.
            return new PurchaseOrderDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, status, officialName,
                issueDateFrom, issueDateTo, billingDateFrom, billingDateTo, cancelDateFrom, cancelDateTo, deliveryDateFrom, deliveryDateTo, minTotalValue, maxTotalValue, productName);
        }

        /// <summary>
        /// Metodo para salvar pedido de compra
        /// </summary>
        /// <returns></returns>
        public PurchaseOrder Save(PurchaseOrder purchase)
        {
            #region regras de alteração pedido de compra (caso seja um update)
                // Update-time concurrency check: the stored order's Status must equal the incoming
                // Status. A client holding an older copy whose status has since changed gets an
                // exception and has to reload instead of overwriting the newer state.
                if (purchase.PurchaseOrderID > 0)
                {
                    // Reads the persisted version of the order; if no order with that ID exists,
                    // the Status comparison on the next line throws.
                    var originalPurchaseOrder = Get(purchase.PurchaseOrderID);
                    if(originalPurchaseOrder.Status != purchase.Status)
                        throw new Exception("Já existe uma versão mais atual deste pedido. Por favor, recarregue a página e tente novamente.");
                }
            #endregion

            #region B2C
                // For imported orders, looks for an order already created from the same supplier
                // document and invoice number/series. A re-saved imported invoice then updates
                // that order instead of inserting a second one.
                if (purchase.IsImported == true)
                {
                    // Both documents are stripped of special characters before the lookup, so
                    // formatted and unformatted values on the supplier give the same filter.
                    var cnpjFilter = purchase.Supplier.Cnpj.RemoveSpecialCharacters();
                    var cpfFilter = purchase.Supplier.Cpf.RemoveSpecialCharacters();

                    // int.Parse throws FormatException when InvoiceNumber or InvoiceSerie is empty
                    // or non-numeric, so imported orders need both fields filled with digits.
                    var purchaseOrderResult = new PurchaseOrderDataAccess(installAttributes, logger)
                                                        .ListSummaryBySupplierInvoice(cnpjFilter, cpfFilter, int.Parse(purchase.InvoiceNumber), int.Parse(purchase.InvoiceSerie));

                    if (purchaseOrderResult.Any())
                    {
                        // Only the first match's ID is taken. Setting it switches the branch below
                        // from Insert to Update for this call.
                        purchase.PurchaseOrderID = purchaseOrderResult[0].PurchaseOrderID;
                    }  


                }

                var b2cConfigurationBusiness = new B2cConfigurationBusiness(installAttributes, logger);
                var b2cConfigurationOpenCart = b2cConfigurationBusiness.Get(B2cPlatformEnum.OpenCart);
                if (b2cConfigurationOpenCart != null)
                {
                    new OpenCartBusiness(installAttributes, logger, b2cConfigurationOpenCart);
                }
            #endregion

            //Salva o fornecedor via business de supplier pois tem regras de auditoria dentro
            new SupplierBusiness(installAttributes, logger).SaveForPurchase(purchase.Supplier);

            // New orders only: catalog items edited during import review are saved first. Unknown
            // imported products are then turned into catalog items and appended as order lines
            // before the insert.
            if (purchase.PurchaseOrderID == 0)
            {
                // Runs before the imported-item handling, so edits to catalog items that are
                // already linked are stored before new items are created.
                UpdateItemImportedAssociate(purchase.Items);
                if (purchase.ImportedItems != null && purchase.ImportedItems.Count > 0)
                {
                    // A zero quantity on any imported line aborts the whole save before the
                    // insert. The supplier saved just above stays saved.
                    if (purchase.ImportedItems.Any(x => x.Quantity == decimal.Zero))
                        throw new Exception("Não é permitido ter itens com quantidade zerada. Favor verificar");

                    // Lines with ItemID 0 are dropped; the lines returned by ImportItems, which
                    // carry real catalog IDs, are appended afterwards.
                    purchase.Items = purchase.Items.Where(x => x.ItemID != 0).ToList();
                    purchase.Items.AddRange(ImportItems(purchase.ImportedItems));
                }

                new PurchaseOrderDataAccess(installAttributes, logger).Insert(purchase);
            }
            else
            {
                // On updates the item list is stored as sent; ImportedItems and catalog edits are
                // not processed on this path.
                new PurchaseOrderDataAccess(installAttributes, logger).Update(purchase);
            }

            // Both queue messages carry the wall-clock time of the change and the order's
            // IssueDate as the event date.
            DateTime presentDate = DateTime.Now;
            DateTime eventDate = purchase.IssueDate;
            // One message goes to the purchase queue and one to the cash queue, each with the same
            // dates and text.
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue( Models.AccumulatedIndex.QueueOperationsEnum.PurchaseMove, presentDate, eventDate, $"Pedido de compra incluido id={ purchase.PurchaseOrderID }" );
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue( Models.AccumulatedIndex.QueueOperationsEnum.CashMove    , presentDate, eventDate, $"Pedido de compra incluido id={ purchase.PurchaseOrderID }" );

            // Returns the stored order rather than the object passed in, so values written by the
            // data access are visible to the caller.
            return Get(purchase.PurchaseOrderID);
        }
       
        /// <summary>
        /// Persists catalog edits made during import review. Only lines flagged ImportedHasChange
        /// that already point to a catalog item (ItemID &gt; 0) are saved through ItemBusiness; new
        /// products are handled by ImportItems instead. An empty list returns at once, and a null
        /// list throws at Any.
        /// </summary>
        private void UpdateItemImportedAssociate(List<PurchaseOrderItem> itemList)
        {
            if (!itemList.Any()) return;
            var catalogItemBusiness = new ItemBusiness(installAttributes, logger);

            itemList.ForEach(purchaseItem =>
            {
                if (purchaseItem.ImportedHasChange && (purchaseItem.ItemID > 0))
                {
                    catalogItemBusiness.Save(purchaseItem.Item);
                }
            });
        }

        /// <summary>
        /// Gera a URL do pedido de compra imprimivel de um pedido existente no Amazon S3
        /// </summary>
        /// <param name="purchaseOrderID">ID do pedido de compra</param>
        /// <returns>URL absoluta do pedido de compra imprimivel</returns>
        public String GetPrintablePurchaseOrder(Int32 purchaseOrderID, Boolean returnHtml)
        {
            //Busca o pedido de compra imprimivel
            PurchaseOrderPrintable purchaseOrderPrintable = GetPurchaseOrderPrintable(purchaseOrderID);

            //Busca o html do template do pedido de compra imprimivel
            String html = Application.GetHtmlTemplate("PurchaseOrderTemplate.html", installAttributes.SourceId);

            //Faz a substituição dos dados do pedido de compra imprimivel no template
            foreach (PropertyInfo propertyInfo in purchaseOrderPrintable.GetType().GetProperties())
            {
                // Fills each [PropertyName] placeholder with the matching PurchaseOrderPrintable
                // property. Each value is cast to String, so every public property of that class
                // must be a String. A null value makes Replace remove the placeholder, leaving
                // nothing in its place.
                html = html.Replace("[" + propertyInfo.Name + "]", (String)propertyInfo.GetValue(purchaseOrderPrintable, null));
            }

            // Two product-signature checks decide which footer block of the template is visible;
            // each check builds its own InstallSummaryInfoBusiness.
            var hasFSRalsaZo = new InstallSummaryInfoBusiness(installAttributes, logger)
                .HasRalsaZoProductSignature(Models.UpStore.UpStoreEnum.FSRalsaZo);
            var hasUPStore = new InstallSummaryInfoBusiness(installAttributes, logger)
                .HasRalsaZoProductSignature(Models.UpStore.UpStoreEnum.UPSTORE);

            var isWhiteLabel = installAttributes.IsWhiteLabel;

            // With either signature, the 'by-free' block is hidden by prepending display: none,
            // and the 'by' block is shown by removing its display: none. The template must contain
            // these exact attribute strings, or the replacements silently match nothing.
            if (hasFSRalsaZo || hasUPStore)
            {
                html = html.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                html = html.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }

            // ACRESCENTA REGRAS DE WHITE LABEL
            if (isWhiteLabel)
            {
                // White label runs after the signature rule and prepends display: none to both
                // blocks, so on a white-label install neither footer shows, whatever the
                // signatures.
                html = html.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                html = html.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }

            // Returns the filled template before any PDF or upload work is done.
            if (returnHtml) return html;

            // DefaultPrintFormat from the company configuration is cast to PaperSizeEnum to choose
            // the PDF page size.
            var companyConfiguration = new CompanyConfigurationDataAccess(installAttributes, logger).Get();

            String fileName = $"Pedido de Compra {purchaseOrderID}";

            // Converts the final HTML with the company's paper size; the last argument carries the
            // order number text.
            Byte[] pdf = PDF.HtmlToPdf(html, fileName, null, 14, 14, 3.5, 3.5, (PaperSizeEnum)companyConfiguration.DefaultPrintFormat, $"Pedido: {purchaseOrderID}");
            String fileExtension = "pdf";

            // The name is lower-cased and hyphenated, and the upload adds DateTime.Now.Ticks.
            // Order 57 therefore becomes pedido-de-compra-57-<ticks>.pdf, and each call writes a
            // new object instead of replacing an earlier one. The returned value is the upload's
            // URL.
            fileName = fileName.ToLower().Replace(' ', '-');

            //Upload para o S3
            return AmazonHelper.UploadByteArray(AmazonHelper.S3Places.CompanyPrint, installAttributes.ClientId,
                String.Format("{0}-{1}.{2}", fileName, DateTime.Now.Ticks, fileExtension), pdf);
        }

        /// <summary>
        /// Envia a mensagem de email com o pedido de compra
        /// </summary>
        /// <param name="purchaseOrderID">ID do pedido de compra</param>
        /// <param name="email">Endereço de email de destino</param>
        public void SendPurchaseOrderEmails(Int32 purchaseOrderID, String email, String emailCC, String emailPlus)
        {
            // Declared outside try so that finally can dispose the PDF stream whether sending
            // succeeds or fails. It stays null when no attachment was built.
            MemoryStream pdf = null;

            try
            {
                //Cria o nome do arquivo e o nome do pedido
                String fileName = $"Pedido_Compra_{purchaseOrderID}.pdf";
                // Used as the PDF title and in the subject. The attachment file name uses
                // underscores instead, e.g. Pedido_Compra_57.pdf.
                string purchaseOrderName = $"Pedido de Compra {purchaseOrderID}";

                //Busca o pedido de compra imprimivel
                PurchaseOrderPrintable purchaseOrderPrintable = GetPurchaseOrderPrintable(purchaseOrderID);

                //Busca o html do template do email
                String mailHtml = Application.GetEmailTemplate("PurchaseOrder.html", installAttributes.SourceId);

                //Busca o html do template do pedido de compra imprimivel
                String purchaseOrderPrintableHtml = Application.GetHtmlTemplate("PurchaseOrderTemplate.html", installAttributes.SourceId);

                //Faz a substituição dos dados do pedido de compra gerado no template do email
                foreach (PropertyInfo propertyInfo in purchaseOrderPrintable.GetType().GetProperties())
                {
                    // Both templates receive the same placeholder values in one pass. Each
                    // property is read twice through reflection, and the String-only rule for
                    // PurchaseOrderPrintable properties applies here too.
                    mailHtml = mailHtml.Replace("[" + propertyInfo.Name + "]", (String)propertyInfo.GetValue(purchaseOrderPrintable, null));
                    purchaseOrderPrintableHtml = purchaseOrderPrintableHtml.Replace("[" + propertyInfo.Name + "]", (String)propertyInfo.GetValue(purchaseOrderPrintable, null));
                }

                // Same footer rules as GetPrintablePurchaseOrder, applied to both the e-mail body
                // and the attached page. Keep the two methods in step when changing these rules,
                // or the e-mail and the uploaded PDF will show different footers.
                var hasFSRalsaZo = new InstallSummaryInfoBusiness(installAttributes
                            , logger).HasRalsaZoProductSignature(Models.UpStore.UpStoreEnum.FSRalsaZo);

                var hasUPStore =  new InstallSummaryInfoBusiness(installAttributes
                    , logger).HasRalsaZoProductSignature(Models.UpStore.UpStoreEnum.UPSTORE);

                var isWhiteLabel = installAttributes.IsWhiteLabel;

                if (hasFSRalsaZo || hasUPStore)
                {
                    mailHtml = mailHtml.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    mailHtml = mailHtml.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
                    purchaseOrderPrintableHtml = purchaseOrderPrintableHtml.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    purchaseOrderPrintableHtml = purchaseOrderPrintableHtml.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
                }

                // ACRESCENTA REGRAS DE WHITE LABEL
                if (isWhiteLabel)
                {
                    // White label is applied last here as well, hiding both footer blocks in the
                    // body and in the attachment.
                    mailHtml = mailHtml.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    mailHtml = mailHtml.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
                    purchaseOrderPrintableHtml = purchaseOrderPrintableHtml.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    purchaseOrderPrintableHtml = purchaseOrderPrintableHtml.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
                }

                //Caso não tenha email para o CC ou Plus, conta o nome da empresa
                var receiverName = String.Empty;
                // The supplier's official name is added to the greeting only when the message goes
                // to the main address alone. With any CC address the placeholder becomes empty.
                // The leading space separates the name from the surrounding template text.
                if (String.IsNullOrEmpty(emailCC) && String.IsNullOrEmpty(emailPlus))
                    receiverName = " " + purchaseOrderPrintable.OfficialName;
                mailHtml = mailHtml.Replace("[ReceiverName]", receiverName);

                //Gera o PDF do pedido de compra
                List<Attachment> attachmentList = new List<Attachment>();
                // Builds the attachment only when the printable template is not empty. The stream
                // stays referenced by the Attachment during sending and is disposed in finally.
                if (!String.IsNullOrEmpty(purchaseOrderPrintableHtml))
                {
                    // Uses the two-argument HtmlToPdf form, without the extra layout arguments and
                    // company paper size that GetPrintablePurchaseOrder passes, so the two PDFs
                    // can differ in layout.
                    pdf = new MemoryStream(PDF.HtmlToPdf(purchaseOrderPrintableHtml, purchaseOrderName));
                    Attachment attachement = new Attachment(pdf, new ContentType("application/pdf"));
                    attachement.ContentDisposition.FileName = fileName;
                    attachmentList.Add(attachement);
                }

                //set message props
                EmailConfig config = EmailConfig.CreateFromAppSettings();
                // The sender address comes from the install's domain and source id. MailAddress
                // throws on a null, empty or malformed address, and the catch below turns that
                // into InvalidOperationException.
                config.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                // email is required, because an empty value makes MailAddress throw. emailCC and
                // emailPlus are optional, and both go into the CC list.
                config.ToAddressList.Add(new MailAddress(email));
                if (!String.IsNullOrEmpty(emailCC))
                    config.CCAddressList.Add(new MailAddress(emailCC));
                if (!String.IsNullOrEmpty(emailPlus))
                    config.CCAddressList.Add(new MailAddress(emailPlus));

                //Caso exista o fantasia nos dados da empresa usa ele no email, caso contrario usa a razão social
                var purchaseOrderEmailSubject = (String.IsNullOrEmpty(purchaseOrderPrintable.CompanyAlternativeName)
                                    ? purchaseOrderPrintable.CompanyOfficialName
                                    : purchaseOrderPrintable.CompanyAlternativeName) + " - " + purchaseOrderName;
                // Sent as HTML with the PDF list. The subject reads like '<trade name> - Pedido de
                // Compra 57', falling back to the official name when there is no trade name.
                Application.SendEmail(logger, config, purchaseOrderEmailSubject, mailHtml, true, attachmentList);
            }
            catch (Exception ex)
            {
                // Logs the failure with the current method, then rethrows with the original as
                // inner exception, so callers always receive InvalidOperationException from this
                // method.
                logger.WriteError(ex, $"Erro ao enviar e-mail do pedido de compra -- { ex.Message }", null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException($"Erro ao enviar e-mail do pedido de compra -- { ex.Message }", ex);
            }
            finally
            {
                // Disposes the PDF stream after the send has returned or failed; the Attachment
                // objects themselves are not disposed here.
                if (pdf != null)
                {
                    pdf.Dispose();
                }
            }
        }

        /// <summary>
        /// Efetua o faturamento de um pedido de compra
        /// </summary>
        /// <param name="purchaseOrderID"></param>
        public PurchaseOrder Bill(Int32 purchaseOrderID)
        {
            // The data access performs the billing. The queues are notified only afterwards, so a
            // Bill that throws sends no messages.
            new PurchaseOrderDataAccess(installAttributes, logger).Bill(purchaseOrderID);

            DateTime   presentDate = DateTime.Now;
            DateTime   eventDate   = installAttributes.GetNow().Date; //O atributo IssueDate utilizado na importação é da data da geração do próprio orçamento; por isso preferi adotar as camadas de negócio da máquina do servidor, quando do faturamento aqui no ERP-Web.
            // Both queues get the same billing message and dates.
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue( Models.AccumulatedIndex.QueueOperationsEnum.PurchaseMove, presentDate, eventDate, $"Pedido de compra faturado id={ purchaseOrderID }" );
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue( Models.AccumulatedIndex.QueueOperationsEnum.CashMove    , presentDate, eventDate, $"Pedido de compra faturado id={ purchaseOrderID }" );

            // Returns the reloaded order, which reflects the billing just performed.
            return Get(purchaseOrderID);
        }

        /// <summary>
        /// Faz o cancelamento total de um Pedido de Compra
        /// </summary>
        /// <param name="purchaseOrderID"></param>
        /// <param name="stockLocationID"></param>
        /// <param name="eventDate"></param>
        public void Cancel(Int32 purchaseOrderID, Decimal? cancelValue, Boolean? payed, Int32? paymentTypeID, Int32? stockLocationID, DateTime? eventDate)
        {
            // One data access instance serves both the read and the cancel.
            var dataAccess = new PurchaseOrderDataAccess(installAttributes, logger);
            // Read before cancelling, so Status and Received quantities describe the order as it
            // was before the cancel changed it.
            var currentPurchaseOrder = dataAccess.Get(purchaseOrderID);
            dataAccess.Cancel(purchaseOrderID, cancelValue, payed, paymentTypeID, stockLocationID, eventDate);

            // Stock reversal is skipped when the order was in Budget status and when every line
            // has Received equal to 0. For example, a billed order with nothing received sends no
            // stock movement.
            if (!currentPurchaseOrder.Status.Equals(PurchaseOrderStatusEnum.Budget))
            {
                if (currentPurchaseOrder.Items.Any(x => x.Received != 0))
                {
                    // Uses the pre-cancel snapshot with the same optional location and date given
                    // to the cancel.
                    new StockMovementBusiness(installAttributes, logger).PurchaseOrderCancelStockMovement(currentPurchaseOrder, stockLocationID, eventDate);
                }
            }

            DateTime  presentDate = DateTime.Now;
            // Re-reads the order for its IssueDate after the cancel. IssueDate is a non-nullable
            // DateTime, so the Value calls below cannot fail on null.
            DateTime? eventDate2  = Get(purchaseOrderID).IssueDate;
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue( Models.AccumulatedIndex.QueueOperationsEnum.PurchaseMove, presentDate, eventDate2.Value, $"Pedido de compra cancelado id={ purchaseOrderID }" );
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue( Models.AccumulatedIndex.QueueOperationsEnum.CashMove    , presentDate, eventDate2.Value, $"Pedido de compra cancelado id={ purchaseOrderID }" );
        }

        /// <summary>
        /// Recebe o pedido de compra
        /// </summary>
        /// <param name="purchaseOrderReceiveItemList">Lista de itens para o recebimento</param>
        /// <param name="stockLocationID">Identificador do local de estoque</param>
        /// <param name="date">Data de recebimento</param>
        /// <param name="observation">Observação do recebimento</param>
        public void Receive(List<PurchaseOrderReceiveItem> purchaseOrderReceiveItemList, Int32 stockLocationID, DateTime date, String observation, 
                            String invoiceNumber, String invoiceSerie, DateTime? invoiceIssueDate, bool consign)
        {
            // Stock movement runs first, carrying all invoice details; the queue message follows
            // only if it succeeds.
            new StockMovementBusiness(installAttributes, logger).PurchaseOrderReceiveStockMovement(purchaseOrderReceiveItemList, stockLocationID, date, observation, invoiceNumber, invoiceSerie, invoiceIssueDate, consign);

            DateTime  presentDate = DateTime.Now;
            // The order ID is taken from the first receive line, so the list must not be empty,
            // and all lines are treated as belonging to that one order.
            Int32     purchaseOrderID = purchaseOrderReceiveItemList[0].PurchaseOrderItem.PurchaseOrderID;
            DateTime? eventDate  = Get(purchaseOrderID).IssueDate;
            // Only the purchase queue is notified on receipt, while Save, Bill, Cancel and Return
            // also notify the cash queue.
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue( Models.AccumulatedIndex.QueueOperationsEnum.PurchaseMove, presentDate, eventDate.Value, $"Pedido de compra recebido id={ purchaseOrderID }" );
        }

        public void Return(Int32 purchaseOrderID, List<PurchaseOrderReturnItem> purchaseOrdeReturnItemList, Int32 userID, Decimal returnValue,
                            DateTime eventDate, Int32 paymentTypeID, Boolean payed)
        {
            // Stock is moved before the return is recorded on the order. If the data access call
            // then fails, the stock movement has already been saved.
            new StockMovementBusiness(installAttributes, logger).PurchaseOrderReturnStockMovement(purchaseOrdeReturnItemList, eventDate, purchaseOrderID);
            new PurchaseOrderDataAccess(installAttributes, logger).Return(purchaseOrdeReturnItemList, userID, returnValue, eventDate, paymentTypeID, payed);

            DateTime  presentDate = DateTime.Now;
            // A zero purchaseOrderID is resolved from the first return line, so the queue message
            // names a real order. With ID 0 and an empty list this indexing throws.
            purchaseOrderID = purchaseOrderID == 0 ? purchaseOrdeReturnItemList[0].PurchaseOrderItem.PurchaseOrderID : purchaseOrderID;
            DateTime? eventDate2  = Get(purchaseOrderID).IssueDate;
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue( Models.AccumulatedIndex.QueueOperationsEnum.PurchaseMove, presentDate, eventDate2.Value, $"Pedido de compra devolvido id={ purchaseOrderID }" );
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue( Models.AccumulatedIndex.QueueOperationsEnum.CashMove    , presentDate, eventDate2.Value, $"Pedido de compra devolvido id={ purchaseOrderID }" );
        }

        public void UpdateBillingAddress(int purchaseOrderID, SupplierAddress billingAddress)
        {
            // Writes only the billing address; no queue message is sent.
            new PurchaseOrderDataAccess(installAttributes, logger).UpdateBillingAddress(purchaseOrderID, billingAddress);
        }

        public void UpdateDeliveryAddress(int purchaseOrderID, SupplierAddress deliveryAddress)
        {
            // Writes only the delivery address; no queue message is sent.
            new PurchaseOrderDataAccess(installAttributes, logger).UpdateDeliveryAddress(purchaseOrderID, deliveryAddress);
        }

        /// <summary>
        /// Links the NF-e XML held on the request order to the stored response order. The XML is
        /// parsed into an Invoice, and its lines are matched to order lines by item number. When
        /// every key is present, the invoice, one control entry and the order are saved. The
        /// response order must already be stored, because its IDs become the invoice's address,
        /// person and origin keys.
        /// </summary>
        public PurchaseOrder PrepareAndImportInvoice(PurchaseOrder requestPurchaseOrder, PurchaseOrder responsePurchaseOrder)
        {
            // Parses requestPurchaseOrder.InvoiceXml with Purchase as the invoice origin.
            Invoice invoice = new InvoiceBusiness(installAttributes, logger).ImportInvoiceNFeFromXML(requestPurchaseOrder.InvoiceXml, InvoiceOriginEnum.Purchase);

            // The ID from CheckExists is placed on the invoice before anything else is set, so the
            // later save knows which invoice record it works on.
            invoice.InvoiceID = new InvoiceBusiness(installAttributes, logger).CheckExists(invoice);

            invoice.BillingAddressID = responsePurchaseOrder.BillingAddressID;

            invoice.DeliveryAddressID = responsePurchaseOrder.DeliveryAddressID;

            invoice.PersonInvoiceID = responsePurchaseOrder.SupplierID;

            invoice.OriginKey = responsePurchaseOrder.PurchaseOrderID;

            // Copies each order line's NItemImported onto its catalog Item, because the matching
            // below compares Item.nItemImported. Lines with null or 0 are left alone.
            responsePurchaseOrder.Items.Where(x => x.NItemImported != null && x.NItemImported != 0).ToList()
                .ForEach(x => {
                    x.Item.nItemImported = x.NItemImported;
                });

            // Appends the response lines that now carry an item number to the request lines, so
            // the matching can use both the request's lines and the stored order's lines.
            requestPurchaseOrder.Items.AddRange(responsePurchaseOrder.Items.Where(x => x.Item.nItemImported != null && x.Item.nItemImported != 0));

            // Each invoice line takes the ItemID of the first order line with the same item
            // number, and unmatched lines keep ItemID 0. Example: an invoice line with nItem 3 and
            // an order line whose Item.nItemImported is 3 share that line's ItemID.
            invoice.Items.ForEach(x => {
                var currentPurchaseOrderItem = requestPurchaseOrder.Items.FirstOrDefault(y=> y.Item.nItemImported == x.Item.nItemImported);

                if (currentPurchaseOrderItem != null)
                {
                    x.ItemID = currentPurchaseOrderItem.ItemID;
                }
            });
            // Saves only when at least one invoice line matched and the billing address, delivery
            // address, supplier and order IDs are all non-zero. Otherwise nothing is stored and
            // the current order is returned unchanged.
            if (invoice.Items.Where(x => x.ItemID != 0).ToList().Count() > 0 && invoice.BillingAddressID != 0
                && invoice.DeliveryAddressID != 0 && invoice.PersonInvoiceID != 0 && invoice.OriginKey != 0)
            {
                // Unmatched lines are dropped, so the stored invoice holds only lines tied to
                // catalog items.
                invoice.Items = invoice.Items.Where(x => x.ItemID != 0).ToList();

                new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice);

                // The response order records the invoice ID before it is saved below.
                responsePurchaseOrder.InvoiceID = invoice.InvoiceID;

                // Control entries receive the final InvoiceID after SaveInvoice, before one of
                // them is saved.
                invoice.InvoiceControl.ForEach(x => {
                    x.InvoiceID = invoice.InvoiceID;
                });

                // Saves only the last control entry whose SendStatusID is 61; when none has it,
                // null is passed.
                new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoice.InvoiceControl.Where(x => x.SendStatusID == 61).LastOrDefault());

                // Goes through Save on a new instance with the same context, so the status check
                // applies: responsePurchaseOrder.Status must still match the stored order, or this
                // throws.
                new PurchaseOrderBusiness(installAttributes, logger).Save(responsePurchaseOrder);
            }
            // Returns the stored order whether or not the save branch ran.
            return Get(responsePurchaseOrder.PurchaseOrderID);
        }

        /// <summary>
        /// Importa um arquivo XML gerando um pedido de compra
        /// </summary>
        /// <param name="stream">XML como STREAM</param>
        /// <param name="invoiceXML">XML como STRING</param>
        /// <returns>Pedido de Compra</returns>
        public PurchaseOrder ImportPurchaseOrder(Stream stream = null, String invoiceXML = null, Int32 ManagementAccountID = 0)
        {
            // Builds an unsaved Budget PurchaseOrder from NF-e XML. The XML is read from the
            // stream or the string, checked for structure, mapped into an anonymous object, then
            // checked against the company, the transaction nature and earlier imports. The
            // supplier is found or created. Products become order lines when a catalog item is
            // found, composites are expanded into their components, and unknown products go to
            // ImportedItems for Save to create later. The supplier, supplier-item links, units,
            // transaction nature and CFOP link are persisted along the way; the order itself is
            // saved by the caller.
            XDocument document = null;
            // Loaded here for the destination CNPJ check; the IPI flag is read later from a second
            // CompanyConfiguration load.
            CompanyConfiguration companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get();

            // Stays empty when neither a stream nor a string is given, and parsing the empty text
            // then throws.
            String xmlContent = "";

            //Recupera o conteúdo do arquivo a ser importado
            if (stream != null)
            {
                //Verifica se é uma NFS-e
                if (XmlHelper.IsNFSe(stream))
                    throw new InvalidOperationException("Não é possível importar NFS-e (Notas de Serviço) para o sistema.");

                //Verifica se é um XML válido
                if (!XmlHelper.IsXML(stream))
                    throw new FileFormatException("Formato do arquivo inválido.");

                // The two format checks read from the stream, so it is rewound before the full
                // read. The stream must therefore support seeking.
                stream.Seek(0, SeekOrigin.Begin);

                xmlContent = new StreamReader(stream).ReadToEnd().Trim();

            }
            // When both inputs are given, a non-null invoiceXML replaces the stream content. After
            // parsing, the document must contain infNFe with ide, emit, dest, enderEmit,
            // enderDest, a det with prod and imposto, and total/ICMSTot; otherwise
            // InvalidOperationException is thrown.
            if (invoiceXML != null)
                xmlContent = invoiceXML.Trim();

            //Faz a leitura do XML
            document = XDocument.Parse(xmlContent);

            //Verifica se o XML passado é válido
            if
                (
                    !document.Descendants().Any(x => x.Name.LocalName == "infNFe")
                    || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" &&
                                                    x.Name.LocalName == "ide")
                    || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" &&
                                                    x.Name.LocalName == "emit")
                    || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "emit" &&
                                                    x.Name.LocalName == "enderEmit")
                    || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" &&
                                                    x.Name.LocalName == "dest")
                    || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "dest" &&
                                                    x.Name.LocalName == "enderDest")
                    || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" &&
                                                    x.Name.LocalName == "prod")
                    || !document.Descendants().Any(x => x.Parent != null && x.Parent.Name.LocalName == "det" &&
                                                    x.Name.LocalName == "imposto")
                    || !document.Descendants().Any(x =>
                        x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot")
                )
                throw new InvalidOperationException("O XML utilizado para importação não possui formato válido.");

            #region Lambdas para facilitar os casts

            // Efetua o cast de String combando com ou sem o CDATA
            Func<IEnumerable<XElement>, String, String> getString = (elements, name) =>
            {
                // Returns the text of the first child with that local name, ignoring namespaces; a
                // missing element gives an empty string. Value returns CDATA content as plain
                // text.
                return (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
                                       ? ""
                                       : elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
            };

            // Efetua o cast de DateTime combando com ou sem o CDATA
            Func<IEnumerable<XElement>, String, DateTime> getDateTime = (elements, name) =>
            {
                // A missing or empty element falls back to DateTime.Today. Otherwise
                // Convert.ToDateTime parses with the current culture, and a timestamp with an
                // offset is converted to local time.
                return (elements.FirstOrDefault(x => x.Name.LocalName == name) == null ||
                                        String.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value))
                                       ? DateTime.Today
                                       : Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            };

            // Efetua o cast de Double combando com ou sem o CDATA
            Func<IEnumerable<XElement>, String, Double> getDouble = (elements, name) =>
            {
                // Commas become dots before parsing with the invariant culture, so '12,50' and
                // '12.50' both give 12.5. A missing element gives 0, but an empty or malformed one
                // throws FormatException.
                return (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
                                       ? 0
                                       : Convert.ToDouble(elements.FirstOrDefault(x => x.Name.LocalName == name).Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            };

            // Efetua o cast de Int combando com ou sem o CDATA
            Func<IEnumerable<XElement>, String, Int32> getInt = (elements, name) =>
            {
                // A missing element gives 0; non-numeric text throws FormatException.
                return (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
                                       ? 0
                                       : Convert.ToInt32(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            };
            Func<XElement, Int32> getDet = det =>
            {
                try
                {
                    // Reads the nItem attribute of a det element, and an empty attribute gives 0.
                    // A missing attribute makes .Value throw, and the catch then looks for a child
                    // element named nItem instead, again defaulting to 0.
                    return det == null
                                           ? 0
                                           : det.Attribute("nItem").Value != ""
                                               ? Convert.ToInt32(det.Attribute("nItem").Value)
                                               : 0;
                }
                catch
                {
                    return det == null ? 0 : getInt(det.Elements(), "nItem");
                }
            };

            #endregion

            #region XML -> Cast

            // Projects the document into one anonymous object. ide, supplier (from emit), company
            // (from dest) and delivery (from entrega) take the first match or null. det, products
            // and fiscal are lists in document order, so index i of each belongs to the i-th det.
            // totals uses First, which cannot fail because ICMSTot was required above. Barcode
            // fields drop the text SEM GTIN, leaving empty strings, and the unit cost is rounded
            // to 4 decimals.
            var xml = new
            {
                ide = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "ide")
                                                .Select(ide => new
                                                {
                                                    Nature = getString(ide.Elements(), "natOp"),
                                                    PaymentIndicator = getString(ide.Elements(), "indPag"),
                                                    CreationDate = getDateTime(ide.Elements(), "dhEmi"),
                                                    DeliveryDate = getDateTime(ide.Elements(), "dhSaiEnt"),
                                                    NumNF = getString(ide.Elements(), "nNF"),
                                                    NumSerie = getString(ide.Elements(), "serie")
                                                }).FirstOrDefault(),
                supplier = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit")
                                                .Select(emit => new
                                                {
                                                    CNPJ = getString(emit.Elements(), "CNPJ"),
                                                    CPF = getString(emit.Elements(), "CPF"),
                                                    IE = getString(emit.Elements(), "IE"),
                                                    Name = getString(emit.Elements(), "xNome"),
                                                    FantasyName = getString(emit.Elements(), "xFant"),
                                                    Address = emit.Descendants().Where(x => x.Name.LocalName == "enderEmit").Select(add => new
                                                    {
                                                        Street = getString(add.Elements(), "xLgr"),
                                                        Number = getString(add.Elements(), "nro"),
                                                        Complement = getString(add.Elements(), "xCpl"),
                                                        Neighborhood = getString(add.Elements(), "xBairro"),
                                                        City = getString(add.Elements(), "xMun"),
                                                        State = getString(add.Elements(), "UF"),
                                                        ZipCode = getString(add.Elements(), "CEP"),
                                                        Country = getString(add.Elements(), "xPais"),
                                                        Phone = getString(add.Elements(), "fone")
                                                    }).FirstOrDefault()
                                                }).FirstOrDefault(),
                company = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest")
                                                .Select(dest => new
                                                {
                                                    CPF = getString(dest.Elements(), "CPF"),
                                                    CNPJ = getString(dest.Elements(), "CNPJ"),
                                                    Address = dest.Descendants().Where(x => x.Name.LocalName == "enderDest").Select(addr => new
                                                    {
                                                        Street = getString(addr.Elements(), "xLgr"),
                                                        Number = getString(addr.Elements(), "nro"),
                                                        Complement = getString(addr.Elements(), "xCpl"),
                                                        Neighborhood = getString(addr.Elements(), "xBairro"),
                                                        City = getString(addr.Elements(), "xMun"),
                                                        State = getString(addr.Elements(), "UF"),
                                                        ZipCode = getString(addr.Elements(), "CEP"),
                                                        Country = getString(addr.Elements(), "xPais"),
                                                        Phone = getString(addr.Elements(), "fone")
                                                    }).FirstOrDefault()
                                                }).FirstOrDefault(),
                delivery = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "entrega")
                                                .Select(entrega => new
                                                {
                                                    Street = getString(entrega.Elements(), "xLgr"),
                                                    Number = getString(entrega.Elements(), "nro"),
                                                    Complement = getString(entrega.Elements(), "xCpl"),
                                                    Neighborhood = getString(entrega.Elements(), "xBairro"),
                                                    City = getString(entrega.Elements(), "xMun"),
                                                    State = getString(entrega.Elements(), "UF"),
                                                    ZipCode = getString(entrega.Elements(), "CEP"),
                                                    Country = getString(entrega.Elements(), "xPais")
                                                }).FirstOrDefault(),
                det = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "det")
                                                .Select(det => new { nItem = getDet(det) }).ToList(),
                products = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "prod")
                                                .Select(prod => new
                                                {
                                                    Code = getString(prod.Elements(), "cEAN").Replace("SEM GTIN", ""),
                                                    SupplierCode = getString(prod.Elements(), "cProd"),
                                                    Description = getString(prod.Elements(), "xProd"),
                                                    NCM = getString(prod.Elements(), "NCM"),
                                                    CFOP = getString(prod.Elements(), "CFOP"),
                                                    Quantity = getDouble(prod.Elements(), "qCom"),
                                                    Unit = getString(prod.Elements(), "uCom"),
                                                    CostValue = Math.Round(getDouble(prod.Elements(), "vUnCom"), 4),
                                                    DiscountValue = getDouble(prod.Elements(), "vDesc"),
                                                    TotalValue = getDouble(prod.Elements(), "vProd"),
                                                    CEST = getString(prod.Elements(), "CEST"),
                                                    TaxCode = getString(prod.Elements(), "cEANTrib").Replace("SEM GTIN", ""),
                                                    TaxUnitValue = getDouble(prod.Elements(), "vUnTrib"),
                                                    QuantityTrib = getDouble(prod.Elements(), "qTrib"),
                                                    TaxUnit = getString(prod.Elements(), "uTrib")
                                                }).ToList(),
                fiscal = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "det" && x.Name.LocalName == "imposto")
                                                .Select(imposto => new
                                                {
                                                    Origin = getInt(imposto.Descendants(), "orig"),
                                                    IPI = Math.Round(getDouble(imposto.Descendants(), "vIPI"), 4)
                                                }).ToList(),
                duplicates = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "cobr" && x.Name.LocalName == "dup")
                                                .Select(cobr => new
                                                {
                                                    DueDate = getDateTime(cobr.Elements(), "dVenc"),
                                                    Value = Convert.ToDouble(getString(cobr.Elements(), "vDup").Replace(".", "").Replace(",", "")) / 100,
                                                    Description = getString(cobr.Elements(), "nDup")
                                                }).ToList(),
                totals = document.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot")
                                                .Select(total => new
                                                {
                                                    ICMSST = getDouble(total.Elements(), "vST"),
                                                    FCPST = getDouble(total.Elements(), "vFCPST"),
                                                    Shipping = getDouble(total.Elements(), "vFrete"),
                                                    Insurance = getDouble(total.Elements(), "vSeg"),
                                                    Others = getDouble(total.Elements(), "vOutro"),
                                                    II = getDouble(total.Elements(), "vII"),
                                                    IPI = getDouble(total.Elements(), "vIPI"),
                                                    Product = getDouble(total.Elements(), "vProd"),
                                                    Discount = getDouble(total.Elements(), "vDesc"),
                                                    Total = getDouble(total.Elements(), "vNF")
                                                }).First()
            };
            #endregion
            // Duplicate values were read by removing dots and commas and dividing by 100, e.g.
            // '1234.56' gives 123456 / 100 = 1234.56. With no cobr/dup entries, one installment
            // for the vNF total due on the emission date is added. The added object must declare
            // the same property names, types and order as the projection, or it would not match
            // the list's anonymous type.
            if (xml.duplicates.Count < 1)
            {
                xml.duplicates.Add(new
                {
                    DueDate = xml.ide.CreationDate,
                    Value = xml.totals.Total,
                    Description = "IMPORTAÇÃO DE XML - PARCELA UNICA"
                });
            }

            // Rejects XML whose dest CNPJ is empty, such as a dest carrying only a CPF, or differs
            // from the company's CNPJ with special characters removed.
            if ((!String.IsNullOrEmpty(xml.company.CNPJ) && xml.company.CNPJ != companyConfiguration.Cnpj.RemoveSpecialCharacters())
                || (String.IsNullOrEmpty(xml.company.CNPJ)))
                throw new InvalidOperationException("Empresa difere do destinatário do XML.");

            //Verifica se o nome ou CNPJ está em branco
            if (String.IsNullOrEmpty(xml.supplier.Name))
                throw new InvalidOperationException("Fornecedor precisa conter um nome.");

            #region TransactionNature

            // Looks for the transaction nature with code IMP. If it is absent, an inactive system
            // record with entry operation type is inserted.
            List<TransactionNature> lstTransactionNature = new TransactionNatureBusiness(installAttributes, logger).List();
            TransactionNature transactionNature = new TransactionNature();

            transactionNature = lstTransactionNature.FirstOrDefault(x => x.Code == "IMP");

            if (transactionNature == null)
            {
                transactionNature = new TransactionNature
                {
                    Code = "IMP",
                    Name = "IMPORTAÇÃO XML",
                    Description = "Importação de XML",
                    OperationTypeID = (Int32)OperationTypeEnum.Entrada,
                    OperationType = "Entrada",
                    IsActive = false,
                    ActiveValue = "Não",
                    IsWithinState = false,
                    IsOwnEmitter = false,
                    IsSystem = true,
                    Origin = TransactionOrigin.Not_Specified,
                };
                transactionNature.TransactionNatureID = new TransactionNatureDataAccess(installAttributes, logger).Insert(transactionNature, null);
            }

            // Reloads through TransactionNatureBusiness.Get whether the record was found or just
            // inserted; the reloaded object supplies the CfopList checked next.
            transactionNature = new TransactionNatureBusiness(installAttributes, logger).Get(transactionNature.TransactionNatureID);


            // Only the first product's CFOP is checked and linked. If it is not linked yet, it
            // must exist among the tax CFOPs returned by the listing with true as its fourth
            // argument, or the import fails with the CFOP in the message.
            if (transactionNature.CfopList.FirstOrDefault(x => x.Cfop.Code == xml.products.FirstOrDefault().CFOP) == null)
            {
                var taxCfop = new TaxCfopBusiness(installAttributes, logger).List(null, null, null, true).FirstOrDefault(x => x.Code == xml.products.FirstOrDefault().CFOP);
                if (taxCfop != null)
                {
                    TransactionNatureCfop meuNovoCfop = new TransactionNatureCfop
                    {
                        TaxCfopID = taxCfop.TaxCfopID,
                        TransactionNatureID = transactionNature.TransactionNatureID,
                        TransactionNatureName = transactionNature.Name,
                        IsMain = false,
                        InstallID = installAttributes.ClientId,
                    };
                    // The new link is stored as non-main for this install.
                    meuNovoCfop.TransactionNatureCfopID = new TransactionNatureDataAccess(installAttributes, logger).CfopAdd(meuNovoCfop);
                }else
                    throw new InvalidOperationException($"Não foi possível encontrar a CFOP do primeiro item - CFOP: {xml.products.FirstOrDefault().CFOP}");
            }

            #endregion

            //Recupera o purchaseOrderSummary a partir de cpf/cnpj, Numero NF e Serie NF
            var purchaseOrderResult = new PurchaseOrderDataAccess(installAttributes, logger)
                            .ListSummaryBySupplierInvoice(xml.supplier.CNPJ, xml.supplier.CPF, Int32.Parse(xml.ide.NumNF), Int32.Parse(xml.ide.NumSerie));

            #region XML já importado

            // An invoice already imported, found by supplier CNPJ/CPF plus nNF and serie parsed
            // with Int32.Parse, stops the import. The message lists every order ID, e.g. ' e gerou
            // os Pedidos de Compra de números 10, 12' for two matches.
            if (purchaseOrderResult.Count > 0)
            {
                StringBuilder strBDs = new StringBuilder();
                strBDs.Append((purchaseOrderResult.Count > 1) ? " e gerou os Pedidos de Compra de números " : "e gerou o Pedido de Compra de número ");
                for (int i = 0; i < purchaseOrderResult.Count; i++)
                {
                    strBDs.AppendFormat((i > 0) ? ", {0}" : "{0}", purchaseOrderResult[i].PurchaseOrderID);
                }
                throw new InvalidOperationException($"O XML já foi importado {strBDs.ToString()}");

            }

            #endregion

            #region Verifica existencia do fornecedor via CPF/CNPJ

            // CPF takes precedence over CNPJ when both are present. The values are formatted
            // before the lookup, so the stored documents are compared in formatted form.
            Supplier supplier = null;
            SupplierDataAccess dataAccess = new SupplierDataAccess(installAttributes, logger);
            if (!String.IsNullOrEmpty(xml.supplier.CPF))
            {
                supplier = dataAccess.CheckExists(0, 1, xml.supplier.CPF.FormatCpf(), null);
            }
            else if (!String.IsNullOrEmpty(xml.supplier.CNPJ))
            {
                supplier = dataAccess.CheckExists(0, 0, "", xml.supplier.CNPJ.FormatCnpj());
            }
            // A new supplier is created only when none matched. An existing supplier is used as
            // stored, and none of its data is refreshed from the XML.
            if (supplier == null)
            {
                //Forma o cliente
                supplier = new Supplier();

                if (!String.IsNullOrEmpty(xml.supplier.CPF))
                {
                    // A CPF issuer is stored as an individual and any other as a legal entity.
                    // IE is stored only for the legal entity branch.
                    supplier.PersonEntityType = PersonEntityTypesEnum.Individual;
                    supplier.Cpf = xml.supplier.CPF.FormatCpf();
                }
                else
                {
                    supplier.PersonEntityType = PersonEntityTypesEnum.Legal;
                    if (!String.IsNullOrEmpty(xml.supplier.CNPJ))
                    {
                        supplier.Cnpj = xml.supplier.CNPJ.FormatCnpj();
                    }
                    if (!String.IsNullOrEmpty(xml.supplier.IE))
                    {
                        supplier.Ie = xml.supplier.IE;
                    }

                }


                // Fixed supplier type used for suppliers created from XML.
                supplier.SupplierTypeID = 1;

                supplier.OfficialName = xml.supplier.Name;
                // The trade name falls back to the official name when xFant is empty.
                supplier.Name = String.IsNullOrEmpty(xml.supplier.FantasyName) ? xml.supplier.Name : xml.supplier.FantasyName;
                supplier.SupplierAddressList = new List<SupplierAddress>();

                //Adiciona o endereço do cliente
                SupplierAddress address = new SupplierAddress()
                {
                    Address = xml.supplier.Address.Street,
                    City = xml.supplier.Address.City,
                    Complement = xml.supplier.Address.Complement,
                    Country = xml.supplier.Address.Country,
                    Number = xml.supplier.Address.Number,
                    District = xml.supplier.Address.Neighborhood,
                    State = xml.supplier.Address.State,
                    Zipcode = xml.supplier.Address.ZipCode,
                    AddressTypeID = 1
                };

                // The city IBGE code is filled only when the zipcode lookup returns a record with
                // a non-empty zipcode.
                ZipcodeAddressInfo zipCodeInfo = new LocationBusiness(installAttributes, logger).GetZipcodeAddressInfo(address.Zipcode);
                if (zipCodeInfo != null && !String.IsNullOrEmpty(zipCodeInfo.Zipcode))
                    address.CityIbgeCode = zipCodeInfo.Ibgecode;

                // Reuses a stored address's AddressID and SupplierAddressID when the supplier
                // carries an ID and the predicate below selects one of its stored addresses.
                if (supplier.SupplierID > 0)
                {
                    var addressSupplierFromDatabase = new SupplierBusiness(installAttributes, logger).SupplierAddressListByPersonID(supplier.SupplierID);
                    if (addressSupplierFromDatabase.Any())
                    {
                        var origin = addressSupplierFromDatabase.FirstOrDefault(clientAddressInDB => !(!address.Address.Equals(clientAddressInDB.Address.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase)
                                                                                                    || !address.City.Equals(clientAddressInDB.City.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase)
                                                                                                    || (!String.IsNullOrEmpty(address.Complement) && !address.Complement.Equals(clientAddressInDB.Complement.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase))
                                                                                                    || !String.IsNullOrEmpty(address.Country))
                                                                                                    || (address.Country.Equals(clientAddressInDB.Country.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase) && address.Number.OnlyNumber().Equals(clientAddressInDB.Number.OnlyNumber())
                                                                                                    && address.District.Equals(clientAddressInDB.District.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase)
                                                                                                    && address.State.Equals(clientAddressInDB.State.RemoveSpecialCharacters(), StringComparison.CurrentCultureIgnoreCase)
                                                                                                    && address.Zipcode.OnlyNumber().Equals(clientAddressInDB.Zipcode.OnlyNumber())));

                        if (origin != null)
                        {
                            address.AddressID = origin.AddressID;
                            address.SupplierAddressID = origin.SupplierAddressID;
                        }
                    }

                }

                // The supplier is saved with its single address, and the returned object, carrying
                // its ID, replaces the local one.
                supplier.SupplierAddressList.Add(address);
                //Salva o fornecedor
                supplier = new SupplierBusiness(installAttributes, logger).Save(supplier);


            }

            #endregion

            /* Atribui os valores do XML ao PedidoDeCompra*/
            PurchaseOrder purchaseOrder = new PurchaseOrder();
            // The emission and departure dates from ide become IssueDate and DeliveryDate; each
            // falls back to today when absent.
            purchaseOrder.SupplierID = supplier.SupplierID;
            purchaseOrder.IssueDate = xml.ide.CreationDate;
            purchaseOrder.DeliveryDate = xml.ide.DeliveryDate;
            purchaseOrder.Supplier = supplier;

            var adressList = new CompanyBusiness(installAttributes, logger).ListAddress();
            // Sorting descending on the default flag puts the default billing address first. With
            // no default, the first listed address is used; with no address at all,
            // BillingAddressID keeps its default value.
            purchaseOrder.BillingAddress = adressList.OrderByDescending(x => x.IsDefaultBillingAddress).FirstOrDefault();
            if (purchaseOrder.BillingAddress != null)
            {
                purchaseOrder.BillingAddressID = purchaseOrder.BillingAddress.CompanyAddressID;
            }
            // Same rule for delivery, using the default-delivery flag.
            purchaseOrder.DeliveryAddress = adressList.OrderByDescending(x => x.IsDefaultDeliveryAddress).FirstOrDefault();
            if (purchaseOrder.DeliveryAddress != null)
            {
                purchaseOrder.DeliveryAddressID = purchaseOrder.DeliveryAddress.CompanyAddressID;
            }
            purchaseOrder.InvoiceNumber = xml.ide.NumNF;
            purchaseOrder.InvoiceSerie = xml.ide.NumSerie;
            purchaseOrder.InvoiceIssueDate = Parser.ToDateTimeNullable(xml.ide.CreationDate);
            // Stores the parsed document re-serialised with XDocument.ToString, which omits the
            // XML declaration.
            purchaseOrder.InvoiceXml = document.ToString();
            CompanyConfigurationDataAccess db = new CompanyConfigurationDataAccess(installAttributes, logger);
            CompanyConfiguration meuCC = db.Get();
            // IPI goes either into GeneralTaxes or into Subtotal, depending on UseIpiInImportXml.
            // Example with vProd 1000, vIPI 50, vST 20 and other taxes 0: flag on gives taxes 20
            // and Subtotal 1050; flag off gives taxes 70 and Subtotal 1000.
            purchaseOrder.GeneralTaxes = (decimal)(xml.totals.ICMSST + xml.totals.FCPST + xml.totals.II +
                xml.totals.Insurance + xml.totals.Others + (meuCC.UseIpiInImportXml ? 0 : xml.totals.IPI));
            // Total is vNF as read, not recomputed from the parts, except when composite items
            // force the recalculation after the product loop.
            purchaseOrder.Total = (decimal)xml.totals.Total;
            purchaseOrder.GeneralDiscount = (decimal)xml.totals.Discount;
            purchaseOrder.Shipping = (decimal)xml.totals.Shipping;
            purchaseOrder.Subtotal = (decimal)(xml.totals.Product + (meuCC.UseIpiInImportXml ? xml.totals.IPI : 0));
            purchaseOrder.Status = PurchaseOrderStatusEnum.Budget;

            /* Seta a condicao de pagamento */
            purchaseOrder.PaymentTypeID = -1;
            // ID -1 with the name IMPORTADO XML marks the payment type and condition as coming
            // from the import, both on the order and on each installment.
            purchaseOrder.PaymentType = new PaymentType { PaymentTypeID = -1, Name = "IMPORTADO XML" };
            purchaseOrder.PaymentConditionID = -1;
            purchaseOrder.PaymentCondition = new PaymentCondition { PaymentConditionID = -1, Name = "IMPORTADO XML", PaymentTypeID = -1 };

            // One installment per duplicate, each carrying the duplicate count and the
            // ManagementAccountID argument.
            purchaseOrder.Installments = xml.duplicates.Select(duplicate =>
            new PurchaseOrderInstallment
            {
                Date = duplicate.DueDate,
                PurchaseValue = (decimal) duplicate.Value,
                Value = (decimal)duplicate.Value,
                Description = duplicate.Description,
                InstallmentCount = xml.duplicates.Count,
                PaymentTypeID = -1,
                PaymentType = new PaymentType { PaymentTypeID = -1, Name = "IMPORTADO XML" },
                PaymentConditionID = -1,
                PaymentCondition = new PaymentCondition { PaymentConditionID = -1, Name = "IMPORTADO XML", PaymentTypeID = -1 },
                ManagementAccountID = ManagementAccountID
            }).ToList();

            //seta numero da parcela
            Int32 installmentCount = 1;
            // Numbers follow due-date order, not document order: duplicates due on the 10th, 30th
            // and 20th get numbers 1, 3 and 2.
            foreach (var installment in purchaseOrder.Installments.OrderBy(x => x.Date))
            {
                installment.InstallmentNumber = installmentCount;
                installmentCount++;
            }

            /* Recupera os itens e itera os itens para ver se é preciso salvar algum*/
            var catalogItemBusiness = new ItemBusiness(installAttributes, logger);
            SupplierItemBusiness supplierItemBusiness = new SupplierItemBusiness(installAttributes, logger);
            List<String> ncmCodes = new List<string>();
            // NCM and CEST codes are collected up front so that each set is resolved in one list
            // query instead of one lookup per product. Missing CEST values add empty strings to
            // the list.
            xml.products.ForEach(x => { ncmCodes.Add(x.NCM.ToString()); });

            List<Ncm> ncmLst = new NcmBusiness(installAttributes, logger).ListByCodeList(ncmCodes);

            List<String> cestCodes = new List<string>();
            xml.products.ForEach(x => { cestCodes.Add(x.CEST.ToString()); });

            List<Cest> cestLst = new CestBusiness(installAttributes, logger).ListByCodeList(cestCodes);

            if (xml.products != null)
            {
                var totalDiscountProducts = xml.products.Sum(s => s.DiscountValue);
                var generalDiscount = xml.totals.Discount;
                if (totalDiscountProducts == generalDiscount)
                {
                    purchaseOrder.GeneralDiscount = (decimal)totalDiscountProducts;
                }
                else
                {
                    purchaseOrder.GeneralDiscount = (decimal)xml.totals.Discount;
                }
            }


            purchaseOrder.Items = new List<PurchaseOrderItem>();
            purchaseOrder.ImportedItems = new List<ImportItem>();
            // Set when any product is expanded into composite components; it triggers the total
            // recalculation after the loop.
            Boolean hasCompositeItem = false;
            for (Int32 productIndex = 0; productIndex < xml.products.Count; productIndex++)
            {
                var product = xml.products[productIndex];
                SupplierItem supplierItem = null;
                Item catalogItem = null;
                // NCM and CEST are matched by code and stay null when the code is not registered.
                Ncm itemNcm = ncmLst.Where(ncm => ncm.NcmCode == product.NCM.ToString()).FirstOrDefault();
                Cest itemCest = cestLst.Where(cest => cest.CestCode == product.CEST).FirstOrDefault();
                // Units are found by the uCom text. An unknown unit is created with Code and Name
                // both set to that text, so later imports find and reuse it.
                var itemUnit = new ItemUnitBusiness(installAttributes, logger).GetByName(product.Unit);
                if (itemUnit == null)
                {
                    var novaItemUnit = new ItemUnit();
                    novaItemUnit.ItemUnitID = 0;
                    novaItemUnit.Code = novaItemUnit.Name = product.Unit;
                    novaItemUnit.IsPreDefined = false;
                    itemUnit = new ItemUnitBusiness(installAttributes, logger).Save(novaItemUnit);
                }

                /* Procura o produto pelo código de barras CEAN*/
                if (!String.IsNullOrEmpty(product.Code))
                {
                    // The barcode lookup runs only for a non-empty cEAN. Products whose cEAN was
                    // SEM GTIN depend on the supplier code instead.
                    catalogItem = catalogItemBusiness.GetByBarcode(product.Code);
                }

                if (!String.IsNullOrEmpty(product.SupplierCode))
                {
                    // The supplier-code link is looked up whether or not the barcode matched; it
                    // is the fallback for finding the catalog item.
                    supplierItem = supplierItemBusiness.GetBySupplierItemCode(supplier.SupplierID, product.SupplierCode);
                }

                /* Caso a busca pelo código de barra não retorne produto, busca pelo código do fornecedor */
                if (supplierItem != null && catalogItem == null)
                {
                    // When the barcode found nothing, the catalog item linked to the supplier code
                    // is used.
                    catalogItem = catalogItemBusiness.Get(supplierItem.ItemID);
                }

                // IPI comes from the imposto at the same position; a missing one counts as 0.
                Double ipi = productIndex < xml.fiscal.Count ? xml.fiscal[productIndex].IPI : 0;

                /* Caso não exista o item do fornecedor ele é criado aqui */
                if (supplierItem == null)
                {
                    // A new supplier-code link is saved only when a catalog item was found.
                    // Otherwise it stays in memory unsaved and is only attached to the lines built
                    // below.
                    supplierItem = new SupplierItem
                    {
                        SupplierID = supplier.SupplierID,
                        SupplierItemCode = product.SupplierCode, //O código de barras do produto equivale ao CEAN vindo no xml
                        ItemCode = product.Code,
                    };
                    if (catalogItem != null)
                    {
                        supplierItem.ItemID = catalogItem.ItemID;
                        supplierItem = supplierItemBusiness.Save(supplierItem);
                    }
                }

                // First case: a known catalog item that does not move stock as a composite becomes
                // an order line directly, tagged with the XML item number.
                if (catalogItem != null && !catalogItem.InMoveStockComposite)
                {
                    catalogItem.nItemImported = xml.det[productIndex].nItem;
                    // With UseIpiInImportXml, the unit IPI is added to Value and the total IPI to
                    // Total and Subtotal. Example: qCom 4, vUnCom 25, vProd 100, vDesc 10, vIPI 6
                    // gives Value 26.5, Discount 10, Total 96, Subtotal 106; with the flag off,
                    // 25, 10, 90 and 100. A qCom of 0 with the flag on makes the division
                    // infinite, and the decimal cast throws OverflowException.
                    purchaseOrder.Items.Add(new PurchaseOrderItem
                    {
                        Item = catalogItem
                        ,
                        ItemID = catalogItem.ItemID
                        ,
                        Amount = (decimal)product.Quantity
                        ,
                        Value =
                        (decimal)(product.CostValue + ((meuCC.UseIpiInImportXml) ? Math.Round((ipi / product.Quantity), 4) : 0))
                        ,
                        Discount = (decimal)product.DiscountValue
                        ,
                        Total =
                        (decimal)((product.TotalValue - product.DiscountValue) + ((meuCC.UseIpiInImportXml) ? ipi : 0))
                        , //quantidade vezes valor do custo
                        Subtotal = (decimal)(product.TotalValue + ((meuCC.UseIpiInImportXml) ? ipi : 0))
                        ,
                        ApplyDiscountPercentage = false
                        ,
                        InStock = catalogItem.InStock
                        ,
                        ItemUnit = itemUnit ?? catalogItem.ItemUnit
                        ,
                        ItemUnitID = itemUnit?.ItemUnitID ?? catalogItem.ItemUnitID
                        ,
                        SupplierItem = supplierItem
                        ,
                        SupplierItemID = (supplierItem != null) ? supplierItem.SupplierItemID : 0
                        ,
                        ItemGridID = catalogItem.ItemGridID
                    });
                }
                else if (catalogItem != null && catalogItem.InGrid && catalogItem.BarCode == product.Code)
                {
                    // Second case: a composite item kept as a single line because it is in a grid
                    // and its barcode equals the cEAN. Pricing follows the first case, but a null
                    // itemUnit falls back to the catalog item's stored unit record and to
                    // ItemUnitID 1.
                    catalogItem.nItemImported = xml.det[productIndex].nItem;
                    purchaseOrder.Items.Add(new PurchaseOrderItem
                    {
                        Item = catalogItem
                        ,
                        ItemID = catalogItem.ItemID
                        ,
                        Amount = (decimal)product.Quantity
                        ,
                        Value =
                        (decimal)(product.CostValue + ((meuCC.UseIpiInImportXml) ? Math.Round((ipi / product.Quantity), 4) : 0))
                        ,
                        Discount = (decimal)product.DiscountValue
                        ,
                        Total =
                        (decimal)((product.TotalValue - product.DiscountValue) + ((meuCC.UseIpiInImportXml) ? ipi : 0))
                        , //quantidade vezes valor do custo
                        Subtotal = (decimal)(product.TotalValue + ((meuCC.UseIpiInImportXml) ? ipi : 0))
                        ,
                        ApplyDiscountPercentage = false
                        ,
                        InStock = catalogItem.InStock
                        ,
                        ItemUnit = itemUnit ??
        new ItemUnitBusiness(installAttributes, logger).Get(catalogItem.ItemUnitID) // Caso ItemUnit seja vazio Carrega a Unidade cadastrada no Cadastro do Item
                    ,
                        ItemUnitID = itemUnit?.ItemUnitID ?? 1
                        ,
                        SupplierItem = supplierItem
                        ,
                        SupplierItemID = (supplierItem != null) ? supplierItem.SupplierItemID : 0
                    });
                }
                else
                {
                    // Third case: composites with components are replaced by one line per
                    // component. Everything else, including products with no catalog match,
                    // becomes an ImportItem.
                    if (catalogItem != null && catalogItem.InMoveStockComposite)
                    {
                        if (catalogItem.ItemCompositeList?.Count > 0)
                        {
                            // lista de itens que compõe o item composto
                            for (int i = 0; i < catalogItem.ItemCompositeList.Count; i++)
                            {
                                Item item = null;
                                // Each component is loaded in full for its stock flag and unit,
                                // while Value uses the cost carried on the composite-list entry.
                                item = new ItemBusiness(installAttributes, logger).Get(catalogItem.ItemCompositeList[i].ItemID); // componente do item composto
                                // When qCom exceeds qTrib, the taxable quantity is used. Example:
                                // qCom 10, qTrib 2, component quantity 3 and component cost 5 give
                                // Amount 6 and Total 30. The XML price, discount and IPI are not
                                // used for component lines.
                                var convertQuantity = product.Quantity > product.QuantityTrib ? true : false;
                                purchaseOrder.Items.Add(new PurchaseOrderItem
                                {
                                    Item = item
                                    ,
                                    Amount = (convertQuantity ? (decimal)product.QuantityTrib : (decimal)product.Quantity) * catalogItem.ItemCompositeList[i].Quantity
                                    ,
                                    Value = catalogItem.ItemCompositeList[i].Item.Cost
                                    ,
                                    Total = (convertQuantity ? (decimal)product.QuantityTrib : (decimal)product.Quantity) * catalogItem.ItemCompositeList[i].Quantity * catalogItem.ItemCompositeList[i].Item.Cost
                                    , //quantidade vezes valor do custo
                                    Subtotal = (convertQuantity ? (decimal)product.QuantityTrib : (decimal)product.Quantity) * catalogItem.ItemCompositeList[i].Quantity * catalogItem.ItemCompositeList[i].Item.Cost
                                    ,
                                    ApplyDiscountPercentage = false
                                    ,
                                    InStock = item.InStock
                                    ,
                                    ItemUnit = item.ItemUnit
                                    ,
                                    ItemUnitID = item.ItemUnitID
                                    ,
                                    SupplierItem = supplierItem
                                    ,
                                    SupplierItemID = (supplierItem != null) ? supplierItem.SupplierItemID : 0
                                });
                            }
                            hasCompositeItem = true;
                            // Skips the ImportItem creation below for this product.
                            continue;
                        }
                    }

                    // Unknown products keep the data SaveItemFromImportItem needs to create the
                    // catalog item: origin as CstID, NCM and CEST IDs, unit code defaulting to UN
                    // with ID 1, supplier ID, grid flag and the XML item number.
                    purchaseOrder.ImportedItems.Add(new ImportItem
                    {
                        Name = product.Description
                        ,
                        BarCode = product.Code
                        ,
                        InternalCode = product.SupplierCode
                        ,
                        Quantity = (decimal)product.Quantity
                        ,
                        Value = (decimal)(product.CostValue + ((meuCC.UseIpiInImportXml) ? Math.Round((ipi / product.Quantity), 4) : 0))
                        ,
                        Discount = (decimal)product.DiscountValue
                        ,
                        Subtotal = (decimal)(product.TotalValue + ((meuCC.UseIpiInImportXml) ? ipi : 0))
                        ,
                        CstID = productIndex < xml.fiscal.Count ? xml.fiscal[productIndex].Origin : 0
                        ,
                        NcmID = (itemNcm == null) ? null : itemNcm.NcmID
                        ,
                        CestID = (itemCest == null) ? null : itemCest.CestID
                        ,
                        ItemUnit = (itemUnit != null) ? itemUnit.Code : "UN"
                        ,
                        ItemUnitID = (itemUnit != null) ? itemUnit.ItemUnitID : 1
                        ,
                        SupplierID = supplier.SupplierID
                        ,
                        InGrid = (catalogItem != null) ? catalogItem.InGrid : false
                        ,
                        nItemImported = xml.det[productIndex].nItem
                    });
                }
            }

            //Condição abaixo atualiza o subtotal e total na recepção do XML quando o item for do tipo Composto
            if (hasCompositeItem)
            {
                // Recomputes totals after composite expansion, because component lines use catalog
                // costs instead of XML prices. Lines are summed from Items when any exist,
                // otherwise from ImportedItems, never both. Example: component totals 30 and 20,
                // taxes 5 and discount 10 give Subtotal 50 and Total 45; Shipping is not added.
                decimal purchaseOrderItemSubtotal = 0.0M;
                if (purchaseOrder.Items?.Count > 0)
                {
                    for (int i = 0; i < purchaseOrder.Items.Count; i++)
                    {
                        purchaseOrderItemSubtotal += purchaseOrder.Items[i].Total;
                    }
                }
                else if (purchaseOrder.ImportedItems?.Count > 0)
                {
                    for (int i = 0; i < purchaseOrder.ImportedItems.Count; i++)
                    {
                        purchaseOrderItemSubtotal += purchaseOrder.ImportedItems[i].Subtotal;
                    }
                }

                purchaseOrder.Subtotal = purchaseOrderItemSubtotal;
                purchaseOrder.Total = purchaseOrder.Subtotal + purchaseOrder.GeneralTaxes - purchaseOrder.GeneralDiscount;
                // Installments are reset to an empty list, so the XML duplicates no longer apply
                // once composites are present.
                purchaseOrder.Installments = new List<PurchaseOrderInstallment>();
            }

            return purchaseOrder;
        }

        /// <summary>
        /// Responsável por obter os dados de um partnerTransaction que equivale a uma nota validada(importada) no CFe SAT e fornece o PurchaseOrder para criar
        /// </summary>
        public PurchaseOrder ImportBuildPurchaseOrderFromPartnerTransaction(int partnerTransactionId)
        {
            var partnerTransaction = new PartnerTransactionDataAccess(installAttributes, logger).Get(partnerTransactionId);
            // An unknown partnerTransactionId fails immediately, with the ID in the message.
            if (partnerTransaction == null)
            {
                throw new InvalidOperationException($"ImportBuildPurchaseOrderFromPartnerTransaction: Invalid partnerTransactionId {partnerTransactionId}");
            }

            // Delegates only for one partner whose transaction type is XmlImported, passing the
            // stored JSON response. Any other partner or type falls through to the exception
            // below.
            if (partnerTransaction.PartnerID == PartnersEnum.VenddorInc)
                if (partnerTransaction.TransactionType == PartnerTransactionType.XmlImported)
                    return new VenddorBusiness(installAttributes, logger).ImportPurchaseOrder(partnerTransaction.JsonResponse, partnerTransactionId);

            throw new InvalidOperationException($"ImportBuildPurchaseOrderFromPartnerTransaction: Invalid TransactionType {partnerTransaction.TransactionType}");
        }

        public void UpdateObservation(int purchaseOrderID, string observation)
        {
            new PurchaseOrderDataAccess(installAttributes, logger).UpdateObservation(purchaseOrderID, observation);
        }

        public DateTime GetPurchaseOrderDate(int purchaseID)
        {
            DateTime orderDate = new PurchaseOrderDataAccess(installAttributes, logger).GetDate(purchaseID);
            // Dates before 2012 are replaced by the current time; e.g. DateTime.MinValue (year 1)
            // from the data access becomes DateTime.Now.
            if (orderDate.Year < 2012) orderDate = DateTime.Now;
            return orderDate;
        }

        #region Imported purchase order methods

        /// <summary>
        /// Turns ImportItems into saved catalog items and order lines. Lines are grouped by
        /// barcode, or by internal code when the barcode is empty, so each distinct product is
        /// created or linked once through SaveItemFromImportItem. Every imported line is then
        /// matched back to those items and, unless its item moves stock as a composite, becomes a
        /// PurchaseOrderItem. The result is sorted by Order, taken from OrderItemIndex.
        /// </summary>
        public List<PurchaseOrderItem> ImportItems(List<ImportItem> importedItems)
        {
            //Cria a lista de itens do catálogo e a lista de retorno
            List<PurchaseOrderItem> returnItems = new List<PurchaseOrderItem>();
            List<Item> catalogItems = new List<Item>();

            // Only the first line of each group is saved. Example: three lines with barcode X and
            // one with an empty barcode and internal code Y form two groups.
            var groupedImports = importedItems.GroupBy(x => String.IsNullOrEmpty(x.BarCode) ? x.InternalCode : x.BarCode).Select(x => x.First()).ToList();
            for (Int32 itemIndex = 0; itemIndex < groupedImports.Count; itemIndex++)
            {
                // Kept before saving, because SaveItemFromImportItem replaces an empty or invalid
                // barcode on the import item with a generated one.
                String originalBarCode = groupedImports[itemIndex].BarCode;
                //Verifica se o item não é nulo, caso seja cria um novo item
                catalogItems.Add(SaveItemFromImportItem(groupedImports[itemIndex]));
                // Lines sharing the original barcode receive the saved barcode too, so the
                // matching loop below finds the item by barcode. Lines with an empty original
                // barcode are matched by internal code instead.
                if (!String.IsNullOrEmpty(originalBarCode))
                    importedItems.Where(x => x.BarCode == originalBarCode).ToList().ForEach(x => x.BarCode = groupedImports[itemIndex].BarCode);
            }

            for (Int32 itemsIndex = 0; itemsIndex < importedItems.Count; itemsIndex++)
            {
                ImportItem currentImportedItem = importedItems[itemsIndex];
                // Matches by barcode when the line has one, otherwise by internal code; the first
                // catalog item that fits is used.
                Item catalogItem = catalogItems.FirstOrDefault(x => (!String.IsNullOrEmpty(currentImportedItem.BarCode)) ? (x.BarCode == currentImportedItem.BarCode) : (x.InternalCode == currentImportedItem.InternalCode) );
                // Composite items produce no order line here.
                if (!catalogItem.InMoveStockComposite)
                {
                    returnItems.Add(CreatePurchaseOrderItemFromImportItem(currentImportedItem, catalogItem));
                }
            }

            //Retorna os itens do pedido de compra ordenados
            return returnItems.OrderBy(purchaseOrderItem => purchaseOrderItem.Order).ToList();
        }

        #endregion


        /// <summary>
        /// Builds the values for the [Property] placeholders: company data from configuration,
        /// supplier, billing and delivery addresses, dates, item and installment rows as HTML
        /// fragments, and formatted totals. Properties left unset become null, and their
        /// placeholders are removed from the template.
        /// </summary>
        private PurchaseOrderPrintable GetPurchaseOrderPrintable(int purchaseOrderID)
        {
            PurchaseOrder purchaseOrder = Get(purchaseOrderID);

            PurchaseOrderPrintable purchaseOrderPrintable = new PurchaseOrderPrintable();

            // The logo is a URL computed from the client id; no image is downloaded here.
            purchaseOrderPrintable.CompanyLogo = AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId);

            CompanyConfiguration companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get();
            purchaseOrderPrintable.CompanyOfficialName = companyConfiguration.OfficialName.FormatOrEmpty();
            purchaseOrderPrintable.CompanyAlternativeName = companyConfiguration.AlternativeName.FormatOrEmpty();
            purchaseOrderPrintable.CompanyCnpj = companyConfiguration.Cnpj.FormatOrEmpty();
            purchaseOrderPrintable.CompanyPhone = companyConfiguration.Phone.FormatOrEmpty();

            // Prints the first company address with InFatAddress above 0. Without one, both
            // company address parts stay unset, and their placeholders end up empty.
            var companyConfigurationAddress = new CompanyAddressBusiness(installAttributes, logger).List().Where(x => x.InFatAddress > 0).FirstOrDefault();
            if (companyConfigurationAddress != null)
            {
                purchaseOrderPrintable.CompanyAddressFirstPart = !String.IsNullOrEmpty(companyConfigurationAddress.StreetName) ? companyConfigurationAddress.StreetName + ", " + companyConfigurationAddress.StreetNumber : String.Empty;
                // The second part is built only when CompanyFullAddress is non-empty, joining zip
                // code, city and state with ' - '.
                purchaseOrderPrintable.CompanyAddressSecondPart = !String.IsNullOrEmpty(companyConfigurationAddress.CompanyFullAddress) ? companyConfigurationAddress.ZipCode + " - " + companyConfigurationAddress.City + " - " + companyConfigurationAddress.StateUF : String.Empty;
            }

            purchaseOrderPrintable.PurchaseOrderID = purchaseOrderID.ToString();

            // Billing and delivery dates are optional and may pass null into FormatOrEmpty.
            // IssueDate is non-nullable and always formatted, day first as dd/MM/yyyy.
            var billingDate = purchaseOrder.BillingDate?.ToString("dd/MM/yyyy");
            var deliveryDate = purchaseOrder.DeliveryDate?.ToString("dd/MM/yyyy");
            var issueDate = purchaseOrder.IssueDate.ToString("dd/MM/yyyy");
            purchaseOrderPrintable.OrderDates = String.Concat(issueDate.FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Data de criação:</span>{0}"), 
                billingDate.FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de emissão:</span>{0}"),
                deliveryDate.FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de entrega:</span>{0}"));

            if (purchaseOrder.Supplier != null)
            {
                // Only the official name is printed as supplier; the label markup comes from the
                // FormatOrEmpty template.
                purchaseOrderPrintable.Name = WebUtility.HtmlEncode(purchaseOrder.Supplier.OfficialName).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Fornecedor: </span>{0}");
                // Legal suppliers print CNPJ and IE; other suppliers print CPF and DocumentNumber
                // under the RG label.
                if (purchaseOrder.Supplier.PersonEntityType == PersonEntityTypesEnum.Legal)
                {
                    var iE = (!purchaseOrder.Supplier.Ie.IsIeEmpty() || !String.IsNullOrEmpty(purchaseOrder.BillingAddress.State) || !purchaseOrder.BillingAddress.State.IsIe(purchaseOrder.Supplier.Ie)
                        ? String.Empty
                        : purchaseOrder.Supplier.Ie);
                    purchaseOrderPrintable.Documents = String.Concat(WebUtility.HtmlEncode(purchaseOrder.Supplier.Cnpj).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CNPJ: </span>{0}"),
                                                        WebUtility.HtmlEncode(iE).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>IE: </span>{0}"));
                }
                else
                {
                    purchaseOrderPrintable.Documents = String.Concat(WebUtility.HtmlEncode(purchaseOrder.Supplier.Cpf).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CPF: </span>{0}"),
                                                        WebUtility.HtmlEncode(purchaseOrder.Supplier.DocumentNumber).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>RG: </span>{0}"));
                }

                // The contacts block is added only when an e-mail or a phone exists; otherwise its
                // placeholder is removed.
                if (!String.IsNullOrEmpty(purchaseOrder.Supplier.Email) || !String.IsNullOrEmpty(purchaseOrder.Supplier.Phone))
                {
                    purchaseOrderPrintable.Contacts = "<div class=\"contact\" style=\" float: left; width: 100%; \">" +
                                                             "   <p style=\" font: bold 10px 'Verdana', 'Arial'; color: #000000; margin: 0 0 5px; \">" +
                                                                  WebUtility.HtmlEncode(purchaseOrder.Supplier.Email).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>E-Mail: </span>{0}") +
                                                                  WebUtility.HtmlEncode(purchaseOrder.Supplier.Phone).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Telefone: </span>{0}") +
                                                            "   </p>" +
                                                        "</div>";
                }
            }

            if (purchaseOrder.BillingAddress != null)
            {
                purchaseOrderPrintable.BillingAddressFirstPart = String.Concat(WebUtility.HtmlEncode(purchaseOrder.BillingAddress.Address).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Endereço:</span>{0}"),
                                                            WebUtility.HtmlEncode(purchaseOrder.BillingAddress.Number).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Número:</span>{0}"),
                                                            WebUtility.HtmlEncode(purchaseOrder.BillingAddress.Complement).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Complemento:</span>{0}"));

                purchaseOrderPrintable.BillingAddressSecondPart = String.Concat(WebUtility.HtmlEncode(purchaseOrder.BillingAddress.District).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\" >Bairro:</span>{0}"),
                                                            WebUtility.HtmlEncode(purchaseOrder.BillingAddress.Zipcode).FormatOrEmpty("<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">CEP:</span>{0}"),
                                                            WebUtility.HtmlEncode(purchaseOrder.BillingAddress.City).FormatOrEmpty("<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Cidade:</span>{0}"),
                                                            WebUtility.HtmlEncode(purchaseOrder.BillingAddress.State).FormatOrEmpty("<span class=\"small\"  style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Estado:</span>{0}"));
            }
            if (purchaseOrder.DeliveryAddress != null)
            {
                purchaseOrderPrintable.DeliveryAddressFirstPart = String.Concat(WebUtility.HtmlEncode(purchaseOrder.DeliveryAddress.Address).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Endereço:</span>{0}"),
                   WebUtility.HtmlEncode(purchaseOrder.DeliveryAddress.Number).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Número:</span>{0}"),
                   WebUtility.HtmlEncode(purchaseOrder.DeliveryAddress.Complement).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Complemento:</span>{0}"));
                purchaseOrderPrintable.DeliveryAddressSecondPart = String.Concat(WebUtility.HtmlEncode(purchaseOrder.DeliveryAddress.District).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\" >Bairro:</span>{0}"),
                                       WebUtility.HtmlEncode(purchaseOrder.DeliveryAddress.Zipcode).FormatOrEmpty("<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">CEP:</span>{0}"),
                                       WebUtility.HtmlEncode(purchaseOrder.DeliveryAddress.City).FormatOrEmpty("<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Cidade:</span>{0}"),
                                       WebUtility.HtmlEncode(purchaseOrder.DeliveryAddress.State).FormatOrEmpty("<span class=\"small\"  style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Estado:</span>{0}"));
            }

            // Row template with seven columns: barcode, name, unit, amount, value, discount and
            // total. {7} receives an optional extra row holding the line's observation.
            String itemTemplate = "<tr>" +
                                     "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{0}</td>" +
                                     "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{1}</td>" +
                                     "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{2}</td>" +
                                     "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{3}</td>" +
                                     "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {4}</td>" +
                                     "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {5}</td>" +
                                     "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {6}</td></tr>{7}";
            StringBuilder items = new StringBuilder();

            Decimal totalAmount = 0;
            Decimal subtotalValue = 0;
            foreach (PurchaseOrderItem item in purchaseOrder.Items)
            {
                // Grid lines append '(size | color)' to the name, and lines without a unit show
                // 'Unidade'. Amount uses three decimals and money two, with separators from the
                // current culture.
                items.AppendFormat(itemTemplate,
                                     WebUtility.HtmlEncode(item.Item.BarCode),
                                     WebUtility.HtmlEncode(item.Item.Name + ((item.ItemGrid != null && item.ItemGrid.ItemGridID > 0) ? " (" + item.ItemGrid.Size.Name + " | " + item.ItemGrid.Color.Name + ")" : String.Empty)),
                                     item.ItemUnit != null ? WebUtility.HtmlEncode(item.ItemUnit.Name) : "Unidade",
                                     item.Amount.ToString("#,##0.000"),
                                     item.Value.ToString("#,##0.00"),
                                     item.Discount.ToString("#,##0.00"),
                                     item.Total.ToString("#,##0.00"),
                                     WebUtility.HtmlEncode(item.Observation).FormatOrEmpty("<tr valign=\"top\"><td></td><td colspan=\"6\" style=\" font-weight: normal; padding-bottom: 2px; padding-top: 2px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">OBS: {0}</td></tr>")
                                    );
                totalAmount += item.Amount;
                // ItemsTotalValue sums each line's Subtotal, while the rows display Total;
                // ItemsTotalAmount sums the quantities.
                subtotalValue += item.Subtotal;
            }
            purchaseOrderPrintable.Items = items.ToString();
            purchaseOrderPrintable.ItemsTotalAmount = totalAmount.ToString("#,##0.000");
            purchaseOrderPrintable.ItemsTotalValue = subtotalValue.ToString("#,##0.00");
            purchaseOrderPrintable.TotalDiscountValue = purchaseOrder.Discount.ToString("#,##0.00");
            purchaseOrderPrintable.TotalShippingValue = purchaseOrder.Shipping.ToString("#,##0.00");
            purchaseOrderPrintable.TotalGeneralTaxesValue = purchaseOrder.GeneralTaxes.ToString("#,##0.00");
            // Order totals come from the stored order, not from the sums computed above.
            purchaseOrderPrintable.TotalValue = purchaseOrder.Total.ToString("#,##0.00");

            if (purchaseOrder.PaymentType != null)
            {
                purchaseOrderPrintable.PaymentType = WebUtility.HtmlEncode(purchaseOrder.PaymentType.Name).FormatOrEmpty("");
            }
            if (purchaseOrder.PaymentCondition != null)
            {
                purchaseOrderPrintable.PaymentCondition = WebUtility.HtmlEncode(purchaseOrder.PaymentCondition.Name).FormatOrEmpty("");
            }

            String parcelTemplate = "<tr valign=\"top\"><td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{0}</td>" +
                                    "<td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{1}</td>" +
                                    "<td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{2}</td>" +
                                    "<td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{3}</td>" +
                                    "<td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{4}</td>" +
                                    "<td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{5}</td></tr>";
            StringBuilder installments = new StringBuilder();


            foreach (PurchaseOrderInstallment installment in purchaseOrder.Installments)
            {
                // The first column reads like 'Type (Condition) [2 / 3]'. A null LastPaymentDate
                // leaves its cell empty.
                installments.AppendFormat(parcelTemplate,
                                     String.Format("{0} ({1}) [", WebUtility.HtmlEncode(installment.PaymentType.Name), WebUtility.HtmlEncode(installment.PaymentCondition?.Name)) + installment.InstallmentNumber + " / " + installment.InstallmentCount + "]",
                                     installment.Date.ToString("dd/MM/yyyy"),
                                     installment.LastPaymentDate?.ToString("dd/MM/yyyy"),
                                     installment.Value.ToString("#,##0.00"),
                                     installment.Balance.ToString("#,##0.00"),
                                     WebUtility.HtmlEncode(installment.Description)
                                    );
            }
            purchaseOrderPrintable.Installments = installments.ToString();

            // The management account line appears only when the status is past Budget and an
            // account is set.
            if (purchaseOrder.Status > PurchaseOrderStatusEnum.Budget && purchaseOrder.ManagementAccount != null)
            {
                purchaseOrderPrintable.ManagementAccountName = $"<p style=\"font: bold 10px 'Verdana', 'Arial'; color: #000000; margin: 0 0 5px;\">Conta Gerencial: <span style=\"text-transform:uppercase;\">{WebUtility.HtmlEncode(purchaseOrder.ManagementAccount.Name)}</span></p>";
            }
            purchaseOrderPrintable.Observation = WebUtility.HtmlEncode(purchaseOrder.Observation).FormatOrEmpty("");
            // The footer time uses installAttributes.GetNow instead of DateTime.Now.
            purchaseOrderPrintable.FootPrintDate = installAttributes.GetNow().ToString("dd/MM/yyyy HH:mm:ss");
            return purchaseOrderPrintable;
        }

        /// <summary>
        /// Returns the catalog item for an ImportItem, creating it when the import item carries no
        /// Item, and saves a supplier-code link for it on every call. New items cost Value minus
        /// Discount, are active, included in NF, and move stock according to the company's
        /// ImportXmlInStockMoves setting.
        /// </summary>
        private Item SaveItemFromImportItem(ImportItem importItem)
        {
            Item catalogItem = importItem.Item;
            ItemBusiness catalogBusiness = new ItemBusiness(installAttributes, logger);

            #region Criação de nova catalogItem caso não exista

            if (catalogItem == null)
            {
                catalogItem = new Item();
                catalogItem.Name = importItem.Name;
                catalogItem.Cost = importItem.Value - importItem.Discount;
                catalogItem.SaleValue = importItem.SaleValue;
                catalogItem.WholesaleValue = importItem.WholesaleValue;
                catalogItem.WholesaleAmount = importItem.WholesaleAmount;
                catalogItem.TaxItemTypeID = 1;
                catalogItem.ItemUnitID = importItem.ItemUnitID;
                catalogItem.ItemTypeID = 1; // Sempre Mercadoria para revenda...
                catalogItem.InNf = true;
                catalogItem.IsActive = true;
                catalogItem.InBalance = false;
                catalogItem.CstID = importItem.CstID;
                catalogItem.NcmID = importItem.NcmID;
                catalogItem.CestID = importItem.CestID;

                var company = new CompanyConfigurationBusiness(installAttributes, logger).Get();

                catalogItem.InStock = company.ImportXmlInStockMoves;
                catalogItem.BarCode = importItem.BarCode;

                // An empty or invalid GTIN is replaced by a system barcode beginning with 2, and
                // the supplier code is kept as InternalCode. The new barcode is written back to
                // the import item so that ImportItems can match it.
                if (String.IsNullOrEmpty(catalogItem.BarCode) || !Application.IsValidGtin(catalogItem.BarCode))
                {
                    catalogItem.InternalCode = importItem.InternalCode;
                    catalogItem.BarCode = String.Format("2{0}", catalogBusiness.GetNewSystemBarcode().FormatLength(12));
                    importItem.BarCode = catalogItem.BarCode;
                }

                // If a stored item already has this barcode, that item is returned instead of
                // saving a second one.
                var itemIdStored = catalogBusiness.GetItemIDByBarcode(catalogItem.BarCode);

                if (itemIdStored != null && itemIdStored > 0)
                    catalogItem = catalogBusiness.Get(itemIdStored.Value);
                else
                    catalogItem = catalogBusiness.Save(catalogItem);
            }
            #endregion
            else
            {
                // An existing item is reloaded. When the import's unit equals the item's
                // fragmentation unit, the returned object switches to that unit in memory only, so
                // the order line built from it uses that unit.
                catalogItem = catalogBusiness.Get(catalogItem.ItemID);
                if (catalogItem.FragmentationItemUnitID != null)
                {
                    if (catalogItem.FragmentationItemUnitID.Value == importItem.ItemUnitID)
                    {
                        catalogItem.ItemUnitID = importItem.ItemUnitID;
                        catalogItem.ItemUnit = catalogItem.FragmentationItemUnit;
                    }
                }

            }
            // The link is saved for new and existing items alike, with the item's final barcode as
            // ItemCode.
            var supplierItem = new SupplierItem();
            supplierItem.ItemID = catalogItem.ItemID;
            supplierItem.SupplierID = importItem.SupplierID;
            supplierItem.SupplierItemCode = importItem.InternalCode;
            supplierItem.ItemCode = catalogItem.BarCode;
            supplierItem = new SupplierItemBusiness(installAttributes, logger).Save(supplierItem);

            return catalogItem;
        }

        /// <summary>
        /// Maps an ImportItem and its saved catalog item to an order line. A null item or an item
        /// with ItemID 0 throws, aborting the import with the product name in the message.
        /// </summary>
        private PurchaseOrderItem CreatePurchaseOrderItemFromImportItem(ImportItem importItem, Item item)
        {
            PurchaseOrderItem purchaseOrderItem = new PurchaseOrderItem();

            if (item == null)
            {
                throw new ArgumentNullException("Erro ao importar o item " + importItem.Name);
            }
            if (item.ItemID == 0)
            {
                throw new ArgumentException("Erro ao importar o item " + importItem.Name);
            }

            purchaseOrderItem.Item = item;
            purchaseOrderItem.ItemID = item.ItemID;
            purchaseOrderItem.ItemGridID = item.ItemGridID;
            purchaseOrderItem.Amount = importItem.Quantity;
            purchaseOrderItem.Value = importItem.Value;
            // Total is Value × Quantity, e.g. 12.5 × 4 = 50. Subtotal subtracts the line's own
            // Discount, which this method never sets from the import item.
            purchaseOrderItem.Total = importItem.Value * importItem.Quantity;
            purchaseOrderItem.Subtotal = purchaseOrderItem.Total - purchaseOrderItem.Discount;
            // The unit comes from the catalog item, so a fragmentation unit chosen in
            // SaveItemFromImportItem carries over to the line.
            purchaseOrderItem.ItemUnit = purchaseOrderItem.Item.ItemUnit;
            purchaseOrderItem.ItemUnitID = purchaseOrderItem.Item.ItemUnitID;
            purchaseOrderItem.Order = importItem.OrderItemIndex;
            // Keeps the XML item number so the line can later be matched to invoice items.
            purchaseOrderItem.NItemImported = importItem.nItemImported;
            
            return purchaseOrderItem;
        }


        #region Export

        /// <summary>
        /// Gera um array de dados com o relatório
        /// </summary>
        /// <returns>Array de dados</returns>
        public Byte[] Export(DownloadFileInfo downloadFileInfo, String searchTerm = null,  Int32? statusID = null, 
            String officialName = null, DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null, DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, 
            DateTime? cancelDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null)
        {
            //Inicializa o escritor do Excel
            NPOI.SS.UserModel.IWorkbook workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();

            // Starts with an xls workbook and replaces it with xlsx when that type is requested.
            // The palette and style steps below branch the same way, because the two formats set
            // colours differently.
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                workbook = new NPOI.XSSF.UserModel.XSSFWorkbook();
            }
            NPOI.SS.UserModel.ISheet sheet1 = workbook.CreateSheet("Plan 1");

            //Seta a linha
            Int32 row = 0;

            //Cria paleta de cores
            NPOI.XSSF.UserModel.XSSFColor[] xlsxPalette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? GetXlsxPalette() : null;
            // A custom palette for xls or an RGB array for xlsx; only one of the two is non-null.
            NPOI.HSSF.UserModel.HSSFPalette palette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? null : GetPalette(workbook);

            //Cria a linha do cabeçalho
            NPOI.SS.UserModel.IRow headRow = sheet1.CreateRow(row);

            //Cria a fonte do head
            NPOI.SS.UserModel.IFont headFont = workbook.CreateFont();
            headFont.FontHeightInPoints = 12;
            headFont.FontName = "Arial";
            headFont.IsBold = true;

            //Cria o estilo do head
            NPOI.SS.UserModel.ICellStyle headStyle = workbook.CreateCellStyle();
            headStyle.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.Grey25Percent.Index;
            headStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
            headStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            headStyle.SetFont(headFont);

            //Cria o estilo de linha (Impar)
            NPOI.SS.UserModel.ICellStyle oddRowStyle = workbook.CreateCellStyle();
            // The odd-row style uses xlsx entry 5 or xls index 9, and the even style uses entry 4
            // or index 22. Each pair holds the same RGB values, so both formats show the same
            // stripes.
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                ((NPOI.XSSF.UserModel.XSSFCellStyle)oddRowStyle).SetFillForegroundColor(xlsxPalette[5]);
            }
            else
            {
                oddRowStyle.FillForegroundColor = palette.GetColor(9).Indexed;
            }
            oddRowStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;

            //Cria o estilo de linha (Par)
            NPOI.SS.UserModel.ICellStyle evenRowStyle = workbook.CreateCellStyle();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                ((NPOI.XSSF.UserModel.XSSFCellStyle)evenRowStyle).SetFillForegroundColor(xlsxPalette[4]);
            }
            else
            {
                evenRowStyle.FillForegroundColor = palette.GetColor(22).Indexed;
            }

            evenRowStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;



            //Cria o cabeçalho com os dados que serão exibidos no relatório
            List<ExportColumnInfo> fieldList = new List<ExportColumnInfo>();
            // Header order must match the cell indexes written for each data row below.
            fieldList.Add(new ExportColumnInfo { Name = "Número" });
            fieldList.Add(new ExportColumnInfo { Name = "Status" });
            fieldList.Add(new ExportColumnInfo { Name = "Status da Entrega" });
            fieldList.Add(new ExportColumnInfo { Name = "Status do Pagamento" });
            fieldList.Add(new ExportColumnInfo { Name = "Fornecedor" });
            fieldList.Add(new ExportColumnInfo { Name = "CPF/CNPJ" });
            fieldList.Add(new ExportColumnInfo { Name = "Data Emissão" });
            fieldList.Add(new ExportColumnInfo { Name = "Data de Faturamento" });
            fieldList.Add(new ExportColumnInfo { Name = "Data de Entrega" });
            fieldList.Add(new ExportColumnInfo { Name = "Valor Total" });
            fieldList.Add(new ExportColumnInfo { Name = "Forma de Pagamento" });
            fieldList.Add(new ExportColumnInfo { Name = "Valor do Pagamento" });
            fieldList.Add(new ExportColumnInfo { Name = "N° da NF" });
            fieldList.Add(new ExportColumnInfo { Name = "Série" });
            fieldList.Add(new ExportColumnInfo { Name = "Chave de Acesso" });
            
            for (Int32 i = 0; i < fieldList.Count; i++)
            {
                //Cria a celula com o valor
                NPOI.SS.UserModel.ICell headCell = headRow.CreateCell(i);
                headCell.SetCellValue(fieldList[i].Name);
                headCell.CellStyle = headStyle;
            }

            var purchaseOrderCollection = new PurchaseOrderDataAccess(installAttributes, logger).Export(searchTerm, statusID, officialName,
                issueDateFrom, issueDateTo, billingDateFrom, billingDateTo, cancelDateFrom, cancelDateTo, deliveryDateFrom, deliveryDateTo);

            // Collects every row of orders that appear more than once, so each such order can be
            // written as one block.
            var multiplePaymentsOrInvoices = purchaseOrderCollection.GroupBy(purchaseOrderExport => purchaseOrderExport.PurchaseOrderID).Where(x => x.Count() > 1).SelectMany(x => x).ToList();

            for (Int32 i = 0; i < purchaseOrderCollection.Count; i++)
            {
                row++;

                PurchaseOrderExport purchaseOrderExport = purchaseOrderCollection[i];

                // The colour follows PurchaseOrderID parity, so all rows of one order share the
                // same stripe.
                NPOI.SS.UserModel.ICellStyle style = (purchaseOrderExport.PurchaseOrderID % 2 == 0) ? evenRowStyle : oddRowStyle;

                //Cria uma nova linha do Excel
                NPOI.SS.UserModel.IRow currentRow = sheet1.CreateRow(row);
                currentRow.RowStyle = style;
                currentRow.CreateCell(0).SetCellValue(purchaseOrderExport.PurchaseOrderID);
                currentRow.CreateCell(1).SetCellValue(purchaseOrderExport.PurchaseOrderStatus);
                currentRow.CreateCell(2).SetCellValue(purchaseOrderExport.DeliveryStatus);
                currentRow.CreateCell(3).SetCellValue(purchaseOrderExport.PaymentStatus);
                currentRow.CreateCell(4).SetCellValue(purchaseOrderExport.Supplier);
                currentRow.CreateCell(5).SetCellValue(purchaseOrderExport.DocumentNumber);

                currentRow.CreateCell(6).SetCellValue(purchaseOrderExport.IssueDate?.ToString("dd/MM/yyyy"));
                currentRow.CreateCell(7).SetCellValue(purchaseOrderExport.BillingDate?.ToString("dd/MM/yyyy"));
                currentRow.CreateCell(8).SetCellValue(purchaseOrderExport.DeliveryDate?.ToString("dd/MM/yyyy"));
                currentRow.CreateCell(9).SetCellValue((Double)purchaseOrderExport.ValueTotal);

                currentRow.CreateCell(10).SetCellValue(purchaseOrderExport.PaymentMethod);
                currentRow.CreateCell(11).SetCellValue((Double)purchaseOrderExport.PaymentValue);
                currentRow.CreateCell(12).SetCellValue(purchaseOrderExport.Invoice);
                currentRow.CreateCell(13).SetCellValue(purchaseOrderExport.InvoiceSerie);

                // Styles are set after the cells exist, covering every cell written in this row.
                foreach (NPOI.SS.UserModel.ICell cell in currentRow.Cells)
                {
                    cell.CellStyle = style;
                }

                // Handles an order whose later rows are still ahead. Its distinct invoice/series
                // pairs and distinct payment method/value pairs are listed side by side. Example:
                // 2 invoices and 3 payments give 3 rows, the third carrying payment data only.
                if (multiplePaymentsOrInvoices.Where(x => x.PurchaseOrderID == purchaseOrderExport.PurchaseOrderID && x.RowNumber > purchaseOrderExport.RowNumber).Count() > 0)
                {
                    var multipleInvoicesGroup = multiplePaymentsOrInvoices.Where(x => x.PurchaseOrderID == purchaseOrderExport.PurchaseOrderID)
                        .GroupBy(x => new {
                            Invoice = x.Invoice, InvoiceSerie = x.InvoiceSerie }).Select(x => x).ToList();

                    var multiplePaymentGroup = multiplePaymentsOrInvoices.Where(x => x.PurchaseOrderID == purchaseOrderExport.PurchaseOrderID)
                        .GroupBy(x => new {
                            PaymentMethod = x.PaymentMethod, PaymentValue = x.PaymentValue }).Select(x => x).ToList();

                    for (int j = 0, count = Math.Max(multipleInvoicesGroup.Count, multiplePaymentGroup.Count); j < count; j++)
                    {
                        if (j != 0)
                        {
                            // Each extra row is created after advancing row (pre-increment), so
                            // the order's first row is kept and the outer loop's row++ moves to a
                            // fresh one.
                            currentRow = sheet1.CreateRow(++row);
                            
                            currentRow.RowStyle = style;
                        }

                        // Invoice cells are written only while j is within the invoice groups, and
                        // payment cells only while it is within the payment groups.
                        if (j <= (multipleInvoicesGroup.Count - 1))
                        {
                            
                            currentRow.CreateCell(12).SetCellValue(multipleInvoicesGroup[j].First().Invoice);
                            currentRow.CreateCell(13).SetCellValue(multipleInvoicesGroup[j].First().InvoiceSerie);
                        }

                        if (j <= (multiplePaymentGroup.Count - 1))
                        {
                            currentRow.CreateCell(10).SetCellValue(multiplePaymentGroup[j].First().PaymentMethod);
                            currentRow.CreateCell(11).SetCellValue((Double)multiplePaymentGroup[j].First().PaymentValue);
                        }

                        foreach (NPOI.SS.UserModel.ICell cell in currentRow.Cells)
                        {
                            cell.CellStyle = style;
                        }
                    }

                    // Jumps the loop past the rows already written for this order. The lambda
                    // yields the 1-based index of the first row of another order with a larger
                    // RowNumber. The loop's own i++ then adds one after the subtraction of 2. When
                    // no such row exists, FirstOrDefault gives 0, so i becomes -2 and is turned
                    // into Count below, which ends the loop.
                    i = purchaseOrderCollection.Select((value, index) => new { value, index = index + 1 }).Where(pair => pair.value.PurchaseOrderID != purchaseOrderExport.PurchaseOrderID && pair.value.RowNumber > purchaseOrderExport.RowNumber).Select(pair => pair.index).FirstOrDefault() - 2;

                    if (i < 0)
                    {
                        i = purchaseOrderCollection.Count;
                    }
                    
                }
            }

            // Pads the sheet with blank rows until the last row index is 20, so short exports
            // still have 21 rows including the header.
            while (row < 20)
            {
                row++;
                NPOI.SS.UserModel.IRow currentRow = sheet1.CreateRow(row);
                currentRow.CreateCell(0).SetCellValue(" ");
                currentRow.CreateCell(1).SetCellValue(" ");
            }

            //Ajusta o tamanho das colunas
            for (Int32 h = 0; h < fieldList.Count; h++)
            {
                // Auto-sizing runs after all data is written, so widths fit the longest values.
                sheet1.AutoSizeColumn(h);
            }

            Byte[] fileContent;
            // The workbook is written into memory and returned as bytes; nothing is written to
            // disk.
            using (MemoryStream file = new MemoryStream())
            {
                workbook.Write(file);
                fileContent = file.ToArray();
            }

            return fileContent;

        }

        private NPOI.HSSF.UserModel.HSSFPalette GetPalette(NPOI.SS.UserModel.IWorkbook workbook)
        {
            // Overwrites six entries of the workbook's custom palette. The cast requires an
            // HSSFWorkbook, and Export calls this only for the xls type.
            NPOI.HSSF.UserModel.HSSFPalette customPalette = ((NPOI.HSSF.UserModel.HSSFWorkbook)workbook).GetCustomPalette();
            customPalette.SetColorAtIndex(62, 132, 132, 132);
            customPalette.SetColorAtIndex(63, 164, 164, 164);
            customPalette.SetColorAtIndex(23, 189, 189, 189);
            customPalette.SetColorAtIndex(55, 216, 216, 216);
            customPalette.SetColorAtIndex(22, 230, 230, 230);
            customPalette.SetColorAtIndex(9, 255, 255, 255);

            return customPalette;
        }

        private NPOI.XSSF.UserModel.XSSFColor[] GetXlsxPalette()
        {
            // Same six RGB triples as GetPalette, in the order its indexes are set; Export reads
            // entries 4 and 5.
            return new NPOI.XSSF.UserModel.XSSFColor[] { new NPOI.XSSF.UserModel.XSSFColor(new byte[] { 132, 132, 132 }),
                new NPOI.XSSF.UserModel.XSSFColor(new byte[] { 164, 164, 164 }), new NPOI.XSSF.UserModel.XSSFColor(new byte[] { 189, 189, 189 }),
                new NPOI.XSSF.UserModel.XSSFColor(new byte[] { 216, 216, 216 }), new NPOI.XSSF.UserModel.XSSFColor(new byte[] { 230, 230, 230 }),
                new NPOI.XSSF.UserModel.XSSFColor(new byte[] { 255, 255, 255 })};
        }

        #endregion

        /// <summary>
        /// Sets the status directly, without the status check that Save applies, and returns the
        /// reloaded order.
        /// </summary>
        public PurchaseOrder UpdateStatus(Int32 purchaseOrderId, PurchaseOrderStatusEnum statusId)
        {
            new PurchaseOrderDataAccess(installAttributes, logger).UpdateStatus(purchaseOrderId, statusId);
            return Get(purchaseOrderId);
        }

        /// <summary>
        /// Records one stock movement for a consignment step. A first item with StockPositionID 0
        /// makes it an input into the destination with factor 1. Otherwise the preview step makes
        /// an output from the source with factor -1, and any other step a transfer from source to
        /// destination. A destination location named Consignação is created first when none is
        /// given.
        /// </summary>
        public void ConsignStockMovement(Int32 purchaseOrderId, Int32 stockLocationIdSource, Int32? stockLocationIdDestination, List<PurchaseOrderItem> purchaseOrderItemList, Int32? ConsignmentStep)
        {
            var currentMethod=System.Reflection.MethodBase.GetCurrentMethod();
            var title=$"Consignação do pedido {purchaseOrderId} - Transferência de estoque";

            try
            {
                string additionalInformation = $"Transferência de estoque efetuada via consignação do pedido {purchaseOrderId}";

                //criando o stockLocation("Consignação") caso não exista
                if (!stockLocationIdDestination.HasValue || stockLocationIdDestination == 0)
                {
                    // Created when the destination is null or 0; its ID is then used by every
                    // branch below that needs a destination.
                    var stockLocation = new StockLocationBusiness(installAttributes, logger).Save(new StockLocation
                    {
                        Name = "Consignação",
                        StorageTypeID = 1,
                        Active = true,
                        System = true
                    });
                    stockLocationIdDestination = stockLocation.StockLocationID;
                    logger.WriteMessage(title, $"Criação automática do local de estoque {stockLocation.StockLocationID} - {stockLocation.Name}", currentMethod);
                }

                List<StockMovementItem> stockMovementItemList = new List<StockMovementItem>();
                if (purchaseOrderItemList != null && purchaseOrderItemList.Count > 0)
                {
                    // Each line keeps its own consigned source and destination positions. The name
                    // joins the item and grid names and is trimmed, so a missing grid leaves no
                    // trailing space.
                    purchaseOrderItemList.ForEach(purchaseOrderItem =>
                        stockMovementItemList.Add(new StockMovementItem
                        {
                            ItemID = purchaseOrderItem.ItemID,
                            ItemGridID = purchaseOrderItem.ItemGridID,
                            ItemName = (purchaseOrderItem.Item.Name + " " + purchaseOrderItem.ItemGrid?.Name).Trim(),
                            Amount = purchaseOrderItem.Amount,
                            ItemValue = purchaseOrderItem.Value,
                            AditionalInformation = additionalInformation,
                            StockPositionID = purchaseOrderItem.ConsignedStockLocationIdSource,
                            DestinationStockPositionID = purchaseOrderItem.ConsignedStockLocationIdDestination
                        })
                    );
                }

                StockMovement stockMovement = new StockMovement();
                int stockMovementTypeID = (int)StockMovementTypeEnum.ConsignmentTransfer;
                if (ConsignmentStep == (int)ConsignmentStockAllocationStep.PREVIEW_STEP)
                {
                    stockMovementTypeID = (int)StockMovementTypeEnum.ConsignmentOutput;
                }

                // The input check runs after the preview choice and overrides it, so an input wins
                // even during the preview step. It looks only at the first line's source position.
                if (stockMovementItemList.Count > 0 && stockMovementItemList[0].StockPositionID == 0)
                {
                    stockMovementTypeID = (int)StockMovementTypeEnum.ConsignmentInput;

                    stockMovement.PurchaseOrderID = purchaseOrderId;
                    stockMovement.MovementDate = DateTime.Now;
                    stockMovement.StockMovementTypeID = stockMovementTypeID;
                    stockMovement.StockLocationOriginID = stockLocationIdDestination;
                    stockMovement.StockLocationDestinationID = null;
                    stockMovement.AditionalInformation = additionalInformation;
                    stockMovement.StockMovementItemList = stockMovementItemList;
                    stockMovement.InputOutputFactor = 1;
                }
                else
                {
                    // The output movement sets no destination location.
                    if (stockMovementTypeID == (int)StockMovementTypeEnum.ConsignmentOutput)
                    {
                        stockMovement.PurchaseOrderID = purchaseOrderId;
                        stockMovement.MovementDate = DateTime.Now;
                        stockMovement.StockMovementTypeID = (int)StockMovementTypeEnum.ConsignmentOutput;
                        stockMovement.StockLocationOriginID = stockLocationIdSource;
                        stockMovement.AditionalInformation = additionalInformation;
                        stockMovement.StockMovementItemList = stockMovementItemList;
                        stockMovement.InputOutputFactor = -1;
                    }
                    else
                    {
                        // The transfer movement leaves InputOutputFactor unset.
                        stockMovement.PurchaseOrderID = purchaseOrderId;
                        stockMovement.MovementDate = DateTime.Now;
                        stockMovement.StockMovementTypeID = stockMovementTypeID;
                        stockMovement.StockLocationOriginID = stockLocationIdSource;
                        stockMovement.StockLocationDestinationID = stockLocationIdDestination;
                        stockMovement.AditionalInformation = additionalInformation;
                        stockMovement.StockMovementItemList = stockMovementItemList;
                    }
                }

                // Logs each line as '<amount>x <name> (id <item>-<grid>)', joined by ' | '.
                var logMessage = $"Estoque origem: {stockLocationIdSource} - " +
                                    $"Estoque destino: {stockLocationIdDestination} - " +
                                    $"Produtos: {String.Join(" | ", stockMovementItemList.Select((item) => $"{item.Amount}x {item.ItemName} (id {item.ItemID}-{item.ItemGridID})").ToArray())}";
                logger.WriteMessage(title, logMessage, currentMethod);

                // Saved with the consignment origin type; the success message that follows logs
                // stockMovement.StockMovementID after this call.
                new StockMovementBusiness(installAttributes, logger).Save(stockMovement, StockMovementOriginTypeEnum.Consignado);

                logger.WriteMessage(title, $"Transferência realizada com sucesso: {stockMovement.StockMovementID} - {logMessage}", currentMethod);
            }
            catch (Exception ex)
            {
                // Wraps any failure in a plain Exception that carries only the original message,
                // without the original exception as its inner exception.
                throw new Exception("Erro ao efetuar transferência do estoque para consignação -- " + ex.Message);
            }
        }

        public void ConsignedReceive(Int32 purchaseOrderId, List<PurchaseOrderItem> purchaseOrderItemList)
        {
            // Passes the consigned lines straight to the data access, with no queue message.
            new PurchaseOrderDataAccess(installAttributes, logger).ConsignedReceive(purchaseOrderId, purchaseOrderItemList);
        }

        public void ConsignedReturn(Int32 purchaseOrderId, List<PurchaseOrderReturnItem> consignedReturnItemList)
        {
            // Passes the consigned return lines straight to the data access, with no stock or
            // queue work here.
            new PurchaseOrderDataAccess(installAttributes, logger).ConsignedReturn(purchaseOrderId, consignedReturnItemList);
        }

        public List<PurchaseOrderReceiveItem> GetConsignedItemsToBill(Int32 purchaseOrderId, Int32 stockLocationId)
        {
            // Lists the consigned lines of the order available at the given stock location for
            // billing.
            return new PurchaseOrderDataAccess(installAttributes, logger).GetConsignedItemsToBill(purchaseOrderId, stockLocationId);
        }

        public List<PurchaseOrderReceiveItem> GetItemsToReceive(Int32 purchaseOrderID, Int32 stockLocationID)
        {
            // Lists the lines of the order still to be received at the given stock location.
            return new PurchaseOrderDataAccess(installAttributes, logger).GetItemsToReceive(purchaseOrderID, stockLocationID);
        }

        public void ConsignedReceived(Int32 purchaseOrderId, List<PurchaseOrderItem> purchaseOrderItemList)
        {
            // Calls the same data access method as ConsignedReceive with the same arguments.
            new PurchaseOrderDataAccess(installAttributes, logger).ConsignedReceive(purchaseOrderId, purchaseOrderItemList);
        }
    }
}
