/*
 * Coordinates work orders between the data-access layer and the surrounding business services. It
 * reads, lists, saves, bills, cancels and finishes orders, turns imported product rows into saved
 * catalog items and order lines, renders orders, dockets and receipts as HTML, PDF or email, and
 * exports order lists to Excel workbooks. Each method builds fresh data-access and business
 * objects from the same installAttributes and logger, so nothing is kept between calls beyond
 * those two fields. Save, Bill and Cancel each end by queuing an accumulated-index update carrying
 * the current time and the order's issue date. The print and email paths share one sequence: fill
 * a model, substitute its values into a template by placeholder name, edit the attribution markup,
 * then return the HTML or convert it to PDF and upload or attach it.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.WorkOrder;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.AccumulatedIndex;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using RalsaZo.Models.UpStore;
using RalsaZo.Models.WorkOrder;
using RalsaZo.Utils;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Text;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.WorkOrder
{
    /// <summary>
    /// Holds no mutable state beyond the two injected fields, so each public method stands alone
    /// and can be called in any order.
    /// </summary>
    public class WorkOrderBusiness
    {
        /// <summary>
        /// Install context handed to every data-access and business object created here; its
        /// SourceId, ClientId, Domain, IsWhiteLabel and GetNow also choose templates, logo URLs,
        /// the sender address, the attribution markup and the footer timestamp.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Shared with every created object and used directly by the email methods to record a
        /// failure before rethrowing it.
        /// </summary>
        private readonly ILogger logger;

        public WorkOrderBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Loads one order as the data-access layer returns it. Save, Bill, Cancel, Finish and
        /// UpdateStatus call it again after writing, so callers get the stored state rather than
        /// the object they passed in.
        /// </summary>
        public RalsaZo.Models.WorkOrder.WorkOrder Get(int workOrderID)
        {
            return new WorkOrderDataAccess(installAttributes, logger).Get(workOrderID);
        }

        /// <summary>
        /// Returns every order from the data-access List, with no paging or filtering here.
        /// </summary>
        public List<RalsaZo.Models.WorkOrder.WorkOrder> List()
        {
            return new WorkOrderDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Passes each filter straight through in the same order; a null filter is handed on as
        /// null, and how null is treated is decided by the data-access query. Paging starts at page
        /// 1 with 20 rows by default.
        /// </summary>
        public PagedList<RalsaZo.Models.WorkOrder.WorkOrder> GetPagedList(
            int page = 1,
            int pageSize = 20,
            string searchTerm = null,
            int? status = null,
            string officialName = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            DateTime? billingDateFrom = null,
            DateTime? billingDateTo = null,
            DateTime? cancelDateFrom = null,
            DateTime? cancelDateTo = null,
            DateTime? doneDateFrom = null,
            DateTime? doneDateTo = null,
            int? sellerID = null,
            bool? hasInvoice = null,
            int? invoiceNumber = null,
            double? minTotalValue = null,
            double? maxTotalValue = null,
            string productName = null,
            int? financialStatus = null,
            DateTime? startDateFrom = null,
            DateTime? startDateTo = null,
            DateTime? endDateFrom = null,
            DateTime? endDateTo = null,
            DateTime? calendarDateFrom = null,
            DateTime? calendarDateTo = null,
            bool? isDelayed = null,
            int? sortType = null,
            bool? isCanceled = null)
        {
            return new WorkOrderDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, status, officialName, issueDateFrom, issueDateTo, billingDateFrom, billingDateTo, cancelDateFrom, cancelDateTo, doneDateFrom, doneDateTo, sellerID, hasInvoice, invoiceNumber, minTotalValue, maxTotalValue,
                productName, financialStatus, startDateFrom, startDateTo, endDateFrom, endDateTo, calendarDateFrom, calendarDateTo, isDelayed, sortType, isCanceled);
        }

        /// <summary>
        /// Saves the client (unless NoClient is true), then inserts or updates the order, queues an
        /// index update and returns a reloaded copy. The stale-status check must run first so
        /// nothing is written when it fails.
        /// </summary>
        public RalsaZo.Models.WorkOrder.WorkOrder Save(RalsaZo.Models.WorkOrder.WorkOrder workOrder)
        {
            // Stale-edit guard: for an existing order the status the caller sends must equal the
            // stored status. If another request moved the stored status from A to B while this
            // caller still holds A, the save throws before the client or order is written. An ID
            // of 0 or less skips the extra read.
            if (workOrder.WorkOrderID > 0 && Get(workOrder.WorkOrderID).Status != workOrder.Status)
                throw new Exception("Já existe uma versão mais atual desta ordem de serviços. Por favor, recarregue a página e tente novamente.");

            // A null NoClient counts as false, so the client is saved through SaveForSale unless
            // NoClient is explicitly true.
            if (!workOrder.NoClient.HasValue || !workOrder.NoClient.Value)
                new ClientBusiness(installAttributes, logger).SaveForSale(workOrder.Client, true);

            // WorkOrderID 0 marks a new order. The reload at the end uses workOrder.WorkOrderID,
            // so after Insert the object must carry the new ID for that Get to find it.
            if (workOrder.WorkOrderID == 0) //Novo
                new WorkOrderDataAccess(installAttributes, logger).Insert(workOrder);
            else
                new WorkOrderDataAccess(installAttributes, logger).Update(workOrder);

            // The queue entry pairs the moment of the change with the order's issue date, and its
            // observation text names the order ID.
            DateTime now = DateTime.Now;
            DateTime date = workOrder.IssueDate;

            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.Atualizar, now, date, $"Novo OS id={workOrder.WorkOrderID}");

            // Returns a fresh read rather than the argument, so the caller sees what the
            // data-access layer returns after the write.
            return Get(workOrder.WorkOrderID);
        }

        /// <summary>
        /// Converts imported rows into order lines in two passes. First, each distinct product is
        /// saved or reloaded once. Then every row, duplicates included, is matched to its saved
        /// item and turned into a line. Rows whose item has InMoveStockComposite set produce no
        /// line. Sorting by each row's OrderItemIndex restores the import order even though saving
        /// ran per distinct product.
        /// </summary>
        public List<WorkOrderItem> ImportItems(List<ImportItem> importedItems)
        {
            List<WorkOrderItem> workItems = new List<WorkOrderItem>();
            List<Item> items = new List<Item>();
            // Items are deduplicated by barcode, or by internal code when the barcode is an empty
            // string, so each distinct product is saved only once. A null barcode is treated
            // as empty here.
            List<ImportItem> distinctNames = importedItems.GroupBy(x => string.IsNullOrEmpty(x.BarCode) ? x.InternalCode : x.BarCode).Select(x => x.First()).ToList();

            // Saving may replace a missing or invalid barcode with a generated one. The original
            // value is captured first so that other rows carrying the same original barcode can be
            // rewritten to the new one. For example, two rows sharing a non-GTIN barcode both end
            // up with the generated barcode of the single item saved for them.
            for (int i = 0; i < distinctNames.Count; i++)
            {
                string originalBarCode = distinctNames[i].BarCode;
                items.Add(SaveItemFromImportItem(distinctNames[i]));
                // An empty or null original barcode skips the rewrite; such rows are matched by
                // internal code in the second pass.
                if (!string.IsNullOrEmpty(originalBarCode))
                    importedItems.Where(x => x.BarCode == originalBarCode).ToList().ForEach(x => x.BarCode = distinctNames[i].BarCode);
            }

            for (int i = 0; i < importedItems.Count; i++)
            {
                ImportItem currentImportedItem = importedItems[i];
                // This matching uses IsNullOrEmpty, like the grouping above. It
                // relies on SaveItemFromImportItem writing generated barcodes back into the
                // ImportItem. Because the list of distinct items holds the same instances,
                // duplicates that share an internal code and lacked a barcode won't find the
                // generated one.
                Item thisItem = items.FirstOrDefault(x => !string.IsNullOrEmpty(currentImportedItem.BarCode) ? x.BarCode == currentImportedItem.BarCode : x.InternalCode == currentImportedItem.InternalCode);
                // Composite stock items are still saved in the first pass but are left out of the
                // returned lines.
                if (!thisItem.InMoveStockComposite)
                    workItems.Add(CreatePurchaseOrderItemFromImportItem(currentImportedItem, thisItem));
            }
            return workItems.OrderBy(purchaseOrderItem => purchaseOrderItem.Order).ToList();
        }

        /// <summary>
        /// Returns the catalog item for one imported row. With no linked Item, it creates and saves
        /// a new item from the row. With one, it reloads the stored item and may switch its unit.
        /// ImportItems relies on the side effect that a generated barcode is written back into
        /// importItem.BarCode.
        /// </summary>
        private Item SaveItemFromImportItem(ImportItem importItem)
        {
            Item item = importItem.Item;
            ItemBusiness itemBusiness = new ItemBusiness(installAttributes, logger);

            if (item == null)
            {
                item = new Item();
                item.Name = importItem.Name;
                // The sale price is the imported unit value net of the row's discount: Value 50
                // and Discount 5 give SaleValue 45. Cost starts at zero.
                item.SaleValue = importItem.Value - importItem.Discount;
                item.Cost = 0;
                item.TaxItemTypeID = 1;
                item.ItemUnitID = importItem.ItemUnitID;
                item.ItemTypeID = 1;
                item.InNf = true;
                item.IsActive = true;
                item.InBalance = false;
                item.CstID = importItem.CstID;
                item.NcmID = importItem.NcmID;
                item.CestID = importItem.CestID;
                // Whether the new item takes part in stock moves comes from the company
                // configuration read with ID 1, fetched once for each new item.
                CompanyConfiguration companyConfig = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
                item.InStock = companyConfig.ImportXmlInStockMoves;
                item.BarCode = importItem.BarCode;
                // A barcode that is empty or fails the GTIN check is replaced. The row's internal
                // code is kept on the item, and a system barcode is built as the digit 2 followed
                // by GetNewSystemBarcode() passed through FormatLength(12). A valid GTIN is kept
                // as is, and the internal code stays unset.
                if (string.IsNullOrEmpty(item.BarCode) || !Application.IsValidGtin(item.BarCode))
                {
                    item.InternalCode = importItem.InternalCode;
                    item.BarCode = $"2{itemBusiness.GetNewSystemBarcode().FormatLength(12)}";
                    // Writing the generated code back into the row lets ImportItems copy it to
                    // duplicate rows and match the row to the saved item.
                    importItem.BarCode = item.BarCode;
                }
                // The result of Save replaces the local object, so the ItemID used on the order
                // line is the stored one.
                item = itemBusiness.Save(item);
            }
            else
            {
                // For a linked item only its ItemID is used; all other fields are reloaded from
                // the catalog.
                item = itemBusiness.Get(item.ItemID);
                // When the row's unit equals the item's fragmentation unit, ItemUnitID and
                // ItemUnit are switched to that unit. Nothing saves the item afterwards, so the
                // switch lives only on this copy, and the order line built from it takes that
                // unit.
                if (item.FragmentationItemUnitID.HasValue)
                    if (item.FragmentationItemUnitID.Value == importItem.ItemUnitID)
                    {
                        item.ItemUnitID = importItem.ItemUnitID;
                        item.ItemUnit = item.FragmentationItemUnit;
                    }
            }
            return item;
        }

        /// <summary>
        /// Builds one order line from a row and its saved item. Total is unit value times quantity:
        /// Value 12.5 and Quantity 4 give 50. Discount is not assigned here, so Subtotal is Total
        /// minus whatever Discount the new line starts with. The row's own Discount only affects a
        /// new item's sale price. The unit comes from the item, after any fragmentation switch.
        /// </summary>
        private WorkOrderItem CreatePurchaseOrderItemFromImportItem(ImportItem importItem, Item item)
        {
            WorkOrderItem workOrderItem = new WorkOrderItem();
            workOrderItem.Item = item;
            workOrderItem.ItemID = item.ItemID;
            workOrderItem.Amount = importItem.Quantity;
            workOrderItem.Value = importItem.Value;
            workOrderItem.Total = importItem.Value * importItem.Quantity;
            workOrderItem.Subtotal = workOrderItem.Total - workOrderItem.Discount;
            workOrderItem.ItemUnit = workOrderItem.Item.ItemUnit;
            workOrderItem.ItemUnitID = workOrderItem.Item.ItemUnitID;
            // Order keeps the row's original position so ImportItems can sort the lines back into
            // import order.
            workOrderItem.Order = importItem.OrderItemIndex;

            return workOrderItem;
        }

        #region Email

        /// <summary>
        /// Sends one receipt email with a PDF built from the receipt template. Any failure, whether
        /// in loading the company, building an address, making the PDF or sending, is logged and
        /// rethrown as InvalidOperationException carrying the original message text. The stream
        /// behind the attachment is disposed in finally, after SendEmail has returned or thrown.
        /// </summary>
        public void SendWorkOrderReceiptMail(Receipt receipt)
        {
            List<Attachment> attachments = new List<Attachment>();
            MemoryStream ms = null;
            try
            {
                string attachmentName = $"Recibo_Ordem_Servico_{receipt.WorkOrderID}.pdf";
                string subject = $"Recibo da Ordem de Serviço {receipt.WorkOrderID}";
                Company company = new CompanyDataAccess(installAttributes, logger).GetFull();

                string emailBody = GetWorkOrderReceiptEmailTemplate((int)receipt.WorkOrderID, receipt.ClientName, company);
                // Fills the braced {ds_message} placeholder after the template helper has replaced
                // its bracketed ones, with a sentence naming the company and the order ID.
                emailBody = emailBody.Replace("{ds_message}", $"<span><p align='left' width='160'><b>A Empresa {company.Name} lhe enviou um recibo do pedido {receipt.WorkOrderID}</b></p></span>");
                string attachmentBody = GetWorkOrderReceiptAttachmentTemplate((int)receipt.WorkOrderID, receipt.PaymentValue, receipt.PaymentInFull, receipt.PaymentInFull, receipt.ReceiptObs, receipt.ClientName, receipt.PaymentDate, company);

                // The PDF bytes are wrapped in a stream that the Attachment reads when the mail is
                // sent, so the stream must stay open until SendEmail finishes; disposal waits for
                // the finally block.
                ms = new MemoryStream(PDF.HtmlToPdf(attachmentBody, subject, leftMargin: 1.5, rightMargin: 1.5, topMargin: 0.0, bottomMargin: 0.0, pageSize: PaperSizeEnum.A4));
                Attachment attachment = new Attachment(ms, new ContentType("application/pdf"));
                attachment.ContentDisposition.FileName = attachmentName;
                attachments.Add(attachment);

                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();
                // The sender is a redirect address picked from the install's domain and source;
                // the recipient is the receipt's Email.
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                // MailAddress throws on a null, empty or malformed address, which lands in the
                // catch below. The Cc and extra addresses are optional, and both are added to the
                // Cc list.
                emailConfig.ToAddressList.Add(new MailAddress(receipt.Email));
                if (!string.IsNullOrEmpty(receipt.EmailCc))
                    emailConfig.CCAddressList.Add(new MailAddress(receipt.EmailCc));
                if (!string.IsNullOrEmpty(receipt.EmailPlus))
                    emailConfig.CCAddressList.Add(new MailAddress(receipt.EmailPlus));

                // The subject is prefixed with the application name in square brackets, e.g.
                // "[Name] Recibo da Ordem de Serviço 15".
                string messageSubject = $"[{Application.GetApplicationName(installAttributes.SourceId)}] " + subject;
                Application.SendEmail(logger, emailConfig, messageSubject, emailBody, true, attachments);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Erro no envio do e-mail do recibo da ordem de serviço -- {ex.Message}", method: MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException($"Erro no envio do e-mail do recibo da ordem de serviço -- {ex.Message}");
            }
            finally
            {
                ms?.Dispose();
            }
        }

        /// <summary>
        /// Loads the receipt email template for the install's source, fills the logo URL, company
        /// name, HTML-encoded client name and order number, then applies the attribution rules used
        /// by every template in this class.
        /// </summary>
        private string GetWorkOrderReceiptEmailTemplate(int salerOrderID, string clientName, Company company)
        {
            string emailBody = Application.GetEmailTemplate("WorkOrderReceipt.html", installAttributes.SourceId);
            emailBody = emailBody.Replace("[CompanyLogo]", AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId));
            emailBody = emailBody.Replace("[CompanyName]", company.Name);
            emailBody = emailBody.Replace("[ClientName]", WebUtility.HtmlEncode(clientName));
            emailBody = emailBody.Replace("[OrderNumber]", salerOrderID.ToString());
            emailBody = emailBody.Replace("[CompanyName]", company.Name);

            #region Esconder Ralsazo
            bool showServicesRalsaZo = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.Servicos);
            bool showOsAssinada = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.AssinadorDigital);
            bool isWhiteLabel = installAttributes.IsWhiteLabel;

            // Attribution rules work by literal edits of style attributes. With a Servicos or
            // AssinadorDigital product signature, the by-free block gets display: none and the by
            // block loses its display: none. The edits only take effect when the template contains
            // these exact attribute strings, quotes and spacing included.
            if (showServicesRalsaZo || showOsAssinada)
            {
                emailBody = emailBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                emailBody = emailBody.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }

            // Runs after the block above, so for white-label installs and this one source both
            // blocks end hidden, even when a signature has just unhidden the by block. If both
            // blocks ran, by-free carries display: none twice, which has the same effect as once.
            if (isWhiteLabel || installAttributes.SourceId == (int)ApplicationsEnum.TelvoTia)
            {
                emailBody = emailBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                emailBody = emailBody.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }
            #endregion

            return emailBody;
        }

        /// <summary>
        /// Fills the PDF receipt template. The free-text values (payment words, description,
        /// observation, client name) are HTML-encoded. The amount uses the C2 currency pattern of
        /// the current culture, and the date uses dd/MM/yyyy.
        /// </summary>
        private string GetWorkOrderReceiptAttachmentTemplate(int id_sale_order, float vl_payment, string ds_payment_extenso, string ds_payment_description, string ds_receipt_obs, string ds_client_name, DateTime dt_payment, Company company)
        {
            string attachmentBody = Application.GetHtmlTemplate("WorkOrderReceiptTemplate.html", installAttributes.SourceId);

            attachmentBody = attachmentBody.Replace("[company_logo]", AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId));
            attachmentBody = attachmentBody.Replace("[company_ds_official_name_person]", company.Name);
            attachmentBody = attachmentBody.Replace("[company_ds_alternative_name_person]", company.AlternativeName);
            attachmentBody = attachmentBody.Replace("[company_ds_cnpj]", company.CNPJ);

            #region Esconder Ralsazo
            bool showServicesRalsaZo = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.Servicos);
            bool showOsAssinada = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.AssinadorDigital);
            bool isWhiteLabel = installAttributes.IsWhiteLabel;

            // Same attribution rules as in the receipt email template, applied to the attachment
            // HTML.
            if (showServicesRalsaZo || showOsAssinada)
            {
                attachmentBody = attachmentBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                attachmentBody = attachmentBody.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }

            if (isWhiteLabel || installAttributes.SourceId == (int)ApplicationsEnum.TelvoTia)
            {
                attachmentBody = attachmentBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                attachmentBody = attachmentBody.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }
            #endregion

            // Prefers the default billing address and falls back to the first address. With no
            // addresses at all, the two address placeholders are left untouched in the output.
            RalsaZo.Models.Person.CompanyAddress address = company.Addresses.FirstOrDefault(x => x.IsDefaultBillingAddress) ?? company.Addresses.FirstOrDefault();
            if (address != null)
            {
                // Parts are joined only when present. Address "Rua A", Number "10" and an empty
                // Complement give "Rua A, 10". Zipcode "01000-000", City "Cidade" and State "SP"
                // give "CEP: 01000-000 - Cidade - SP". An empty Zipcode with a City makes the line
                // start with " - ".
                attachmentBody = attachmentBody.Replace("[company_address_first]", address.Address + (string.IsNullOrEmpty(address.Number) ? "" : ", " + address.Number) + (string.IsNullOrEmpty(address.Complement) ? "" : " - " + address.Complement));
                attachmentBody = attachmentBody.Replace("[company_address_second]", (string.IsNullOrEmpty(address.Zipcode) ? "" : "CEP: " + address.Zipcode) + (string.IsNullOrEmpty(address.City) ? "" : " - " + address.City) + (string.IsNullOrEmpty(address.State) ? "" : " - " + address.State));
            }
            // The phone gets its label only when present; otherwise the placeholder becomes empty.
            attachmentBody = attachmentBody.Replace("[company_phone]", string.IsNullOrEmpty(company.Phone) ? "" : "Fone: " + company.Phone) ;
            attachmentBody = attachmentBody.Replace("[id_sale_order]", id_sale_order.ToString());
            attachmentBody = attachmentBody.Replace("[vl_paid]", vl_payment.ToString("C2"));
            attachmentBody = attachmentBody.Replace("[ds_payment_extenso]", WebUtility.HtmlEncode(ds_payment_extenso));
            attachmentBody = attachmentBody.Replace("[ds_payment_description]", WebUtility.HtmlEncode(ds_payment_description));
            attachmentBody = attachmentBody.Replace("[ds_receipt_obs]", WebUtility.HtmlEncode(ds_receipt_obs));
            attachmentBody = attachmentBody.Replace("[order_client_name]", WebUtility.HtmlEncode(ds_client_name));
            attachmentBody = attachmentBody.Replace("[dt_payment]", dt_payment.ToString("dd/MM/yyyy"));

            return attachmentBody;
        }

        #endregion

        #region Print

        /// <summary>
        /// FillDocketData writes the company fields into the caller's docket before rendering, so
        /// the object comes back modified. With returnHtml true the filled HTML is returned.
        /// Otherwise it is rendered to an A4 PDF and uploaded, and the return value of the upload
        /// call is returned.
        /// </summary>
        public string GetPrintableDocket(Docket docket, bool returnHtml = true)
        {
            FillDocketData(docket);
            string pageContent = GetDocketAttachmentTemplate(docket);
            if (returnHtml)
                return pageContent;

            string fileName = "Recibo - Ordem de Serviço " + docket.SaleOrderID;
            byte[] pdf = PDF.HtmlToPdf(pageContent, fileName, leftMargin: 1.4, rightMargin: 1.4, topMargin: 0.35, bottomMargin: 0.35, pageSize: PaperSizeEnum.A4);
            const string extension = "pdf";
            // The name is lowercased, spaces become hyphens, and the current tick count is
            // appended. For example, "Recibo - Ordem de Serviço 15" becomes
            // "recibo---ordem-de-serviço-15-<ticks>.pdf".
            fileName = fileName.ToLower().Replace(' ', '-');
            return AmazonHelper.UploadByteArray(AmazonHelper.S3Places.Notas, installAttributes.ClientId, $"{fileName}-{DateTime.Now.Ticks}.{extension}", pdf);
        }

        /// <summary>
        /// Follows the receipt email flow. It fills the docket, renders the body and attachment
        /// templates, attaches a PDF only when the attachment HTML is non-empty, and sends. On any
        /// failure it logs and rethrows as InvalidOperationException with the message text.
        /// </summary>
        public void SendDocketEmail(Docket docket)
        {
            MemoryStream ms = null;
            try
            {
                FillDocketData(docket);

                string attachmentName = "Recibo_Ordem_Servico_" + docket.SaleOrderID + ".pdf";
                string subject = "Recibo da Ordem de Serviço " + docket.SaleOrderID;
                string emailBody = GetDocketEmailTemplate(docket);
                string attachmentBody = GetDocketAttachmentTemplate(docket);

                List<Attachment> attachments = new List<Attachment>();
                if (!string.IsNullOrEmpty(attachmentBody))
                {
                    ms = new MemoryStream(PDF.HtmlToPdf(attachmentBody, subject, leftMargin: 1.5, rightMargin: 1.5, topMargin: 0.0, bottomMargin: 0.0, pageSize: PaperSizeEnum.A4));
                    Attachment attachment = new Attachment(ms, new ContentType("application/pdf"));
                    attachment.ContentDisposition.FileName = attachmentName;
                    attachments.Add(attachment);
                }

                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress(docket.Email));
                if (!string.IsNullOrEmpty(docket.EmailCC))
                    emailConfig.CCAddressList.Add(new MailAddress(docket.EmailCC));
                if (!string.IsNullOrEmpty(docket.EmailPlus))
                    emailConfig.CCAddressList.Add(new MailAddress(docket.EmailPlus));

                string messageSubject = $"[{Application.GetApplicationName(installAttributes.SourceId)}] " + subject;
                Application.SendEmail(logger, emailConfig, messageSubject, emailBody, true, attachments);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Erro ao enviar e-mail do recibo da ordem de serviço -- {ex.Message}", method: MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException($"Erro ao enviar e-mail do recibo da ordem de serviço -- {ex.Message}");
            }
            finally
            {
                ms?.Dispose();
            }
        }

        /// <summary>
        /// Sets the docket's company fields from the company configuration with ID 1 and from the
        /// first address whose InFatAddress is greater than 0. Empty configuration values become
        /// empty strings, and the CNPJ gets its "CNPJ: " prefix only when present.
        /// </summary>
        private void FillDocketData(Docket docket)
        {
            docket.CompanyLogo = AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId);

            CompanyConfiguration config = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            docket.CompanyName = !string.IsNullOrEmpty(config.OfficialName) ? config.OfficialName : string.Empty;
            docket.CompanyCnpj = !string.IsNullOrEmpty(config.Cnpj) ? "CNPJ: " + config.Cnpj : string.Empty;
            docket.CompanyPhone = !string.IsNullOrEmpty(config.Phone) ? config.Phone : string.Empty;

            RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress address = new CompanyAddressBusiness(installAttributes, logger).List().Where(x => x.InFatAddress > 0).FirstOrDefault();
            // With no such address, the two address fields keep whatever the docket already held.
            // The second part appears only when CompanyFullAddress is non-empty but is built from
            // ZipCode, City and StateUF, e.g. "01000-000 - Cidade - SP".
            if (address != null)
            {
                docket.CompanyAddressFirstPart = !string.IsNullOrEmpty(address.StreetName) ? address.StreetName + ", " + address.StreetNumber : string.Empty;
                docket.CompanyAddressSecondPart = !string.IsNullOrEmpty(address.CompanyFullAddress) ? address.ZipCode + " - " + address.City + " - " + address.StateUF : string.Empty;
            }
        }

        /// <summary>
        /// Replaces each [PropertyName] placeholder with the HTML-encoded value of that public
        /// property of the docket's runtime type. Convert.ToString turns a null value into an empty
        /// string, so unset properties blank their placeholder. This must run after FillDocketData
        /// for the company fields to be included.
        /// </summary>
        private string GetDocketEmailTemplate(Docket docket)
        {
            string pageContent = Application.GetEmailTemplate("WorkOrderDocket.html", installAttributes.SourceId);
            foreach (PropertyInfo property in docket.GetType().GetProperties())
                pageContent = pageContent.Replace($"[{property.Name}]", WebUtility.HtmlEncode(Convert.ToString(property.GetValue(docket, null))));
            return pageContent;
        }

        /// <summary>
        /// Same reflection substitution as the email template, applied to the HTML template that
        /// becomes the PDF.
        /// </summary>
        private string GetDocketAttachmentTemplate(Docket docket)
        {
            string pageContent = Application.GetHtmlTemplate("WorkOrderDocketTemplate.html", installAttributes.SourceId);
            foreach (PropertyInfo property in docket.GetType().GetProperties())
                pageContent = pageContent.Replace($"[{property.Name}]", WebUtility.HtmlEncode(Convert.ToString(property.GetValue(docket, null))));
            return pageContent;
        }

        #endregion

        #region Semelhantes a Pedido de Venda
        /// <summary>
        /// Renders the order print template from the model GetWorkOrderPrintable builds. After
        /// substitution it applies the attribution rules, swaps the title label and, for budgets,
        /// the heading wording. It then returns the HTML or uploads an A4-or-configured PDF.
        /// </summary>
        public string GetPrintableWorkOrder(int workOrderID, bool returnHtml)
        {
            WorkOrderPrintable workOrderPrintable = GetWorkOrderPrintable(workOrderID);
            string pageContent = Application.GetHtmlTemplate("WorkOrderTemplate.html", installAttributes.SourceId);

            // Values are inserted without encoding; GetWorkOrderPrintable encodes the
            // client-entered text it puts into its HTML fragments. Each value is cast to string,
            // so every public property of WorkOrderPrintable must be a string or the cast throws.
            // A null value removes its placeholder.
            foreach (PropertyInfo Property in workOrderPrintable.GetType().GetProperties())
                pageContent = pageContent.Replace("[" + Property.Name + "]", (string)Property.GetValue(workOrderPrintable, null));

            #region Esconder Ralsazo
            bool showServicesRalsaZo = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.Servicos);
            bool showOsAssinada = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.AssinadorDigital);
            bool isWhiteLabel = installAttributes.IsWhiteLabel;

            if (showServicesRalsaZo || showOsAssinada)
            {
                pageContent = pageContent.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                pageContent = pageContent.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }

            if (isWhiteLabel || installAttributes.SourceId == (int)ApplicationsEnum.TelvoTia)
            {
                pageContent = pageContent.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                pageContent = pageContent.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }
            #endregion

            // Swaps the literal "OS:" label span for the title chosen in GetWorkOrderPrintable. It
            // matches only if the template holds this exact span markup.
            pageContent = pageContent.Replace(
                "<span style=\"font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">OS:</span>",
                string.Format("<span style=\"font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">{0}:</span>", workOrderPrintable.WorkOrderTitle));

            // IsBudget is a string flag that is non-empty only for budget status. The second
            // replace corrects the article where the template read "DA" before the replaced
            // heading, so it must run after the first.
            if (!string.IsNullOrEmpty(workOrderPrintable.IsBudget))
            {
                pageContent = pageContent.Replace("ORDEM DE SERVIÇO", "ORÇAMENTO");
                pageContent = pageContent.Replace("DA ORÇAMENTO", "DO ORÇAMENTO");
            }

            if (returnHtml) return pageContent;
            else
            {
                // The PDF page size comes from the stored default print format, cast directly to
                // PaperSizeEnum.
                CompanyConfiguration configuration = new CompanyConfigurationDataAccess(installAttributes, logger).Get();

                // The base name is "Serviço N", or "Orçamento N" for budgets. It is then
                // lowercased, hyphenated and given a tick suffix, as in GetPrintableDocket.
                string fileName = string.IsNullOrEmpty(workOrderPrintable.IsBudget) ? string.Format("Serviço {0}", workOrderID) : string.Format("Orçamento {0}", workOrderID);
                byte[] pdf = PDF.HtmlToPdf(pageContent,
                    fileName,
                    leftMargin: 14, rightMargin: 14, topMargin: 3.5, bottomMargin: 3.5,
                    pageSize: (PaperSizeEnum)configuration.DefaultPrintFormat);
                const string extension = "pdf";
                fileName = fileName.ToLower().Replace(' ', '-');
                return AmazonHelper.UploadByteArray(AmazonHelper.S3Places.Notas, installAttributes.ClientId, $"{fileName}-{DateTime.Now.Ticks}.{extension}", pdf);
            }
        }

        /// <summary>
        /// Builds the order email body and a PDF attachment from one printable model, applying the
        /// same substitutions, attribution rules and budget wording to both. The attachment name
        /// and subject follow IsBudget: OS_N.pdf and "Ordem de Serviço N", or ORC_OS_N.pdf and
        /// "Orçamento N". Failures are logged and rethrown as InvalidOperationException with the
        /// message text.
        /// </summary>
        public void SendWorkOrderEmails(int workOrderID, string email, string emailCC, string emailPlus)
        {
            MemoryStream ms = null;
            try
            {
                WorkOrderPrintable workOrderPrintable = GetWorkOrderPrintable(workOrderID);

                string attachmentName = string.IsNullOrEmpty(workOrderPrintable.IsBudget) ? string.Format("OS_{0}.pdf", workOrderID) : string.Format("ORC_OS_{0}.pdf", workOrderID);
                string subject = string.IsNullOrEmpty(workOrderPrintable.IsBudget) ? string.Format("Ordem de Serviço {0}", workOrderID) : string.Format("Orçamento {0}", workOrderID);

                string emailBody = Application.GetEmailTemplate("WorkOrder.html", installAttributes.SourceId);
                string attachmentBody = Application.GetHtmlTemplate("WorkOrderTemplate.html", installAttributes.SourceId);

                // Both templates take the same values in one pass, with the same unencoded string
                // cast as in GetPrintableWorkOrder.
                foreach (PropertyInfo Property in workOrderPrintable.GetType().GetProperties())
                {
                    emailBody = emailBody.Replace("[" + Property.Name + "]", (string)Property.GetValue(workOrderPrintable, null));
                    attachmentBody = attachmentBody.Replace("[" + Property.Name + "]", (string)Property.GetValue(workOrderPrintable, null));
                }

                #region Esconder Ralsazo
                bool showServicesRalsaZo = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.Servicos);
                bool showOsAssinada = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.AssinadorDigital);
                bool isWhiteLabel = installAttributes.IsWhiteLabel;

                if (showServicesRalsaZo || showOsAssinada)
                {
                    emailBody = emailBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    emailBody = emailBody.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");

                    attachmentBody = attachmentBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    attachmentBody = attachmentBody.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
                }

                if (isWhiteLabel || installAttributes.SourceId == (int)ApplicationsEnum.TelvoTia)
                {
                    emailBody = emailBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    emailBody = emailBody.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");

                    attachmentBody = attachmentBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                    attachmentBody = attachmentBody.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
                }
                #endregion

                // Heading wording is changed in both texts so the email and its PDF agree, and the
                // article fix again runs after the heading replace.
                if (!string.IsNullOrEmpty(workOrderPrintable.IsBudget))
                {
                    emailBody = emailBody.Replace("ORDEM DE SERVIÇO", "ORÇAMENTO");
                    attachmentBody = attachmentBody.Replace("ORDEM DE SERVIÇO", "ORÇAMENTO");

                    emailBody = emailBody.Replace("DA ORÇAMENTO", "DO ORÇAMENTO");
                    attachmentBody = attachmentBody.Replace("DA ORÇAMENTO", "DO ORÇAMENTO");
                }

                List<Attachment> attachments = new List<Attachment>();
                if (!string.IsNullOrEmpty(attachmentBody))
                {
                    ms = new MemoryStream(PDF.HtmlToPdf(attachmentBody, subject, leftMargin: 1.5, rightMargin: 1.5, topMargin: 0.0, bottomMargin: 0.0, pageSize: PaperSizeEnum.A4));
                    Attachment attachment = new Attachment(ms, new ContentType("application/pdf"));
                    attachment.ContentDisposition.FileName = attachmentName;
                    attachments.Add(attachment);
                }

                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress(email));
                if (!string.IsNullOrEmpty(emailCC))
                    emailConfig.CCAddressList.Add(new MailAddress(emailCC));
                if (!string.IsNullOrEmpty(emailPlus))
                    emailConfig.CCAddressList.Add(new MailAddress(emailPlus));

                // The subject starts with the company's alternative name, or the official name
                // when that is empty, e.g. "Fantasia - Ordem de Serviço 15".
                string messageSubject = (string.IsNullOrEmpty(workOrderPrintable.CompanyAlternativeName) ? workOrderPrintable.CompanyOfficialName : workOrderPrintable.CompanyAlternativeName) + " - " + subject;
                Application.SendEmail(logger, emailConfig, messageSubject, emailBody, true, attachments);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Erro ao enviar e-mail do pedido de venda -- {ex.Message}", method: MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException($"Erro ao enviar e-mail do pedido de venda -- {ex.Message}");
            }
            finally
            {
                ms?.Dispose();
            }
        }

        /// <summary>
        /// Bills the order in the data-access layer, which returns the billets to issue. The order
        /// is read after billing, so its installments reflect the billed state. Returned billets
        /// are issued against those installments. Each installment then receives the issued billet
        /// with its WorkOrderInstallmentID, or null if none matches. NfOnly and billingDate pass
        /// through unchanged.
        /// </summary>
        public RalsaZo.Models.WorkOrder.WorkOrder Bill(int workOrderID, DateTime? billingDate = null, bool NfOnly = false)
        {
            List<Billet> billets = new WorkOrderDataAccess(installAttributes, logger).Bill(workOrderID, billingDate, NfOnly);
            DateTime now = DateTime.Now;
            RalsaZo.Models.WorkOrder.WorkOrder workOrder = Get(workOrderID);
            DateTime date = workOrder.IssueDate;
            string observation = $"OS aprovada id={workOrderID}";

            //Emitir boletos
            if (billets != null && billets.Count > 0)
            {
                // The issued list replaces the one from billing, so the installments are linked to
                // the billets as returned by issuing.
                billets = new BilletBusiness(installAttributes, logger).IssueWorkOrderBilletList(billets, workOrder.Installments);
                workOrder.Installments.ForEach(x =>
                {
                    x.Billet = billets.FirstOrDefault(y => y.WorkOrderInstallmentID == x.WorkOrderInstallmentID);
                });
            }

            // The index update is queued whether or not any billets were issued.
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.Atualizar, now, date, observation);

            return workOrder;
        }

        public List<Billet> GetBillets(int workOrderID)
        {
            return new WorkOrderDataAccess(installAttributes, logger).GetBillets(workOrderID);
        }

        /// <summary>
        /// Issues the order's stored billets against its installments. If the order is not found,
        /// null is passed as the installment list.
        /// </summary>
        public List<Billet> IssueBillets(int workOrderID)
        {
            List<Billet> billets = new WorkOrderBusiness(installAttributes, logger).GetBillets(workOrderID);
            return new BilletBusiness(installAttributes, logger).IssueWorkOrderBilletList(billets, Get(workOrderID)?.Installments);
        }

        /// <summary>
        /// Cancels through the data-access layer with the given value, payment, stock-location and
        /// event-date options. It then rereads the order for its issue date and queues an index
        /// update noting the cancellation.
        /// </summary>
        public void Cancel(int workOrderID, decimal? cancelValue, bool? payed, int? paymentTypeID, int? stockLocationID, DateTime? eventDate, bool? isWebHookPayFaster)
        {
            new WorkOrderDataAccess(installAttributes, logger).Get(workOrderID);
            new WorkOrderDataAccess(installAttributes, logger).Cancel(workOrderID, cancelValue, payed, paymentTypeID, stockLocationID, eventDate);

            DateTime now = DateTime.Now;
            DateTime date = Get(workOrderID).IssueDate;
            string observation = $"OS cancelada id={workOrderID}";

            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.Atualizar, now, date, observation);
        }

        /// <summary>
        /// Writes only the observation; no index update is queued.
        /// </summary>
        public void UpdateObservation(int workOrderID, string observation)
        {
            new WorkOrderDataAccess(installAttributes, logger).UpdateObservation(workOrderID, observation);
        }

        /// <summary>
        /// Copies the given client identity fields onto the order record; unlike Save, the client
        /// record itself is not saved here.
        /// </summary>
        public void UpdateClientInfo(int workOrderID, int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa)
        {
            new WorkOrderDataAccess(installAttributes, logger).UpdateClientInfo(workOrderID, clientID, officialName, personEntityType, cpf, documentNumber, cnpj, ie, suframa);
        }

        /// <summary>
        /// Replaces the order's client address through data access, with no index update.
        /// </summary>
        public void UpdateClientAddress(int workOrderID, ClientAddress clientAddress)
        {
            new WorkOrderDataAccess(installAttributes, logger).UpdateClientAddress(workOrderID, clientAddress);
        }

        /// <summary>
        /// Marks the order done with doneDate as given, a null being left to the data layer, and
        /// returns the reloaded order. Unlike Save, Bill and Cancel, it queues no index update.
        /// </summary>
        public RalsaZo.Models.WorkOrder.WorkOrder Finish(int workOrderID, DateTime? doneDate = null)
        {
            new WorkOrderDataAccess(installAttributes, logger).Finish(workOrderID, doneDate);
            return Get(workOrderID);
        }

        /// <summary>
        /// Builds the all-string model that GetPrintableWorkOrder and SendWorkOrderEmails
        /// substitute into templates. Most fields hold ready HTML, such as labelled spans, table
        /// rows and formatted dates, with client-entered text HTML-encoded before formatting. A
        /// missing seller, client or client address leaves its fields unset, so their placeholders
        /// are removed.
        /// </summary>
        private WorkOrderPrintable GetWorkOrderPrintable(int workOrderID)
        {
            RalsaZo.Models.WorkOrder.WorkOrder workOrder = Get(workOrderID);

            PersonAttribute personAttributeTO = new PersonBusiness(installAttributes, logger).GetPersonAttribute(1, (int)AttributeIDEnum.OS);
            // The title comes from the OS attribute of person 1. A missing or empty value falls
            // back to "Serviço", and budget status overrides it with "Orçamento".
            string workOrderTitle = personAttributeTO == null || string.IsNullOrEmpty(personAttributeTO.Value) ? "Serviço" : personAttributeTO.Value;

            WorkOrderPrintable workOrderPrintable = new WorkOrderPrintable()
            {
                IsBudget = workOrder.Status == WorkOrderStatusEnum.Orçamento ? "yes" : "",
                WorkOrderTitle = workOrder.Status == WorkOrderStatusEnum.Orçamento ? "Orçamento" : workOrderTitle                                                                      
            };

            // Empresa
            workOrderPrintable.CompanyLogo = AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId);

            CompanyConfiguration config = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            workOrderPrintable.CompanyOfficialName = Application.FormatOrEmpty(config.OfficialName, "");
            workOrderPrintable.CompanyAlternativeName = Application.FormatOrEmpty(config.AlternativeName, "");
            workOrderPrintable.CompanyCnpj = Application.FormatOrEmpty(config.Cnpj, "");
            workOrderPrintable.CompanyPhone = Application.FormatOrEmpty(config.Phone, "");

            RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress address = new CompanyAddressBusiness(installAttributes, logger).List().Where(x => x.InFatAddress > 0).FirstOrDefault();
            if (address != null)
            {
                workOrderPrintable.CompanyAddressFirstPart = !string.IsNullOrEmpty(address.StreetName) ? address.StreetName + ", " + address.StreetNumber : string.Empty;
                workOrderPrintable.CompanyAddressSecondPart = !string.IsNullOrEmpty(address.CompanyFullAddress) ? address.ZipCode + " - " + address.City + " - " + address.StateUF : string.Empty;
            }

            // Pedido
            workOrderPrintable.WorkOrderID = workOrderID.ToString();
            // Dates use dd/MM/yyyy, and the done date adds time. A null billing or done date
            // becomes an empty string before being passed into its labelled span format.
            string billingDate = workOrder.BillingDate == null ? string.Empty : ((DateTime)workOrder.BillingDate).ToString("dd/MM/yyyy");
            string deliveryDate = workOrder.DoneDate == null ? string.Empty : ((DateTime)workOrder.DoneDate).ToString("dd/MM/yyyy HH:mm");
            string issueDate = workOrder.IssueDate.ToString("dd/MM/yyyy");
            workOrderPrintable.WorkOrderDates =
                Application.FormatOrEmpty(issueDate, "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Data de criação:</span>{0}") +
                Application.FormatOrEmpty(billingDate, "<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de emissão:</span>{0}") +
                Application.FormatOrEmpty(deliveryDate, "<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de entrega:</span>{0}");

            // Vendedor
            if (workOrder.Seller != null)
                workOrderPrintable.Seller = Application.FormatOrEmpty(WebUtility.HtmlEncode(!string.IsNullOrEmpty(workOrder.Seller.OfficialName) ? workOrder.Seller.OfficialName : workOrder.Seller.Name), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Vendedor: </span>{0}");

            // Cliente
            if (workOrder.Client != null)
            {
                // Shows the official name with the trade name in parentheses: OfficialName
                // "Oficial Ltda" and Name "Fantasia" give "Oficial Ltda (Fantasia)". With no
                // official name only Name appears.
                workOrderPrintable.Name = Application.FormatOrEmpty(
                    WebUtility.HtmlEncode(
                    workOrder.Client.OfficialName +
                    (!string.IsNullOrEmpty(workOrder.Client.OfficialName) ? " (" : "") +
                    workOrder.Client.Name +
                    (!string.IsNullOrEmpty(workOrder.Client.OfficialName) ? ")" : "")),
                    "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Cliente: </span>{0}");
                // Documentos
                if (workOrder.Client.PersonEntityType == PersonEntityTypesEnum.Legal)
                {
                    // The IE is printed only when it is not empty, the order's address has a
                    // state, and the IE validates for that state; otherwise an empty string is
                    // passed.
                    string clientIe = Validation.IsIeEmpty(workOrder.Client.Ie) ||
                                      string.IsNullOrEmpty(workOrder.ClientAddress?.State) ||
                                      !Validation.IsIe(workOrder.ClientAddress.State, workOrder.Client.Ie)
                        ? string.Empty
                        : workOrder.Client.Ie;
                    workOrderPrintable.Documents =
                        Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.Client.Cnpj), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CNPJ: </span>{0}") +
                        Application.FormatOrEmpty(WebUtility.HtmlEncode(clientIe), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>IE: </span>{0}");
                }
                else
                {
                    // Anyone not of the Legal entity type gets CPF and the document number under
                    // an RG label.
                    workOrderPrintable.Documents =
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.Client.Cpf), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CPF: </span>{0}") +
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.Client.DocumentNumber), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>RG: </span>{0}");
                }

                //Contatos
                if (!string.IsNullOrEmpty(workOrder.Client.Email) || !string.IsNullOrEmpty(workOrder.Client.Phone) || !string.IsNullOrEmpty(workOrder.Client.Mobile))
                {
                    // The contact block is built only when at least one of email, phone or mobile
                    // is set; otherwise Contacts stays unset.
                    workOrderPrintable.Contacts =
                        "<div class=\"contact\" style=\" float: left; width: 100%; \">" +
                        "   <p style=\" font: bold 10px 'Verdana', 'Arial'; color: #000000; margin: 0 0 5px; \">" +
                                Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.Client.Email), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>E-Mail: </span>{0}") +
                                Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.Client.Phone), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Telefone: </span>{0}") +
                                Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.Client.Mobile), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Celular: </span>{0}") +
                        "   </p>" +
                        "</div>";
                }
            }

            // The address comes from the order's own ClientAddress, not from the client record.
            if (workOrder.ClientAddress != null)
            {
                workOrderPrintable.ClientAddressFirstPart =
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.ClientAddress.Address), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Endereço:</span>{0}") +
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.ClientAddress.Number), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Número:</span>{0}") +
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.ClientAddress.Complement), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Complemento:</span>{0}");

                workOrderPrintable.ClientAddressSecondPart =
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.ClientAddress.District), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\" >Bairro:</span>{0}") +
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.ClientAddress.Zipcode), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">CEP:</span>{0}") +
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.ClientAddress.City), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Cidade:</span>{0}") +
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(workOrder.ClientAddress.State), "<span class=\"small\"  style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Estado:</span>{0}");
            }

            // Itens
            string itemFormat =
                "<tr>"
                + "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{0}</td>"
                + "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{1}</td>"
                + "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{2}</td>"
                + "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{3}</td>"
                + "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {4}</td>"
                + "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {5}</td>"
                + "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {6}</td></tr>{7}";
            // Each item becomes one row from itemFormat. Slot {7} carries an optional observation
            // row, so an item without an observation adds no extra row.
            StringBuilder stringBuilder = new StringBuilder();
            decimal itemsTotalAmount = 0;
            decimal itemsTotalValue = 0;
            foreach (WorkOrderItem item in workOrder.Items)
            {
                stringBuilder.AppendFormat(itemFormat,
                    WebUtility.HtmlEncode(item.Item.BarCode),
                    WebUtility.HtmlEncode(item.Item.Name + string.Empty),
                    WebUtility.HtmlEncode(item.ItemUnit.Name),
                    item.Amount.ToString("#,##0.000"),
                    item.Value.ToString("#,##0.00"),
                    item.Discount.ToString("#,##0.00"),
                    item.Total.ToString("#,##0.00"),
                    Application.FormatOrEmpty(WebUtility.HtmlEncode(item.Observation), "<tr valign=\"top\"><td></td><td colspan=\"6\" style=\" padding-bottom: 2px; padding-top: 2px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">OBS: {0}</td></tr>")
                    );
                // The totals sum Amount and Subtotal, so ItemsTotalValue is net of line discounts
                // while each row shows Total and Discount separately. A line with Total 30 and
                // Subtotal 25 adds 25.
                itemsTotalAmount += item.Amount;
                itemsTotalValue += item.Subtotal;
            }
            workOrderPrintable.Items = stringBuilder.ToString();
            workOrderPrintable.ItemsTotalAmount = itemsTotalAmount.ToString("#,##0.000");
            workOrderPrintable.ItemsTotalValue = itemsTotalValue.ToString("#,##0.00");
            // The order-level discount, taxes and total come from the order itself, not from the
            // item sums above.
            workOrderPrintable.TotalDiscountValue = workOrder.Discount.ToString("#,##0.00");
            workOrderPrintable.TotalGeneralTaxesValue = workOrder.GeneralTaxes.ToString("#,##0.00");
            workOrderPrintable.TotalValue = workOrder.Total.ToString("#,##0.00");

            workOrderPrintable.GuaranteePeriod = workOrder.GuaranteePeriod.ToString();
            workOrderPrintable.GuaranteePeriodName = workOrder.GuaranteePeriodName;

            //WorkOrderInstallment
            string clientInstallmentFormat =
                "<tr valign=\"top\"><td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; white-space: nowrap;\">{0}</td>" +
                "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{1}</td>" +
                "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{2}</td>" +
                "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{3}</td>" +
                "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{4}</td>" +
                "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{5}</td></tr>";
            StringBuilder clientInstallmentString = new StringBuilder();
            foreach (WorkOrderInstallment workOrderInstallment in workOrder.Installments)
            {
                // Each row labels the payment type, condition and position, e.g. "Boleto (30 dias)
                // [1 / 3]". A null LastPaymentDate is passed as null, which AppendFormat renders
                // as empty.
                clientInstallmentString.AppendFormat(clientInstallmentFormat,
                    WebUtility.HtmlEncode($"{workOrderInstallment.PaymentType.Name} ({workOrderInstallment.PaymentCondition.Name}) [{workOrderInstallment.InstallmentNumber} / {workOrderInstallment.InstallmentCount}]"),
                    workOrderInstallment.Date.ToString("dd/MM/yyyy"),
                    workOrderInstallment.LastPaymentDate == null ? null : ((DateTime)workOrderInstallment.LastPaymentDate).ToString("dd/MM/yyyy"),
                    workOrderInstallment.Value.ToString("#,##0.00"),
                    workOrderInstallment.Balance.ToString("#,##0.00"),
                    WebUtility.HtmlEncode(workOrderInstallment.Description)
                );
            }
            workOrderPrintable.Installments = clientInstallmentString.ToString();

            // Observação
            var wo_observation = Application.FormatOrEmpty(workOrder.Observation, "");
            // Text without a newline is wrapped by FormatOrderObservation; text that already has
            // line breaks is kept as entered. Encoding runs after wrapping.
            workOrderPrintable.Observation = WebUtility.HtmlEncode(wo_observation.IndexOf("\n") == -1 ? FormatOrderObservation(wo_observation) : wo_observation);

            // Rodapé
            workOrderPrintable.FootPrintDate = installAttributes.GetNow().ToString("dd/MM/yyyy HH:mm:ss");

            return workOrderPrintable;
        }

        /// <summary>
        /// Wraps text on single spaces. Words are appended with one space until the running line
        /// exceeds 120 characters, then the next word starts a new line. The length is checked
        /// before appending, so a line can pass 120 by one word. Empty pieces from repeated spaces
        /// add nothing, so runs of spaces collapse.
        /// </summary>
        private string FormatOrderObservation(string orderObservation)
        {
            var words = orderObservation.Split(' ');

            var count = "";
            orderObservation = "";

            for (int i = 0; i < words.Length; i++)
            {
                // Example: once the current line has reached 121 characters, the next word is
                // preceded by Environment.NewLine and starts a new count.
                if (count.Length > 120)
                {
                    orderObservation += Environment.NewLine + words[i].Trim();
                    count = words[i].Trim();
                }
                else
                {
                    orderObservation += (i == 0 || words[i].Trim() == "" ? "" : " ") + words[i].Trim();
                    count += (i == 0 || words[i].Trim() == "" ? "" : " ") + words[i].Trim();
                }
            }
            return orderObservation;
        }

        #endregion

        #region Export

        /// <summary>
        /// Builds an Excel workbook of the orders matching the filters: .xls by default, .xlsx when
        /// requested. Row colour follows WorkOrderID parity, so all rows of one order share a
        /// colour. An order with several invoices or payments spreads over extra rows holding only
        /// those columns. Blank rows pad the sheet to row 20, and the workbook is returned as
        /// bytes.
        /// </summary>
        public byte[] Export(
            DownloadFileInfo downloadFileInfo,
            string searchTerm = null,
            int? statusID = null,
            string officialName = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            DateTime? billingDateFrom = null,
            DateTime? billingDateTo = null,
            DateTime? cancelDateFrom = null,
            DateTime? cancelDateTo = null,
            DateTime? deliveryDateFrom = null,
            DateTime? deliveryDateTo = null,
            int? sellerID = null)
        {
            IWorkbook wb = new HSSFWorkbook();
            string translate = "Pedidos de Venda até {0}";
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                wb = new XSSFWorkbook();

            // The date uses dashes because Excel sheet names cannot contain slashes.
            ISheet sheet1 = wb.CreateSheet(string.Format(translate, DateTime.Now.Date.ToString("dd-MM-yyyy")));
            int rowNumber = 0;
            // Only the palette for the chosen format is built; the other stays null and is only
            // read on the branch for its own format.
            var xlsxPalette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? GetXlsxPalette() : null;
            HSSFPalette palette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? null : GetPalette(wb);

            #region Cabeçalho
            IRow headerRow = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;

            ICellStyle headerStyle = wb.CreateCellStyle();
            headerStyle.FillForegroundColor = IndexedColors.SeaGreen.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            headerStyle.SetFont(boldFont);

            ICellStyle evenStyle = wb.CreateCellStyle();
            // For .xlsx, the even style uses palette entry 5 (white) and the odd style entry 4
            // (230 gray). For .xls they use the custom palette at the White and Grey25Percent
            // indexes, which GetPalette sets to 255 and 230 gray.
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                ((XSSFCellStyle)evenStyle).SetFillForegroundColor(xlsxPalette[5]);
            else
                evenStyle.FillForegroundColor = palette.GetColor(IndexedColors.White.Index).Indexed;
            evenStyle.FillPattern = FillPattern.SolidForeground;

            ICellStyle oddStyle = wb.CreateCellStyle();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                ((XSSFCellStyle)oddStyle).SetFillForegroundColor(xlsxPalette[4]);
            else
                oddStyle.FillForegroundColor = palette.GetColor(IndexedColors.Grey25Percent.Index).Indexed;
            oddStyle.FillPattern = FillPattern.SolidForeground;

            // The header order fixes the column positions. Body cells are written by number in the
            // same order, e.g. cell 9 is "Valor Total" and cell 14 "Valor do Pagamento".
            List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo { Name = "Número" });
            columns.Add(new ExportColumnInfo { Name = "Status" });
            columns.Add(new ExportColumnInfo { Name = "Status da Entrega" });
            columns.Add(new ExportColumnInfo { Name = "Status do Pagamento" });
            columns.Add(new ExportColumnInfo { Name = "Cliente" });
            columns.Add(new ExportColumnInfo { Name = "CPF/CNPJ" });
            columns.Add(new ExportColumnInfo { Name = "Data Emissão" });
            columns.Add(new ExportColumnInfo { Name = "Data de Faturamento" });
            columns.Add(new ExportColumnInfo { Name = "Data de Entrega" });
            columns.Add(new ExportColumnInfo { Name = "Valor Total" });
            columns.Add(new ExportColumnInfo { Name = "N° da NF" });
            columns.Add(new ExportColumnInfo { Name = "Série" });
            columns.Add(new ExportColumnInfo { Name = "Chave de Acesso" });
            columns.Add(new ExportColumnInfo { Name = "Forma de Pagamento" });
            columns.Add(new ExportColumnInfo { Name = "Valor do Pagamento" });
            columns.Add(new ExportColumnInfo { Name = "Canal" });

            for (int index = 0; index < columns.Count; index++)
            {
                ICell cell = headerRow.CreateCell(index);
                cell.SetCellValue(columns[index].Name);
                cell.CellStyle = headerStyle;
            }
            #endregion

            #region Body

            // rowsRepetidas collects every row of any order that appears more than once in the
            // export result.
            List<WorkOrderExport> serviceOrders = new WorkOrderDataAccess(installAttributes, logger).Export(searchTerm, statusID, officialName, issueDateFrom, issueDateTo, billingDateFrom, billingDateTo, cancelDateFrom, cancelDateTo, deliveryDateFrom, deliveryDateTo, sellerID);
            List<WorkOrderExport> rowsRepetidas = serviceOrders.GroupBy(x => x.WorkOrderID).Where(x => x.Count() > 1).SelectMany(x => x).ToList();

            for (int i = 0; i < serviceOrders.Count; i++)
            {
                WorkOrderExport serviceOrder = serviceOrders[i];
                rowNumber++;
                IRow valueRow = sheet1.CreateRow(rowNumber);
                // The style depends on the order ID, not the row position, so banding alternates
                // by order: even IDs get the grey oddStyle.
                ICellStyle rowStyle = serviceOrder.WorkOrderID % 2 == 0 ? oddStyle : evenStyle;
                valueRow.RowStyle = rowStyle;
                valueRow.CreateCell(0).SetCellValue(serviceOrder.WorkOrderID);
                valueRow.CreateCell(1).SetCellValue(serviceOrder.WorkOrderStatus);
                valueRow.CreateCell(3).SetCellValue(serviceOrder.PaymentStatus);
                valueRow.CreateCell(4).SetCellValue(serviceOrder.Client);
                valueRow.CreateCell(5).SetCellValue(serviceOrder.DocumentNumber);
                valueRow.CreateCell(6).SetCellValue(serviceOrder.IssueDate.ToString("dd/MM/yyyy"));
                // Dates are written as text; ValueTotal and PaymentValue are cast to double
                // because that is the numeric type SetCellValue accepts.
                valueRow.CreateCell(7).SetCellValue(serviceOrder.BillingDate.ToString("dd/MM/yyyy"));
                valueRow.CreateCell(8).SetCellValue(serviceOrder.DoneDate.ToString("dd/MM/yyyy"));
                valueRow.CreateCell(9).SetCellValue((double)serviceOrder.ValueTotal);
                valueRow.CreateCell(10).SetCellValue(serviceOrder.Invoice);
                valueRow.CreateCell(11).SetCellValue(serviceOrder.InvoiceSerie);
                valueRow.CreateCell(12).SetCellValue(serviceOrder.DANFE);
                valueRow.CreateCell(13).SetCellValue(serviceOrder.PaymentMethod);
                valueRow.CreateCell(14).SetCellValue((double)serviceOrder.PaymentValue);
                // Cells carry their own style, so each one is styled; the row style alone would
                // not colour them.
                foreach (ICell cell in valueRow.Cells)
                    cell.CellStyle = rowStyle;

                // True when the order has a later row, i.e. on its first row. Only then are its
                // distinct invoice (number, series) groups and payment (method, value) groups
                // gathered. The skip below relies on an order's rows being adjacent in the list.
                if (rowsRepetidas.Where(x => x.WorkOrderID == serviceOrder.WorkOrderID && x.RowNumber > serviceOrder.RowNumber).Count() > 0)
                {
                    var departmentGroupsList = rowsRepetidas.Where(x => x.WorkOrderID == serviceOrder.WorkOrderID).GroupBy(p => new { p.Invoice, p.InvoiceSerie })
                        .Select(x => x)
                        .ToList();

                    var paymentMethodList = rowsRepetidas.Where(x => x.WorkOrderID == serviceOrder.WorkOrderID).GroupBy(p => new { p.PaymentMethod, p.PaymentValue })
                        .Select(x => x)
                        .ToList();

                    // The block needs as many rows as the longer list. With 2 invoices and 3
                    // payments there are 3 rows: the first reuses the main row, rows 1 and 2 show
                    // invoices, and row 3 shows only a payment.
                    var maxNfePayment = Math.Max(departmentGroupsList.Count(), paymentMethodList.Count());

                    for (int ic = 0; ic < maxNfePayment; ic++)
                    {
                        if (ic != 0)
                        {
                            // Each extra row is created after advancing rowNumber, so the
                            // order's main row is kept. The next order's rowNumber++ then lands
                            // just past the block.
                            valueRow = sheet1.CreateRow(++rowNumber);
                            valueRow.RowStyle = rowStyle;
                        }

                        // Past the end of the invoice list, the extra row leaves those cells
                        // empty; the payment check below works the same way.
                        if (ic <= departmentGroupsList.Count - 1)
                        {
                            valueRow.CreateCell(10).SetCellValue(departmentGroupsList[ic].First().Invoice);
                            valueRow.CreateCell(11).SetCellValue(departmentGroupsList[ic].First().InvoiceSerie);
                            valueRow.CreateCell(12).SetCellValue(departmentGroupsList[ic].First().DANFE);

                        }


                        if (ic <= paymentMethodList.Count - 1)
                        {
                            valueRow.CreateCell(13).SetCellValue(paymentMethodList[ic].First().PaymentMethod);
                            valueRow.CreateCell(14).SetCellValue((double)paymentMethodList[ic].First().PaymentValue);
                        }

                        foreach (ICell cell in valueRow.Cells)
                            cell.CellStyle = rowStyle;
                    }
                    // After writing a repeated order's extra NF and payment lines, jumps the outer
                    // loop past that order's remaining rows. The search looks for the first row of
                    // a different order after the current position and subtracts 2 to offset the
                    // 1-based index and the loop's i++. For example, a match at list position 5
                    // gives index 6, and 6 - 2 = 4, so the loop resumes at position 5.
                    i = serviceOrders
                        .Select((value, index) => new { value, index = index + 1 })
                        .Where(pair => pair.value.WorkOrderID != serviceOrder.WorkOrderID && pair.index > i + 1)
                        .Select(pair => pair.index)
                        .FirstOrDefault() - 2;

                    // FirstOrDefault yields 0 when no other order follows, giving -2; setting i to
                    // Count then ends the loop.
                    if (i < 0)
                        i = serviceOrders.Count;

                }

            }

            // Pads with blank rows up to row 20, so a short export still has 20 rows below the
            // header.
            while (rowNumber < 20)
            {
                rowNumber++;
                IRow valueRow = sheet1.CreateRow(rowNumber);
                valueRow.CreateCell(0).SetCellValue(" ");
                valueRow.CreateCell(1).SetCellValue(" ");
            }
            // Columns are auto-sized after every row exists, so widths fit the widest value
            // written.
            for (int index = 0; index < columns.Count; index++)
                sheet1.AutoSizeColumn(index);
            #endregion

            byte[] file;
            // The workbook is written to memory and copied out; the stream is disposed before the
            // bytes are returned.
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                file = ms.ToArray();
            }
            return file;
        }

        /// <summary>
        /// Overrides six entries of the .xls workbook's custom palette with grays from 132 to 255.
        /// Entries 9 and 22 are the ones Export reads through the White and Grey25Percent indexes.
        /// </summary>
        private HSSFPalette GetPalette(IWorkbook workbook)
        {
            HSSFPalette palette = ((HSSFWorkbook)workbook).GetCustomPalette();
            palette.SetColorAtIndex(62, 132, 132, 132);
            palette.SetColorAtIndex(63, 164, 164, 164);
            palette.SetColorAtIndex(23, 189, 189, 189);
            palette.SetColorAtIndex(55, 216, 216, 216);
            palette.SetColorAtIndex(22, 230, 230, 230);
            palette.SetColorAtIndex(9, 255, 255, 255);
            return palette;
        }

        /// <summary>
        /// The same grays as GetPalette, as XSSFColor objects from darkest to white; Export picks
        /// entries 4 and 5.
        /// </summary>
        private XSSFColor[] GetXlsxPalette()
        {
            return new XSSFColor[]{
                new XSSFColor(new byte[] { 132, 132, 132 }),
                new XSSFColor(new byte[] { 164, 164, 164 }),
                new XSSFColor(new byte[] { 189, 189, 189 }),
                new XSSFColor(new byte[] { 216, 216, 216 }),
                new XSSFColor(new byte[] { 230, 230, 230 }),
                new XSSFColor(new byte[] { 255, 255, 255 })
            };
        }
        #endregion

        #region Resumo

        /// <summary>
        /// Looks up an order summary by client code, optionally narrowed by document and order ID;
        /// both extra filters pass through as given, null included.
        /// </summary>
        public WorkOrderSummary GetSummaryByClientCode(string clientCode, string clientDocument = null, string orderID = null)
        {
            return new WorkOrderDataAccess(installAttributes, logger).GetSummaryByClientCode(clientCode, clientDocument, orderID);
        }

        #endregion

        /// <summary>
        /// Writes the new status directly and returns the reloaded order. Save's stale-status check
        /// does not apply here, and no index update is queued.
        /// </summary>
        public RalsaZo.Models.WorkOrder.WorkOrder UpdateStatus(int workOrderId, WorkOrderStatusEnum statusId)
        {
            new WorkOrderDataAccess(installAttributes, logger).UpdateStatus(workOrderId, statusId);
            return Get(workOrderId);
        }

        /// <summary>
        /// Lists the values available for the OS person attribute, the same attribute
        /// GetWorkOrderPrintable reads for the order title.
        /// </summary>
        public List<AtributeTypeValue> WorkOrderTitleList()
        {
            return new PersonAttributeDataAccess(installAttributes, logger).AtributeTypeValueList((int)AttributeIDEnum.OS);
        }
    }
}
