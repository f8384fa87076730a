/*
 * Turns financial report queries into lists, spreadsheet files and a CSV file. Each public method
 * first fixes its date range to whole days, then creates a fresh ReportFinancialDataAccess from
 * the two readonly fields and calls the matching query. List methods return that result directly.
 * Export methods write it into a new NPOI workbook as a styled header row, one row per item,
 * usually a green totals row, blank padding rows and fixed column widths, and then return the
 * serialised bytes. No workbook, stream or running total is kept between calls; only the two
 * constructor arguments are shared.
 */
using RalsaZo.DataAccess.Report.Financial;
using RalsaZo.Extensions;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using RalsaZo.Models.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using RalsaZo.Common;

namespace RalsaZo.Business.Report.Financial
{
    /// <summary>
    /// Builds the financial reports as lists or as downloadable files. Every call creates its own
    /// ReportFinancialDataAccess from the install attributes and logger given at construction.
    /// </summary>
    public class ReportFinancialBusiness
    {
        #region Atributos

        /// <summary>
        /// Handed unchanged to every ReportFinancialDataAccess this class creates; nothing else in
        /// the class reads it.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed to each data access instance, and also used directly by the card transaction
        /// export to log how long it took.
        /// </summary>
        private readonly ILogger logger;
        #endregion

        #region Construtor

        /// <summary>
        /// Stores both dependencies as given, with no null check and no other work; every report
        /// method reads them later, one data access instance per call.
        /// </summary>
        public ReportFinancialBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        /// <summary>
        /// Exports the DRE for a year, projection type, analysis type and level as a workbook.
        /// Unlike the other exports it takes no dates, so no range normalisation happens before the
        /// query.
        /// </summary>
        public byte[] ExportReportFinancialDre(DownloadFileInfo downloadFileInfo, int year, int projectionType, int analysisType, int nivel)
        {
            #region Configurações respectivas do arquivo excel no formato xls / xlsx

            // HSSF writes the binary .xls format, which is limited to 65,536 rows and 256 columns;
            // those limits apply to this file unless FileType asks for Xlsx.
            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            //sheet
            ISheet excelSheet = workbook.CreateSheet("Plan 1");
            // Row 0 is the header. Each later row is created at rowIndex + 1, so rowIndex always
            // holds the index of the last row created, which the padding loop below depends on.
            int rowIndex = 0;

            //cabeçalho do excel
            IRow header = excelSheet.CreateRow(rowIndex);

            //Style da célula
            var style1 = workbook.CreateFont();

            // Fonts and cell styles are created from this workbook and belong to it, so every
            // export builds its own set instead of sharing one between workbooks.
            style1.FontHeightInPoints = 12;
            style1.FontName = "Arial";
            style1.IsBold = true;

            // Grey, centred, bold style for the column titles in row 0.
            var headerStyle = workbook.CreateCellStyle();
            headerStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(style1);

            var rowHeader = workbook.CreateCellStyle();
            rowHeader.FillForegroundColor = IndexedColors.LightGreen.Index;
            rowHeader.FillPattern = FillPattern.SolidForeground;
            rowHeader.Alignment = HorizontalAlignment.Right;
            rowHeader.SetFont(style1);

            #endregion Configurações respectivas do arquivo excel no formato xls / xlsx

            #region ExportColumnInfo

            List<ExportColumnInfo> columnInfo = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo {  Name = "Cliente", Width = 40 },
                new ExportColumnInfo {  Name = "Última Venda", Width = 25 },
                new ExportColumnInfo {  Name = "Qtde.Vendas", Width = 25 },
                new ExportColumnInfo {  Name = "Ticket Médio", Width = 25},
                new ExportColumnInfo {  Name = "Vendas Totais", Width = 25 },
                new ExportColumnInfo {  Name = "Total Recebido", Width = 25 },
                new ExportColumnInfo {  Name = "Em Atraso", Width = 25 },
                new ExportColumnInfo {  Name = "A Receber", Width = 25 },
                new ExportColumnInfo {  Name = "Crédito Disponível", Width = 25 }
            };

            #endregion ExportColumnInfo

            #region Adicionando os cabeçalhos no excel

            // One header cell per columnInfo entry, in list order, so a title and the width set at
            // the end always come from the same entry.
            for (int i = 0; i < columnInfo.Count; i++)
            {
                ICell headerCell = header.CreateCell(i);
                headerCell.SetCellValue(columnInfo[i].Name);
                headerCell.CellStyle = headerStyle;
            }

            #endregion

            #region Adicionando os dados no excel

            // The query runs only after the header row is built; if it throws, the exception
            // leaves the method and the partly built workbook is dropped with it.
            var list = new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialDre(year, projectionType, analysisType, nivel);

            foreach (var item in list)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
            }

            // Padding stops once rowIndex reaches 20; if earlier rows already went past that, no
            // blank rows are added. Each padding row gets a single-space text in its first two
            // cells only.
            while (rowIndex < 20)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                header.CreateCell(0).SetCellValue(" ");
                header.CreateCell(1).SetCellValue(" ");
            }

            // Column i takes columnInfo[i].Width characters; columns beyond the list keep the
            // sheet's default width.
            for (int i = 0; i < columnInfo.Count; i++)
            {
                excelSheet.SetColumnWidth(i, columnInfo[i].Width * 256);
            }

            byte[] bytes;

            // Write serialises the whole workbook into the memory stream, and ToArray copies the
            // written bytes out before the using block disposes the stream.
            using (MemoryStream stream = new MemoryStream())
            {
                workbook.Write(stream);
                bytes = stream.ToArray();
            }

            return bytes;

            #endregion

        }
        /// <summary>
        /// Exports payables whose range falls between the two dates. The paid flag both goes to the
        /// query and decides whether a payment date column appears in the file.
        /// </summary>
        public byte[] ExportReportFinancialPayable(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool paid)
        {
            startDate = startDate.Date;
            // The end of the range is moved to the last stored millisecond of its day, so the
            // whole end day is included. For example, the 15th at 08:30 becomes the 15th at
            // 23:59:59.997, and the start becomes the 15th at 00:00.
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            #region Configurações respectivas do arquivo excel no formato xls / xlsx

            // The legacy .xls format is the default. Only an explicit xlsx request switches to the
            // OpenXML workbook.
            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            //sheet
            ISheet excelSheet = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;

            //cabeçalho do excel
            IRow header = excelSheet.CreateRow(rowIndex);

            //Style da célula
            var style1 = workbook.CreateFont();

            style1.FontHeightInPoints = 12;
            style1.FontName = "Arial";
            style1.IsBold = true;

            var headerStyle = workbook.CreateCellStyle();
            // The fill colours are indexed palette entries. The header style is centred, and the
            // totals style below is right-aligned. Both share the bold 12pt Arial font.
            headerStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(style1);

            var rowHeader = workbook.CreateCellStyle();
            rowHeader.FillForegroundColor = IndexedColors.LightGreen.Index;
            rowHeader.FillPattern = FillPattern.SolidForeground;
            rowHeader.Alignment = HorizontalAlignment.Right;
            rowHeader.SetFont(style1);

            #endregion Configurações respectivas do arquivo excel no formato xls / xlsx

            #region ExportColumnInfo

            // Four fixed columns come first. The optional payment date column and the three money
            // columns are appended after them, giving 7 columns when paid is false and 8 when it
            // is true.
            var columnInfo = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo {  Name = "Conta", Width = 40 },
                new ExportColumnInfo {  Name = "Descrição", Width = 60 },
                new ExportColumnInfo {  Name = "Beneficiário", Width = 40 },
                new ExportColumnInfo {  Name = "Vencimento", Width = 25 },
            };

            // The payment date column exists only for paid items. The data cells and the totals
            // row below must add their extra cell under the same condition, or the values shift
            // one column out of place.
            if (paid)
            {
                columnInfo.Add(new ExportColumnInfo {  Name = "Data de Pagamento", Width = 40 });
            }

            // AddRange keeps Total, Pago and Saldo a Pagar as the last three columns in both
            // layouts, which is what the totals row relies on.
            columnInfo.AddRange(new ExportColumnInfo[]
            {
                new ExportColumnInfo {  Name = "Total", Width = 25 },
                new ExportColumnInfo {  Name = "Pago", Width = 25 },
                new ExportColumnInfo {  Name = "Saldo a Pagar", Width = 25 }
            });

            #endregion ExportColumnInfo

            #region Adicionando os cabeçalhos no excel

            // Header cells are written after the optional column is decided, so the header already
            // matches the layout of the data rows.
            for (int i = 0; i < columnInfo.Count; i++)
            {
                ICell headerCell = header.CreateCell(i);
                headerCell.SetCellValue(columnInfo[i].Name);
                headerCell.CellStyle = headerStyle;
            }

            #endregion

            #region Adicionando os dados no excel

            // The same normalised dates and paid flag go to the query as in
            // ListReportFinancialPayable, so the file lists the same items that method would
            // return for these arguments.
            var list = new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialPayable(startDate, endDate, paid);

            // Running totals in double, built from each item's values converted to double. They
            // feed only the totals row.
            var total = 0.0;
            var totalPaid = 0.0;
            var totalBalance = 0.0;

            foreach (var item in list)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                // cellIndex restarts at 0 on every row and advances after each cell, so the
                // optional payment date cell pushes all later values one column to the right.
                var cellIndex = 0;

                header.CreateCell(cellIndex++).SetCellValue(item.ContableAccount);
                header.CreateCell(cellIndex++).SetCellValue(item.Description);
                header.CreateCell(cellIndex++).SetCellValue(item.Supplier);
                // Dates are written as dd/MM/yyyy text cells, not as date cells, so the sheet
                // shows them the same way whatever its own date format is.
                header.CreateCell(cellIndex++).SetCellValue(item.DueDate.ToString("dd/MM/yyyy"));

                if (paid)
                {
                    // LastPaymentDate is nullable. When it has no value, the ?. operator passes a
                    // null string to SetCellValue instead of a formatted date.
                    header.CreateCell(cellIndex++).SetCellValue(item.LastPaymentDate?.ToString("dd/MM/yyyy"));
                }

                // Money values are written as numeric cells so they can be summed in the
                // spreadsheet. The totals row further down holds formatted text instead.
                header.CreateCell(cellIndex++).SetCellValue((double)item.Total);
                header.CreateCell(cellIndex++).SetCellValue((double)item.Paid);
                header.CreateCell(cellIndex++).SetCellValue((double)item.Balance);

                // Adding doubles can leave tiny binary rounding errors. The N2 formatting of the
                // totals row rounds them away for display.
                total += (double)item.Total;
                totalPaid += (double)item.Paid;
                totalBalance += (double)item.Balance;
            }
            // The totals row sits right after the last data row. With an empty list it directly
            // follows the header, and every total is 0.00.
            rowIndex += 1;
            header = excelSheet.CreateRow(rowIndex);

            int cellIndice = 0;

            // Three blank cells sit under Conta, Descrição and Beneficiário in the totals row.
            header.CreateCell(cellIndice++).SetCellValue("");
            header.CreateCell(cellIndice++).SetCellValue("");
            header.CreateCell(cellIndice++).SetCellValue("");
            if (paid)
            {
                header.CreateCell(cellIndice++).SetCellValue("");
            }

            // The label lands one column before "Total", both with and without the payment date
            // column. The three sums then fall under Total, Pago and Saldo a Pagar.
            header.CreateCell(cellIndice++).SetCellValue("Totais ");
            // "N2" uses the current culture, so the decimal and thousands separators depend on the
            // server culture. These cells are text, not numbers.
            header.CreateCell(cellIndice++).SetCellValue(total.ToString("N2"));
            header.CreateCell(cellIndice++).SetCellValue(totalPaid.ToString("N2"));
            header.CreateCell(cellIndice++).SetCellValue(totalBalance.ToString("N2"));

            // Only the cells of the totals row take the totals style. Data rows keep the default
            // style.
            foreach (var th in header.Cells)
            {
                // Cells lists only the cells created in this row. All of them, blank leading cells
                // included, turn green, and no columns beyond the last sum are touched.
                th.CellStyle = rowHeader;
            }

            // The sheet is padded with blank rows up to row index 20, so there are always at least
            // 21 rows, even for a short or empty list.
            while (rowIndex < 20)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                header.CreateCell(0).SetCellValue(" ");
                header.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < columnInfo.Count; i++)
            {
                // NPOI widths are in 1/256 of a character, so a width of 40 becomes 10240.
                excelSheet.SetColumnWidth(i, columnInfo[i].Width * 256);
            }

            byte[] bytes;

            using (MemoryStream stream = new MemoryStream())
            {
                workbook.Write(stream);
                bytes = stream.ToArray();
            }

            return bytes;

            #endregion
        }
        /// <summary>
        /// Exports the customer portfolio in the same layout as the fixed column list, with one
        /// totals row.
        /// </summary>
        public byte[] ExportReportFinancialPersonPortfolio(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate)
        {
            // Same whole-day rule as the other exports: from midnight of startDate through the end
            // of endDate.
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            #region Configurações respectivas do arquivo excel no formato xls / xlsx

            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            //sheet
            ISheet excelSheet = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;

            //cabeçalho do excel
            IRow header = excelSheet.CreateRow(rowIndex);

            //Style da célula
            var style1 = workbook.CreateFont();

            style1.FontHeightInPoints = 12;
            style1.FontName = "Arial";
            style1.IsBold = true;

            var headerStyle = workbook.CreateCellStyle();
            headerStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(style1);

            var rowHeader = workbook.CreateCellStyle();
            rowHeader.FillForegroundColor = IndexedColors.LightGreen.Index;
            rowHeader.FillPattern = FillPattern.SolidForeground;
            rowHeader.Alignment = HorizontalAlignment.Right;
            rowHeader.SetFont(style1);

            #endregion Configurações respectivas do arquivo excel no formato xls / xlsx

            #region ExportColumnInfo

            // Nine fixed columns with no optional ones. The data rows and the totals row both fill
            // exactly cells 0 to 8 to match them.
            List<ExportColumnInfo> columnInfo = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo {  Name = "Cliente", Width = 40 },
                new ExportColumnInfo {  Name = "Última Venda", Width = 25 },
                new ExportColumnInfo {  Name = "Qtde.Vendas", Width = 25 },
                new ExportColumnInfo {  Name = "Ticket Médio", Width = 25 },
                new ExportColumnInfo {  Name = "Vendas Totais", Width = 25 },
                new ExportColumnInfo {  Name = "Total Recebido", Width = 25 },
                new ExportColumnInfo {  Name = "Em Atraso", Width = 25 },
                new ExportColumnInfo {  Name = "A Receber", Width = 25 },
                new ExportColumnInfo {  Name = "Crédito Disponível", Width = 25 }
            };

            #endregion ExportColumnInfo

            #region Adicionando os cabeçalhos no excel

            for (int i = 0; i < columnInfo.Count; i++)
            {
                ICell headerCell = header.CreateCell(i);
                headerCell.SetCellValue(columnInfo[i].Name);
                headerCell.CellStyle = headerStyle;
            }

            #endregion

            #region Adicionando os dados no excel

            // The portfolio query takes only the date range; there is no paid or received flag in
            // this report.
            var list = new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialPersonPortfolio(startDate, endDate);

            //total das vendas
            double totalQuantity = 0;
            // Each accumulator feeds one cell of the totals row. totalSales is the exception: it
            // is never shown itself and only serves as the numerator of the average ticket.
            double totalSales = 0;
            double total = 0;
            double totalPaid = 0;
            double totalOverdue = 0;
            double totalReceivable = 0;
            double totalAvailableCredit = 0;

            foreach (var item in list)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                int cellIndex = 0;

                header.CreateCell(cellIndex++).SetCellValue(item.Name);
                // LastSaleDate is formatted directly, which compiles only for a non-nullable
                // DateTime, so every customer row carries a date.
                header.CreateCell(cellIndex++).SetCellValue(item.LastSaleDate.ToString("dd/MM/yyyy"));
                header.CreateCell(cellIndex++).SetCellValue(item.Quantity);
                // The average ticket and the money columns are numeric cells; only the totals row
                // turns values into text.
                header.CreateCell(cellIndex++).SetCellValue((double)item.AverageSale);
                header.CreateCell(cellIndex++).SetCellValue((double)item.Total);
                header.CreateCell(cellIndex++).SetCellValue((double)item.Paid);
                header.CreateCell(cellIndex++).SetCellValue((double)item.Overdue);
                header.CreateCell(cellIndex++).SetCellValue((double)item.Receivable);
                header.CreateCell(cellIndex++).SetCellValue((double)item.AvailableCredit);

                totalQuantity += item.Quantity;
                // The sales total is rebuilt from average times quantity, so the totals row shows
                // a weighted average ticket. For example, an average of 50 × 2 sales plus 100 × 1
                // sale gives 200 / 3 = 66.67.
                totalSales += (double)(item.AverageSale * item.Quantity);
                total += (double)item.Total;
                totalPaid += (double)item.Paid;
                totalOverdue += (double)item.Overdue;
                totalReceivable += (double)item.Receivable;
                totalAvailableCredit += (double)item.AvailableCredit;
            }

            rowIndex += 1;
            header = excelSheet.CreateRow(rowIndex);

            // Totals are placed by fixed column numbers rather than a running index, because this
            // layout has no optional columns that could shift them.
            header.CreateCell(0).SetCellValue("");
            // The label takes the "Última Venda" column, and column 0 is left blank.
            header.CreateCell(1).SetCellValue("Totais ");
            // totalQuantity is the one numeric cell of this totals row; all the other figures are
            // N2 text.
            header.CreateCell(2).SetCellValue(totalQuantity);
            // With no sales, totalQuantity is 0 and the double division yields NaN, which is
            // written as text.
            header.CreateCell(3).SetCellValue((totalSales / totalQuantity).ToString("N2"));
            // Total, received, overdue, receivable and available credit are plain sums over all
            // listed customers, with no weighting.
            header.CreateCell(4).SetCellValue(total.ToString("N2"));
            header.CreateCell(5).SetCellValue(totalPaid.ToString("N2"));
            header.CreateCell(6).SetCellValue(totalOverdue.ToString("N2"));
            header.CreateCell(7).SetCellValue(totalReceivable.ToString("N2"));
            header.CreateCell(8).SetCellValue(totalAvailableCredit.ToString("N2"));

            // The green style goes on all nine cells of the totals row, including the blank first
            // cell.
            foreach (var th in header.Cells)
            {
                th.CellStyle = rowHeader;
            }


            // The totals row sits at index n + 1 for n customers, so padding appears only when
            // fewer than 19 customers are listed. For example, 5 customers put the totals at row
            // 6, and padding then fills rows 7 to 20.
            while (rowIndex < 20)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                header.CreateCell(0).SetCellValue(" ");
                header.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < columnInfo.Count; i++)
            {
                excelSheet.SetColumnWidth(i, columnInfo[i].Width * 256);
            }

            byte[] bytes;

            using (MemoryStream stream = new MemoryStream())
            {
                workbook.Write(stream);
                bytes = stream.ToArray();
            }

            return bytes;

            #endregion
        }
        /// <summary>
        /// Exports profit per product. The nullable category, subcategory and flag filters are
        /// passed unchanged to the data access.
        /// </summary>
        public byte[] ExportReportFinancialProfitByCatalog(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, int? categoryID, int? subcategoryID, bool? mundoGeek, bool? lorlatix)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            #region Configurações respectivas do arquivo excel no formato xls / xlsx

            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            //sheet
            ISheet excelSheet = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;

            //cabeçalho do excel
            IRow header = excelSheet.CreateRow(rowIndex);

            //Style da célula
            var style1 = workbook.CreateFont();

            style1.FontHeightInPoints = 12;
            style1.FontName = "Arial";
            style1.IsBold = true;

            var headerStyle = workbook.CreateCellStyle();
            headerStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(style1);

            var rowHeader = workbook.CreateCellStyle();
            rowHeader.FillForegroundColor = IndexedColors.LightGreen.Index;
            rowHeader.FillPattern = FillPattern.SolidForeground;
            rowHeader.Alignment = HorizontalAlignment.Right;
            rowHeader.SetFont(style1);

            #endregion Configurações respectivas do arquivo excel no formato xls / xlsx

            #region ExportColumnInfo

            // Nine columns. The summary block below the data repeats five of these titles in
            // capitals above its figures.
            List<ExportColumnInfo> columnInfo = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo {  Name = "Categoria", Width = 40 },
                new ExportColumnInfo {  Name = "Subcategoria", Width = 40 },
                new ExportColumnInfo {  Name = "Produto", Width = 40 },
                new ExportColumnInfo {  Name = "Custo Médio", Width = 25 },
                new ExportColumnInfo {  Name = "Valor Médio de Venda", Width = 30 },
                new ExportColumnInfo {  Name = "Margem de Lucro", Width = 25 },
                new ExportColumnInfo {  Name = "Qtd.Vendida", Width = 25 },
                new ExportColumnInfo {  Name = "Lucro Médio Unitário", Width = 25 },
                new ExportColumnInfo {  Name = "Lucro Total", Width = 25 }
            };

            #endregion ExportColumnInfo

            #region Adicionando os cabeçalhos no excel

            for (int i = 0; i < columnInfo.Count; i++)
            {
                ICell headerCell = header.CreateCell(i);
                headerCell.SetCellValue(columnInfo[i].Name);
                headerCell.CellStyle = headerStyle;
            }

            #endregion

            #region Adicionando os dados no excel

            // The data access instance is kept in a variable here, but like everywhere else it
            // serves a single call.
            var reportFinancialDataAccess = new ReportFinancialDataAccess(installAttributes, logger);
            // Null category, subcategory, mundoGeek or lorlatix values reach the query as null;
            // what a null filter selects is decided by the data access.
            var list = reportFinancialDataAccess.ListReportFinancialProfitByCatalog(startDate, endDate, categoryID, subcategoryID, mundoGeek, lorlatix);

            //total das vendas
            var totalUnitCost = 0.0;
            var totalAveragePrice = 0.0;
            var totalProfitMargin = 0.0;
            var totalQuantity = 0.0;
            var totalUnitProfit = 0.0;
            var totalTotalProfit = 0.0;


            foreach (var item in list)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                int cellIndex = 0;


                // Category, subcategory and product are written as text; the six figures after
                // them are numeric cells converted to double.
                header.CreateCell(cellIndex++).SetCellValue(item.Category);
                header.CreateCell(cellIndex++).SetCellValue(item.Subcategory);
                header.CreateCell(cellIndex++).SetCellValue(item.Product);
                header.CreateCell(cellIndex++).SetCellValue((double)item.UnitCost);
                header.CreateCell(cellIndex++).SetCellValue((double)item.AveragePrice);
                header.CreateCell(cellIndex++).SetCellValue((double)item.ProfitMargin);
                // Quantity is converted to double for its cell. Its sum appears in the summary
                // with two decimals through N2.
                header.CreateCell(cellIndex++).SetCellValue((double)item.Quantity);
                header.CreateCell(cellIndex++).SetCellValue((double)item.UnitProfit);
                header.CreateCell(cellIndex++).SetCellValue((double)item.TotalProfit);

                // Unit cost and average price are weighted by quantity. The totals row divides
                // these sums by the total quantity. For example, costs of 10 and 20 with
                // quantities 1 and 3 show 70 / 4 = 17.50.
                totalUnitCost += (double)(item.UnitCost * item.Quantity);
                totalAveragePrice += (double)(item.AveragePrice * item.Quantity);
                totalProfitMargin += (double)item.ProfitMargin;
                totalQuantity += (double)item.Quantity;
                // Unit profit is weighted by quantity, so its total divided by totalQuantity gives
                // a true average profit per unit.
                totalUnitProfit += (double)(item.UnitProfit * item.Quantity);
                // TotalProfit is summed as given rather than weighted, because it is already a
                // total for its row.
                totalTotalProfit += (double)item.TotalProfit;


            }

            // Two blank rows are skipped before a second heading row for the summary.
            rowIndex += 1;
            rowIndex += 1;
            rowIndex += 1;
            // The summary heading row goes three rows after the last product, so rows n + 1 and n
            // + 2 are never created and stay empty in the file.
            header = excelSheet.CreateRow(rowIndex);

            header.CreateCell(0).SetCellValue(" ");
            header.CreateCell(1).SetCellValue(" ");
            header.CreateCell(2).SetCellValue(" ");
            // Column 5 (margin) has no total, so it stays blank both here and in the totals row.
            header.CreateCell(3).SetCellValue("CUSTO MÉDIO");
            header.CreateCell(4).SetCellValue("VALOR MÉDIO DE VENDA");
            header.CreateCell(5).SetCellValue("");
            header.CreateCell(6).SetCellValue("QTD.TOTAL VENDIDA");
            header.CreateCell(7).SetCellValue("LUCRO MÉDIO UNITÁRIO");
            header.CreateCell(8).SetCellValue("LUCRO TOTAL");

            // The summary heading reuses the grey header style, so it reads as a second title row
            // above the totals.
            foreach (var th in header.Cells)
            {
                th.CellStyle = headerStyle;
            }


            // The totals row comes right after the summary heading, at index n + 4 for n products.
            rowIndex += 1;
            header = excelSheet.CreateRow(rowIndex);

            header.CreateCell(0).SetCellValue(" ");
            header.CreateCell(1).SetCellValue(" ");
            // Here the label sits under Produto, one column before the first figure, unlike the
            // payable and receivable layouts.
            header.CreateCell(2).SetCellValue("Totais ");
            // An empty list or a zero total quantity makes these divisions 0/0, which gives NaN as
            // text.
            header.CreateCell(3).SetCellValue((totalUnitCost / totalQuantity).ToString("N2"));
            header.CreateCell(4).SetCellValue((totalAveragePrice / totalQuantity).ToString("N2"));
            header.CreateCell(5).SetCellValue("");
            // Unlike the portfolio export, the quantity total is written as N2 text here, not as a
            // number.
            header.CreateCell(6).SetCellValue(totalQuantity.ToString("N2"));
            header.CreateCell(7).SetCellValue((totalUnitProfit / totalQuantity).ToString("N2"));
            header.CreateCell(8).SetCellValue(totalTotalProfit.ToString("N2"));

            foreach (var th in header.Cells)
            {
                th.CellStyle = rowHeader;
            }

            // With the totals at index n + 4, padding appears only when fewer than 16 products are
            // listed. For example, 10 products put the totals at row 14, and padding fills rows 15
            // to 20.
            while (rowIndex < 20)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                header.CreateCell(0).SetCellValue(" ");
                header.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < columnInfo.Count; i++)
            {
                excelSheet.SetColumnWidth(i, columnInfo[i].Width * 256);
            }

            byte[] bytes;

            using (MemoryStream stream = new MemoryStream())
            {
                workbook.Write(stream);
                bytes = stream.ToArray();
            }

            return bytes;

            #endregion
        }
        /// <summary>
        /// Returns the card transactions of the period, with the end date widened to the whole day.
        /// </summary>
        public List<ReportFinancialTEFTransactions> ListReportFinancialTEFTransactions(DateTime startDate, DateTime endDate)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            // The list is returned with no totals or formatting; the card transaction export
            // builds its file from the same query after the same date rule.
            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialTEFTransactions(startDate, endDate);
        }
        /// <summary>
        /// Mirrors the payable export, with client and received values. The received-date column
        /// follows the same conditional rule.
        /// </summary>
        public byte[] ExportReportFinancialReceivable(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool received)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            #region Configurações respectivas do arquivo excel no formato xls / xlsx

            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            //sheet
            ISheet excelSheet = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;

            //cabeçalho do excel
            IRow header = excelSheet.CreateRow(rowIndex);

            //Style da célula
            var style1 = workbook.CreateFont();

            style1.FontHeightInPoints = 12;
            style1.FontName = "Arial";
            style1.IsBold = true;

            var headerStyle = workbook.CreateCellStyle();
            headerStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(style1);

            var rowHeader = workbook.CreateCellStyle();
            rowHeader.FillForegroundColor = IndexedColors.LightGreen.Index;
            rowHeader.FillPattern = FillPattern.SolidForeground;
            rowHeader.Alignment = HorizontalAlignment.Right;
            rowHeader.SetFont(style1);

            #endregion Configurações respectivas do arquivo excel no formato xls / xlsx

            #region ExportColumnInfo

            // Same layout as the payable columns: four fixed columns, an optional receipt date,
            // then three money columns, giving 7 or 8 columns.
            var columnInfo = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo {  Name = "Conta", Width = 40 },
                new ExportColumnInfo {  Name = "Descrição", Width = 60 },
                new ExportColumnInfo {  Name = "Cliente", Width = 40 },
                new ExportColumnInfo {  Name = "Vencimento", Width = 25 },
            };

            if (received)
            {
                columnInfo.Add(new ExportColumnInfo {  Name = "Data de recebimento", Width = 40 });
            }

            columnInfo.AddRange(new ExportColumnInfo[]
            {
                new ExportColumnInfo {  Name = "Total", Width = 25 },
                new ExportColumnInfo {  Name = "Recebido", Width = 25 },
                new ExportColumnInfo {  Name = "Saldo a Receber", Width = 25 }
            });

            #endregion ExportColumnInfo

            #region Adicionando os cabeçalhos no excel

            for (int i = 0; i < columnInfo.Count; i++)
            {
                ICell headerCell = header.CreateCell(i);
                headerCell.SetCellValue(columnInfo[i].Name);
                headerCell.CellStyle = headerStyle;
            }

            #endregion

            #region Adicionando os dados no excel

            // received both filters the query and decides whether the receipt date column exists
            // in the file.
            var list = new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialReceivable(startDate, endDate, received);

            var total = 0.0;
            var totalReceived = 0.0;
            var totalBalance = 0.0;

            foreach (var item in list)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                var cellIndex = 0;

                header.CreateCell(cellIndex++).SetCellValue(item.ContableAccount);
                header.CreateCell(cellIndex++).SetCellValue(item.Description);
                // Client takes the place that the supplier column holds in the payable layout.
                header.CreateCell(cellIndex++).SetCellValue(item.Client);
                header.CreateCell(cellIndex++).SetCellValue(item.DueDate.ToString("dd/MM/yyyy"));
                if (received)
                {
                    // When received is true, each row gets its last payment date, or a null string
                    // if the item has none.
                    header.CreateCell(cellIndex++).SetCellValue(item.LastPaymentDate?.ToString("dd/MM/yyyy"));
                }
                header.CreateCell(cellIndex++).SetCellValue((double)item.Total);
                header.CreateCell(cellIndex++).SetCellValue((double)item.Received);
                header.CreateCell(cellIndex++).SetCellValue((double)item.Balance);

                total += (double)item.Total;
                totalReceived += (double)item.Received;
                totalBalance += (double)item.Balance;
            }
            // cellIndice counts across the totals row the same way cellIndex counted across the
            // data rows, so every sum lands under its own header.
            rowIndex += 1;
            var cellIndice = 0;
            header = excelSheet.CreateRow(rowIndex);
            header.CreateCell(cellIndice++).SetCellValue("");
            header.CreateCell(cellIndice++).SetCellValue("");
            header.CreateCell(cellIndice++).SetCellValue("");
            // This keeps "Totais " one column before "Total", whether or not the receipt date
            // column is present.
            if (received)
            {
                header.CreateCell(cellIndice++).SetCellValue("");
            }
            header.CreateCell(cellIndice++).SetCellValue("Totais ");
            // N2 follows the server culture. For example, a total of 1234.5 prints as 1.234,50
            // under pt-BR and as 1,234.50 under en-US.
            header.CreateCell(cellIndice++).SetCellValue(total.ToString("N2"));
            header.CreateCell(cellIndice++).SetCellValue(totalReceived.ToString("N2"));
            header.CreateCell(cellIndice++).SetCellValue(totalBalance.ToString("N2"));

            foreach (var th in header.Cells)
            {
                th.CellStyle = rowHeader;
            }

            // Padding starts after the totals row and stops at row index 20; with 19 or more
            // receivables, none is added.
            while (rowIndex < 20)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                header.CreateCell(0).SetCellValue(" ");
                header.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < columnInfo.Count; i++)
            {
                excelSheet.SetColumnWidth(i, columnInfo[i].Width * 256);
            }

            byte[] bytes;

            using (MemoryStream stream = new MemoryStream())
            {
                workbook.Write(stream);
                bytes = stream.ToArray();
            }

            return bytes;

            #endregion
        }
        /// <summary>
        /// Exports the card transactions of the period. It is the only export in this class that
        /// times itself and writes a log event.
        /// </summary>
        public byte[] ExportReportFinancialTEFTransactions(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);
            // The elapsed time of the whole export is logged after the file bytes are produced.
            var stopWatch = Stopwatch.StartNew();

            #region Configurações respectivas do arquivo excel no formato xls / xlsx

            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            //sheet
            ISheet excelSheet = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;

            //cabeçalho do excel
            IRow header = excelSheet.CreateRow(rowIndex);

            //Style da célula
            var style1 = workbook.CreateFont();

            style1.FontHeightInPoints = 12;
            style1.FontName = "Arial";
            style1.IsBold = true;

            var headerStyle = workbook.CreateCellStyle();
            headerStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(style1);

            var rowHeader = workbook.CreateCellStyle();
            rowHeader.FillForegroundColor = IndexedColors.LightGreen.Index;
            rowHeader.FillPattern = FillPattern.SolidForeground;
            rowHeader.Alignment = HorizontalAlignment.Right;
            rowHeader.SetFont(style1);

            #endregion Configurações respectivas do arquivo excel no formato xls / xlsx

            #region ExportColumnInfo

            // Ten columns. The totals row finds the Valor Total column by its name, not by its
            // position.
            List<ExportColumnInfo> columnInfo = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo {  Name = "Provedor", Width = 40 },
                new ExportColumnInfo {  Name = "NSU", Width = 40 },
                new ExportColumnInfo {  Name = "NSU Host", Width = 25 },
                new ExportColumnInfo {  Name = "Valor Total", Width = 30 },
                new ExportColumnInfo {  Name = "Data da Transação", Width = 25 },
                new ExportColumnInfo {  Name = "Loja TEF", Width = 25 },
                new ExportColumnInfo {  Name = "Cód. de Autorização", Width = 25 },
                new ExportColumnInfo {  Name = "Bandeira", Width = 25 },
                new ExportColumnInfo {  Name = "Modalidade Cartão", Width = 25 },
                new ExportColumnInfo {  Name = "Cód. máquina POS", Width = 25 },
            };

            #endregion ExportColumnInfo

            #region Adicionando os cabeçalhos no excel

            for (int i = 0; i < columnInfo.Count; i++)
            {
                ICell headerCell = header.CreateCell(i);
                headerCell.SetCellValue(columnInfo[i].Name);
                headerCell.CellStyle = headerStyle;
            }

            #endregion

            #region Adicionando os dados no excel

            // The same query as ListReportFinancialTEFTransactions with the same date rule, so the
            // file matches what that method returns.
            var list = new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialTEFTransactions(startDate, endDate);

            foreach (var item in list)
            {
                // The cell order below must follow the columnInfo order exactly, because cells are
                // placed by a running index and not by name.
                int cellIndex = 0;
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                header.CreateCell(cellIndex++).SetCellValue(item.Provider);
                header.CreateCell(cellIndex++).SetCellValue(item.NSU);
                header.CreateCell(cellIndex++).SetCellValue(item.NSUHost);
                // TotalValue is converted to double and written as a number. The remaining fields
                // are passed to SetCellValue as they are.
                header.CreateCell(cellIndex++).SetCellValue((double)item.TotalValue);
                // Only the day is written; any time of day in TransactionDate is dropped from the
                // cell.
                header.CreateCell(cellIndex++).SetCellValue(item.TransactionDate.ToString("dd/MM/yyyy"));
                header.CreateCell(cellIndex++).SetCellValue(item.MerchantID);
                header.CreateCell(cellIndex++).SetCellValue(item.AuthCode);
                header.CreateCell(cellIndex++).SetCellValue(item.CardBrand);
                header.CreateCell(cellIndex++).SetCellValue(item.CardType);
                header.CreateCell(cellIndex++).SetCellValue(item.TerminalID);
            }

            // The totals row follows the last transaction, or the header when there are none, and
            // its label goes in column 0, under Provedor.
            rowIndex++;
            header = excelSheet.CreateRow(rowIndex);
            header.CreateCell(0).SetCellValue("Total");
            // The loop starts at 1 because column 0 already holds the label. Every other column
            // gets a cell, so the whole totals row is filled.
            for (int i = 1; i < columnInfo.Count; i++)
            {
                // The total is placed by matching the header text. Renaming "Valor Total" in
                // columnInfo leaves the totals row with no sum.
                if (columnInfo[i].Name == "Valor Total")
                {
                    // The sum is taken over the listed transactions' TotalValue and written as
                    // culture-formatted text. An empty list gives 0.00.
                    header.CreateCell(i).SetCellValue(list.Sum(x => x.TotalValue).ToString("N2"));
                }
                else
                {
                    header.CreateCell(i).SetCellValue("");
                }
            }

            // All ten cells of the totals row take the green style, because the loop above created
            // each of them.
            foreach (ICell cell in header.Cells)
            {
                cell.CellStyle = rowHeader;
            }


            while (rowIndex < 20)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                header.CreateCell(0).SetCellValue(" ");
                header.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < columnInfo.Count; i++)
            {
                excelSheet.SetColumnWidth(i, columnInfo[i].Width * 256);
            }

            byte[] bytes;

            using (MemoryStream stream = new MemoryStream())
            {
                workbook.Write(stream);
                bytes = stream.ToArray();
            }
            // The stopwatch stops only after the bytes exist, so the logged time covers styling,
            // the query, row writing and serialisation.
            stopWatch.Stop();
            // nameof yields the plain type name ReportFinancialTEFTransactions. GetCurrentMethod
            // passes this method's reflection info to the logger together with the elapsed
            // milliseconds.
            logger.WriteEvent($"exportação arquivo - {nameof(ReportFinancialTEFTransactions)}", method: System.Reflection.MethodBase.GetCurrentMethod(), elapsedTime: stopWatch.ElapsedMilliseconds);
            return bytes;

            #endregion

        }
        /// <summary>
        /// Builds a CSV in memory, separated by the current culture's list separator, for example
        /// ";" under pt-BR or "," under en-US.
        /// </summary>
        public byte[] ExportReportFinancialFranchisingTEFTransactions(DateTime startDate, DateTime endDate)
        {
            // Read once, before any text is built, so the header and every row of one call use the
            // same separator.
            var listSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);
            // The franchising query returns the same item type as the card transaction list. Here
            // its cart, item and payment fields are read instead.
            List<ReportFinancialTEFTransactions> list = new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialFranchisingTEFTransactions(startDate, endDate);


            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            // Every field, including the last one on a line, is followed by the separator. Rows
            // start with a line break, so the file has no trailing newline.
            stringBuilder.AppendFormat("Carrinho" + listSeparator);
            stringBuilder.AppendFormat("Código do Item" + listSeparator);
            stringBuilder.AppendFormat("Quantidade" + listSeparator);
            stringBuilder.AppendFormat("Valor Unitário" + listSeparator);
            stringBuilder.AppendFormat("Valor Total" + listSeparator);
            stringBuilder.AppendFormat("Forma de Pagamento" + listSeparator);
            stringBuilder.AppendFormat("Bandeira" + listSeparator);
            stringBuilder.AppendFormat("Adquirente" + listSeparator);

            // An index loop over the list. An empty list gives a file that holds only the header
            // line, with no line break.
            for (int i = 0; i < list.Count; i++)
            {
                ReportFinancialTEFTransactions listItem = list[i];
                stringBuilder.AppendLine();
                // Each value is used as the AppendFormat format string, so a brace inside the data
                // is read as a format item and throws FormatException. A null CompanyName throws
                // on ToUpper.
                stringBuilder.AppendFormat(listItem.CompanyName.ToUpper() + listSeparator);
                stringBuilder.AppendFormat($"{listItem.ItemID}{listSeparator}");
                // The numbers go through interpolation with the current culture. Under a
                // comma-decimal culture they therefore use a comma, which is why the separator
                // must come from the same culture.
                stringBuilder.AppendFormat($"{listItem.ItemAmount}{listSeparator}");
                stringBuilder.AppendFormat($"{listItem.ItemValue}{listSeparator}");
                stringBuilder.AppendFormat($"{listItem.ItemTotalValue}{listSeparator}");
                stringBuilder.AppendFormat(listItem.CardType + listSeparator);
                stringBuilder.AppendFormat(listItem.CardBrand + listSeparator);
                stringBuilder.AppendFormat(listItem.Provider + listSeparator);
            }

            // UTF8.GetBytes encodes the text without a byte order mark; the mark is added
            // separately on the next line.
            var fileContents = System.Text.Encoding.UTF8.GetBytes(stringBuilder.ToString());

            // The UTF-8 byte order mark is prepended so that spreadsheet programs detect the
            // encoding of the accented text.
            return System.Text.Encoding.UTF8.GetPreamble().Concat(fileContents).ToArray();
        }
        /// <summary>
        /// Exports bank slips. A null "received" is passed as is to the data access to select the
        /// slips.
        /// </summary>
        public byte[] ExportFinancialBilletReport(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool? received)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);


            #region Configurações respectivas do arquivo excel no formato xls / xlsx

            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            //sheet
            ISheet excelSheet = workbook.CreateSheet("Plan 1");
            int rowIndex = 0;

            //cabeçalho do excel
            IRow header = excelSheet.CreateRow(rowIndex);

            //Style da célula
            var style1 = workbook.CreateFont();

            style1.FontHeightInPoints = 12;
            style1.FontName = "Arial";
            style1.IsBold = true;

            var headerStyle = workbook.CreateCellStyle();
            headerStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerStyle.Alignment = HorizontalAlignment.Center;
            headerStyle.SetFont(style1);

            var rowHeader = workbook.CreateCellStyle();
            rowHeader.FillForegroundColor = IndexedColors.LightGreen.Index;
            rowHeader.FillPattern = FillPattern.SolidForeground;
            rowHeader.Alignment = HorizontalAlignment.Right;
            rowHeader.SetFont(style1);

            #endregion Configurações respectivas do arquivo excel no formato xls / xlsx

            #region ExportColumnInfo

            // Eight fixed columns. Unlike the receivable export, the receipt date column is always
            // present, whatever received is.
            var columnInfo = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo { Name = "Cliente", Width = 40 },
                new ExportColumnInfo { Name = "Vencimento", Width = 25 },
                new ExportColumnInfo {  Name = "Data de Recebimento", Width = 40 },
                new ExportColumnInfo {  Name = "Total", Width = 25 },
                new ExportColumnInfo {  Name = "Recebido", Width = 25 },
                new ExportColumnInfo {  Name = "Saldo a Receber", Width = 25 },
                new ExportColumnInfo { Name = "Descrição", Width = 60 },
                new ExportColumnInfo { Name = "Parceiro", Width = 40 }

            };

            #endregion ExportColumnInfo

            #region Adicionando os cabeçalhos no excel

            for (int i = 0; i < columnInfo.Count; i++)
            {
                ICell headerCell = header.CreateCell(i);
                headerCell.SetCellValue(columnInfo[i].Name);
                headerCell.CellStyle = headerStyle;
            }

            #endregion

            #region Adicionando os dados no excel

            // This asks for page 1 with a page size of 100000, so the file holds at most that many
            // slips from the paged query.
            var list = new ReportFinancialDataAccess(installAttributes, logger).ReportFinancialBilletlList(startDate, endDate, received, 1, 100000);

            // These sums cover only the slips on the single page that was returned.
            var total = 0.0;
            var totalReceived = 0.0;
            var totalBalance = 0.0;

            // The slips are read from the BilletList property of the returned page object, not
            // from the object itself.
            foreach (var item in list.BilletList)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                int cellIndex = 0;
                header.CreateCell(cellIndex++).SetCellValue(item.ClientName);
                header.CreateCell(cellIndex++).SetCellValue(item.DueDate.ToString("dd/MM/yyyy"));
                // Unpaid slips have no receipt date, so this cell holds a null string.
                header.CreateCell(cellIndex++).SetCellValue(item.ReceivedAt?.ToString("dd/MM/yyyy"));
                // Value, ReceivedValue and BalanceValue are written as numbers and also added to
                // the three running totals.
                header.CreateCell(cellIndex++).SetCellValue((double)item.Value);
                header.CreateCell(cellIndex++).SetCellValue((double)item.ReceivedValue);
                header.CreateCell(cellIndex++).SetCellValue((double)item.BalanceValue);
                header.CreateCell(cellIndex++).SetCellValue(item.Description);
                header.CreateCell(cellIndex++).SetCellValue(item.PartnerName);

                total += (double)item.Value;
                totalReceived += (double)item.ReceivedValue;
                totalBalance += (double)item.BalanceValue;
            }
            rowIndex += 1;
            header = excelSheet.CreateRow(rowIndex);

            int cellIndice = 0;
            // Two blank cells sit under Cliente and Vencimento, putting the label in the third
            // column.
            header.CreateCell(cellIndice++).SetCellValue("");
            header.CreateCell(cellIndice++).SetCellValue("");
            // The label sits under "Data de Recebimento". The three sums line up with Total,
            // Recebido and Saldo a Receber. The description and partner columns get no total.
            header.CreateCell(cellIndice++).SetCellValue("Totais ");
            header.CreateCell(cellIndice++).SetCellValue(total.ToString("N2"));
            header.CreateCell(cellIndice++).SetCellValue(totalReceived.ToString("N2"));
            header.CreateCell(cellIndice++).SetCellValue(totalBalance.ToString("N2"));

            foreach (var th in header.Cells)
            {
                th.CellStyle = rowHeader;
            }

            // With 19 or more slips, the totals row is at index 20 or later and no padding
            // follows. With 5 slips, padding fills rows 7 to 20.
            while (rowIndex < 20)
            {
                rowIndex += 1;
                header = excelSheet.CreateRow(rowIndex);
                header.CreateCell(0).SetCellValue(" ");
                header.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < columnInfo.Count; i++)
            {
                excelSheet.SetColumnWidth(i, columnInfo[i].Width * 256);
            }

            byte[] bytes;

            using (MemoryStream stream = new MemoryStream())
            {
                workbook.Write(stream);
                bytes = stream.ToArray();
            }

            return bytes;

            #endregion
        }
        /// <summary>
        /// Only the DRE list endpoints pass year, projection, analysis and level straight through,
        /// with no date normalisation.
        /// </summary>
        public List<ReportFinancialDre> ListReportFinancialDre(int year, int projectionType, int analysisType, int nivel)
        {
            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialDre(year, projectionType, analysisType, nivel);
        }
        /// <summary>
        /// Entry variant of the DRE list. It takes no level argument, and the three values go to
        /// the data access unchanged.
        /// </summary>
        public List<ReportFinancialDre> ListReportFinancialEntryDre(int year, int projectionType, int analysisType)
        {
            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialEntryDre(year, projectionType, analysisType);
        }
        /// <summary>
        /// Takes no arguments; the data access decides which years are listed.
        /// </summary>
        public List<ReportFinancialDreYears> ListReportFinancialDreYears()
        {
            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialDreYears();
        }
        /// <summary>
        /// Applies the same whole-day range as the payable export before querying, so both return
        /// the same items for the same arguments.
        /// </summary>
        public List<ReportFinancialPayable> ListReportFinancialPayable(DateTime startDate, DateTime endDate, bool paid)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialPayable(startDate, endDate, paid);
        }
        /// <summary>
        /// Same date rule as the portfolio export. The list is returned without the totals row that
        /// the export adds.
        /// </summary>
        public List<ReportFinancialPersonPortfolio> ListReportFinancialPersonPortfolio(DateTime startDate, DateTime endDate)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialPersonPortfolio(startDate, endDate);
        }
        /// <summary>
        /// The filters pass through unchanged. The quantity-weighted averages are computed only in
        /// the export, not here.
        /// </summary>
        public List<ReportFinancialProfitByCatalog> ListReportFinancialProfitByCatalog(DateTime startDate, DateTime endDate, int? categoryID, int? subcategoryID, bool? mundoGeek, bool? lorlatix)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialProfitByCatalog(startDate, endDate, categoryID, subcategoryID, mundoGeek, lorlatix);
        }
        /// <summary>
        /// Whole-day range first; then the received flag goes to the data access as given.
        /// </summary>
        public List<ReportFinancialReceivable> ListReportFinancialReceivable(DateTime startDate, DateTime endDate, bool received)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialReceivable(startDate, endDate, received);
        }
        /// <summary>
        /// Month and year select the period, and accountNumber selects the account whose entries
        /// are detailed.
        /// </summary>
        public List<ReportFinancialDreDetail> ListReportFinancialDreDetail(int month, int year, int accountNumber)
        {
            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialDreDetail(month, year, accountNumber);
        }
        /// <summary>
        /// Entry counterpart of the DRE detail list, taking the same month, year and account
        /// arguments.
        /// </summary>
        public List<ReportFinancialDreDetail> ListReportFinancialEntryDreDetail(int month, int year, int accountNumber)
        {
            return new ReportFinancialDataAccess(installAttributes, logger).ListReportFinancialEntryDreDetail(month, year, accountNumber);
        }
        /// <summary>
        /// The start is set to midnight and the end to the last millisecond of its day. Page and
        /// page size may be null and are forwarded unchanged.
        /// </summary>
        public ReportFinancialBillet GetFinancialBilletList(DateTime startDate, DateTime endDate, bool? received, int? page, int? pageSize)
        {
            // Building a new DateTime from year, month and day gives the same midnight as
            // startDate.Date, but the Kind of the result is always Unspecified.
            startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0, 0);
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            // Unlike the slip export, which fixes page 1 and a size of 100000, this method passes
            // the caller's paging through as is.
            return new ReportFinancialDataAccess(installAttributes, logger).ReportFinancialBilletlList(startDate, endDate, received, page, pageSize);
        }
    }
}
