/*
 * Lists suppliers with consigned purchases over a date range and exports them as a single-sheet
 * spreadsheet. Both public methods widen the range to whole days before querying. The export calls
 * the list method, so the same widening runs twice and leaves the values unchanged. The export
 * builds a styled header row, one row per supplier and a green total row holding the supplier
 * count, then returns the workbook serialized to bytes.
 */
using RalsaZo.DataAccess.Report.Supplier;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace RalsaZo.Business.Report.Supplier
{
    public class ReportSupplierBusiness
    {
        /// <summary>
        /// The class keeps no other state; each call builds its own data access object from these
        /// two fields.
        /// </summary>
        readonly InstallAttributes installAttributes;
        readonly Erp.Interfaces.Logging.ILogger logger;
        public ReportSupplierBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ReportSupplierPurchaseConsigned> ListReportSupplierPurchaseConsigned(DateTime startDate, DateTime endDate)
        {
            // Dropping the time part makes the range start at midnight, so records from earlier in
            // the start day are included.
            startDate = startDate.Date;
            // The end becomes 23:59:59.997 on its own day, so an end date passed as midnight still
            // covers that whole day; any time part the caller passed is discarded.
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);
            return new ReportSupplierDataAccess(installAttributes, logger).ListReportSupplierPurchaseConsigned(startDate, endDate);
        }

        public byte[] ExportReportSupplierPurchaseConsigned(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate)
        {
            // The .xls format is the default, and only an Xlsx request switches to the .xlsx
            // workbook; every later NPOI call works through IWorkbook either way.
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                workbook = new XSSFWorkbook();
            }

            var sheet = workbook.CreateSheet("Fornecedores_Consignado");
            // RowIndex tracks the last created row. Row 0 is the header, suppliers fill rows 1 to
            // N, and the total row lands at N+1.
            int RowIndex = 0, x;
            var row = sheet.CreateRow(RowIndex);
            IFont fHeader = workbook.CreateFont();
            fHeader.FontHeightInPoints = 12;
            fHeader.FontName = "Arial";
            fHeader.IsBold = true;

            ICellStyle styleHeader = workbook.CreateCellStyle();
            styleHeader.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            styleHeader.FillPattern = FillPattern.SolidForeground;
            styleHeader.Alignment = HorizontalAlignment.Center;
            styleHeader.SetFont(fHeader);

            // This style shares the bold header font but right-aligns, so the label and count in
            // the total row sit against the right edge of their cells.
            ICellStyle styleTotalfooter = workbook.CreateCellStyle();
            styleTotalfooter.FillForegroundColor = IndexedColors.LightGreen.Index;
            styleTotalfooter.FillPattern = FillPattern.SolidForeground;
            styleTotalfooter.Alignment = HorizontalAlignment.Right;
            styleTotalfooter.SetFont(fHeader);

            // The order of this list must match the cell order in the data loop below. Width is
            // counted in characters and is applied only after all rows are written.
            var columns = new List<ExportColumnInfo>() {
                new ExportColumnInfo { Name = "Id", Width = 10, },
                new ExportColumnInfo { Name = "Tipo", Width = 20, },
                new ExportColumnInfo { Name = "Fornecedor", Width = 40, },
                new ExportColumnInfo { Name = "Apelido", Width = 40, },
                new ExportColumnInfo { Name = "Documento", Width = 25, },
                new ExportColumnInfo { Name = "Celular", Width = 15, },
                new ExportColumnInfo { Name = "Telefone", Width = 15, },
                new ExportColumnInfo { Name = "E-mail", Width = 35, },
                new ExportColumnInfo { Name = "Site", Width = 35, },
            };

            for (x = 0; x < columns.Count; x++)
            {
                var cell = row.CreateCell(x);
                cell.SetCellValue(columns[x].Name);
                cell.CellStyle = styleHeader;
            }

            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);
            var reportSupplierPurchaseConsignedList = ListReportSupplierPurchaseConsigned(startDate, endDate);

            int count = 0;
            foreach (var reportSupplierPurchaseConsigned in reportSupplierPurchaseConsignedList)
            {
                var supplier = reportSupplierPurchaseConsigned.Supplier;

                RowIndex++;
                row = sheet.CreateRow(RowIndex);
                int cellIndex = 0;
                row.CreateCell(cellIndex++).SetCellValue(supplier.SupplierID);
                row.CreateCell(cellIndex++).SetCellValue(supplier.SupplierType.Name);
                row.CreateCell(cellIndex++).SetCellValue(supplier.OfficialName);
                row.CreateCell(cellIndex++).SetCellValue(supplier.Name);
                // The document cell shows Cpf and falls back to Cnpj only when Cpf is null, so an
                // empty but non-null Cpf still wins.
                row.CreateCell(cellIndex++).SetCellValue(supplier.Cpf ?? supplier.Cnpj);
                row.CreateCell(cellIndex++).SetCellValue(supplier.Mobile);
                row.CreateCell(cellIndex++).SetCellValue(supplier.Phone);
                row.CreateCell(cellIndex++).SetCellValue(supplier.Email);
                row.CreateCell(cellIndex++).SetCellValue(supplier.Site);
                // count always equals the number of data rows written. For an empty list it stays
                // 0, and the total row sits directly under the header at row 1.
                count++;
            }

            RowIndex++;
            row = sheet.CreateRow(RowIndex);
            // The empty cells exist so the footer style loop below has cells to colour. It only
            // touches cells that were created, so without these, columns 0 to 6 would stay
            // unshaded.
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("");
            row.CreateCell(4).SetCellValue("");
            row.CreateCell(5).SetCellValue("");
            row.CreateCell(6).SetCellValue("");
            row.CreateCell(7).SetCellValue("Total de fornecedores com compra consignada");
            row.CreateCell(8).SetCellValue(count);
            foreach (var cell in row.Cells)
            {
                cell.CellStyle = styleTotalfooter;
            }

            for (x = 0; x < columns.Count; x++)
            {
                // NPOI column widths are in 1/256 of a character, so a Width of 40 becomes 10240.
                sheet.SetColumnWidth(x, columns[x].Width * 256);
            }

            byte[] file;
            using (var ms = new MemoryStream())
            {
                // The whole workbook is serialized into memory and returned as a byte array. The
                // stream is disposed once the bytes are copied out.
                workbook.Write(ms);
                file = ms.ToArray();
            }

            return file;
        }
    }
}
