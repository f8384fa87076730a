/*
 * Builds catalog reports. Each List method widens any date range to whole days and passes the
 * filters to a new ReportCatalogDataAccess. Each Export method runs the same query and writes the
 * rows into a one-sheet spreadsheet, which it returns as bytes. Every export follows one order:
 * choose .xls or .xlsx from the requested file type, write a styled header at row 0, write one row
 * per record from row 1, add a styled totals row, pad with filler rows up to row 20, then set
 * column widths and serialize. The install attributes and logger from the constructor are the only
 * shared state and are handed to every data-access object.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess.Report.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalsaZo.Business.Report.Catalog
{
    /// <summary>
    /// Keeps no per-report state, so list and export calls can run in any order. Each call builds
    /// its own workbook, styles and data-access object.
    /// </summary>
    public class ReportCatalogBusiness
    {
        #region Variables

        /// <summary>
        /// Passed unchanged to every ReportCatalogDataAccess and to PermissionConfigurationBusiness
        /// created by the methods below.
        /// </summary>
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Both arguments are only stored here; they are used later, when each report call builds
        /// its data-access object.
        /// </summary>
        public ReportCatalogBusiness(RalsaZo.Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Methods

        #region ReportCatalogByPerson

        /// <summary>
        /// Widens the range to whole days before querying. The start keeps only its date part, and
        /// the end moves to 23:59:59.997 on its own day, so records from any time on the last day
        /// are included. The other filters reach the data layer unchanged.
        /// </summary>
        public List<ReportCatalogByPerson> ListReportCatalogByPerson(DateTime startDate, DateTime endDate, string personName, bool limitSearch, int itemID)
        {
            startDate = startDate.Date;
            // Any end time on a given day becomes 23:59:59.997 of that same day. The export
            // repeats this step so the sheet shows the same rows as this list.
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);
            return new ReportCatalogDataAccess(installAttributes, logger).ListReportCatalogByPerson(startDate, endDate, personName, limitSearch, itemID);
        }

        /// <summary>
        /// Renders the same rows as ListReportCatalogByPerson as a sheet with nine columns and one
        /// row per record. A totals row sums the quantity and each of the four money columns over
        /// all rows.
        /// </summary>
        public byte[] ExportReportCatalogByPerson(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, string personName, bool limitSearch, int itemID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            // Starts as an HSSF (.xls) workbook and is replaced by XSSF (.xlsx) only when the type
            // is Xlsx, so any other file type yields .xls.
            IWorkbook wb = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            // The sheet name is fixed. Row 0 holds the header, data starts at row 1, and rowIndex
            // always points at the last row created.
            var sheet = wb.CreateSheet("Plan 1");
            var rowIndex = 0;
            var baseRow = sheet.CreateRow(rowIndex);

            // One bold 12-point Arial font is shared by the header and totals styles. Fonts and
            // styles belong to the workbook that made them, so they are created only after the
            // workbook type is settled.
            var font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            var headerFormat = wb.CreateCellStyle();
            headerFormat.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            headerFormat.FillPattern = FillPattern.SolidForeground;
            headerFormat.Alignment = HorizontalAlignment.Center;
            headerFormat.SetFont(font);

            // The totals row gets a light green fill with right alignment, which sets it apart
            // from the grey, centred header.
            var totalizerHeaderFormat = wb.CreateCellStyle();
            totalizerHeaderFormat.FillForegroundColor = HSSFColor.LightGreen.Index;
            totalizerHeaderFormat.FillPattern = FillPattern.SolidForeground;
            totalizerHeaderFormat.Alignment = HorizontalAlignment.Right;
            totalizerHeaderFormat.SetFont(font);

            // Column order here must match the order in which cells are written in each data row
            // and in the totals row. Width is in characters and is converted when widths are
            // applied at the end.
            var columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo() { Name = "Cliente", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Item", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Cód.Barras", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "Qtde.Vendida", Width = 25 });
            columns.Add(new ExportColumnInfo() { Name = "Menor R$ Vendido", Width = 25 });
            columns.Add(new ExportColumnInfo() { Name = "Maior R$ Vendido", Width = 25 });
            columns.Add(new ExportColumnInfo() { Name = "R$ Médio Vendido", Width = 25 });
            columns.Add(new ExportColumnInfo() { Name = "Total Vendido", Width = 25 });
            columns.Add(new ExportColumnInfo() { Name = "Última Venda", Width = 25 });

            for (var i = 0; i < columns.Count; i++)
            {
                var cell = baseRow.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                cell.CellStyle = headerFormat;
            }

            // The query runs after the header is written. An empty result still yields the header,
            // a totals row of zeros at row 1, and filler rows.
            var reportCatalogByPersonList = new ReportCatalogDataAccess(installAttributes, logger).ListReportCatalogByPerson(startDate, endDate, personName, limitSearch, itemID);
            // Running sums are kept as double to match the numeric cell values. Minimum, maximum
            // and average prices are summed row by row, just like quantity and total.
            double totalQuantity = 0;
            double totalMinimumPrice = 0;
            double totalMaximumPrice = 0;
            double totalAveragePrice = 0;
            double totalTotalPrice = 0;

            foreach (var reportCatalogByPerson in reportCatalogByPersonList)
            {
                rowIndex += 1;
                baseRow = sheet.CreateRow(rowIndex);

                var cellIndex = 0;
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalogByPerson.Client);
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalogByPerson.Product);
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalogByPerson.Barcode);
                // Each value is cast to double because numeric cells store a double.
                baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalogByPerson.Quantity);
                baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalogByPerson.MinimumPrice);
                baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalogByPerson.MaximumPrice);
                baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalogByPerson.AveragePrice);
                baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalogByPerson.TotalPrice);
                // The last sale date is written as day/month/year text, not as a spreadsheet date
                // value.
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalogByPerson.LastSaleDate.ToString("dd/MM/yyyy"));

                totalQuantity += (double)reportCatalogByPerson.Quantity;
                totalMinimumPrice += (double)reportCatalogByPerson.MinimumPrice;
                totalMaximumPrice += (double)reportCatalogByPerson.MaximumPrice;
                totalAveragePrice += (double)reportCatalogByPerson.AveragePrice;
                totalTotalPrice += (double)reportCatalogByPerson.TotalPrice;
            }

            // The totals row sits right below the last data row. The quantity total is a number,
            // but the money totals are text formatted with N2, which gives two decimals and the
            // current culture's separators.
            rowIndex += 1;
            baseRow = sheet.CreateRow(rowIndex);

            baseRow.CreateCell(0).SetCellValue("");
            baseRow.CreateCell(1).SetCellValue("");
            baseRow.CreateCell(2).SetCellValue("Totais ");
            baseRow.CreateCell(3).SetCellValue(totalQuantity);
            baseRow.CreateCell(4).SetCellValue(totalMinimumPrice.ToString("N2"));
            baseRow.CreateCell(5).SetCellValue(totalMaximumPrice.ToString("N2"));
            baseRow.CreateCell(6).SetCellValue(totalAveragePrice.ToString("N2"));
            baseRow.CreateCell(7).SetCellValue(totalTotalPrice.ToString("N2"));
            baseRow.CreateCell(8).SetCellValue("");

            // Styles every cell created in this row, the empty ones included, so the green band
            // spans all nine columns.
            foreach (var cell in baseRow.Cells)
            {
                cell.CellStyle = totalizerHeaderFormat;
            }

            // Adds rows holding a space in the first two columns until the last row index reaches
            // 20. For example, three records put the totals row at index 4, so rows 5 to 20 are
            // added; with 20 or more records, nothing is added.
            while (rowIndex < 20)
            {
                rowIndex += 1;
                baseRow = sheet.CreateRow(rowIndex);
                baseRow.CreateCell(0).SetCellValue(" ");
                baseRow.CreateCell(1).SetCellValue(" ");
            }

            // NPOI column widths are in 1/256ths of a character width, so a Width of 40 becomes
            // 10240.
            for (var i = 0; i < columns.Count; i++)
            {
                sheet.SetColumnWidth(i, columns[i].Width * 256);
            }

            byte[] content;
            // Serializes the whole workbook into memory and copies the bytes out before the stream
            // is disposed.
            using (var ms = new MemoryStream())
            {
                wb.Write(ms);
                content = ms.ToArray();
            }

            return content;
        }

        #endregion

        #region ReportCatalogPrices

        /// <summary>
        /// Takes no filters and no date range; the data-layer result is returned as is.
        /// </summary>
        public List<ReportCatalogPrices> ListReportCatalogPrices()
        {
            return new ReportCatalogDataAccess(installAttributes, logger).ListReportCatalogPrices();
        }

        /// <summary>
        /// Writes the catalog price list with seven columns. Whether the cost column shows numbers
        /// depends on the caller's permission for the product prices report.
        /// </summary>
        public byte[] ExportReportCatalogPrices(DownloadFileInfo downloadFileInfo, IList<Models.Configuration.Permission> permissions)
        {
            PermissionConfigurationBusiness permissionConfigurationBusiness = new PermissionConfigurationBusiness(installAttributes, logger);
            // CanView on this result decides, in each data row and in the totals row, whether cost
            // is shown or masked.
            var EnumPermissions = permissionConfigurationBusiness.GetPermissionValue(permissions, Models.Security.EnumPermissions.FinancePagesReportProductsPricesQSPReport);

            IWorkbook wb = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            var sheet = wb.CreateSheet("Plan 1");
            var rowIndex = 0;
            var baseRow = sheet.CreateRow(rowIndex);

            var font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            var headerFormat = wb.CreateCellStyle();
            headerFormat.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            headerFormat.FillPattern = FillPattern.SolidForeground;
            headerFormat.Alignment = HorizontalAlignment.Center;
            headerFormat.SetFont(font);

            var totalizerHeaderFormat = wb.CreateCellStyle();
            totalizerHeaderFormat.FillForegroundColor = HSSFColor.LightGreen.Index;
            totalizerHeaderFormat.FillPattern = FillPattern.SolidForeground;
            totalizerHeaderFormat.Alignment = HorizontalAlignment.Right;
            totalizerHeaderFormat.SetFont(font);

            var columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo() { Name = "Categoria", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Subcategoria", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Item", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Cód.Barras", Width = 25 });
            columns.Add(new ExportColumnInfo() { Name = "Custo", Width = 25 });
            columns.Add(new ExportColumnInfo() { Name = "Valor de varejo", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "Valor de atacado", Width = 30 });
            for (var i = 0; i < columns.Count; i++)
            {
                var cell = baseRow.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                cell.CellStyle = headerFormat;
            }

            // The query runs once. Its list is walked to write the rows and walked again by the
            // Sum calls in the totals row.
            var reportCatalogPrices = new ReportCatalogDataAccess(installAttributes, logger).ListReportCatalogPrices();
            double totalCost = 0;
            double totalPrice = 0;

            foreach (var reportCatalogByPrices in reportCatalogPrices)
            {
                rowIndex += 1;
                baseRow = sheet.CreateRow(rowIndex);

                var cellIndex = 0;
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalogByPrices.Category);
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalogByPrices.Subcategory);
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalogByPrices.Product);
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalogByPrices.Barcode);

                // Without view permission, the cost cell holds the text Protegido instead of a
                // number, and the cost is not added to totalCost. One cell is still created either
                // way, so the retail and wholesale cells stay in their columns.
                if (EnumPermissions.CanView == false)
                {
                    baseRow.CreateCell(cellIndex++).SetCellValue("Protegido");
                }
                else
                {
                    baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalogByPrices.Cost);

                    totalCost += (double)reportCatalogByPrices.Cost;
                }

                baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalogByPrices.Price);
                // A missing wholesale price is written as 0.
                baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalogByPrices.WholesalePrice.GetValueOrDefault());

                totalPrice += (double)reportCatalogByPrices.Price;
            }

            // These totals are recomputed with LINQ Sum over the full result list and written as
            // N2 text. Cost shows 0.00 when the caller may not view it, and a null wholesale price
            // counts as zero.
            rowIndex += 1;
            baseRow = sheet.CreateRow(rowIndex);

            baseRow.CreateCell(0).SetCellValue("");
            baseRow.CreateCell(1).SetCellValue("");
            baseRow.CreateCell(2).SetCellValue("");
            // The label sits under the barcode column so that the three sums line up under cost,
            // retail and wholesale.
            baseRow.CreateCell(3).SetCellValue("Totais ");
            baseRow.CreateCell(4).SetCellValue(EnumPermissions.CanView ? reportCatalogPrices.Sum(x => x.Cost).ToString("N2") : decimal.Zero.ToString("N2"));
            baseRow.CreateCell(5).SetCellValue(reportCatalogPrices.Sum(x => x.Price).ToString("N2"));
            baseRow.CreateCell(6).SetCellValue(reportCatalogPrices.Sum(x => x.WholesalePrice.GetValueOrDefault()).ToString("N2"));

            foreach (var cell in baseRow.Cells)
            {
                cell.CellStyle = totalizerHeaderFormat;
            }

            while (rowIndex < 20)
            {
                rowIndex += 1;
                baseRow = sheet.CreateRow(rowIndex);
                baseRow.CreateCell(0).SetCellValue(" ");
                baseRow.CreateCell(1).SetCellValue(" ");
            }

            for (var i = 0; i < columns.Count; i++)
            {
                sheet.SetColumnWidth(i, columns[i].Width * 256);
            }

            byte[] content;
            using (var ms = new MemoryStream())
            {
                wb.Write(ms);
                content = ms.ToArray();
            }

            return content;
        }

        #endregion

        #region ReportCatalogPurchase

        /// <summary>
        /// Widens the range to whole days, as the other lists do. The nullable filter IDs are
        /// passed to the data layer as received.
        /// </summary>
        public List<ReportCatalogPurchase> ListReportCatalogPurchase(DateTime startDate, DateTime endDate, int? itemID, int? supplierID, int? employeeID, int? categoryID, int? subcategoryID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);
            return new ReportCatalogDataAccess(installAttributes, logger).ListReportCatalogPurchase(startDate, endDate, itemID, supplierID, employeeID, categoryID, subcategoryID);
        }

        /// <summary>
        /// Exports purchases with nine columns. Unlike the by-person and prices exports, this
        /// totals row holds numeric cells rather than formatted text.
        /// </summary>
        public byte[] ExportReportCatalogPurchase(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, int? itemID, int? supplierID, int? employeeID, int? categoryID, int? subcategoryID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            IWorkbook wb = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            var sheet = wb.CreateSheet("Plan 1");
            var rowIndex = 0;
            var baseRow = sheet.CreateRow(rowIndex);

            var font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            var headerFormat = wb.CreateCellStyle();
            headerFormat.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            headerFormat.FillPattern = FillPattern.SolidForeground;
            headerFormat.Alignment = HorizontalAlignment.Center;
            headerFormat.SetFont(font);

            var totalizerHeaderFormat = wb.CreateCellStyle();
            totalizerHeaderFormat.FillForegroundColor = HSSFColor.LightGreen.Index;
            totalizerHeaderFormat.FillPattern = FillPattern.SolidForeground;
            totalizerHeaderFormat.Alignment = HorizontalAlignment.Right;
            totalizerHeaderFormat.SetFont(font);

            var columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo() { Name = "Categoria", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Subcategoria", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Produto", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Fornecedor", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Comprador", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Cód.Barras", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "Quantidade", Width = 25 });
            columns.Add(new ExportColumnInfo() { Name = "Vl. Unit.", Width = 25 });
            columns.Add(new ExportColumnInfo() { Name = "Vl. Total", Width = 25 });

            for (var i = 0; i < columns.Count; i++)
            {
                var cell = baseRow.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                cell.CellStyle = headerFormat;
            }

            // The query uses the widened dates, so the sheet matches ListReportCatalogPurchase for
            // the same arguments.
            var reportCatalogPurchase = new ReportCatalogDataAccess(installAttributes, logger).ListReportCatalogPurchase(startDate, endDate, itemID, supplierID, employeeID, categoryID, subcategoryID);
            double totalQuantity = 0;
            double totalUnitCost = 0;
            double totalTotalCost = 0;

            foreach (var purchase in reportCatalogPurchase)
            {
                rowIndex += 1;
                baseRow = sheet.CreateRow(rowIndex);

                var cellIndex = 0;
                baseRow.CreateCell(cellIndex++).SetCellValue(purchase.Category);
                baseRow.CreateCell(cellIndex++).SetCellValue(purchase.Subcategory);
                baseRow.CreateCell(cellIndex++).SetCellValue(purchase.Product);
                baseRow.CreateCell(cellIndex++).SetCellValue(purchase.Supplier);
                baseRow.CreateCell(cellIndex++).SetCellValue(purchase.Employee);
                baseRow.CreateCell(cellIndex++).SetCellValue(purchase.Barcode);
                baseRow.CreateCell(cellIndex++).SetCellValue((double)purchase.Quantity);
                // UnitCost and TotalCost are written without a cast, so they already reach the
                // cell as numbers.
                baseRow.CreateCell(cellIndex++).SetCellValue(purchase.UnitCost);
                baseRow.CreateCell(cellIndex++).SetCellValue(purchase.TotalCost);

                totalQuantity += (double)purchase.Quantity;
                totalUnitCost += purchase.UnitCost;
                totalTotalCost += purchase.TotalCost;
            }

            // The totals label goes in the barcode column, at index 5, so the three totals sit
            // under quantity, unit value and total value. The unit value total is the plain sum of
            // each row's unit cost.
            rowIndex += 1;
            baseRow = sheet.CreateRow(rowIndex);

            baseRow.CreateCell(0).SetCellValue("");
            baseRow.CreateCell(1).SetCellValue("");
            baseRow.CreateCell(2).SetCellValue("");
            baseRow.CreateCell(3).SetCellValue("");
            baseRow.CreateCell(4).SetCellValue("");
            baseRow.CreateCell(5).SetCellValue("Totais ");
            baseRow.CreateCell(6).SetCellValue(totalQuantity);
            baseRow.CreateCell(7).SetCellValue(totalUnitCost);
            baseRow.CreateCell(8).SetCellValue(totalTotalCost);

            foreach (var cell in baseRow.Cells)
            {
                cell.CellStyle = totalizerHeaderFormat;
            }

            while (rowIndex < 20)
            {
                rowIndex += 1;
                baseRow = sheet.CreateRow(rowIndex);
                baseRow.CreateCell(0).SetCellValue(" ");
                baseRow.CreateCell(1).SetCellValue(" ");
            }

            for (var i = 0; i < columns.Count; i++)
            {
                sheet.SetColumnWidth(i, columns[i].Width * 256);
            }

            byte[] content;
            using (var ms = new MemoryStream())
            {
                wb.Write(ms);
                content = ms.ToArray();
            }

            return content;
        }

        #endregion

        #region ReportCatalogSoldAbcCurve

        /// <summary>
        /// Widens the range to whole days and forwards the category and subcategory filters to the
        /// ABC curve query.
        /// </summary>
        public List<ReportCatalogSoldAbcCurve> ListReportCatalogSoldAbcCurve(DateTime startDate, DateTime endDate, int? categoryID, int? subcategoryID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);
            return new ReportCatalogDataAccess(installAttributes, logger).ListReportCatalogSoldAbcCurve(startDate, endDate, categoryID, subcategoryID);
        }

        /// <summary>
        /// Exports the ABC curve rows: per product, the quantity sold, total sales, share of sales
        /// and group, as the data layer returns them. Only quantity and total sales are totalled.
        /// </summary>
        public byte[] ExportReportCatalogSoldAbcCurve(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, int? categoryID, int? subcategoryID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            IWorkbook wb = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            var sheet = wb.CreateSheet("Plan 1");
            var rowIndex = 0;
            var baseRow = sheet.CreateRow(rowIndex);

            var font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            var headerFormat = wb.CreateCellStyle();
            headerFormat.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            headerFormat.FillPattern = FillPattern.SolidForeground;
            headerFormat.Alignment = HorizontalAlignment.Center;
            headerFormat.SetFont(font);

            var totalizerHeaderFormat = wb.CreateCellStyle();
            totalizerHeaderFormat.FillForegroundColor = HSSFColor.LightGreen.Index;
            totalizerHeaderFormat.FillPattern = FillPattern.SolidForeground;
            totalizerHeaderFormat.Alignment = HorizontalAlignment.Right;
            totalizerHeaderFormat.SetFont(font);

            var columns = new List<ExportColumnInfo>();
            columns.Add(new ExportColumnInfo() { Name = "Categoria", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Subcategoria", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Produto", Width = 40 });
            columns.Add(new ExportColumnInfo() { Name = "Qtde. Vendida", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "Vendas Totais", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "% nas Vendas", Width = 30 });
            columns.Add(new ExportColumnInfo() { Name = "Grupo", Width = 15 });

            for (var i = 0; i < columns.Count; i++)
            {
                var cell = baseRow.CreateCell(i);
                cell.SetCellValue(columns[i].Name);
                cell.CellStyle = headerFormat;
            }

            // The query uses the widened range, so the rows match ListReportCatalogSoldAbcCurve
            // for the same arguments.
            var ReportCatalogSoldAbcCurve = new ReportCatalogDataAccess(installAttributes, logger).ListReportCatalogSoldAbcCurve(startDate, endDate, categoryID, subcategoryID);
            double totalQuantity = 0;
            double totalTotalSales = 0;

            foreach (var reportCatalog in ReportCatalogSoldAbcCurve)
            {
                rowIndex += 1;
                baseRow = sheet.CreateRow(rowIndex);

                var cellIndex = 0;
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalog.Category);
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalog.Subcategory);
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalog.Product);
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalog.Quantity);
                baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalog.TotalSales);
                // The share of sales is written as a plain number, with no percent format applied
                // to the cell.
                baseRow.CreateCell(cellIndex++).SetCellValue((double)reportCatalog.SalesProportion);
                baseRow.CreateCell(cellIndex++).SetCellValue(reportCatalog.Group);

                totalTotalSales += (double)reportCatalog.TotalSales;
                totalQuantity += reportCatalog.Quantity;
            }

            rowIndex += 1;
            baseRow = sheet.CreateRow(rowIndex);

            // Here the label goes in the first column. The share and group cells are left blank
            // because they are not summed, but they still get the totals style below.
            baseRow.CreateCell(0).SetCellValue("Totais ");
            baseRow.CreateCell(1).SetCellValue("");
            baseRow.CreateCell(2).SetCellValue("");
            baseRow.CreateCell(3).SetCellValue(totalQuantity);
            baseRow.CreateCell(4).SetCellValue(totalTotalSales);
            baseRow.CreateCell(5).SetCellValue("");
            baseRow.CreateCell(6).SetCellValue("");

            foreach (var cell in baseRow.Cells)
            {
                cell.CellStyle = totalizerHeaderFormat;
            }

            while (rowIndex < 20)
            {
                rowIndex += 1;
                baseRow = sheet.CreateRow(rowIndex);
                baseRow.CreateCell(0).SetCellValue(" ");
                baseRow.CreateCell(1).SetCellValue(" ");
            }

            for (var i = 0; i < columns.Count; i++)
            {
                sheet.SetColumnWidth(i, columns[i].Width * 256);
            }

            byte[] content;
            using (var ms = new MemoryStream())
            {
                wb.Write(ms);
                content = ms.ToArray();
            }

            return content;
        }

        #endregion

        #endregion
    }
}
