/*
 * Loads sale orders and re-prices their items from the client's price list. Saves new or changed
 * orders, turning imported lines into catalog items and order lines along the way. Builds payment
 * receipts and dockets as HTML or PDF and emails or uploads them. Every method creates fresh
 * data-access and business objects from the shared installAttributes and logger fields, so no
 * other state is kept between calls. Save calls Get both before and after persisting, so a saved
 * order always comes back re-read and re-priced; the document paths all load a template, fill
 * bracketed placeholders with HTML-encoded values, toggle the powered-by blocks, then convert or
 * send.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Financial;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Sale;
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
using RalsaZo.Utils;
using NPOI.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Sale
{
    public partial class SaleOrderBusiness
    {
        /// <summary>
        /// Install context (domain, source, client, white-label flag) handed to every data-access
        /// and business object this class creates.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Stores both dependencies as given; nothing is validated here.
        /// </summary>
        public SaleOrderBusiness(RalsaZo.Models.Common.InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }


        /// <summary>
        /// Obtém uma instância do pedido de venda
        /// </summary>
        public SaleOrder Get(int saleOrderID)
        {
            // A null result skips every step below and is returned as is.
            var saleOrder = new SaleOrderDataAccess(installAttributes, logger).Get(saleOrderID);
            // Orders whose client has ClientTypeID 1 come back exactly as loaded; all others get
            // region data and price-list values applied.
            if (saleOrder != null && saleOrder.Client.ClientTypeID != 1)
            {
                var itemIDList = new List<int>();
                // The item IDs are collected before any change and later narrow the price-list
                // query to this order's items.
                itemIDList = saleOrder?.Items?.Select(x => x.ItemID)?.ToList();

                if (saleOrder.Client.Addresses != null)
                {

                    // The region lookup needs a numeric code, which is parsed from the address's
                    // Neighborhood text.
                    decimal neighborhoodCode = 0;
                    if (saleOrder.Client.Addresses.Any())
                    {
                        // Address preference is the default delivery address, then the default
                        // billing address, then the first one; a client whose only flagged address
                        // is the billing one uses that.
                        var address = saleOrder.Client.Addresses.FirstOrDefault(x => x.IsDefaultDeliveryAddress == true);
                        if (address == null)
                            address = saleOrder.Client.Addresses.FirstOrDefault(x => x.IsDefaultBillingAddress == true);
                        if (address == null)
                        {
                            address = saleOrder.Client.Addresses.FirstOrDefault();
                        }

                        // A Neighborhood holding a plain name such as "Centro" fails the parse, so
                        // the client's region and delivery service fields stay unchanged.
                        if (address != null && decimal.TryParse(address.Neighborhood, out neighborhoodCode))
                        {
                            var regionByDeliveryFreight = new RegionBusiness(installAttributes, logger);

                            var region = regionByDeliveryFreight.GetRegionByNeighborhoodCode(neighborhoodCode);
                            //ADICIONA A DISCOUNTFEEREGIONID
                            if (region != null)
                            {
                                // Any region that is found is expected to carry a ClientRegionID,
                                // since Value is read without a check.
                                saleOrder.Client.DiscountFeeRegionId = region.ClientRegionID.Value;
                            }

                            //ADICIONA O DELIVERYSERVICEID
                            if (region != null && region.DeliveryServiceID.HasValue)
                            {
                                saleOrder.Client.DeliveryServiceID = region.DeliveryServiceID.Value;
                            }
                        }
                    }
                }

                // Prices are applied after the region fields are set, on the same order instance.
                saleOrder = ListPriceDiscountApply(saleOrder, itemIDList);
            }
            return saleOrder;
        }



        /// <summary>
        /// Aplica o desconto do tipo lista de preço em um pedido de venda.
        /// </summary>
        private SaleOrder ListPriceDiscountApply(SaleOrder saleOrder, List<int> itemIDList)
        {
            // The client must have a ClientID, because Value is read directly.
            var clientID = saleOrder.Client.ClientID.Value;
            //Lista com os itens conforme a lista de preço do cliente
            var saleValuesForClient = new ItemDataAccess(installAttributes, logger).GetSaleValuesForClient(clientID, itemIDList);
            // Each order item is compared with each price row; items without a row keep their
            // loaded values, and if two rows share an ItemID the later one wins.
            for (int i = 0; i < saleOrder.Items.Count; i++)
            {
                for (int j = 0; j < saleValuesForClient.Count; j++)
                {
                    if (saleOrder.Items[i].Item.ItemID == saleValuesForClient[j].ItemID)
                    {
                        // Both the discounted and the undiscounted sale, wholesale and
                        // fragmentation values are copied, so later code can show the list-price
                        // discount.
                        saleOrder.Items[i].Item.SaleValue = saleValuesForClient[j].SaleValue;
                        saleOrder.Items[i].Item.WholesaleValue = saleValuesForClient[j].WholesaleValue;
                        saleOrder.Items[i].Item.FragmentationValue = saleValuesForClient[j].FragmentationValue;

                        saleOrder.Items[i].Item.SaleValueWithoutDiscount = saleValuesForClient[j].SaleValueWithoutDiscount;
                        saleOrder.Items[i].Item.WholeSaleValueWithoutDiscount = saleValuesForClient[j].WholeSaleValueWithoutDiscount;
                        saleOrder.Items[i].Item.FragmentationValueWithoutDiscount = saleValuesForClient[j].FragmentationValueWithoutDiscount;
                    }
                }
            }
            return saleOrder;
        }

        /// <summary>
        /// Returns every order with no filter or paging.
        /// </summary>
        public List<SaleOrder> List()
        {
            return new SaleOrderDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Defaults to page 1 of 20 rows; every filter is passed through unchanged to the
        /// data-access query.
        /// </summary>
        public PagedList<SaleOrder> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, int? status = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, int? sellerID = null, bool? hasInvoice = null, int? invoiceNumber = null, double? minTotalValue = null, double? maxTotalValue = null, string productName = null, string storeName = null, bool saleType = true, int? deliveryStatus = null, int? financialStatus = null)
        {
            return new SaleOrderDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, status, officialName, issueDateFrom, issueDateTo, billingDateFrom, billingDateTo, cancelDateFrom, cancelDateTo, deliveryDateFrom, deliveryDateTo, sellerID, hasInvoice, invoiceNumber, minTotalValue, maxTotalValue, productName, storeName, saleType, deliveryStatus, financialStatus);
        }

        public SaleOrder Save(SaleOrder sale)
        {

            // An existing order whose stored Status differs from the incoming Status is rejected;
            // for example, an order billed in another session while this copy is still IN_PROGRESS
            // throws here before anything is written.
            if ((sale.SaleOrderID > 0) && (Get(sale.SaleOrderID).Status != sale.Status))
            {
                throw new Exception("Já existe uma versão mais atual deste pedido. Por favor, recarregue a página e tente novamente.");
            }

            // Client data is touched only when NoClient is null or false.
            if ((!sale.NoClient.HasValue || !sale.NoClient.Value))
            {
                // Only orders still IN_PROGRESS update the client's last purchase date.
                if (sale.Status == SaleOrderStatusEnum.IN_PROGRESS)
                {
                    //Atualiza ultima data de compra do cliente

                    new ClientBusiness(installAttributes, logger).SaveForSale(sale.Client, true);
                }
            }

            // An ID of 0 means a new order to insert; any other ID updates the existing row.
            if (sale.SaleOrderID == 0)
            {
                if (sale.ImportedItems != null && sale.ImportedItems.Count > 0)
                {



                    // A single zero-quantity imported line rejects the whole save before any
                    // catalog item is created.
                    if (sale.ImportedItems.Any(x => x.Quantity == 0))
                    {
                        throw new Exception("Não é permitido ter itens com quantidade zerada. Favor verificar");
                    }

                    //Filtra apenas os itens validos no momento da aprovar a nota
                    sale.Items = sale.Items.Where(x => x.ItemID != 0).ToList();
                    // Imported lines are appended after the existing lines with a non-zero ItemID;
                    // this call may create catalog items.
                    sale.Items.AddRange(ImportItems(sale.ImportedItems));
                }
                // The marketplace ID is resolved from PartnerMarketplaceOrigin before insert, so
                // it is stored with the order.
                sale.PartnerMarketplaceID = GetOriginByMarketplace(sale.PartnerMarketplaceOrigin);
                // A positive marketplace ID overrides whatever Origin the caller set.
                sale.Origin = sale.PartnerMarketplaceID > default(int) ? SaleOrderOriginEnum.HIGHBOX : sale.Origin; //Caso seja pedido de Origem HighBox, irá colocar como Origem Highbox
                // Bill, the queue messages and the final Get below all read sale.SaleOrderID after
                // this call.
                new SaleOrderDataAccess(installAttributes, logger).Insert(sale);
                if (sale.PartnerMarketplaceID != null)
                {
                    // Marketplace orders with no B2C order attached are billed at once, using the
                    // current time.
                    if ((sale.PartnerMarketplaceID > 0) && sale.B2cSaleOrder == null)
                        Bill(sale.SaleOrderID, DateTime.Now);
                }
            }
            else
            {
                new SaleOrderDataAccess(installAttributes, logger).Update(sale);
            }

            // Both queue messages use now as the reference date and the order's IssueDate as the
            // change date; they are sent after inserts and updates alike.
            DateTime referenceDate = DateTime.Now;
            DateTime changeDate = sale.IssueDate;
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.CALCULATE_ACCUMULATED_INDEX_SALE_ORDER, referenceDate, changeDate, string.Format("Novo pedido id={0}", sale.SaleOrderID));
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.UPDATE_ABC_ANALYSIS_SALE_ORDER, referenceDate, changeDate, string.Format("Novo pedido id={0}", sale.SaleOrderID));

            // Returning a fresh Get gives the caller the stored order with region and price-list
            // values applied.
            return Get(sale.SaleOrderID);
        }


        /// <summary>
        /// Imported lines are keyed by BarCode, or by InternalCode when BarCode is empty, and the
        /// first line of each key stands for its group; each key resolves to one catalog item,
        /// which every matching line then reuses.
        /// </summary>
        public List<SaleOrderItem> ImportItems(List<ImportItem> importedItems)
        {
            var saleOrderItens = new List<SaleOrderItem>();
            // Holds one saved or reloaded catalog item per distinct key.
            var items = new List<Item>();
            //Agrupando os itens pelo barcode ou internal code para descobrir quais são os itens inexistentes
            var distinctImportedItems =
                importedItems.GroupBy(x => { return string.IsNullOrEmpty(x.BarCode) ? x.InternalCode : x.BarCode; })
                    .Select(x => x.First()).ToList();
            // Saving may replace the representative line's barcode with a generated one; all lines
            // sharing the original barcode are rewritten to match, so the lookup below finds them.
            // Three lines with the same invalid barcode all end up with the first line's generated
            // code.
            for (int i = 0; i < distinctImportedItems.Count; i++)
            {
                // Captured before saving, because the save may overwrite BarCode on this line.
                var originalBarCode = distinctImportedItems[i].BarCode;
                items.Add(SaveItemFromImportItem(distinctImportedItems[i]));
                if (!string.IsNullOrEmpty(originalBarCode))
                    importedItems.Where(x => x.BarCode == originalBarCode).ToList().ForEach(x => x.BarCode = distinctImportedItems[i].BarCode);
            }

            for (int i = 0; i < importedItems.Count; i++)
            {
                
                // Lines with a barcode match an item by BarCode; lines without one match by
                // InternalCode, which new items copy from the import.
                var currentImportedItem = importedItems[i];
                var item =
                    items.FirstOrDefault(
                        x =>
                            !string.IsNullOrEmpty(currentImportedItem.BarCode)
                                ? x.BarCode == currentImportedItem.BarCode
                                : x.InternalCode == currentImportedItem.InternalCode);
                // Items flagged InMoveStockComposite get no order line.
                if (!item.InMoveStockComposite)
                {
                    saleOrderItens.Add(CreatePurchaseOrderItemFromImportItem(currentImportedItem, item));
                }


            }
            // Lines are returned in the order given by each import's OrderItemIndex.
            return saleOrderItens.OrderBy(purchaseOrderItem => purchaseOrderItem.Order).ToList();
        }

        private Item SaveItemFromImportItem(ImportItem importItem)
        {
            var item = importItem.Item;
            var itemBusiness = new ItemBusiness(installAttributes, logger);
            // A null Item means the import matched nothing in the catalog, so a new active item is
            // created from it.
            if (item == null) //Item não existe
            {
                item = new Item();
                item.Name = importItem.Name;
                // The sale price is the imported value minus its discount, for example 10.00 -
                // 1.50 = 8.50.
                item.SaleValue = importItem.Value - importItem.Discount;
                item.Cost = 0; //Preço de compra sempre será zero, pois o custo do item será o preço da compra.
                item.TaxItemTypeID = 1;
                item.ItemUnitID = importItem.ItemUnitID;
                item.ItemTypeID = 1;
                item.InNf = true;
                item.IsActive = true;
                item.InBalance = false;
                item.CstID = importItem.CstID;
                item.NcmID = importItem.NcmID;
                item.CestID = importItem.CestID;
                // Whether the new item moves stock comes from company configuration 1.
                item.InStock = (new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false)).ImportXmlInStockMoves;
                item.BarCode = importItem.BarCode;

                // An empty barcode or one failing the GTIN check is replaced by a generated code:
                // "2" followed by a new system number formatted to length 12. The internal code is
                // kept, and the import line is updated so the matching step finds this item.
                if (string.IsNullOrEmpty(item.BarCode) || !Application.IsValidGtin(item.BarCode))
                {
                    item.InternalCode = importItem.InternalCode;
                    item.BarCode = string.Format(
                        "2{0}", itemBusiness.GetNewSystemBarcode().FormatLength(12));
                    importItem.BarCode = item.BarCode;
                }

                // The saved item replaces the local one, so the caller gets the persisted ItemID.
                item = itemBusiness.Save(item);
            }
            else // O item existe
            {
                // An existing item is reloaded in full; if its fragmentation unit equals the
                // imported unit, its unit is switched in memory to the fragmentation unit, so the
                // order line is priced in that unit.
                item = itemBusiness.Get(item.ItemID);
                if (item.FragmentationItemUnitID.HasValue)
                {
                    if (item.FragmentationItemUnitID.Value == importItem.ItemUnitID)
                    {
                        item.ItemUnitID = importItem.ItemUnitID;
                        item.ItemUnit = item.FragmentationItemUnit;
                    }

                }
            }
            return item;
        }

        /// <summary>
        /// Total is value times quantity, for example 4.00 x 3 = 12.00; Subtotal subtracts the
        /// line's Discount, which this method never sets.
        /// </summary>
        private SaleOrderItem CreatePurchaseOrderItemFromImportItem(ImportItem importItem, Item item)
        {
            var saleOrderItem = new SaleOrderItem();
            saleOrderItem.Item = item;
            saleOrderItem.ItemID = item.ItemID;
            saleOrderItem.ItemGridID = item.ItemGridID;
            saleOrderItem.Amount = importItem.Quantity;
            saleOrderItem.Value = importItem.Value;
            saleOrderItem.Total = importItem.Value * importItem.Quantity;
            saleOrderItem.Subtotal = saleOrderItem.Total - saleOrderItem.Discount;

            // The unit comes from the item, so the fragmentation switch made when the item was
            // loaded carries over to the line.
            saleOrderItem.ItemUnit = saleOrderItem.Item.ItemUnit;
            saleOrderItem.ItemUnitID = saleOrderItem.Item.ItemUnitID;

            // OrderItemIndex drives the final sort in ImportItems.
            saleOrderItem.Order = importItem.OrderItemIndex;
            saleOrderItem.NItemImported = importItem.nItemImported;

            return saleOrderItem;
        }

        public void SendSaleOrderReceiptMail(Receipt receipt)
        {
            var attachments = new List<System.Net.Mail.Attachment>();

            // Declared outside the try so the finally block can dispose it after the email is sent
            // or has failed.
            MemoryStream ms = null;
            try
            {
                var attachFileName = $"Recibo_Pedido_Venda_{receipt.SaleOrderID}.pdf";
                var emailTitle = $"Recibo do Pedido de Venda {receipt.SaleOrderID}";

                var company = new CompanyDataAccess(installAttributes, logger).GetFull();

                // SaleOrderID must have a value, since Value is read directly.
                var emailMessage = GetSaleOrderReceiptEmailTemplate(receipt.SaleOrderID.Value, receipt.ClientName, company);

                // The {ds_message} slot gets a bold line naming the company, HTML-encoded, and the
                // order number.
                emailMessage = emailMessage.Replace("{ds_message}", "<span><p align='left' width='160'><b>A Empresa " +
                           System.Net.WebUtility.HtmlEncode(company.Name) +
                           " lhe enviou um recibo do pedido " +
                           (receipt.SaleOrderID) + "</b></p></span>");
                var attachFileHtmlContent = GetSaleOrderReceiptAttachmentTemplate(receipt.SaleOrderID.Value, receipt.PaymentValue,
                    receipt.PaymentInFull, receipt.PaymentInFull, receipt.ReceiptObs, receipt.ClientName, receipt.PaymentDate, company);


                // The PDF stream must stay open until SendEmail has read it, which is why it is
                // disposed only in the finally block.
                ms = new MemoryStream(RalsaZo.Utils.PDF.HtmlToPdf(attachFileHtmlContent, emailTitle));
                System.Net.Mail.Attachment inlineLogo = new System.Net.Mail.Attachment(ms,
                            new ContentType(System.Net.Mime.MediaTypeNames.Application.Pdf));
                inlineLogo.ContentDisposition.FileName = attachFileName;
                attachments.Add(inlineLogo);


                // The sender is the redirect address for this domain and source; EmailCc and
                // EmailPlus are both added as CC when not empty.
                var emailConfig = RalsaZo.Models.Common.EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress(receipt.Email));
                if (!string.IsNullOrEmpty(receipt.EmailCc))
                {
                    emailConfig.CCAddressList.Add(new MailAddress(receipt.EmailCc));
                }
                if (!string.IsNullOrEmpty(receipt.EmailPlus))
                {
                    emailConfig.CCAddressList.Add(new MailAddress(receipt.EmailPlus));
                }

                // The subject is the application name in square brackets, then the title.
                var emailSubject = $"[{Application.GetApplicationName(installAttributes.SourceId)}]" + " " + emailTitle;
                RalsaZo.Utils.Application.SendEmail(logger, emailConfig, emailSubject, emailMessage, true, attachments);
            }
            catch (Exception ex)
            {
                // Any failure is logged and rethrown as InvalidOperationException carrying the
                // original message, so callers see a single exception type.
                logger.WriteError(ex, "Erro no envio do e-mail do recibo do pedido de venda -- " + ex.Message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Erro no envio do e-mail do recibo do pedido de venda -- " + ex.Message);
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                }
            }
        }
        /// <summary>
        /// Obtém o template do e-mail de confirmaçao do recebimento do pagamento de um pedido de venda
        /// </summary>
        private string GetSaleOrderReceiptEmailTemplate(int salerOrderID, string clientName, Company company)
        {
            // Fills the company, client and order placeholders in the receipt email, then sets
            // which powered-by block is visible.
            var htmlTemplate = Application.GetEmailTemplate("SaleOrderReceipt.html", installAttributes.SourceId);

            htmlTemplate = htmlTemplate.Replace("[CompanyLogo]", AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId));
            htmlTemplate = htmlTemplate.Replace("[CompanyName]", System.Net.WebUtility.HtmlEncode(company.Name));
            htmlTemplate = htmlTemplate.Replace("[ClientName]", System.Net.WebUtility.HtmlEncode(clientName));
            htmlTemplate = htmlTemplate.Replace("[OrderNumber]", salerOrderID.ToString());

            htmlTemplate = htmlTemplate.Replace("[CompanyName]", System.Net.WebUtility.HtmlEncode(company.Name));

            var showPoweredBy = new InstallSummaryInfoBusiness(installAttributes, logger)
                .HasRalsaZoProductSignature(UpStoreEnum.up_account);

            var showPoweredByLogotipoUP = new InstallSummaryInfoBusiness(installAttributes, logger)
                .HasRalsaZoProductSignature(UpStoreEnum.logotipo_up);

            var isWhiteLabel = installAttributes.IsWhiteLabel;

            // With either product signature, the by-free block is hidden and display:none is
            // removed from the by block; this only works if the template has those exact attribute
            // texts.
            if (showPoweredBy || showPoweredByLogotipoUP)
            {
                htmlTemplate = htmlTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                htmlTemplate = htmlTemplate.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }

            // White-label installs and SourceId 78 hide both blocks; this runs after the step
            // above so its hiding is not undone by the unhide replacement there.
            if (isWhiteLabel || installAttributes.SourceId == 78)
            {
                htmlTemplate = htmlTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                htmlTemplate = htmlTemplate.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }

            return htmlTemplate;
        }

        /// <summary>
        /// Obtém o template do anexo do e-mail de confirmaçao do recebimento do pagamento de um pedido de venda.
        /// </summary>
        private string GetSaleOrderReceiptAttachmentTemplate(int id_sale_order, float vl_payment, string ds_payment_extenso, string ds_payment_description, string ds_receipt_obs, string ds_client_name, DateTime dt_payment, Company company)
        {
            // Builds the receipt PDF body from company data, payment values and the same
            // powered-by rules as the email template.
            var htmlAttachmentTemplate = Application.GetHtmlTemplate("SaleOrderReceiptTemplate.html", installAttributes.SourceId);
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[company_logo]", AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId));
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[company_ds_official_name_person]", System.Net.WebUtility.HtmlEncode(company.Name));
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[company_ds_alternative_name_person]", System.Net.WebUtility.HtmlEncode(company.AlternativeName));
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[company_ds_cnpj]", System.Net.WebUtility.HtmlEncode(company.CNPJ));

            var showPoweredBy = new InstallSummaryInfoBusiness(installAttributes, logger)
                .HasRalsaZoProductSignature(UpStoreEnum.up_account);

            var showPoweredByLogotipoUP = new InstallSummaryInfoBusiness(installAttributes, logger)
                .HasRalsaZoProductSignature(UpStoreEnum.logotipo_up);

            var isWhiteLabel = installAttributes.IsWhiteLabel;

            if (showPoweredBy || showPoweredByLogotipoUP)
            {
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }

            if (isWhiteLabel || installAttributes.SourceId == 78)
            {
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }

            // The default billing address is used, else the first one; with no address at all, the
            // address placeholders stay in the output.
            var addressFiscal = company.Addresses.FirstOrDefault(x => x.IsDefaultBillingAddress);

            if (addressFiscal == null)
            {
                addressFiscal = company.Addresses.FirstOrDefault();
            }

            if (addressFiscal != null)
            {
                // Missing parts are dropped with their separators; "Rua A", "10", "Sala 2" becomes
                // "Rua A, 10 - Sala 2", and an empty number gives "Rua A - Sala 2".
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[company_address_first]", System.Net.WebUtility.HtmlEncode(addressFiscal.Address + (string.IsNullOrEmpty(addressFiscal.Number) ? "" : ", " + addressFiscal.Number) + (string.IsNullOrEmpty(addressFiscal.Complement) ? "" : " - " + addressFiscal.Complement)));
                // For example "CEP: 01000-000 - São Paulo - SP"; an empty zip code gives a line
                // starting with " - ".
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[company_address_second]", System.Net.WebUtility.HtmlEncode((string.IsNullOrEmpty(addressFiscal.Zipcode) ? "" : "CEP: " + addressFiscal.Zipcode) + (string.IsNullOrEmpty(addressFiscal.City) ? "" : " - " + addressFiscal.City) + (string.IsNullOrEmpty(addressFiscal.State) ? "" : " - " + addressFiscal.State)));
            }

            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[company_phone]", string.IsNullOrEmpty(company.Phone) ? "" : System.Net.WebUtility.HtmlEncode("Fone: " + company.Phone));
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[id_sale_order]", id_sale_order.ToString());

            // The "C2" format uses the current thread culture's currency symbol and separators.
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[vl_paid]", vl_payment.ToString("C2"));
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[ds_payment_extenso]", System.Net.WebUtility.HtmlEncode(ds_payment_extenso));
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[ds_payment_description]", System.Net.WebUtility.HtmlEncode(ds_payment_description));
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[ds_receipt_obs]", System.Net.WebUtility.HtmlEncode(ds_receipt_obs));
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[order_client_name]", System.Net.WebUtility.HtmlEncode(ds_client_name));
            htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("[dt_payment]", dt_payment.ToString("dd/MM/yyyy"));

            return htmlAttachmentTemplate;
        }


        /// <summary>
        /// Monta e retorna o PDF ou a url do PDF do documento Docket para impressão
        /// </summary>
        public string GetPrintableDocket(Docket docket, bool returnHtml = true)
        {
            // The docket is filled first because the template reads its properties.
            FillDocketData(docket);

            var htmlAttachment = GetDocketAttachmentTemplate(docket);
            // The default returns the filled HTML with no PDF and no upload.
            if (returnHtml)
            {
                return htmlAttachment;
            }
            var title = "Recibo - Pedido de Venda " + docket.SaleOrderID;

            // The PDF is rendered with explicit margins, unlike the emailed version.
            var fileAttachment = RalsaZo.Utils.PDF.HtmlToPdf(htmlAttachment, title, null, 1.4, 1.4, 0.35, 0.35);
            var fileExtension = "pdf";
            // The title becomes lower case with spaces replaced, so order 15 gives
            // "recibo---pedido-de-venda-15-" plus the current ticks, which keeps each name
            // distinct.
            var fileName = $"{title.ToLower().Replace(' ', '-')}-{DateTime.Now.Ticks}.{fileExtension}";

            // Returns the result of uploading the PDF bytes to the temporary storage area for this
            // client.
            return AmazonHelper.UploadByteArray(AmazonHelper.S3Places.TempNew, installAttributes.ClientId, fileName, fileAttachment);
        }



        public void SendDocketEmail(Docket docket)
        {

            MemoryStream ms = null;
            try
            {
                // Fills the company fields before either template reads the docket's properties.
                FillDocketData(docket);
                var attachFileName = "Recibo_Pedido_Venda_" + docket.SaleOrderID + ".pdf";
                var emailTitle = "Recibo do Pedido de Venda " + docket.SaleOrderID;
                var htmlContent = GetDocketEmailTemplate(docket);
                var htmlAttachment = GetDocketAttachmentTemplate(docket);

                var attachments = new List<System.Net.Mail.Attachment>();

                // An empty attachment HTML sends the email with no PDF.
                if (!string.IsNullOrEmpty(htmlAttachment))
                {
                    ms = new MemoryStream(RalsaZo.Utils.PDF.HtmlToPdf(htmlAttachment, emailTitle));
                    System.Net.Mail.Attachment inlineLogo = new System.Net.Mail.Attachment(ms,
                                new ContentType(System.Net.Mime.MediaTypeNames.Application.Pdf));
                    inlineLogo.ContentDisposition.FileName = attachFileName;
                    attachments.Add(inlineLogo);
                }

                var emailConfig = RalsaZo.Models.Common.EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                // Docket.Email is required as the main recipient; EmailCC and EmailPlus are
                // optional CCs.
                emailConfig.ToAddressList.Add(new MailAddress(docket.Email));
                if (!string.IsNullOrEmpty(docket.EmailCC))
                {
                    emailConfig.CCAddressList.Add(new MailAddress(docket.EmailCC));
                }
                if (!string.IsNullOrEmpty(docket.EmailPlus))
                {
                    emailConfig.CCAddressList.Add(new MailAddress(docket.EmailPlus));
                }

                var emailSubject = $"[{Application.GetApplicationName(installAttributes.SourceId)}]" + " " + emailTitle;
                RalsaZo.Utils.Application.SendEmail(logger, emailConfig, emailSubject, htmlContent, true, attachments);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro ao enviar e-mail do recibo do pedido de venda -- " + ex.Message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Erro ao enviar e-mail do recibo do pedido de venda -- " + ex.Message);
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                }
            }
        }

        /// <summary>
        /// Overwrites the docket's company logo, name, CNPJ and phone from company configuration 1,
        /// and its address from the first company address with a positive InFatAddress.
        /// </summary>
        private void FillDocketData(Docket docket)
        {
            docket.CompanyLogo = AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId);
            CompanyConfiguration companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            docket.CompanyName = !string.IsNullOrEmpty(companyConfiguration.OfficialName) ? companyConfiguration.OfficialName : string.Empty;
            docket.CompanyCnpj = !string.IsNullOrEmpty(companyConfiguration.Cnpj) ? "CNPJ: " + companyConfiguration.Cnpj : string.Empty;
            docket.CompanyPhone = !string.IsNullOrEmpty(companyConfiguration.Phone) ? companyConfiguration.Phone : string.Empty;
            var addressFiscal =  new CompanyAddressBusiness(installAttributes, logger)
                                    .List()
                                    .Where(x => x.InFatAddress > 0)
                                    .FirstOrDefault();
            // With no such address, both address parts keep whatever the docket already held.
            if (addressFiscal != null)
            {
                // The first part is "Street, Number"; the second part is built from zip code, city
                // and state but is filled only when CompanyFullAddress is not empty.
                docket.CompanyAddressFirstPart = !string.IsNullOrEmpty(addressFiscal.StreetName) ?
                                                                (addressFiscal.StreetName + ", " + addressFiscal.StreetNumber) :
                                                                string.Empty;
                docket.CompanyAddressSecondPart = !string.IsNullOrEmpty(addressFiscal.CompanyFullAddress) ?
                                                                (addressFiscal.ZipCode + " - " + addressFiscal.City + " - " + addressFiscal.StateUF) :
                                                                string.Empty;
            }
        }


        /// <summary>
        /// Only white-label installs hide the powered-by blocks here, and this template's
        /// replacement writes "display:none;" without a space.
        /// </summary>
        private string GetDocketEmailTemplate(Docket docket)
        {
            var htmlTemplate = Application.GetEmailTemplate("SaleOrderDocket.html", installAttributes.SourceId);
            if (installAttributes.IsWhiteLabel)
            {
                htmlTemplate = htmlTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display:none;");
                htmlTemplate = htmlTemplate.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display:none;");
            }


            // Each public property fills the placeholder of the same name in brackets, for example
            // [SaleOrderID]; null values become empty text. Renaming a Docket property silently
            // leaves its placeholder unfilled.
            foreach (var prop in docket.GetType().GetProperties())
            {
                htmlTemplate = htmlTemplate.Replace(string.Format("[{0}]", prop.Name), System.Net.WebUtility.HtmlEncode(Convert.ToString(prop.GetValue(docket, null))));
            }

            return htmlTemplate;
        }

        /// <summary>
        /// Placeholders are filled first, and the powered-by toggles run afterwards, so a property
        /// value holding the marker text would also be changed.
        /// </summary>
        private string GetDocketAttachmentTemplate(Docket docket)
        {
            var htmlAttachmentTemplate = Application.GetHtmlTemplate("SaleOrderDocketTemplate.html", installAttributes.SourceId);
            foreach (var prop in docket.GetType().GetProperties())
            {
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace(string.Format("[{0}]", prop.Name), System.Net.WebUtility.HtmlEncode(Convert.ToString(prop.GetValue(docket, null))));
            }

            var showPoweredBy = new InstallSummaryInfoBusiness(installAttributes, logger)
                        .HasRalsaZoProductSignature(UpStoreEnum.up_account);

            var showPoweredByLogotipoUP = new InstallSummaryInfoBusiness(installAttributes, logger)
                .HasRalsaZoProductSignature(UpStoreEnum.logotipo_up);

            var isWhiteLabel = installAttributes.IsWhiteLabel;

            if (showPoweredBy || showPoweredByLogotipoUP)
            {
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }

            // Unlike the receipt templates, only the white-label flag hides both blocks here.
            if (isWhiteLabel)
            {
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                htmlAttachmentTemplate = htmlAttachmentTemplate.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }

            return htmlAttachmentTemplate;
        }

    }
}
