/*
 * Produces the consigned purchase report as a list or as a spreadsheet file for a date range
 * widened to whole days. Both paths create a ReportPurchaseDataAccess from the stored install
 * attributes and logger and fetch their rows through it. Below one row per order, the export adds
 * a green total row for the consigned amount. After two blank rows, it adds a small summary block
 * with the number of orders and the average consigned value. It then pads to at least 21 rows,
 * sets the column widths and returns the workbook as bytes.
 */
using RalsaZo.DataAccess.Report.Purchase;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using System;
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.IO;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Report.Purchase
{
    public class ReportPurchaseBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ReportPurchaseBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ReportPurchaseConsigned> ListReportPurchaseConsigned(DateTime startDate, DateTime endDate)
        {
            // The start is cut to midnight and the end is moved to 23:59:59.997 of its own day, so
            // the whole end date is covered.
            startDate = startDate.Date;
            endDate = new DateTime( endDate.Year,  endDate.Month,  endDate.Day, 23, 59, 59, 997);

            var reportDataAccess = new ReportPurchaseDataAccess(installAttributes, logger);
            return reportDataAccess.ListReportPurchaseConsigned(startDate, endDate);
        }

        public byte[] ExportReportPurchaseConsigned(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate) 
        {
            // An .xls workbook is the default; only the Xlsx file type produces .xlsx.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx) {
                wb = new XSSFWorkbook();
            }

            var sheet = wb.CreateSheet("Consignação");
            int rowIndex = 0;
            IRow row = sheet.CreateRow(rowIndex);

            IFont headerFont = wb.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            var headerCellStyle = wb.CreateCellStyle();
            headerCellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerCellStyle.FillPattern = FillPattern.SolidForeground;
            headerCellStyle.Alignment = HorizontalAlignment.Center;
            headerCellStyle.SetFont(headerFont);

            var totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(headerFont);

            var headers = new List<ExportColumnInfo> {
                new ExportColumnInfo { Name = "Pedido", Width = 15 },
                new ExportColumnInfo { Name = "Fornecedor", Width = 40 },
                new ExportColumnInfo { Name = "Data pedido", Width = 25 },
                new ExportColumnInfo { Name = "Data consignação", Width = 25 },
                new ExportColumnInfo { Name = "Total pedido", Width = 25 },
                new ExportColumnInfo { Name = "Total consignado", Width = 25 },
            };

            for (int i = 0; i < headers.Count; i++) {
                var cell = row.CreateCell(i);
                cell.SetCellValue(headers[i].Name);
                cell.CellStyle = headerCellStyle;
            }


            // Repeats the whole-day widening, since the export calls the data access directly
            // rather than through ListReportPurchaseConsigned.
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            var reportDataAccess = new ReportPurchaseDataAccess(installAttributes, logger);
            var list = reportDataAccess.ListReportPurchaseConsigned(startDate, endDate);


            double total = 0;
            int count = 0;

            foreach (var item in list) {
                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                int cellIndex = 0;
                row.CreateCell(cellIndex++).SetCellValue(item.OrderId);
                row.CreateCell(cellIndex++).SetCellValue(item.SupplierName);
                row.CreateCell(cellIndex++).SetCellValue(item.OrderDate.ToString("dd/MM/yyyy HH:mm:ss"));
                row.CreateCell(cellIndex++).SetCellValue(item.ConsignmentDate.ToString("dd/MM/yyyy HH:mm:ss"));
                // Both order totals are written as N2-formatted text, so these columns hold
                // strings, not numbers.
                row.CreateCell(cellIndex++).SetCellValue(item.TotalOrdered.ToString("N2"));
                row.CreateCell(cellIndex++).SetCellValue(item.TotalConsigned.ToString("N2"));

                // Only the consigned total is summed, together with the order count; the ordered
                // totals are not added up.
                total = total + (double)item.TotalConsigned;
                count++;
            }


            // The total row follows the last order; its label sits in column 4 and the consigned
            // sum, as N2 text, in column 5, with all six cells styled green.
            rowIndex++;
            row = sheet.CreateRow(rowIndex);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("");
            row.CreateCell(4).SetCellValue("Total das compras consignadas");
            row.CreateCell(5).SetCellValue(total.ToString("N2"));

            foreach (var cell in row.Cells) {
                cell.CellStyle = totalCellStyle;
            }


            // The count check avoids dividing by zero, so an empty list averages to 0. For
            // example, 3 orders consigning 300 in total give 100.00.
            var totalAvg = count > 0 ? (total / count) : 0;

            // Three steps from the total row leave two empty rows before the summary header; with
            // 2 orders the total is at row 3 and the summary header at row 6.
            rowIndex++;
            rowIndex++;
            rowIndex++;
            row = sheet.CreateRow(rowIndex);
            row.CreateCell(0).SetCellValue("QUANTIDADE DE COMPRAS CONSIGNADAS");
            row.CreateCell(1).SetCellValue("VALOR MÉDIO CONSIGNADO");

            foreach (var cell in row.Cells) {
                cell.CellStyle = headerCellStyle;
            }

            rowIndex++;
            row = sheet.CreateRow(rowIndex);
            // The count is written as a number, while the average is written as N2 text.
            row.CreateCell(0).SetCellValue(count);
            row.CreateCell(1).SetCellValue(totalAvg.ToString("N2"));

            foreach (var cell in row.Cells) {
                cell.CellStyle = totalCellStyle;
            }
            //ajuste da tabela
            while (rowIndex < 20) {
                // Pads to row index 20 only if the summary ended above it. With 2 orders the
                // summary values are at row 7, so rows 8 to 20 get spaces in their first two
                // cells.
                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            //Defini tamanho das colunas
            for (int i = 0; i < headers.Count; i++) {
                // Only the six header columns get widths, in 1/256 of a character; the summary
                // text in columns 0 and 1 uses those same widths.
                sheet.SetColumnWidth(i, headers[i].Width * 256);
            }

            byte[] result;
            using (var memory = new MemoryStream()) {
                wb.Write(memory);
                result = memory.ToArray();
            }

            return result;
        }

    }
}
