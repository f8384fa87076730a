/*
 * Builds stock reports: the list methods pass query results from ReportStockDataAccess straight
 * back, and the export methods lay the same kinds of data into an NPOI spreadsheet and return the
 * file's bytes. Each call creates its own data access object from the stored install attributes
 * and logger, so no other state is kept between calls. The cost Kardex is the one report that is
 * computed here: ListReportStockKardexCost groups movement rows per item and works out running
 * balances and in/out totals, and its export reads that computed result rather than raw rows. Each
 * export picks .xls or .xlsx from the download info, writes a header row, data rows and a totals
 * row, sets column widths and serializes the workbook to a byte array.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess.Report.Stock;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Report;
using RalsaZo.Models.Security;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Report.Stock
{
    /// <summary>
    /// Stateless apart from the two constructor values. Any method can be called on its own, in any
    /// order, and repeated calls query the data again.
    /// </summary>
    public class ReportStockBusiness
    {
        /// <summary>
        /// Handed unchanged to every ReportStockDataAccess and PermissionConfigurationBusiness this
        /// class creates. Nothing here reads it directly.
        /// </summary>
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Only stores the two dependencies. No data access object is created until a report method
        /// runs.
        /// </summary>
        public ReportStockBusiness(RalsaZo.Models.Common.InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the data access rows for the date range as they come, with no grouping or
        /// totals. ExportReportStockKardex issues the same query on its own and does not call this
        /// method.
        /// </summary>
        public List<RalsaZo.Models.Report.ReportStockKardex> ListReportStockKardex(System.DateTime startDate, System.DateTime endDate)
        {
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);

            return reportStockDataAccess.ListReportStockKardex(startDate, endDate);
        }

        /// <summary>
        /// Writes one sheet: a header row, one row per Kardex line, a totals row, then blank
        /// padding rows. The data is queried again inside this method, so the file can differ from
        /// an earlier ListReportStockKardex result if stock changed in between.
        /// </summary>
        public byte[] ExportReportStockKardex(RalsaZo.Models.Common.DownloadFileInfo downloadFileInfo, System.DateTime startDate, System.DateTime endDate)
        {
            // Any FileType other than Xlsx keeps the HSSF (.xls) workbook. The workbook is settled
            // before any font or style is created, because NPOI fonts and styles belong to the
            // workbook that made them.
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                //XSSFWorkbook é para o formato XLSX.
                workbook = new XSSFWorkbook();
            }

            // Row index 0 is the header. Each data row increments `rowIndex` before `CreateRow`, so data
            // starts at row 1 and the totals row follows the last item directly.
            ISheet sheet1 = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;
            IRow row = sheet1.CreateRow(rowIndex);

            // One bold 12 pt font shared by the header style and the totals style.
            IFont fontH = workbook.CreateFont();
            fontH.FontHeightInPoints = 12;
            fontH.FontName = "Arial";
            fontH.IsBold = true;

            // Grey solid fill, centered. Used only for the header cells.
            ICellStyle styleh = workbook.CreateCellStyle();
            styleh.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleh.FillPattern = FillPattern.SolidForeground;
            styleh.Alignment = HorizontalAlignment.Center;
            styleh.SetFont(fontH);

            // Light green solid fill, right aligned. Applied afterwards to every cell of the
            // totals row.
            ICellStyle styleb = workbook.CreateCellStyle();
            styleb.FillForegroundColor = HSSFColor.LightGreen.Index;
            styleb.FillPattern = FillPattern.SolidForeground;
            styleb.Alignment = HorizontalAlignment.Right;
            styleb.SetFont(fontH);



            // The order of this list fixes the header text, the column widths, and the cell order
            // the data loop must follow. Adding a column means adding a matching cell at the same
            // position in the loop and in the totals row.
            List<ExportColumnInfo> collumns = new List<ExportColumnInfo>();
            collumns.Add(new ExportColumnInfo() { Name = "Categoria", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Subcategoria", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Produto", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Cód.Barras", Width = 30 });
            collumns.Add(new ExportColumnInfo() { Name = "Inicial", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Compras", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Vendas", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Entradas", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Saídas", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Saldo", Width = 25 });

            // Fills row 0, which was created above, so the header sits before any data row.
            for (int i = 0; i < collumns.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(collumns[i].Name);
                cell.CellStyle = styleh;
            }



            // A new data access object per call, built from the same install attributes and logger
            // the constructor stored.
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);
            List<ReportStockKardex> list = reportStockDataAccess.ListReportStockKardex(startDate, endDate);
            // Running sums use double because each cell value is cast from the item's property to
            // double before it is written. The sums are built from those casts.
            double totalInitial = 0;
            double totalPurchase = 0;
            double totalSale = 0;
            double totalInput = 0;
            double totalOutput = 0;
            double totalAvailable = 0;
            // An empty list writes no data rows, so the totals row lands at index 1 with all sums
            // at zero.
            foreach (var item in list)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                int cellIndex = 0;

                row.CreateCell(cellIndex++).SetCellValue(item.Category);
                row.CreateCell(cellIndex++).SetCellValue(item.Subcategory);
                row.CreateCell(cellIndex++).SetCellValue(item.Product);
                row.CreateCell(cellIndex++).SetCellValue(item.Barcode);
                // The numeric columns are written as real number cells, so the spreadsheet can
                // sort and sum them. The totals row below mixes kinds: column 4 is numeric and the
                // rest are text.
                row.CreateCell(cellIndex++).SetCellValue((double)item.Initial);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Purchase);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Sale);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Input);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Output);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Available);

                totalInitial += (double)item.Initial;
                totalPurchase += (double)item.Purchase;
                totalSale += (double)item.Sale;
                totalInput += (double)item.Input;
                totalOutput += (double)item.Output;
                totalAvailable += (double)item.Available;
            }
            // The totals row comes directly after the last data row, or right after the header
            // when the list is empty.
            rowIndex++;
            row = sheet1.CreateRow(rowIndex);
            // Empty strings are written so that these cells exist; the styling loop below only
            // reaches cells that exist, and the green fill spans all ten columns because of them.
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("Totais ");
            // Column 4 gets the raw double. Columns 5 to 9 get N2 text, which uses the thread's
            // current culture for separators, so for example 1234.5 may appear as "1,234.50" or
            // "1.234,50".
            row.CreateCell(4).SetCellValue(totalInitial);
            row.CreateCell(5).SetCellValue(totalPurchase.ToString("N2"));
            row.CreateCell(6).SetCellValue(totalSale.ToString("N2"));
            row.CreateCell(7).SetCellValue(totalInput.ToString("N2"));
            row.CreateCell(8).SetCellValue(totalOutput.ToString("N2"));
            row.CreateCell(9).SetCellValue(totalAvailable.ToString("N2"));

            // row.Cells holds only the cells created just above (columns 0 to 9), so exactly those
            // get the totals style.
            foreach (var buf in row.Cells)
            {
                buf.CellStyle = styleb;
            }

            // Adds blank rows until index 20. For example, with three items the totals sit at row
            // 4 and rows 5 to 20 are added. Each padding row has spaces in columns 0 and 1 only.
            // When the report already reaches row 20, nothing is added.
            while (rowIndex < 20)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // NPOI widths are in 1/256 of a character, so a width of 40 becomes 10240 units.
            for (int i = 0; i < collumns.Count; i++)
            {
                sheet1.SetColumnWidth(i, collumns[i].Width * 256);
            }

            //Escreve o arquivo

            byte[] fileExcelBytesArray;
            // The workbook is serialized fully into memory and copied out with ToArray before the
            // stream is disposed. The caller receives a standalone byte array.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                workbook.Write(memoryStream);
                fileExcelBytesArray = memoryStream.ToArray();
            }

            return fileExcelBytesArray;
        }

        /// <summary>
        /// Fetches the filtered movement rows, groups them per ItemID and walks each group in
        /// order. It fills the running balance fields and the per-item in/out totals on the row
        /// objects themselves, and those rows become the item's Rows list.
        /// ExportReportStockKardexCost depends on the fields computed here.
        /// </summary>
        public ReportStockKardexCost ListReportStockKardexCost(System.DateTime startDate, System.DateTime endDate, int? categoryID, int? subcategoryID, int? itemID, int? supplierID, int? stockLocation, bool pdv, bool erp, bool ecommerce)
        {
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);

            // The filters are passed through unchanged. How the nullable IDs and the three channel
            // flags narrow the query is decided by the data access layer.
            var rows = reportStockDataAccess.ListReportStockKardexCost(startDate, endDate, categoryID, subcategoryID, itemID, supplierID, stockLocation, pdv, erp, ecommerce);
            ReportStockKardexCost list = new ReportStockKardexCost();
            // Only the date part of each bound is printed, as day/month/year, so any time of day
            // in startDate or endDate is dropped from the title.
            list.Description = "Relatório Kardex de " + startDate.Date.ToString("dd/MM/yyyy") + " até " + endDate.Date.ToString("dd/MM/yyyy");

            // LINQ GroupBy keeps groups in the order each ItemID first appears and keeps rows
            // within a group in their original order. The running balance therefore follows the
            // row order the data access call returns.
            foreach (var itemRows in rows.GroupBy(x => x.ItemID))
            {
                var firstRow = itemRows.First();

                // Name, ID and barcode come from the group's first row only. Total starts as a
                // fresh object, so each item's sums begin at zero.
                ReportStockKardexCostItem itemReportStockKardexCostItem = new ReportStockKardexCostItem
                {
                    ItemName = firstRow.ItemName,
                    ItemID = firstRow.ItemID,
                    Barcode = firstRow.Barcode,
                    Total = new ReportStockKardexCostTotal()
                };

                // The opening balance comes from the first row's InitialStock and InitialCost.
                // Values carried on later rows of the same item are not used as a starting point.
                decimal lastResultAmount = firstRow.InitialStock;
                decimal lastResultUnityValue = firstRow.InitialCost;
                decimal lastTotalValue = lastResultAmount * lastResultUnityValue;

                // Worked example: InitialStock 10 at cost 5, then an input of 4 (factor 1) and an
                // output of 3 (factor -1). Balances go 10 to 14 to 11. Row 1 gets PreviousAmount
                // 10 and PreviousTotalValue 50. Row 2 gets PreviousAmount 14, and its
                // PreviousTotalValue is row 1's ResultTotalValue.
                foreach (var row in itemRows)
                {
                    // The factor signs the movement. A factor of 0, or any other value, scales the
                    // amount accordingly; with 0 the balance stays unchanged.
                    lastResultAmount += row.Amount * row.InputOutputFactor;

                    row.ResultAmount = lastResultAmount;
                    // The unit value is the row's own AverageCostValue from the data, not a figure
                    // derived from the running balance. ResultTotalValue is the new balance
                    // multiplied by that cost.
                    row.ResultUnitValue = row.AverageCostValue;
                    row.ResultTotalValue = row.ResultAmount * row.ResultUnitValue;

                    // PreviousAmount is the balance before this row's movement, and
                    // PreviousTotalValue is the balance total before it. PreviousUnitValue always
                    // repeats the item's initial cost.
                    row.PreviousAmount = lastResultAmount - row.Amount * row.InputOutputFactor;
                    row.PreviousUnitValue = firstRow.InitialCost;
                    row.PreviousTotalValue = lastTotalValue;
                    // Carries this row's resulting total forward, so the next row's
                    // PreviousTotalValue is the value after this movement.
                    lastTotalValue = row.ResultTotalValue;

                    // Only factors of exactly 1 or -1 add to the totals. Rows with any other
                    // factor change the balance but appear in neither the income nor the outcome
                    // totals.
                    if (row.InputOutputFactor == 1)
                    {
                        itemReportStockKardexCostItem.Total.TotalAmountIncome = itemReportStockKardexCostItem.Total.TotalAmountIncome + row.Amount;
                        itemReportStockKardexCostItem.Total.TotalIncome = itemReportStockKardexCostItem.Total.TotalIncome + row.TotalValue;
                    }
                    else if (row.InputOutputFactor == -1)
                    {
                        itemReportStockKardexCostItem.Total.TotalAmountOutcome = itemReportStockKardexCostItem.Total.TotalAmountOutcome + row.Amount;
                        itemReportStockKardexCostItem.Total.TotalOutcome = itemReportStockKardexCostItem.Total.TotalOutcome + row.TotalValue;
                    }

                    // The first row keeps the InitialStock it came with, because the starting
                    // balance above was read from it. Each later row gets the balance before its
                    // own movement, rebuilt from ResultAmount. In the example above, row 2 gets 11
                    // + 3 = 14.
                    if (itemReportStockKardexCostItem.Rows.Count > 0)
                    {
                        if (row.InputOutputFactor == 1)
                        {
                            row.InitialStock = row.ResultAmount - row.Amount;
                        }
                        else if (row.InputOutputFactor == -1)
                        {
                            row.InitialStock = row.ResultAmount + row.Amount;
                        }
                    }


                    // The same row object from the data access result is stored, so the fields set
                    // above are what callers and the export see.
                    itemReportStockKardexCostItem.Rows.Add(row);
                }


                var rowLast = itemReportStockKardexCostItem.Rows.Last();

                // One entry per distinct ItemID, in first-appearance order. An empty row set
                // returns a result with only the description filled in.
                list.Items.Add(itemReportStockKardexCostItem);
            }

            return list;
        }

        /// <summary>
        /// Produces a landscape sheet with a two-row banner for Entrada, Saída and Saldo, a column
        /// header row, one row per computed movement, and a totals row. The data comes from
        /// ListReportStockKardexCost, so the balances shown are the ones computed there.
        /// </summary>
        public byte[] ExportReportStockKardexCost(RalsaZo.Models.Common.DownloadFileInfo downloadFileType, System.DateTime startDate, System.DateTime endDate, int? categoryID, int? subcategoryID, int? itemID, int? supplierID, int? stockLocation, bool pdv, bool erp, bool ecommerce)
        {
            // The same format choice as the other exports. Everything below is created from the
            // workbook that is finally chosen.
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileType.FileType == DownloadFileTypesEnum.Xlsx)
            {
                //XSSFWorkbook é para o formato XLSX.
                workbook = new XSSFWorkbook();
            }

            // fontH is bold for the banner, the headers and the totals; fontC is regular 11 pt for
            // the data rows.
            IFont fontH = workbook.CreateFont();
            fontH.FontHeightInPoints = 12;
            fontH.FontName = "Arial";
            fontH.IsBold = true;

            IFont fontC = workbook.CreateFont();
            fontC.FontHeightInPoints = 11;
            fontC.FontName = "Arial";
            fontC.IsBold = false;

            // Centered both ways with thin borders. Used for the banner row and the column header
            // row.
            ICellStyle styleBorderAlignment = workbook.CreateCellStyle();
            styleBorderAlignment.BorderBottom = BorderStyle.Thin;
            styleBorderAlignment.BorderLeft = BorderStyle.Thin;
            styleBorderAlignment.BorderRight = BorderStyle.Thin;
            styleBorderAlignment.BorderTop = BorderStyle.Thin;
            styleBorderAlignment.Alignment = HorizontalAlignment.Center;
            styleBorderAlignment.VerticalAlignment = VerticalAlignment.Center;
            styleBorderAlignment.SetFont(fontH);

            // Despite its name, this style aligns right. It gives the data rows thin borders and
            // the regular font.
            ICellStyle styleBorderAlignmentLeft = workbook.CreateCellStyle();
            styleBorderAlignmentLeft.BorderBottom = BorderStyle.Thin;
            styleBorderAlignmentLeft.BorderLeft = BorderStyle.Thin;
            styleBorderAlignmentLeft.BorderRight = BorderStyle.Thin;
            styleBorderAlignmentLeft.BorderTop = BorderStyle.Thin;
            styleBorderAlignmentLeft.Alignment = HorizontalAlignment.Right;
            styleBorderAlignmentLeft.SetFont(fontC);

            // Grey fill with borders, right aligned and bold. Used only for the totals row.
            ICellStyle styleh = workbook.CreateCellStyle();
            styleh.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleh.FillPattern = FillPattern.SolidForeground;
            styleh.BorderBottom = BorderStyle.Thin;
            styleh.BorderLeft = BorderStyle.Thin;
            styleh.BorderRight = BorderStyle.Thin;
            styleh.BorderTop = BorderStyle.Thin;
            styleh.Alignment = HorizontalAlignment.Right;
            styleh.SetFont(fontH);

            // Fifteen columns: six descriptive ones, then three Qtd./Vl. Unit./Vl. Total groups at
            // indexes 6–8, 9–11 and 12–14. These indexes must match the merged regions and the
            // cell layout in the row loop.
            List<ExportColumnInfo> collumns = new List<ExportColumnInfo>();
            collumns.Add(new ExportColumnInfo() { Name = "Produto", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Data Contábil", Width = 20 });
            collumns.Add(new ExportColumnInfo() { Name = "Data Consolida", Width = 20 });
            collumns.Add(new ExportColumnInfo() { Name = "Tipo Movimentação", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Nº NF", Width = 10 });
            collumns.Add(new ExportColumnInfo() { Name = "Fornecedor", Width = 30 });
            collumns.Add(new ExportColumnInfo() { Name = "Qtd.", Width = 10 });
            collumns.Add(new ExportColumnInfo() { Name = "Vl. Unit.", Width = 15 });
            collumns.Add(new ExportColumnInfo() { Name = "Vl. Total", Width = 15 });
            collumns.Add(new ExportColumnInfo() { Name = "Qtd.", Width = 10 });
            collumns.Add(new ExportColumnInfo() { Name = "Vl. Unit.", Width = 15 });
            collumns.Add(new ExportColumnInfo() { Name = "Vl. Total", Width = 15 });
            collumns.Add(new ExportColumnInfo() { Name = "Qtd.", Width = 10 });
            collumns.Add(new ExportColumnInfo() { Name = "Vl. Unit.", Width = 15 });
            collumns.Add(new ExportColumnInfo() { Name = "Vl. Total", Width = 15 });

            // The computed report is built before the sheet exists, so a failure in the query or
            // in the calculation leaves no partial workbook behind.
            ReportStockKardexCost list = ListReportStockKardexCost(startDate, endDate, categoryID, subcategoryID, itemID, supplierID, stockLocation, pdv, erp, ecommerce);
            int rowIndex = 0;

            // Narrow margins and landscape orientation affect printing only. Cell content is
            // unchanged.
            ISheet sheet1 = workbook.CreateSheet("Kardex (Custo)");
            sheet1.SetMargin(MarginType.TopMargin, 0.25);
            sheet1.SetMargin(MarginType.RightMargin, 0.25);
            sheet1.SetMargin(MarginType.BottomMargin, 0.25);
            sheet1.SetMargin(MarginType.LeftMargin, 0.10);
            sheet1.PrintSetup.Landscape = true;

            // Banner row 0. The labels sit in the first cell of each block (columns 6, 9 and 12),
            // which is the cell a merged region displays.
            IRow row = sheet1.CreateRow(rowIndex);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(6).SetCellValue("Entrada");
            row.CreateCell(9).SetCellValue("Saída");
            row.CreateCell(12).SetCellValue("Saldo");
            // Creates any missing cells up to column 14 and gives all fifteen the bordered,
            // centered style before the regions are merged.
            PaintRow(row, styleBorderAlignment, collumns.Count);

            // Each region spans rows 0 and 1, and together the regions cover columns 0–5, 6–8,
            // 9–11 and 12–14. Row 1 is never created; the merge covers it.
            sheet1.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex + 1, 0, 5));
            sheet1.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex + 1, 6, 8));
            sheet1.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex + 1, 9, 11));
            sheet1.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex + 1, 12, 14));

            // Skips row 1, which lies inside the merged banner, so the column headers go in row 2
            // and the data starts at row 3.
            rowIndex += 2;
            row = sheet1.CreateRow(rowIndex);

            // The header loop writes a label into every one of the fifteen cells, including the
            // repeated Qtd./Vl. labels under each banner block.
            for (int i = 0; i < collumns.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(collumns[i].Name);
                cell.CellStyle = styleBorderAlignment;
            }

            // Grand totals across all items, summed from each item's Total rather than recomputed
            // from the rows.
            decimal fimamount = 0;
            decimal firealvalue = 0;
            decimal fouamount = 0;
            decimal founrealvalue = 0;

            // Items and their rows come out in the order ListReportStockKardexCost produced, so
            // the rows of one item stay together on the sheet.
            foreach (var item in list.Items)
            {
                item.Barcode.Replace('/', ' ');
                foreach (var dataReport in item.Rows)
                {

                    int i = 0;
                    // The pre-increment puts the first data row at index 3, just after the header
                    // row at 2.
                    row = sheet1.CreateRow(++rowIndex);
                    row.CreateCell(i++).SetCellValue(dataReport.ItemName);
                    // Both dates are written as text with the time included, not as date cells.
                    row.CreateCell(i++).SetCellValue(dataReport.FinancialDate.ToString("dd/MM/yyyy HH:mm:ss"));
                    row.CreateCell(i++).SetCellValue(dataReport.ConsolidationDate.ToString("dd/MM/yyyy HH:mm:ss"));
                    row.CreateCell(i++).SetCellValue(dataReport.MovementDescription);
                    row.CreateCell(i++).SetCellValue(dataReport.InvoiceNumber.ToString());
                    row.CreateCell(i++).SetCellValue(dataReport.SupplierName);

                    // Factor 1 fills the Entrada block and factor -1 the Saída block. Any other
                    // factor leaves both blocks blank. Each branch creates six cells, so the
                    // balance block always starts at column 12.
                    if (dataReport.InputOutputFactor == 1)
                    {
                        row.CreateCell(i++).SetCellValue(dataReport.Amount.ToString("N3"));
                        row.CreateCell(i++).SetCellValue(dataReport.UnitValue.ToString("N2"));
                        row.CreateCell(i++).SetCellValue(dataReport.TotalValue.ToString("N2"));
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(string.Empty);
                    }
                    else if (dataReport.InputOutputFactor == -1)
                    {
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(dataReport.Amount.ToString("N3"));
                        row.CreateCell(i++).SetCellValue(dataReport.UnitValue.ToString("N2"));
                        row.CreateCell(i++).SetCellValue(dataReport.TotalValue.ToString("N2"));
                    }
                    else
                    {
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(string.Empty);
                        row.CreateCell(i++).SetCellValue(string.Empty);
                    }

                    // The Saldo block is filled for every row whatever its factor. It shows the
                    // running balance and its value computed in ListReportStockKardexCost; the
                    // unit column reads AverageCostValue, which equals the ResultUnitValue set
                    // there.
                    row.CreateCell(i++).SetCellValue(dataReport.ResultAmount.ToString("N3"));
                    row.CreateCell(i++).SetCellValue(dataReport.AverageCostValue.ToString("N2"));
                    row.CreateCell(i++).SetCellValue(dataReport.ResultTotalValue.ToString("N2"));

                    // Makes sure all fifteen cells exist and carry the data style; cells skipped
                    // above would otherwise have no border.
                    PaintRow(row, styleBorderAlignmentLeft, collumns.Count);
                }

                // Per-item totals only include rows with a factor of 1 or -1, so these grand
                // totals match the Entrada and Saída blocks on the sheet.
                fimamount += item.Total.TotalAmountIncome;
                firealvalue += item.Total.TotalIncome;
                fouamount += item.Total.TotalAmountOutcome;
                founrealvalue += item.Total.TotalOutcome;
            }

            // PaintRow runs first so that all fifteen cells exist; the GetCell calls below depend
            // on that and would get null without it.
            row = sheet1.CreateRow(++rowIndex);
            PaintRow(row, styleh, collumns.Count);
            // The label goes in column 1. Totals sit in the quantity and total-value columns of
            // the Entrada block (6, 8) and the Saída block (9, 11); the unit-value and Saldo
            // columns stay blank but styled.
            row.GetCell(1).SetCellValue("Totais:");
            row.GetCell(6).SetCellValue(fimamount.ToString("N3"));
            row.GetCell(8).SetCellValue(firealvalue.ToString("N3"));
            row.GetCell(9).SetCellValue(fouamount.ToString("N3"));
            row.GetCell(11).SetCellValue(founrealvalue.ToString("N3"));



            // A blank row, a page break after it, and another blank row end the sheet, so anything
            // printed after the totals starts on a new page.
            sheet1.CreateRow(++rowIndex);
            sheet1.SetRowBreak(rowIndex);
            sheet1.CreateRow(++rowIndex);

            // The same width conversion as the other exports: for example, 15 × 256 = 3840 units
            // for the value columns.
            for (int i = 0; i < collumns.Count; i++)
            {
                sheet1.SetColumnWidth(i, collumns[i].Width * 256);
            }

            //Escreve o arquivo
            byte[] fileExcelBytesArray;
            // Serialized into memory; the stream is disposed once the bytes are copied.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                workbook.Write(memoryStream);
                fileExcelBytesArray = memoryStream.ToArray();
            }

            return fileExcelBytesArray;
        }

        /// <summary>
        /// For columns 0 to columnCount - 1, reuses each existing cell or creates an empty one,
        /// then sets the given style. Values already in the cells are kept, so it can run before or
        /// after values are written. A count of zero leaves the row untouched.
        /// </summary>
        public void PaintRow(IRow row, ICellStyle style, int columnCount)
        {
            for (int i = 0; i < columnCount; i++)
            {
                ICell cell = row.GetCell(i);
                if (cell == null)
                {
                    cell = row.CreateCell(i);
                }
                cell.CellStyle = style;
            }
        }

        /// <summary>
        /// Passes the optional location filter straight to the data access layer and returns its
        /// rows unchanged.
        /// </summary>
        public List<RalsaZo.Models.Report.ReportStockLocationStatus> ListReportStockLocationStatus(int? stockLocationID)
        {
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);

            return reportStockDataAccess.ListReportStockLocationStatus(stockLocationID);
        }

        /// <summary>
        /// Writes the stock-by-location sheet. Whether cost values appear depends on the caller's
        /// permissions: without the location-report permission, the two cost columns show a
        /// placeholder text and the cost totals stay zero.
        /// </summary>
        public byte[] ExportReportStockLocationStatus(RalsaZo.Models.Common.DownloadFileInfo downloadFileInfo, int? stockLocationID, IList<Permission> permissions)
        {
            // The permission lookup runs once per export, before any rows are written, and its
            // result is reused for every row.
            PermissionConfigurationBusiness permissionConfigurationBusiness = new PermissionConfigurationBusiness(installAttributes, logger);
            var hasViewPermissionEstoque = permissionConfigurationBusiness.GetPermissionValue(permissions, EnumPermissions.RelatorioLocalizacaoEstoque);
            // The same .xls/.xlsx choice as the other exports, made before any style is created.
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                //XSSFWorkbook é para o formato XLSX.
                workbook = new XSSFWorkbook();
            }

            ISheet sheet1 = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;
            IRow row = sheet1.CreateRow(rowIndex);

            IFont fontH = workbook.CreateFont();
            fontH.FontHeightInPoints = 12;
            fontH.FontName = "Arial";
            fontH.IsBold = true;

            ICellStyle styleh = workbook.CreateCellStyle();
            styleh.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleh.FillPattern = FillPattern.SolidForeground;
            styleh.Alignment = HorizontalAlignment.Center;
            styleh.SetFont(fontH);

            ICellStyle styleb = workbook.CreateCellStyle();
            styleb.FillForegroundColor = HSSFColor.LightGreen.Index;
            styleb.FillPattern = FillPattern.SolidForeground;
            styleb.Alignment = HorizontalAlignment.Right;
            styleb.SetFont(fontH);



            // Eight columns. The totals row below fills exactly these eight positions in the same
            // order.
            List<ExportColumnInfo> collumns = new List<ExportColumnInfo>();
            collumns.Add(new ExportColumnInfo() { Name = "Produto", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Cód.Barras", Width = 30 });
            collumns.Add(new ExportColumnInfo() { Name = "Localização", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Quantidade", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Custo Unitário (R$)", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Custo Total (R$)", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Venda Unitário (R$)", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Venda Total (R$)", Width = 25 });

            for (int i = 0; i < collumns.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(collumns[i].Name);
                cell.CellStyle = styleh;
            }

            // A fresh query, separate from any earlier ListReportStockLocationStatus call.
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);
            List<ReportStockLocationStatus> list = reportStockDataAccess.ListReportStockLocationStatus(stockLocationID);
            // Besides totals, unit cost and unit sale value are also summed across rows, so their
            // totals are sums of per-unit prices, not averages.
            double totalStock = 0; //Quantidade
            double totalUnitCost = 0; //Custo Unitário (R$)
            double totalCost = 0; //Custo Total (R$)
            double totalUnitSaleValue = 0; //Venda Unitário (R$)
            double totalSaleValue = 0; //Venda Total (R$)
            foreach (var item in list)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                int cellIndex = 0;

                row.CreateCell(cellIndex++).SetCellValue(item.Product);
                row.CreateCell(cellIndex++).SetCellValue(item.Barcode);
                row.CreateCell(cellIndex++).SetCellValue(item.Location);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Stock);
                totalStock += (double)item.Stock;
                // When this check fails, each row gets "Protegido" in both cost cells, the cost
                // sums are never added to, and the totals row shows 0.00 for those columns.
                if (hasViewPermissionEstoque != null && !hasViewPermissionEstoque.CanView.Equals(null))
                {
                    row.CreateCell(cellIndex++).SetCellValue((double)item.Cost);
                    row.CreateCell(cellIndex++).SetCellValue((double)item.TotalCost);
                    totalUnitCost += (double)item.Cost;
                    totalCost += (double)item.TotalCost;
                }
                else
                {
                    row.CreateCell(cellIndex++).SetCellValue("Protegido");
                    row.CreateCell(cellIndex++).SetCellValue("Protegido");
                }
                // Sale values and their totals are written whatever the permission result.
                row.CreateCell(cellIndex++).SetCellValue((double)item.SaleValue);
                row.CreateCell(cellIndex++).SetCellValue((double)item.TotalSaleValue);

                totalUnitSaleValue += (double)item.SaleValue;
                totalSaleValue += (double)item.TotalSaleValue;
            }
            // Totals follow the last data row directly, or the header when the list is empty.
            rowIndex++;
            row = sheet1.CreateRow(rowIndex);
            int totalsCellIndex = 0;
            // `totalsCellIndex` walks columns 0 to 7 to line the totals up with the eight headers.
            row.CreateCell(totalsCellIndex).SetCellValue("");
            totalsCellIndex++;
            row.CreateCell(totalsCellIndex).SetCellValue("");
            totalsCellIndex++;
            row.CreateCell(totalsCellIndex).SetCellValue("Totais ");
            totalsCellIndex++;
            row.CreateCell(totalsCellIndex).SetCellValue(totalStock.ToString("N2"));
            totalsCellIndex++;
            row.CreateCell(totalsCellIndex).SetCellValue(totalUnitCost.ToString("N2"));
            totalsCellIndex++;
            row.CreateCell(totalsCellIndex).SetCellValue(totalCost.ToString("N2"));
            totalsCellIndex++;
            row.CreateCell(totalsCellIndex).SetCellValue(totalUnitSaleValue.ToString("N2"));
            totalsCellIndex++;
            row.CreateCell(totalsCellIndex).SetCellValue(totalSaleValue.ToString("N2"));

            // Styles only the eight cells created above, giving the whole totals row the green
            // fill.
            foreach (var col in row.Cells)
            {
                col.CellStyle = styleb;
            }

            // Pads to row 20 with blank rows, as the other simple exports do. For example, with
            // five items the totals are at row 6 and rows 7 to 20 are added.
            while (rowIndex < 20)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Widths come from the same list that produced the headers, so they stay in step with
            // the columns.
            for (int i = 0; i < collumns.Count; i++)
            {
                sheet1.SetColumnWidth(i, collumns[i].Width * 256);
            }

            //Escreve o arquivo

            byte[] fileExcelBytesArray;
            // The finished workbook is returned as bytes; nothing is written to disk.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                workbook.Write(memoryStream);
                fileExcelBytesArray = memoryStream.ToArray();
            }

            return fileExcelBytesArray;
        }

        /// <summary>
        /// Passes belowZero to the data access layer unchanged; how it selects items is decided
        /// there.
        /// </summary>
        public List<RalsaZo.Models.Report.ReportStockLowStockItems> ListReportStockLowStockItems(int belowZero)
        {
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);

            return reportStockDataAccess.ListReportStockLowStockItems(belowZero);
        }

        /// <summary>
        /// Writes the low-stock sheet with a totals row that sums price and stock and averages the
        /// average-sold column.
        /// </summary>
        public byte[] ExportReportStockLowStockItems(RalsaZo.Models.Common.DownloadFileInfo downloadFileInfo, int belowZero)
        {
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                //XSSFWorkbook é para o formato XLSX.
                workbook = new XSSFWorkbook();
            }

            ISheet sheet1 = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;
            IRow row = sheet1.CreateRow(rowIndex);

            IFont fontH = workbook.CreateFont();
            fontH.FontHeightInPoints = 12;
            fontH.FontName = "Arial";
            fontH.IsBold = true;

            ICellStyle styleh = workbook.CreateCellStyle();
            styleh.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleh.FillPattern = FillPattern.SolidForeground;
            styleh.Alignment = HorizontalAlignment.Center;
            styleh.SetFont(fontH);

            ICellStyle styleb = workbook.CreateCellStyle();
            styleb.FillForegroundColor = HSSFColor.LightGreen.Index;
            styleb.FillPattern = FillPattern.SolidForeground;
            styleb.Alignment = HorizontalAlignment.Right;
            styleb.SetFont(fontH);



            // Six columns. The totals row leaves Custo without a sum and puts the "Totais " label
            // in that column.
            List<ExportColumnInfo> collumns = new List<ExportColumnInfo>();
            collumns.Add(new ExportColumnInfo() { Name = "Produto", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Cód.Barras", Width = 30 });
            collumns.Add(new ExportColumnInfo() { Name = "Custo", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Valor de Venda", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Quantidade", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Qtd.Média Vendida", Width = 25 });

            for (int i = 0; i < collumns.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(collumns[i].Name);
                cell.CellStyle = styleh;
            }

            // The same belowZero value drives this query, so the file matches what
            // ListReportStockLowStockItems would return at this moment.
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);
            List<ReportStockLowStockItems> list = reportStockDataAccess.ListReportStockLowStockItems(belowZero);
            double totalPrice = 0; //Valor de Venda
            double totalStock = 0; //Quantidade
            double totalAverage = 0; //Qtd.Média Vendida

            // Counts only rows whose Average is above zero; it becomes the divisor for the average
            // shown in the totals row.
            int totalCountAverage = 0;
            foreach (var item in list)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                int cellIndex = 0;

                row.CreateCell(cellIndex++).SetCellValue(item.Product);
                row.CreateCell(cellIndex++).SetCellValue(item.Barcode);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Cost);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Price);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Stock);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Average);

                totalPrice += (double)item.Price;
                totalStock += (double)item.Stock;
                totalAverage += (double)item.Average;

                // Rows with an Average of zero or below still add to totalAverage but are not
                // counted.
                if ((double)item.Average > 0)
                {
                    totalCountAverage++;
                }
            }
            rowIndex++;
            row = sheet1.CreateRow(rowIndex);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("Totais ");
            row.CreateCell(3).SetCellValue(totalPrice.ToString("N2"));
            // The stock total is written as a number cell. The price and average totals beside it
            // are N2 text.
            row.CreateCell(4).SetCellValue(totalStock);
            // The divisor falls back to 1 when no row has a positive average. Example: averages 2,
            // 0 and 4 give 6 / 2 = 3.00. With all zeros the result is 0 / 1 = 0.00 and no division
            // by zero occurs.
            row.CreateCell(5).SetCellValue((totalAverage / (totalCountAverage == 0 ? 1 : totalCountAverage)).ToString("N2"));

            foreach (var col in row.Cells)
            {
                col.CellStyle = styleb;
            }

            // Pads to row 20; a list of 19 or more items gets no padding.
            while (rowIndex < 20)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Column widths are applied after all rows exist; the order does not change the
            // result.
            for (int i = 0; i < collumns.Count; i++)
            {
                sheet1.SetColumnWidth(i, collumns[i].Width * 256);
            }

            //Escreve o arquivo

            byte[] fileExcelBytesArray;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                workbook.Write(memoryStream);
                fileExcelBytesArray = memoryStream.ToArray();
            }

            return fileExcelBytesArray;
        }

        /// <summary>
        /// Returns the data access rows as they come. Grouping and proportions, if any, come from
        /// the data layer; only the export adds a per-group summary.
        /// </summary>
        public List<RalsaZo.Models.Report.ReportStockCatalogInStockAbcCurve> ListReportStockCatalogInStockAbcCurve()
        {
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);

            return reportStockDataAccess.ListReportStockCatalogInStockAbcCurve();
        }

        /// <summary>
        /// Writes the per-product table with totals, then a per-group summary block below it, on
        /// the same sheet.
        /// </summary>
        public byte[] ExportReportStockCatalogInStockAbcCurve(RalsaZo.Models.Common.DownloadFileInfo downloadFileInfo)
        {
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                //XSSFWorkbook é para o formato XLSX.
                workbook = new XSSFWorkbook();
            }

            ISheet sheet1 = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;
            IRow row = sheet1.CreateRow(rowIndex);

            // fontH (bold 12 pt) is used for the headers, totals and summary titles, fontC
            // (regular 10 pt) for the summary data rows.
            IFont fontH = workbook.CreateFont();
            IFont fontC = workbook.CreateFont();
            fontH.FontHeightInPoints = 12;
            fontH.FontName = "Arial";
            fontH.IsBold = true;
            fontC.FontHeightInPoints = 10;
            fontC.FontName = "Arial";
            fontC.IsBold = false;

            ICellStyle styleh = workbook.CreateCellStyle();
            styleh.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleh.FillPattern = FillPattern.SolidForeground;
            styleh.Alignment = HorizontalAlignment.Center;
            styleh.SetFont(fontH);

            ICellStyle styleb = workbook.CreateCellStyle();
            styleb.FillForegroundColor = HSSFColor.LightGreen.Index;
            styleb.FillPattern = FillPattern.SolidForeground;
            styleb.Alignment = HorizontalAlignment.Right;
            styleb.SetFont(fontH);

            // White fill with thin borders all around. Applied only to the per-group summary rows.
            ICellStyle stylec = workbook.CreateCellStyle();
            stylec.FillForegroundColor = HSSFColor.White.Index;
            stylec.FillPattern = FillPattern.SolidForeground;
            stylec.Alignment = HorizontalAlignment.Right;
            stylec.BorderLeft = BorderStyle.Thin;
            stylec.BorderTop = BorderStyle.Thin;
            stylec.BorderRight = BorderStyle.Thin;
            stylec.BorderBottom = BorderStyle.Thin;
            stylec.SetFont(fontC);


            // Six columns. The summary block below reuses columns 0 to 2 under its own headers, so
            // its widths come from this list.
            List<ExportColumnInfo> collumns = new List<ExportColumnInfo>();
            collumns.Add(new ExportColumnInfo() { Name = "Produto", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Estoque Atual", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Custo Total", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Valor do Estoque", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "% do Valor Total", Width = 25 });
            collumns.Add(new ExportColumnInfo() { Name = "Grupo", Width = 15 });

            for (int i = 0; i < collumns.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(collumns[i].Name);
                cell.CellStyle = styleh;
            }
            
            // Read once; both the main table and the group summary are built from this same list.
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);
            List<ReportStockCatalogInStockAbcCurve> list = reportStockDataAccess.ListReportStockCatalogInStockAbcCurve();
            double totalCurrentStock = 0; //Estoque Atual
            double totalStockValue = 0; //Valor do Estoque
            double totalStockProportion = 0; //% do Valor Total
            double totalStockCost = 0; //Custo Total
            foreach (var item in list)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                int cellIndex = 0;

                row.CreateCell(cellIndex++).SetCellValue(item.Product);
                // CurrentStock is written and summed without a cast, unlike the other numeric
                // columns.
                row.CreateCell(cellIndex++).SetCellValue(item.CurrentStock);
                row.CreateCell(cellIndex++).SetCellValue((double)item.StockCost);
                row.CreateCell(cellIndex++).SetCellValue((double)item.StockValue);
                row.CreateCell(cellIndex++).SetCellValue((double)item.StockProportion);
                row.CreateCell(cellIndex++).SetCellValue(item.Group);

                totalCurrentStock += item.CurrentStock;
                totalStockCost += (double)item.StockCost;
                totalStockValue += (double)item.StockValue;
                totalStockProportion += (double)item.StockProportion;
            }

            // The label goes in column 0 here, since no leading blank columns exist in this
            // report.
            rowIndex++;
            row = sheet1.CreateRow(rowIndex);
            row.CreateCell(0).SetCellValue("Totais ");
            row.CreateCell(1).SetCellValue(totalCurrentStock.ToString("N2"));
            row.CreateCell(2).SetCellValue(totalStockCost.ToString("N2"));
            row.CreateCell(3).SetCellValue(totalStockValue.ToString("N2"));
            // The proportion total is shown with four decimals, one more precision step than the
            // other totals; whether it reaches any particular figure depends on the data.
            row.CreateCell(4).SetCellValue(totalStockProportion.ToString("N4"));
            row.CreateCell(5).SetCellValue("");
            
            foreach (var col in row.Cells)
            {
                col.CellStyle = styleb;
            }

            // Groups by the Group value in first-appearance order. Each group gets the sum of
            // StockValue and its item count. Example: two items of one group with StockValue 100
            // and 50 produce one line with 150.00 and 1 item... with 2 items.
            var resumoGrupo = list.GroupBy(item => item.Group).Select(listaGroup => new
            {
                Grupo = listaGroup.Key,
                Total = listaGroup.Sum(x => x.StockValue),
                Qtde = listaGroup.Count()
            }).ToList();
            
            // Adding 3 leaves two rows uncreated between the totals and the summary title, giving
            // a visible gap.
            rowIndex = rowIndex + 3;
            row = sheet1.CreateRow(rowIndex);
            int titleCellIndex = 0;
            // Only one cell exists in this row, so the green style covers just column 0.
            row.CreateCell(titleCellIndex++).SetCellValue("RESUMO ESTOQUE");
            foreach (var buf in row.Cells)
            {
                buf.CellStyle = styleb;
            }
            
            rowIndex++;
            row = sheet1.CreateRow(rowIndex);
            int headerCellIndex = 0;
            // The column headed "VENDA TOTAL" shows the summed StockValue from the grouping above.
            row.CreateCell(headerCellIndex++).SetCellValue("Grupo");
            row.CreateCell(headerCellIndex++).SetCellValue("VENDA TOTAL");
            row.CreateCell(headerCellIndex++).SetCellValue("TOTAL DE ITENS");
            foreach (var buf in row.Cells)
            {
                buf.CellStyle = styleb;
            }
            // One row per group, with the total as N2 text and the count as N0 text, each cell
            // given the bordered white style.
            foreach (var item in resumoGrupo)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                int cellIndex = 0;
                row.CreateCell(cellIndex++).SetCellValue(item.Grupo);
                row.CreateCell(cellIndex++).SetCellValue(item.Total.ToString("N2"));
                row.CreateCell(cellIndex++).SetCellValue(item.Qtde.ToString("N0"));
                foreach (var buf in row.Cells)
                {
                    buf.CellStyle = stylec;
                }
            }

            // Checked after the summary block, so padding only happens when the table and summary
            // together end before row 20.
            while (rowIndex < 20)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // The widths set here also apply to the summary block, because it shares columns 0 to
            // 2.
            for (int i = 0; i < collumns.Count; i++)
            {
                sheet1.SetColumnWidth(i, collumns[i].Width * 256);
            }

            //Escreve o arquivo

            byte[] fileExcelBytesArray;
            // Serialized into memory and returned as bytes.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                workbook.Write(memoryStream);
                fileExcelBytesArray = memoryStream.ToArray();
            }

            return fileExcelBytesArray;
        }

        /// <summary>
        /// Passes the date range and optional location straight through and returns the rows
        /// unchanged.
        /// </summary>
        public List<ReportStockDivergence> ListReportStockDivergence(System.DateTime startDate, System.DateTime endDate, int? stockLocationID)
        {
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);

            return reportStockDataAccess.ListReportStockDivergence(startDate, endDate, stockLocationID);
        }

        /// <summary>
        /// Writes one row per divergence with totals only for the surplus and shortage columns.
        /// </summary>
        public byte[] ExportReportStockDivergence(RalsaZo.Models.Common.DownloadFileInfo downloadFileInfo, System.DateTime startDate, System.DateTime endDate, int? stockLocationID)
        {
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                //XSSFWorkbook é para o formato XLSX.
                workbook = new XSSFWorkbook();
            }

            // Unlike most of the other exports, the sheet gets a descriptive name rather than a
            // generic one.
            ISheet sheet1 = workbook.CreateSheet("Divergências de Estoque");
            int rowIndex = 0;
            IRow row = sheet1.CreateRow(rowIndex);

            IFont fontH = workbook.CreateFont();
            fontH.FontHeightInPoints = 12;
            fontH.FontName = "Arial";
            fontH.IsBold = true;

            ICellStyle styleh = workbook.CreateCellStyle();
            styleh.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleh.FillPattern = FillPattern.SolidForeground;
            styleh.Alignment = HorizontalAlignment.Center;
            styleh.SetFont(fontH);

            ICellStyle styleb = workbook.CreateCellStyle();
            styleb.FillForegroundColor = HSSFColor.LightGreen.Index;
            styleb.FillPattern = FillPattern.SolidForeground;
            styleb.Alignment = HorizontalAlignment.Right;
            styleb.SetFont(fontH);

            // Nine columns. The totals row creates all nine cells so the green fill covers the
            // full width.
            List<ExportColumnInfo> collumns = new List<ExportColumnInfo>();
            collumns.Add(new ExportColumnInfo() { Name = "Produto", Width = 40 });
            collumns.Add(new ExportColumnInfo() { Name = "Quantidade - Inicial", Width = 20 });
            collumns.Add(new ExportColumnInfo() { Name = "Quantidade - Final", Width = 20 });
            collumns.Add(new ExportColumnInfo() { Name = "Diferença", Width = 20 });
            collumns.Add(new ExportColumnInfo() { Name = "Preço de custo (un.)", Width = 20 });
            collumns.Add(new ExportColumnInfo() { Name = "Sobras", Width = 20 });
            collumns.Add(new ExportColumnInfo() { Name = "Faltas", Width = 20 });
            collumns.Add(new ExportColumnInfo() { Name = "Data", Width = 20 });
            collumns.Add(new ExportColumnInfo() { Name = "Local de estoque", Width = 30 });

            for (int i = 0; i < collumns.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(collumns[i].Name);
                cell.CellStyle = styleh;
            }

            // A fresh query with the same filters as ListReportStockDivergence.
            RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess reportStockDataAccess = new RalsaZo.DataAccess.Report.Stock.ReportStockDataAccess(installAttributes, logger);
            List<ReportStockDivergence> list = reportStockDataAccess.ListReportStockDivergence(startDate, endDate, stockLocationID);
            double totalPositiveBalance = 0;
            double totalNegativeBalance = 0;
            foreach (var item in list)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                int cellIndex = 0;

                row.CreateCell(cellIndex++).SetCellValue(item.Product);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Amount);
                row.CreateCell(cellIndex++).SetCellValue((double)item.CurrentAmount);
                row.CreateCell(cellIndex++).SetCellValue((double)item.Difference);
                row.CreateCell(cellIndex++).SetCellValue((double)item.PriceUnit);
                row.CreateCell(cellIndex++).SetCellValue((double)item.PositiveBalance);
                row.CreateCell(cellIndex++).SetCellValue((double)item.NegativeBalance);
                // The date is written as day/month/year text, not a date cell, so spreadsheet
                // sorting treats it as a string.
                row.CreateCell(cellIndex++).SetCellValue(item.StartDate.ToString("dd/MM/yyyy"));
                row.CreateCell(cellIndex++).SetCellValue(item.StockLocation);

                totalPositiveBalance += (double)item.PositiveBalance;
                totalNegativeBalance += (double)item.NegativeBalance;
            }
            // Only columns 5 and 6 carry totals, with the label in column 4. The other cells are
            // empty strings that exist only so the style loop reaches them.
            rowIndex++;
            row = sheet1.CreateRow(rowIndex);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("");
            row.CreateCell(4).SetCellValue("Totais ");
            row.CreateCell(5).SetCellValue(totalPositiveBalance.ToString("N2"));
            row.CreateCell(6).SetCellValue(totalNegativeBalance.ToString("N2"));
            row.CreateCell(7).SetCellValue("");
            row.CreateCell(8).SetCellValue("");

            foreach (var buf in row.Cells)
            {
                buf.CellStyle = styleb;
            }

            // Pads to row 20 like the other single-table exports.
            while (rowIndex < 20)
            {
                rowIndex++;
                row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < collumns.Count; i++)
            {
                sheet1.SetColumnWidth(i, collumns[i].Width * 256);
            }

            //Escreve o arquivo

            byte[] fileExcelBytesArray;
            // Serialized into memory and returned as a standalone byte array.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                workbook.Write(memoryStream);
                fileExcelBytesArray = memoryStream.ToArray();
            }

            return fileExcelBytesArray;
        }
    }




}
