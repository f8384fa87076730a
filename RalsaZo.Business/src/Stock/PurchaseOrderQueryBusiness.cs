/*
 * Builds an .xls or .xlsx spreadsheet of purchase orders and returns it as bytes, and passes
 * single-record and paged lookups straight through to PurchaseOrderQueryDataAccess. Each call
 * creates a new data access object from the stored installAttributes and logger, so no query state
 * is kept between calls. Export writes a bold header row, then one row per exported order, then
 * blank padding rows up to row 20, and finally serializes the workbook. GetPalette and
 * GetXlsxPalette supply the same six grey shades for the two formats.
 */
using System;
using System.Collections.Generic;
using RalsaZo.DataAccess.Stock;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Stock;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Stock
{
    public class PurchaseOrderQueryBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PurchaseOrderQueryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;

            this.logger = logger;
        }

        public PurchaseOrderQuery Get(int purchaseOrderQueryID)
        {
            var purchaseOrderQueryDataAccess = new PurchaseOrderQueryDataAccess(installAttributes, logger);

            return purchaseOrderQueryDataAccess.Get(purchaseOrderQueryID);
        }

        /// <summary>
        /// The defaults ask for the first page of 20 rows with no filters, and every argument is
        /// forwarded unchanged, so paging and filtering rules are decided by the data access layer.
        /// </summary>
        public PagedList<PurchaseOrderQuery> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, int? employeeID = null, int? supplierID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null)
        {
            var purchaseOrderQueryDataAccess = new PurchaseOrderQueryDataAccess(installAttributes, logger);

            return purchaseOrderQueryDataAccess.GetPagedList(page, pageSize, searchString, employeeID, supplierID, issueDateFrom, issueDateTo, deliveryDateFrom, deliveryDateTo);
        }

        public byte[] Export(DownloadFileInfo downloadFileInfo, string supplierName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null)
        {           //Plan a tabela com o nome das colunas e sua ordem
            // The workbook starts as HSSF, the binary .xls format, and is replaced by an XSSF
            // .xlsx workbook only when the requested type is Xlsx, so any other file type produces
            // .xls.
            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            var sheet = workbook.CreateSheet("Plan 1");

            var initRow = 0;

            //Primeira linha do documento
            var xlsxPalette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? GetXlsxPalette() : null;

            // Only one palette is built per call, because GetPalette casts the workbook to
            // HSSFWorkbook and would throw on an XSSF workbook.
            var palette = downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx ? null : GetPalette(workbook);

            var row = sheet.CreateRow(initRow);

            //Estilo do título
            var titleHeaderFont = workbook.CreateFont();

            titleHeaderFont.FontHeightInPoints = 12;
            titleHeaderFont.FontName = "Arial";
            titleHeaderFont.IsBold = true;

            var titleHeaderFontStyle = workbook.CreateCellStyle();

            // GetPalette has already remapped the Grey25Percent slot for .xls, so there the header
            // fill renders as RGB 230,230,230, while .xlsx resolves the index through its built-in
            // colours.
            titleHeaderFontStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            titleHeaderFontStyle.FillPattern = FillPattern.SolidForeground;
            titleHeaderFontStyle.Alignment = HorizontalAlignment.Center;
            titleHeaderFontStyle.SetFont(titleHeaderFont);

            var grayStyle = workbook.CreateCellStyle();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                ((XSSFCellStyle)grayStyle).SetFillForegroundColor(xlsxPalette[5]);
            else
                grayStyle.FillForegroundColor = palette.GetColor(HSSFColor.White.Index).Indexed;

            grayStyle.FillPattern = FillPattern.SolidForeground;

            var whiteStype = workbook.CreateCellStyle();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                ((XSSFCellStyle)whiteStype).SetFillForegroundColor(xlsxPalette[4]);
            else
                whiteStype.FillForegroundColor = palette.GetColor(HSSFColor.Grey25Percent.Index).Indexed;

            whiteStype.FillPattern = FillPattern.SolidForeground;

            var headerCells = new List<ExportColumnInfo>();
            headerCells.Add(new ExportColumnInfo() { Name = "Fornecedor" });
            headerCells.Add(new ExportColumnInfo() { Name = "Data de emissão" });
            headerCells.Add(new ExportColumnInfo() { Name = "Data de entrega" });

            //Percorre a planilha e insere a tabela com os nomes das colunas
            for (int j = 0; j < headerCells.Count; j++)
            {
                // Header cells take their column index from their list position, so the order of
                // headerCells sets the column order that the data cells below must match.
                var cell = row.CreateCell(j);
                cell.SetCellValue(headerCells[j].Name);
                cell.CellStyle = titleHeaderFontStyle;
            }

            var purchaseOrderQueries = new PurchaseOrderQueryDataAccess(installAttributes, logger).Export(issueDateFrom, issueDateTo);

            for (int c = 0; c < purchaseOrderQueries.Count; c++)
            {
                // initRow is advanced before each CreateRow, so row 0 stays the header and the
                // first order lands on row 1.
                initRow++;

                var purchaseOrderQuery = purchaseOrderQueries[c];

                row = sheet.CreateRow(initRow);

                row.CreateCell(0).SetCellValue(purchaseOrderQuery.SupplierName);
                // Dates are written as dd/MM/yyyy text rather than spreadsheet date values, so
                // these cells sort and filter as strings.
                row.CreateCell(1).SetCellValue(purchaseOrderQuery.IssueDate.ToString("dd/MM/yyyy"));
                row.CreateCell(2).SetCellValue(purchaseOrderQuery.DeliveryDate.ToString("dd/MM/yyyy"));
            }

            // Pads the sheet until row index 20 exists, putting a single space in the first two
            // columns: with 3 orders initRow ends at 3 and rows 4 to 20 are added, while 20 or
            // more orders add nothing.
            while (initRow < 20)
            {
                initRow++;
                row = sheet.CreateRow(initRow);

                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int j = 0; j < headerCells.Count; j++)
            {
                sheet.AutoSizeColumn(j);
            }

            byte[] completeFile;

            using (var stream = new System.IO.MemoryStream())
            {
                // Writing into a memory stream and copying it out with ToArray yields the finished
                // file bytes before the stream is disposed.
                workbook.Write(stream);
                completeFile = stream.ToArray();
            }

            return completeFile;
        }

        private HSSFPalette GetPalette(IWorkbook workbook)
        {
            // Changing the custom palette alters how each listed index renders throughout this
            // workbook, turning the six slots into grey shades from 132 to 255.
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
        /// Callers pick colours by array position: index 4 is RGB 230,230,230 and index 5 is
        /// 255,255,255. Reordering the array therefore changes the styles that use them.
        /// </summary>
        private XSSFColor[] GetXlsxPalette()
        {
            //132 132 132
            //164 164 164
            //189 189 189
            //216 216 216
            //230 230 230
            //255 255 255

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
