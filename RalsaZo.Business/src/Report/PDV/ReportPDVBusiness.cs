/*
 * Produces the point-of-sale operational audit report, either as a list of records or as a
 * spreadsheet file. Both paths first widen the given dates to whole days. They then pass the
 * range, with the cancellation, transfer and operator filters, to a new ReportPDVDataAccess. The
 * export lays out a styled header row, one row per record, a total row and blank padding rows,
 * then returns the workbook serialized to bytes. The class keeps only the install attributes and
 * logger, which it hands to each data access object it creates.
 */
using RalsaZo.DataAccess.Report.PDV;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using System;
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.IO;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Report.PDV
{
    public class ReportPDVBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Stores the settings and logger that every method passes on to the data access layer;
        /// nothing else is held between calls.
        /// </summary>
        public ReportPDVBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ReportPDVOperationalAudit> ListReportPDVOperationalAudit(DateTime startDate, DateTime endDate, bool? CancellationReasons, bool? TransferReasons, int? operatorId)
        {
            // Drops the time from the start and moves the end to 23:59:59.997 of its own day, so
            // records from the whole end day are included; an end date at 15:00 becomes
            // 23:59:59.997 of that same date.
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            var reportPDVDataAccess = new ReportPDVDataAccess(installAttributes, logger);
            return reportPDVDataAccess.ListReportPDVOperationalAudit(startDate,endDate,CancellationReasons,TransferReasons,operatorId);
        }


        public byte[] ExportReportPDVOperationalAudit(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool? CancellationReasons, bool? TransferReasons, int? operatorId, bool? HasTip) {
            // The export calls the data access directly rather than going through
            // ListReportPDVOperationalAudit, so it repeats the same whole-day widening here.
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            // Starts with the older .xls format; only the Xlsx file type switches to an .xlsx
            // workbook, so any other type yields .xls bytes.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx) {
                wb = new XSSFWorkbook();
            }

            var sheet = wb.CreateSheet("Plan 1");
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

            var headers = new List<ExportColumnInfo>();
            headers.Add(new ExportColumnInfo { Name = "Data", Width = 25 });
            headers.Add(new ExportColumnInfo { Name = "Operador", Width = 25 });
            headers.Add(new ExportColumnInfo { Name = "Motivo", Width = 40 });
            headers.Add(new ExportColumnInfo { Name = "Produto", Width = 40 });
            headers.Add(new ExportColumnInfo { Name = "Qtd", Width = 25 });
            headers.Add(new ExportColumnInfo { Name = "V. Unitário", Width = 25 });
            headers.Add(new ExportColumnInfo { Name = "V. Total", Width = 25 });

            // Header cells take their names from the column list in order, so the data cells below
            // must be written in that same order.
            for (int i = 0; i < headers.Count; i++) {
                var cell = row.CreateCell(i);
                cell.SetCellValue(headers[i].Name);
                cell.CellStyle = headerCellStyle;
            }

            var reportPDVDataAccess = new ReportPDVDataAccess(installAttributes, logger);
            var list = reportPDVDataAccess.ListReportPDVOperationalAudit(startDate, endDate, CancellationReasons, TransferReasons, operatorId);


            double totalGeral = 0;
            double qtdGeral = 0;

            foreach (var item in list) {
                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                int cellIndex = 0;
                // Each record fills the seven columns in header order. Quantity and prices are
                // written as numbers, and the quantity and total sums build up for the total row.
                row.CreateCell(cellIndex++).SetCellValue(item.OrderDate.ToString("dd/MM/yyyy HH:mm:ss"));
                row.CreateCell(cellIndex++).SetCellValue(item.Operator);
                row.CreateCell(cellIndex++).SetCellValue(item.Reason);
                row.CreateCell(cellIndex++).SetCellValue(item.Product);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Quantity);
                row.CreateCell(cellIndex++).SetCellValue((double)item.ItemPrice);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Total);
                qtdGeral += (double)item.Quantity;
                totalGeral += (double)item.Total;
            }

            // The total row goes directly after the last record, at index record count plus one;
            // with no records it sits at index 1. Its sums are written as N2-formatted text rather
            // than numbers, so the separators follow the current culture.
            rowIndex++;

            row = sheet.CreateRow(rowIndex);
            row.CreateCell(0).SetCellValue("Total ");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("");
            row.CreateCell(4).SetCellValue(qtdGeral.ToString("N2"));
            row.CreateCell(5).SetCellValue("");
            row.CreateCell(6).SetCellValue(totalGeral.ToString("N2"));
            //ajuste da tabela
            while (rowIndex < 20) {
                // Adds rows until index 20 is reached, which gives the sheet at least 21 rows.
                // With 5 records the total row is at 6, and rows 7 to 20 get a space in their
                // first two cells; with 19 or more records nothing is added.
                rowIndex++;
                row = sheet.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            //Defini tamanho das colunas
            for (int i = 0; i < headers.Count; i++) {
                // NPOI measures column width in 1/256 of a character, so a Width of 25 becomes
                // 6400.
                sheet.SetColumnWidth(i, headers[i].Width * 256);
            }

            byte[] result;
            using (var memory = new MemoryStream()) {
                // The whole workbook is written into memory and copied out as an array before the
                // stream is disposed.
                wb.Write(memory);
                result = memory.ToArray();
            }

            return result;
        }
    }
}
