/*
 * Stock movement history for the current install: a paged list, a spreadsheet export, and the
 * available quantity of an item at a location, each read through StockRoomDataAccess. Export
 * writes the movement rows matching the given filters into an NPOI workbook whose format follows
 * downloadFileInfo, then returns the file bytes.
 */
using RalsaZo.Business.Fiscal;
using RalsaZo.DataAccess.Stock;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Security;
using RalsaZo.Models.Stock;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalsaZo.Business.Stock
{
    public class StockRoomBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public StockRoomBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public PagedList<StockMovementRoom> GetPagedList(int page = 1, int pageSize = 20, int? type = null, string itemName = null, int? locationID = null)
        {
            return new StockRoomDataAccess(installAttributes, logger).GetPagedList(page, pageSize, type, itemName, locationID);
        }

        public byte[] Export(DownloadFileInfo downloadFileInfo, string searchTerm = null, int? itemID = null, int? movementTypeID = null, int? stockLocationID = null, DateTime? movementDateFrom = null, DateTime? movementDateTo = null)
        {
            // Defaults to the .xls format; only DownloadFileTypesEnum.Xlsx switches to .xlsx. Both
            // formats share the IWorkbook calls below, so the rest of the method does not depend
            // on the format.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            var sheet1 = wb.CreateSheet("Plan 1");

            int rowIndex = 0;
            var row = sheet1.CreateRow(rowIndex);

            var font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            var headerCellStyle = wb.CreateCellStyle();
            headerCellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerCellStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
            headerCellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            headerCellStyle.SetFont(font);

            // No widths are set here; the columns are sized from their content after all rows are
            // written.
            List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo() { Name = "Data" });
            columns.Add(new ExportColumnInfo() { Name = "Tipo" });
            columns.Add(new ExportColumnInfo() { Name = "Item" });
            columns.Add(new ExportColumnInfo() { Name = "Quantidade" });
            columns.Add(new ExportColumnInfo() { Name = "Nota Fiscal" });
            columns.Add(new ExportColumnInfo() { Name = "Local de Estoque" });

            for (int x = 0; x < columns.Count; x++)
            {
                var cell = row.CreateCell(x);
                cell.SetCellValue(columns[x].Name);
                cell.CellStyle = headerCellStyle;
            }

            // ToArray runs the query fully before any row is written.
            var result = new StockRoomDataAccess(installAttributes, logger).Export(searchTerm, itemID, movementTypeID, stockLocationID, movementDateFrom, movementDateTo).ToArray();

            foreach (var data in result)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);

                // The date is written as text in day/month/year form, so the cell holds a string
                // rather than a date value.
                row.CreateCell(0).SetCellValue(data.MovementDate.ToString("dd/MM/yyyy"));
                row.CreateCell(1).SetCellValue(data.MovementType);
                row.CreateCell(2).SetCellValue(data.Item);
                row.CreateCell(3).SetCellValue(data.MovementQuantity);
                // The invoice number is written as a number when present and as empty text when
                // missing, so this column mixes numeric and text cells.
                if (data.InvoiceNumber.HasValue)
                {
                    row.CreateCell(4).SetCellValue((double)data.InvoiceNumber);
                }
                else
                {
                    row.CreateCell(4).SetCellValue("");
                }                
                row.CreateCell(5).SetCellValue(data.StockLocation);
            }

            // Pads to at least 21 rows, as in the stock query export; with 3 data rows, rows 4 to
            // 20 get blank first and second cells.
            while (rowIndex < 20)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int x = 0; x < columns.Count; x++)
            {
                // Autosizing runs after the data and padding rows, so each width reflects the
                // longest value in its column.
                sheet1.AutoSizeColumn(x);
            }

            using (var ms = new MemoryStream())
            {
                wb.Write(ms);
                return ms.ToArray();
            }
        }

        public decimal GetItemAvailableStockByLocation(int itemID, int? itemGridID, int stockLocationID)
        {
            return new StockRoomDataAccess(installAttributes, logger).GetItemAvailableStockByLocation(itemID, itemGridID, stockLocationID);
        }
    }
}
