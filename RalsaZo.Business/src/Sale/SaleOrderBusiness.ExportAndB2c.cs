/*
 * Builds the sale-order spreadsheet export and groups thin operations on sale orders: status
 * updates, consignment delivery and return, coupon summaries, marketplace origin lookup, a
 * short-lived consignment lock in Redis, S3 file download, and B2C and Moovin integration calls.
 * Export writes a styled header, then one row per order returned by the data layer, and spreads an
 * order that comes back as several rows into extra lines for its distinct invoices and payments
 * before returning the workbook as bytes. Most public members create a fresh data-access or
 * business object from the shared installAttributes and logger on each call, so no state carries
 * over between calls. InsertQueueToB2C and B2cValidationToDelivery pick B2C configurations and
 * hand the work to B2cIntegrationBusiness.
 */
using KellermanSoftware.CompareNetObjects;
using RalsaZo.Business.B2cIntegration;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Partners;
using RalsaZo.Business.Partners.Ecommerce.Moovin;
using RalsaZo.Business.Queue;
using RalsaZo.Business.Sale;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Partners.DevApi.BusinessModel;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Security.Authentication;
using DataAccess = RalsaZo.DataAccess;
using Microsoft.AspNetCore.Http;
using ZXing;
using ZXing.Common;

namespace RalsaZo.Business.Sale
{
    public partial class SaleOrderBusiness
    {
        #region Exportar Pedido de Venda
        /// <summary>
        /// Gera os bytes do arquivo que será feito o download
        /// </summary>
        /// <param name="downloadFileInfo">Informações do Arquivo para download</param>
        /// <returns></returns>
        public byte[] Export(DownloadFileInfo downloadFileInfo, string searchTerm = null,
            int? statusID = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? billingDateFrom = null, DateTime? billingDateTo = null,
            DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, int? sellerID = null
        )
        {
            // The file type decides the whole styling path: Xlsx gets an XSSF workbook with
            // colours set directly on each style, and any other type falls back to the legacy HSSF
            // format, which can only use indexed colours from the workbook's palette.
            IWorkbook workbook;
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                workbook = new XSSFWorkbook();
            }
            else
            {
                workbook = new HSSFWorkbook();
            }


            var sheetName = $"Pedidos de Venda até {DateTime.Now.Date:dd-MM-yyyy}";
            var sheetFinal = workbook.CreateSheet(sheetName);
            var rowIndex = 0;
            // Only one of the two palettes is built, and the other stays null. Each later colour
            // lookup checks the same FileType condition, so the null palette is never used.
            var xlsxPalette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? GetXlsxPalette() : null;
            var xlsPalette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? null : GetPalette(workbook);
            var headerRow = sheetFinal.CreateRow(rowIndex);
            var headerFont = workbook.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;
            var headerStyle = workbook.CreateCellStyle();
            headerStyle.FillForegroundColor = 57;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(headerFont);
            var evenStyle = workbook.CreateCellStyle();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                ((XSSFCellStyle)evenStyle).SetFillForegroundColor(xlsxPalette[5]);
            }
            else
            {
                // GetPalette has already overwritten the White index with a custom colour, so this
                // looks up that overwritten entry and stores its index on the style.
                evenStyle.FillForegroundColor = xlsPalette.GetColor(HSSFColor.White.Index).Indexed;
            }

            evenStyle.FillPattern = FillPattern.SolidForeground;
            var uneavenStyle = workbook.CreateCellStyle();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                ((XSSFCellStyle)uneavenStyle).SetFillForegroundColor(xlsxPalette[4]);
            }
            else
            {
                uneavenStyle.FillForegroundColor = xlsPalette.GetColor(HSSFColor.Grey25Percent.Index).Indexed;
            }

            uneavenStyle.FillPattern = FillPattern.SolidForeground;

            // The order of this list defines the column positions. The data rows below write fixed
            // indexes 0 to 15, so adding or moving a header here also means changing those cell
            // indexes.
            List<ExportColumnInfo> columnInfoList = new List<ExportColumnInfo>();
            columnInfoList.Add(new ExportColumnInfo() { Name = "Número" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Status" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Status da Entrega" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Status do Pagamento" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Cliente" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "CPF/CNPJ" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Data Emissão" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Data de Faturamento" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Data de Entrega" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Valor Total" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "N° da NF" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Série" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Chave de Acesso" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Forma de Pagamento" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Valor do Pagamento" });
            columnInfoList.Add(new ExportColumnInfo() { Name = "Canal" });

            for (var i = 0; i < columnInfoList.Count; i++)
            {
                var col = headerRow.CreateCell(i);
                col.SetCellValue(columnInfoList[i].Name);
                col.CellStyle = headerStyle;
            }

            var exportList = new SaleOrderDataAccess(installAttributes, logger).Export(searchTerm, statusID, officialName, issueDateFrom, issueDateTo, billingDateFrom, billingDateTo,
                cancelDateFrom, cancelDateTo, deliveryDateFrom, deliveryDateTo, sellerID);

            // Keeps every row of each order that the data layer returned more than once, such as
            // an order with several invoices or payment methods. These rows are grouped again
            // further down when the order's first row is written.
            var duplicated = exportList.GroupBy(x => x.SaleOrderID).Where(x => x.Count() > 1).SelectMany(x => x).ToList();

            for (var i = 0; i < exportList.Count; i++)
            {
                var item = exportList[i];
                rowIndex++;

                headerRow = sheetFinal.CreateRow(rowIndex);
                // The band colour is chosen from the order number, not the row position, so all
                // lines of one order share a colour. For example, order 10 gets uneavenStyle and
                // order 11 gets evenStyle.
                var style = item.SaleOrderID % 2 == 0 ? uneavenStyle : evenStyle;
                headerRow.RowStyle = style;
                headerRow.CreateCell(0).SetCellValue(item.SaleOrderID);
                headerRow.CreateCell(1).SetCellValue(item.SaleOrderStatus);
                headerRow.CreateCell(2).SetCellValue(item.DeliveryStatus);
                headerRow.CreateCell(3).SetCellValue(item.PaymentStatus);
                headerRow.CreateCell(4).SetCellValue(item.Client);
                headerRow.CreateCell(5).SetCellValue(item.DocumentNumber);
                // Dates are written as dd/MM/yyyy text, not as date cells, so the spreadsheet
                // sorts them as strings.
                headerRow.CreateCell(6).SetCellValue(item.IssueDate.ToString("dd/MM/yyyy"));
                headerRow.CreateCell(7).SetCellValue(item.BillingDate.ToString("dd/MM/yyyy"));
                headerRow.CreateCell(8).SetCellValue(item.DeliveryDate.ToString("dd/MM/yyyy"));
                headerRow.CreateCell(9).SetCellValue((double)item.ValueTotal);
                headerRow.CreateCell(10).SetCellValue(item.Invoice);
                headerRow.CreateCell(11).SetCellValue(item.InvoiceSerie);
                headerRow.CreateCell(12).SetCellValue(item.DANFE);
                headerRow.CreateCell(13).SetCellValue(item.PaymentMethod);
                headerRow.CreateCell(14).SetCellValue((double)item.PaymentValue);
                headerRow.CreateCell(15).SetCellValue(item.SaleOrigin);

                // RowStyle only covers empty cells, so each cell that was just created also needs
                // the style set on it.
                foreach (var cell in headerRow.Cells)
                    cell.CellStyle = style;

                // The order is spread out only when another row of the same order has a higher
                // RowNumber. That condition holds for the first of its rows that the loop reaches,
                // and the jump at the end of this block moves i past the rest of them.
                if (duplicated.Where(x => x.SaleOrderID == item.SaleOrderID && x.RowNumber > item.RowNumber).Count() > 0)
                {
                    // Groups the order's rows by distinct invoice number and series, and
                    // separately by distinct payment method and value. For example, two invoices
                    // paid in three ways give nfList.Count = 2 and pmList.Count = 3.
                    var nfList = duplicated.Where(x => x.SaleOrderID == item.SaleOrderID).GroupBy(x => new { x.Invoice, x.InvoiceSerie }).Select(x => x).ToList();
                    var pmList = duplicated.Where(x => x.SaleOrderID == item.SaleOrderID).GroupBy(x => new { x.PaymentMethod, x.PaymentValue }).Select(x => x).ToList();

                    // One line per entry of the longer list. In the example with two invoices and
                    // three payments, count is 3: the first line reuses the order's existing row,
                    // and two new rows follow. The third line carries only payment cells, because
                    // x = 2 is past the last invoice index.
                    var count = Math.Max(nfList.Count, pmList.Count);
                    for (var x = 0; x < count; x++)
                    {
                        if (x != 0)
                        {
                            // The pre-increment advances first and then creates the row, so each
                            // extra line goes below the previous one and the first row of the order
                            // is kept. After the loop rowIndex points at the last written row and
                            // the outer loop's rowIndex++ moves to a fresh one.
                            headerRow = sheetFinal.CreateRow(++rowIndex);
                            headerRow.RowStyle = style;
                        }

                        // On the first pass (x == 0) this writes into the row already filled
                        // above, so cells 10 to 14 take the values of the first group and not of
                        // whichever raw row came first.
                        if (x <= nfList.Count - 1)
                        {
                            headerRow.CreateCell(10).SetCellValue(nfList[x].First().Invoice);
                            headerRow.CreateCell(11).SetCellValue(nfList[x].First().InvoiceSerie);
                            headerRow.CreateCell(12).SetCellValue(nfList[x].First().DANFE);
                        }

                        if (x <= pmList.Count - 1)
                        {
                            headerRow.CreateCell(13).SetCellValue(pmList[x].First().PaymentMethod);
                            headerRow.CreateCell(14).SetCellValue((double)pmList[x].First().PaymentValue);
                        }

                        foreach (var cell in headerRow.Cells)
                            cell.CellStyle = style;
                    }

                    // This finds the 1-based position of the first row of another order with a
                    // higher RowNumber, then subtracts 2 so that the outer loop's i++ lands on it.
                    i = exportList
                        .Select((value, index) => new { value, index = index + 1 })
                        .Where(pair => pair.value.SaleOrderID != item.SaleOrderID && pair.value.RowNumber > item.RowNumber)
                        .Select(pair => pair.index).FirstOrDefault() - 2;

                    // When no later row belongs to another order, FirstOrDefault yields 0 and i
                    // becomes -2. Setting i to Count ends the outer loop, because the remaining
                    // rows all belong to the current order.
                    if (i < 0)
                    {
                        i = exportList.Count;
                    }
                }
            }

            // Pads the sheet with blank rows up to row index 20, so even an empty export has a
            // header plus twenty rows. Only the first two columns get a single-space value.
            while (rowIndex < 20)
            {
                rowIndex++;
                headerRow = sheetFinal.CreateRow(rowIndex);
                headerRow.CreateCell(0).SetCellValue(" ");
                headerRow.CreateCell(1).SetCellValue(" ");
            }

            // Ajusta os tamanhos das colunas conforme o conteúdo 
            for (var i = 0; i < columnInfoList.Count; i++)
            {
                sheetFinal.AutoSizeColumn(i);
            }

            // The workbook writes its full content in the chosen format into memory, and the
            // caller receives the raw bytes to send as the download.
            byte[] fileBytes;
            using (MemoryStream xcelStream = new MemoryStream())
            {

                workbook.Write(xcelStream);
                fileBytes = xcelStream.ToArray();
            }
            return fileBytes;
        }

        /// <summary>
        /// Overwrites six named colour slots of the workbook's own palette with custom RGB values.
        /// Styles then refer to those slots by index. It casts to HSSFWorkbook, so it may only be
        /// called for the non-Xlsx path.
        /// </summary>
        private HSSFPalette GetPalette(IWorkbook workbook)
        {
            var palette = ((HSSFWorkbook)workbook).GetCustomPalette();

            palette.SetColorAtIndex(HSSFColor.Indigo.Index, 132, 132, 132);
            palette.SetColorAtIndex(HSSFColor.Grey80Percent.Index, 164, 164, 164);
            palette.SetColorAtIndex(HSSFColor.Grey50Percent.Index, 189, 189, 189);
            palette.SetColorAtIndex(HSSFColor.Grey40Percent.Index, 216, 216, 216);
            palette.SetColorAtIndex(HSSFColor.Grey25Percent.Index, 230, 230, 230);
            palette.SetColorAtIndex(HSSFColor.White.Index, 255, 255, 255);

            return palette;
        }

        /// <summary>
        /// Holds the same six RGB values as XSSF colours. Export reads index 5 for the even band
        /// and index 4 for the other band, so the order of entries matters.
        /// </summary>
        private XSSFColor[] GetXlsxPalette()
        {
            var palette = new XSSFColor[]
            {
                new XSSFColor(new byte[] { 132, 132, 132 }),
                new XSSFColor(new byte[] { 164, 164, 164 }),
                new XSSFColor(new byte[] { 189, 189, 189 }),
                new XSSFColor(new byte[] { 216, 216, 216 }),
                new XSSFColor(new byte[] { 230, 230, 230 }),
                new XSSFColor(new byte[] { 255, 255, 255 })
            };

            return palette;
        }

        #endregion

        #region Busca

        public SaleOrderSummary GetSummaryByClientCode(string clientCode, string clientDocument = null, string orderID = null)
        {
            SaleOrderDataAccess dataAccess = new SaleOrderDataAccess(installAttributes, logger);

            return dataAccess.GetSummaryByClientCode(clientCode, clientDocument, orderID);


        }

        #endregion

        #region Status
        /// <summary>
        /// Saves the new status first, then reloads the order through Get, so the caller receives
        /// the order as it is now stored and not the object passed in.
        /// </summary>
        public SaleOrder UpdateStatus(int saleOrderId, Models.Sale.SaleOrderStatusEnum statusId)
        {
            SaleOrderDataAccess sodb = new SaleOrderDataAccess(installAttributes, logger);

            sodb.UpdateStatus(saleOrderId, statusId);

            return Get(saleOrderId);

        }

        #endregion

        #region Entrega

        #region Entrega em Consignação

        /// <summary>
        /// Passes the order and its items straight to the data layer and returns that layer's
        /// integer result unchanged.
        /// </summary>
        public int ConsignedDelivery(int saleOrderId, List<SaleOrderItem> saleOrderItemList)
        {
            return new SaleOrderDataAccess(installAttributes, logger).ConsignedDelivery(saleOrderId, saleOrderItemList);
        }


        public void ConsignedReturn(int saleOrderId, List<SaleOrderReturnItem> consignedReturnItemList)
        {
            SaleOrderDataAccess sodb = new SaleOrderDataAccess(installAttributes, logger);
            sodb.ConsignedReturn(saleOrderId, consignedReturnItemList);
        }


        public List<SaleOrderDeliveryItem> GetConsignedItemsToBill (int saleOrderId, int stockLocationId)
        {
            return new SaleOrderDataAccess(installAttributes, logger).GetConsignedItemsToBill(saleOrderId, stockLocationId);
        }


        #endregion

        #endregion

        #region Fila e-Commerce (B2C)

        /// <summary>
        /// Insere a fila para o(s) ecommerce(s)
        /// </summary>
        /// <param name="installSummaryInfo">Info das integrações</param>
        /// <param name="saleOrderId">Id do pedido de venda</param>
        /// <param name="userQueueSource">Tipo de origem da fila</param>
        public void InsertQueueToB2C(InstallSummaryInfo installSummaryInfo, int saleOrderId, UserQueueSourceEnum userQueueSource)
        {
            //Mensagem que será exibida na mensagem de erro
            const string logMessage = "Fila para integração e-Commerce (B2C)";
            var queueMessage = string.Empty;
            var logDetail = string.Empty;

            try
            {
                // A missing or empty configuration list is not treated as an error. The method
                // just returns, and nothing is queued.
                if (installSummaryInfo.B2cConfigurationList == null || installSummaryInfo.B2cConfigurationList.Count < 1)
                {
                    return;
                }

                // Only three platforms take part in this queue. Configurations for any other
                // platform are skipped without a log entry.
                var b2cConfigurationList = installSummaryInfo.B2cConfigurationList.Where(
                                 x => x.B2cPlatformID == B2cPlatformEnum.RalsaZoB2C
                                 || x.B2cPlatformID == B2cPlatformEnum.Magento
                                 || x.B2cPlatformID == B2cPlatformEnum.Nintendo);

                b2cConfigurationList.ToList().ForEach(b2cConfiguration =>
                {
                    // queueMessage and logDetail are shared with the loop and reset here, so a
                    // value built for one configuration can never leak into the next one.
                    queueMessage = string.Empty;
                    logDetail = string.Empty;

                    switch (userQueueSource)
                    {
                        case UserQueueSourceEnum.OrderInvoice:

                            // For an invoice event, the first issued and not cancelled invoice of
                            // the order is looked up again for each configuration. If there is
                            // none, both strings stay empty, and nothing is logged or queued for
                            // that platform.
                            var invoiceIssueSummary = new Fiscal.InvoiceIssuerBusiness(installAttributes, logger)
                                .GetInvoiceIssueSummaryList(InvoiceSourceEnum.SaleOrder, saleOrderId)
                                .FirstOrDefault(aa => aa.Issued && !aa.Canceled);

                            if (invoiceIssueSummary != null)
                            {
                                // Maps the invoice model number to its label. For a model outside
                                // 1 to 4 the label stays empty, but the appended number and series
                                // still make queueMessage non-empty, so the item is still queued.
                                switch (invoiceIssueSummary.InvoiceModel)
                                {
                                    case 1:
                                        queueMessage = "NF-e";
                                        break;
                                    case 2:
                                        queueMessage = "NFC";
                                        break;
                                    case 3:
                                        queueMessage = "NFS-e";
                                        break;
                                    case 4:
                                        queueMessage = "CF-e";
                                        break;
                                }
                                //appendo qual nota é a emitida
                                queueMessage += $" nº: {invoiceIssueSummary.InvoiceNumber} - série: {invoiceIssueSummary.InvoiceSerie} - data emissão: {invoiceIssueSummary.IssueDate}";
                                logDetail = $"Verificar se criará fila da NF do pedido [{saleOrderId}]";
                            }
                            break;
                        case UserQueueSourceEnum.OrderCancel:
                            queueMessage = "Cancelar pedido";
                            logDetail = $"Verificar se criará fila do cancelamento do pedido [{saleOrderId}]";
                            break;
                        case UserQueueSourceEnum.OrderDelivery:
                            queueMessage = "Entregar pedido";
                            logDetail = $"Verificar se criará fila da entrega do pedido [{saleOrderId}]";
                            break;
                    }

                    if (!string.IsNullOrEmpty(logDetail))
                        logger.WriteMessage($"{logMessage} [{b2cConfiguration.B2cPlatformID}]", logDetail, System.Reflection.MethodBase.GetCurrentMethod());

                    // A queue item is created only when the source produced a message. Any
                    // UserQueueSourceEnum value not handled above leaves it empty and is skipped.
                    if (!string.IsNullOrEmpty(queueMessage))
                    {
                        var b2cIntegrationBusiness = new Business.B2cIntegration.B2cIntegrationBusiness(installAttributes, logger, b2cConfiguration);
                        b2cIntegrationBusiness.QueueInsertToB2C(userQueueSource, saleOrderId, queueMessage, null);
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure, for any configuration, stops the loop. The error is logged once and
                // a new Exception with only this message is thrown, so the caller sees which order
                // and source failed.
                var errorMessage = $"Erro ao criar fila {userQueueSource} do pedido [{saleOrderId}] para o e-Commerce: [{ex.Message}]";
                logger.WriteError(ex, errorMessage, logMessage, System.Reflection.MethodBase.GetCurrentMethod());
                throw new Exception(errorMessage);
            }
        }
        #endregion

        #region Validações B2C

        /// <summary>
        /// Verifica se a plataforma em questão permite o processamento/entrega do pedido
        /// </summary>
        /// <param name="ecommerceId">ID do pedido no e-Commerce</param>
        /// <param name="b2cConfigurationId">Configuração da plataforma com a qual será feita a verificação</param>
        public B2cSaleOrderAllowProcessing B2cValidationToDelivery(string ecommerceId, int b2cConfigurationId)
        {
            var b2cConfigurationList = new B2cConfigurationBusiness(installAttributes, logger).GetConfigurationList();
            var b2cConfiguration = b2cConfigurationList.FirstOrDefault(x => x.B2cConfigurationID == b2cConfigurationId);

            // An unknown configuration id gives a default, empty result instead of null or an
            // exception.
            if (b2cConfiguration == null)
                return new B2cSaleOrderAllowProcessing();

            var response = new B2cIntegrationBusiness(installAttributes, logger, b2cConfiguration)
                .ValidateOrderProcessingAllow(ecommerceId);

            // A null result from the integration is passed through as it is. Only a non-null
            // result gets its platform message wrapped in the delivery-refusal text, which uses an
            // HTML line break.
            if (response == null)
                return response;

            response.Message = $"Não é possível entregar este pedido, devido à sua situação na plataforma B2C.<br>Situação: {response.Message}";

            return response;
        }

        #endregion

        #region Resumo Cupons

        /// <summary>
        /// Busca o resumo dos cupons da data informada
        /// </summary>
        /// <returns>Lista com informações resumo dos cupons</returns>
        public List<CouponSummary> GetCouponSummaryByDate(DateTime date)
        {
            return new SaleOrderDataAccess(installAttributes, logger).GetCouponSummaryList(date);
        }

        #endregion

        #region Origem Do Pedido

        public int GetOriginByMarketplace(string partnerMarketplaceOrigin)
        {
            // Returns 0 for a null or empty origin and does not call the partner API.
            if (string.IsNullOrEmpty(partnerMarketplaceOrigin))
            {
                return 0;
            }

            var businessPartnerApi = new DevApiBusiness(installAttributes, logger);

            var marketplaceList = businessPartnerApi.PartnerMarketplaceGet();

            // Matches by substring, so any stored marketplace name that contains the given origin
            // is accepted, and the first such match wins.
            var marketplace = marketplaceList
                .FirstOrDefault(x => x.Name.Contains(partnerMarketplaceOrigin));

            if (marketplace == null)
            {
                // When nothing matches, a marketplace is created with the text before the first
                // hyphen. For example, "Loja-Centro" stores "Loja". The insert returns the
                // refreshed list, which is then searched by exact name.
                var separator = "-";
                var name = partnerMarketplaceOrigin.Split(Convert.ToChar(separator))[0];
                marketplace = new PartnerMarketplace()
                {
                    Name = name
                };

                marketplaceList = businessPartnerApi.PartnerMarketplaceInsert(marketplace);
            }

            return marketplaceList
                .FirstOrDefault(x => x.Name == marketplace.Name).PartnerMarketplaceID;
        }

        #endregion

        #region Lockup de consignação

        public bool ConsignCheckAndSetSafetyCache(string name, int id)
        {
            // With a debugger attached the lock is skipped and the check always passes.
            if (Debugger.IsAttached)
            {
                return true;
            }

            // The key combines the lock name, the record id and the client id, so the same id
            // under another client or lock name does not collide.
            var systemName = $"consign_{name}_{id.ToString()}_{installAttributes.ClientId.ToString()}";
            var cachedResult = RedisHelper.GetCacheString(logger, systemName);
            // Any non-empty cached value means another call took the lock within the last 30
            // seconds, so this call is refused.
            if (!string.IsNullOrEmpty(cachedResult))
            {
                return false;
            }

            // Takes the lock for 30 seconds. Redis expires it on its own, and no call here
            // releases it earlier.
            RedisHelper.SetCacheString(logger, systemName, "true", TimeSpan.FromSeconds(30));

            return true;
        }

        #endregion

        #region B2C

        public B2cSaleOrder GetB2cSaleOrderBtSaleOrderID(B2cConfiguration b2cConfiguration, int saleOrderID)
        {
            return new B2cIntegrationDataAccess(installAttributes, logger, b2cConfiguration).B2cSaleOrderGetByAppId(saleOrderID);
        }

        #endregion

        #region Arquivo

        public byte[] DownloadFileS3(string s3Url)
        {
            byte[] bytes;
            try
            {
                var s3Config = AmazonHelper.GetS3Config(AmazonHelper.S3Places.BillAccount, installAttributes.ClientId);
                // Turns the full URL into an object key by removing the bucket URL and its
                // trailing slash. A URL that does not start with the bucket URL is passed on
                // unchanged.
                bytes = AmazonHelper.DownloadByteArray(s3Config.BucketName, s3Url?.Replace(s3Config.BucketUrl + "/", string.Empty));
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Download Boleto -- Não foi possível baixar do S3 o arquivo do boleto", $"S3Url={s3Url}", System.Reflection.MethodBase.GetCurrentMethod());
                // The log keeps the original exception and the URL. The caller gets a user-facing
                // message with the original exception as the inner exception.
                throw new InvalidOperationException("Não foi possível acessar o arquivo enviado, tente novamente", ex);
            }
            return bytes;
        }

        #endregion

        #region Update Order Invoice Status To Moovin

        public void UpdateOrderInvoiceStatusToMoovin(int saleOrderID)
        {
            // Uses the first issued and not cancelled invoice of the order. It may be null when
            // the order has none, and it is passed on to CreateOrderInvoice as it is.
            var invoice = new Fiscal.InvoiceIssuerBusiness(installAttributes, logger)
                                 .GetInvoiceIssueSummaryList(InvoiceSourceEnum.SaleOrder, saleOrderID)
                                 .FirstOrDefault(aa => aa.Issued && !aa.Canceled);
            var orderInvoice = CreateOrderInvoice(invoice, saleOrderID);

            var moovinBusiness = new MoovinBusiness(installAttributes, logger);
            moovinBusiness.UpdateOrderInvoiceStatus(orderInvoice);
        }
        #endregion
    }
}
