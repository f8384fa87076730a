/*
 * Reads pending delivery records through PendingDeliveryDataAccess, either as a paged list or as a
 * full filtered list that is written out as a spreadsheet. The install attributes and logger given
 * to the constructor are handed to a new data-access instance on every call, so the class keeps no
 * other state between calls. Export builds one sheet: a styled header row, one row per record,
 * blank filler rows, then auto-sized columns, and returns the serialized workbook bytes.
 */
namespace RalsaZo.Business.Stock
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Models.Common;
    using DataAccess;
    using Erp.Interfaces.Logging;
    using RalsaZo.Models.Stock;
    using DataAccess.Stock;
    using NPOI.HSSF.UserModel;
    using NPOI.HSSF.Util;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;
    using Library;

    public class PendingDeliveryBusiness
    {
        private readonly InstallAttributes _installAttributes;
        private readonly ILogger _logger;

        public PendingDeliveryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            _installAttributes = installAttributes;
            _logger = logger;
        }


        /// <summary>
        /// Forwards every filter unchanged to a fresh data-access instance; with no arguments it
        /// asks for page 1 with 20 rows per page.
        /// </summary>
        public PagedList<PendingDelivery> GetPagedList(int page = 1, int pageSize = 20, string searchString = null,
            int? employeeID = null, int? clientID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, int? itemID = null, int? saleOrderID = null, string barCode = null)
        {
            return new PendingDeliveryDataAccess(_installAttributes, _logger)
                .GetPagedList(page, pageSize, searchString, employeeID, clientID, issueDateFrom, issueDateTo, deliveryDateFrom, deliveryDateTo, itemID, saleOrderID, barCode);
        }

        public byte[] Export(DownloadFileInfo downloadFileInfo, DateTime? startDate, DateTime? endDate, int clientID = 0, int ItemID = 0, int SaleOrderID = 0, string searchString = "")
        {
            // The default is the legacy HSSF (.xls) format. Only DownloadFileTypesEnum.Xlsx
            // switches to XSSF (.xlsx). The caller must label the returned bytes to match the
            // chosen format.
            IWorkbook objHSSFWorkbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                objHSSFWorkbook = new XSSFWorkbook();
            }

            var sheet = objHSSFWorkbook.CreateSheet("Plan 1");

            var row_index = 0;
            var hssfrow = sheet.CreateRow(row_index);

            // The bold font and header style are created once and shared by every header cell, so
            // the workbook holds a single header style.
            var cellFont = objHSSFWorkbook.CreateFont();
            cellFont.FontHeightInPoints = 12;
            cellFont.FontName = "Arial";
            cellFont.IsBold = true;

            var headerDataCellStyle = objHSSFWorkbook.CreateCellStyle();
            headerDataCellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            headerDataCellStyle.FillPattern = FillPattern.SolidForeground;
            headerDataCellStyle.Alignment = HorizontalAlignment.Center;
            headerDataCellStyle.SetFont(cellFont);

            // The order of this list sets the column indexes 0 to 7 used for each data row below,
            // so a column added or moved here must also be changed in the row cells.
            var columns = new List<ExportColumnInfo>();

            columns.Add(new ExportColumnInfo { Name = "Pedido" });
            columns.Add(new ExportColumnInfo { Name = "Data" });
            columns.Add(new ExportColumnInfo { Name = "Data De Entrega"});
            columns.Add(new ExportColumnInfo { Name = "Cliente" });
            columns.Add(new ExportColumnInfo { Name = "Item" });
            columns.Add(new ExportColumnInfo { Name = "Quantidade" });
            columns.Add(new ExportColumnInfo { Name = "Recebido" });
            columns.Add(new ExportColumnInfo { Name = "Media" });


            #region Header Collumns

            for (int i = 0; i < columns.Count; i++)
            {
                var hssfrowHeader = hssfrow.CreateCell(i);
                hssfrowHeader.SetCellValue(columns[i].Name);
                hssfrowHeader.CellStyle = headerDataCellStyle;
            }

            #endregion

            #region "Preenche Dados"

            // The filter values are passed to List as received, including the 0 and empty-string
            // defaults.
            var listaDP = new PendingDeliveryDataAccess(_installAttributes, _logger).List(startDate, endDate, clientID, ItemID, SaleOrderID, searchString);
            foreach (var md in listaDP)
            {
                row_index++;
                hssfrow = sheet.CreateRow(row_index);
                hssfrow.CreateCell(0).SetCellValue(md.SaleOrderID);
                // Dates are written as dd/MM/yyyy text, so these cells hold strings and not
                // spreadsheet date values.
                hssfrow.CreateCell(1).SetCellValue(md.IssueDate.ToString("dd/MM/yyyy"));
                hssfrow.CreateCell(2).SetCellValue(md.DeliveryDate.ToString("dd/MM/yyyy"));
                hssfrow.CreateCell(3).SetCellValue(md.ClientName);
                hssfrow.CreateCell(4).SetCellValue(md.ItemName);
                // Numeric cells in NPOI take a double, hence the casts on the quantity columns.
                hssfrow.CreateCell(5).SetCellValue((double)md.SaleQuantity);
                hssfrow.CreateCell(6).SetCellValue((double)md.SaleReceived);
                hssfrow.CreateCell(7).SetCellValue((double)md.SaleBalance);
            }

            // Pads the sheet to at least 20 rows after the header. For example, 3 records leave
            // row_index at 3, so rows 4 to 20 are added as 17 filler rows. With 20 or more
            // records, no filler rows are added.
            while (row_index < 20)
            {
                row_index++;
                hssfrow = sheet.CreateRow(row_index);
                // Only the first two cells of each filler row get a single space.
                hssfrow.CreateCell(0).SetCellValue(" ");
                hssfrow.CreateCell(1).SetCellValue(" ");
            }

            #endregion

            //
            // Ajusta o tamanho da coluna de acordo com o conteúdo
            //
            for (int i = 0; i < columns.Count; i++)
            {
                sheet.AutoSizeColumn(i);
            }

            byte[] result;

            using (var file = new MemoryStream())
            {
                // Serializes the whole workbook into memory, and ToArray copies the bytes out
                // before the stream is disposed.
                objHSSFWorkbook.Write(file);

                result = file.ToArray();
            }

            return result;
        }

    }
}
