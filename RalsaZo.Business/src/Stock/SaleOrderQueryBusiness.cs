/*
 * Looks up sale orders, attaching the latest invoice issue summary to a single order, forwards
 * paged searches to SaleOrderQueryDataAccess, and exports filtered orders to an .xls or .xlsx
 * spreadsheet returned as bytes. The export data arrives as one record per row, and an order with
 * several invoices or payments spans several records. Those records are folded into one main row
 * plus sub-rows that fill only the invoice and payment columns. Row fills alternate by order ID
 * parity, using greys from GetPalette or GetXlsxPalette, and the sheet is padded to row 20 and
 * auto-sized before it is written out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Stock;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Stock;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Stock
{
    public class SaleOrderQueryBusiness
    {
        private readonly InstallAttributes installAttributes;

        private readonly ILogger logger;

        public SaleOrderQueryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;

            this.logger = logger;
        }

        public SaleOrderQuery Get(int saleOrderQueryID)
        {
            var saleOrderQueryDataAccess = new SaleOrderQueryDataAccess(installAttributes, logger);

            var saleOrderQuery = saleOrderQueryDataAccess.Get(saleOrderQueryID);

            var invoiceIssuerDataAccess = new InvoiceIssuerDataAccess(installAttributes, logger);

            // Summaries are read for source Sale with the same ID. When the list has entries its
            // last element is attached; when it is null or empty the order is returned without
            // one.
            var invoiceIssueSummaries = invoiceIssuerDataAccess.GetInvoiceIssueSummaryList(InvoiceSourceEnum.Sale, saleOrderQueryID);

            if (invoiceIssueSummaries != null && invoiceIssueSummaries.Count > 0)
            {
                saleOrderQuery.SaleOrderInvoiceIssueSummary = invoiceIssueSummaries.Last();
            }

            return saleOrderQuery;
        }

        public PagedList<SaleOrderQuery> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, int? employeeID = null, int? clientID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null)
        {
            var saleOrderQueryDataAccess = new SaleOrderQueryDataAccess(installAttributes, logger);

            return saleOrderQueryDataAccess.GetPagedList(page, pageSize, searchString, employeeID, clientID, issueDateFrom, issueDateTo, deliveryDateFrom, deliveryDateTo);
        }

        public byte[] Export(DownloadFileInfo downloadFileInfo, string searchTerm = null, int? employeeID = null, int? clientID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null)
        {           //Plan a tabela com o nome das colunas e sua ordem
            NPOI.SS.UserModel.IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            // The fixed text is 21 characters and the date adds 10, giving 31 in all, which is the
            // longest sheet name Excel accepts.
            var sheet = workbook.CreateSheet($"Pedidos de Venda até {DateTime.Now.Date.ToString("dd-MM-yyyy")}");

            var initRow = 0;

            //Primeira linha do documento
            var xlsxPalette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? GetXlsxPalette() : null;

            // Only the palette for the chosen format is built, because GetPalette casts the
            // workbook to HSSFWorkbook.
            var palette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? null : GetPalette(workbook);

            var row = sheet.CreateRow(initRow);

            //Estilo do título
            var titleHeaderFont = workbook.CreateFont();

            titleHeaderFont.FontHeightInPoints = 12;
            titleHeaderFont.FontName = "Arial";
            titleHeaderFont.IsBold = true;

            var titleHeaderFontStyle = workbook.CreateCellStyle();

            // SeaGreen is not one of the slots GetPalette remaps, so both formats use the
            // library's own colour for that index.
            titleHeaderFontStyle.FillForegroundColor = HSSFColor.SeaGreen.Index;
            titleHeaderFontStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
            titleHeaderFontStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            titleHeaderFontStyle.SetFont(titleHeaderFont);


            // grayStyle receives the 255,255,255 shade in both formats, through xlsxPalette[5] or
            // the White slot.
            var grayStyle = workbook.CreateCellStyle();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                ((XSSFCellStyle)grayStyle).SetFillForegroundColor(xlsxPalette[5]);
            else
                grayStyle.FillForegroundColor = palette.GetColor(HSSFColor.White.Index).Indexed;
            grayStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;

            var whiteStype = workbook.CreateCellStyle();

            // whiteStype receives the 230,230,230 shade, through xlsxPalette[4] or the
            // Grey25Percent slot.
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                ((XSSFCellStyle)whiteStype).SetFillForegroundColor(xlsxPalette[4]);
            else
                whiteStype.FillForegroundColor = palette.GetColor(HSSFColor.Grey25Percent.Index).Indexed;

            whiteStype.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;

            var headerCells = new List<ExportColumnInfo>();
            headerCells.Add(new ExportColumnInfo() { Name = "Número" });
            headerCells.Add(new ExportColumnInfo() { Name = "Status" });
            headerCells.Add(new ExportColumnInfo() { Name = "Status da Entrega" });
            headerCells.Add(new ExportColumnInfo() { Name = "Status do Pagamento" }); 
            headerCells.Add(new ExportColumnInfo() { Name = "Cliente" });
            headerCells.Add(new ExportColumnInfo() { Name = "CPF/CNPJ" });
            headerCells.Add(new ExportColumnInfo() { Name = "Data Emissão" });
            headerCells.Add(new ExportColumnInfo() { Name = "Data de Faturamento" });
            headerCells.Add(new ExportColumnInfo() { Name = "Data de Entrega" });
            headerCells.Add(new ExportColumnInfo() { Name = "Valor Total" });
            headerCells.Add(new ExportColumnInfo() { Name = "N° da NF" });
            headerCells.Add(new ExportColumnInfo() { Name = "Série" });
            headerCells.Add(new ExportColumnInfo() { Name = "Chave de Acesso" });
            headerCells.Add(new ExportColumnInfo() { Name = "Forma de Pagamento" });
            headerCells.Add(new ExportColumnInfo() { Name = "Valor do Pagamento" });
            headerCells.Add(new ExportColumnInfo() { Name = "Canal" });

            //Percorre a planilha e insere a tabela com os nomes das colunas
            for (int j = 0; j < headerCells.Count; j++)
            {
                var cell = row.CreateCell(j);
                cell.SetCellValue(headerCells[j].Name);
                cell.CellStyle = titleHeaderFontStyle;
            }

            var saleOrders = new SaleOrderQueryDataAccess(installAttributes, logger).Export(searchTerm, employeeID, clientID, issueDateFrom, issueDateTo, deliveryDateFrom, deliveryDateTo);

            // Collects every record whose SaleOrderID occurs more than once; the sub-row expansion
            // below takes its invoices and payments from this pool.
            var duplicatedRows = saleOrders.GroupBy(x => x.SaleOrderID).Where(x => x.Count() > 1).SelectMany(x => x).ToList();
            
            // rowNumber also gets reassigned inside the loop, which skips the remaining records of
            // an order once they have been folded into sub-rows.
            for (int rowNumber = 0; rowNumber < saleOrders.Count; rowNumber++)
            {
                var saleOrder = saleOrders[rowNumber];

                initRow++;

                row = sheet.CreateRow(initRow);

                // Even order IDs get whiteStype and odd IDs get grayStyle, so orders 41 and 42
                // differ in fill while orders 40 and 42 share one.
                var currentStyle = saleOrder.SaleOrderID % 2 == 0 ? whiteStype : grayStyle;

                row.RowStyle = currentStyle;

                row.CreateCell(0).SetCellValue(saleOrder.SaleOrderID);
                row.CreateCell(1).SetCellValue(saleOrder.SaleOrderStatus);
                row.CreateCell(2).SetCellValue(saleOrder.DeliveryStatus);
                row.CreateCell(3).SetCellValue(saleOrder.PaymentStatus);
                row.CreateCell(4).SetCellValue(saleOrder.Client);
                row.CreateCell(5).SetCellValue(saleOrder.DocumentNumber);
                row.CreateCell(6).SetCellValue(saleOrder.IssueDate.ToString("dd/MM/yyyy"));
                row.CreateCell(7).SetCellValue(saleOrder.BillingDate.ToString("dd/MM/yyyy"));
                row.CreateCell(8).SetCellValue(saleOrder.DeliveryDate.ToString("dd/MM/yyyy"));
                row.CreateCell(9).SetCellValue((double)saleOrder.ValueTotal);
                row.CreateCell(10).SetCellValue(saleOrder.Invoice);
                row.CreateCell(11).SetCellValue(saleOrder.InvoiceSerie);
                row.CreateCell(12).SetCellValue(saleOrder.DANFE);
                row.CreateCell(13).SetCellValue(saleOrder.PaymentMethod);
                row.CreateCell(14).SetCellValue((double)saleOrder.PaymentValue);
                row.CreateCell(15).SetCellValue(saleOrder.SaleOrigin);

                // RowStyle only applies to cells that do not exist yet, so each created cell is
                // styled as well.
                foreach (var cell in row.Cells)
                {
                    cell.CellStyle = currentStyle;
                }

                // Expansion runs only when another record of the same order has a larger
                // RowNumber, so an order with a single record keeps the plain row written above.
                if (duplicatedRows.Where(x => x.SaleOrderID == saleOrder.SaleOrderID && x.RowNumber > saleOrder.RowNumber).Count() > 0)
                {
                    // Invoices are grouped by number and series, and payments by method and value,
                    // so repeated pairs collapse into one entry; the first record of each group
                    // supplies the values, including DANFE.
                    var notesFiscais = duplicatedRows.Where(x => x.SaleOrderID == saleOrder.SaleOrderID).GroupBy(x => new { x.Invoice, x.InvoiceSerie }).Select(x => x).ToList();

                    var paymentMethods = duplicatedRows.Where(x => x.SaleOrderID == saleOrder.SaleOrderID).GroupBy(x => new { x.PaymentMethod, x.PaymentValue }).Select(x => x).ToList();

                    // The order needs as many rows as the longer list: 2 invoices and 3 payments
                    // give 3 rows, and the third row shows only payment columns.
                    var maxSubRows = Math.Max(notesFiscais.Count, paymentMethods.Count);

                    for (int j = 0; j < maxSubRows; j++)
                    {
                        // Sub-row 0 reuses the main row and overwrites its invoice and payment
                        // cells, while later sub-rows are new rows holding only columns 10 to 14.
                        if (j != 0)
                        {
                            row = sheet.CreateRow(++initRow);

                            row.RowStyle = currentStyle;
                        }


                        if (j <= notesFiscais.Count-1)
                        {
                            row.CreateCell(10).SetCellValue(notesFiscais[j].First().Invoice);
                            row.CreateCell(11).SetCellValue(notesFiscais[j].First().InvoiceSerie);
                            row.CreateCell(12).SetCellValue(notesFiscais[j].First().DANFE);
                        }

                        if (j <= paymentMethods.Count-1)
                        {
                            row.CreateCell(13).SetCellValue(paymentMethods[j].First().PaymentMethod);
                            row.CreateCell(14).SetCellValue((double)paymentMethods[j].First().PaymentValue);
                        }

                        

                        foreach (var cell in row.Cells)
                        {
                            cell.CellStyle = currentStyle;
                        }
                        

                    }

                    // Jumps to the next different order, assuming records arrive grouped and in
                    // RowNumber order. The first record with another SaleOrderID and a larger
                    // RowNumber is found by its 1-based index, and subtracting 2 leaves rowNumber
                    // just before its 0-based position so the loop increment lands on it. With
                    // records A, A, B, B has index 3, rowNumber becomes 1, and the increment makes
                    // it 2.
                    rowNumber = saleOrders.Select((value, index) => new { value, index= (index + 1) }).Where(pair => pair.value.SaleOrderID != saleOrder.SaleOrderID && pair.value.RowNumber > saleOrder.RowNumber).Select(pair => pair.index).FirstOrDefault() - 2;

                    // FirstOrDefault gives 0 when no later order exists, so the -2 result becomes
                    // Count and the loop ends.
                    if (rowNumber < 0) rowNumber = saleOrders.Count;
                }
            }
            

            // Adds rows with a space in the first two columns until row index 20 exists; when the
            // orders and sub-rows reach row 20 or beyond, nothing is added.
            while (initRow < 20)
            {
                initRow++;
                row = sheet.CreateRow(initRow);

                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Column widths are sized only after all rows, including sub-rows, are written, so
            // they fit the widest value in each column.
            for (int j = 0; j < headerCells.Count; j++)
            {
                sheet.AutoSizeColumn(j);
            }

            byte[] completeFile;

            using (var stream = new System.IO.MemoryStream())
            {
                // The workbook is written into memory and copied out as the returned byte array.
                workbook.Write(stream);
                completeFile = stream.ToArray();
            }

            return completeFile;
        }

        private HSSFPalette GetPalette(NPOI.SS.UserModel.IWorkbook workbook)
        {
            // The custom palette is shared by the whole workbook, so these six remapped slots
            // define the greys the row styles above resolve to.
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
        /// Positions matter to callers: Export reads index 4, which is 230,230,230, and index 5,
        /// which is 255,255,255.
        /// </summary>
        private XSSFColor[] GetXlsxPalette()
        {
            //This solution is tempory because the NPOI dependence
            var paleta = new XSSFColor[]
                         {
                             new XSSFColor(new byte[] { 132, 132, 132 }),
                             new XSSFColor(new byte[] { 164, 164, 164 }),
                             new XSSFColor(new byte[] { 189, 189, 189 }),
                             new XSSFColor(new byte[] { 216, 216, 216 }),
                             new XSSFColor(new byte[] { 230, 230, 230 }),
                             new XSSFColor(new byte[] { 255, 255, 255 })
                         };

            return paleta;
        }
    }
}
