/*
 * Builds sales reports in two forms. Each dated List method widens its range to whole days and
 * returns the rows from ReportSaleDataAccess. Each matching Export method runs the same query and
 * writes the rows into an NPOI spreadsheet, returned as a byte array. Every export follows one
 * sequence: pick the workbook format, create a grey header style and a green totals style, write a
 * header row from a list of names and widths, write one row per record while summing in doubles,
 * append totals (and in some reports summary rows), pad the sheet, set column widths and
 * serialize. The class keeps only the install attributes and logger, handed to a new data access
 * object on each call, so methods can be called in any order; the sale-by-total export also checks
 * a permission to hide cost columns.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Report;
using RalsaZo.Models.Security;
using RalsaZo.DataAccess.Report.Sale;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Business.Configuration;
using RalsaZo.Models.Partners;
using System.Linq;

namespace RalsaZo.Business.Report.Sale
{
    /// <summary>
    /// Holds no per-report state: every public method builds its own data access object and, for
    /// exports, its own workbook from scratch.
    /// </summary>
    public class ReportSaleBusiness
    {
        /// <summary>
        /// Never read by this class itself; it is only forwarded to each ReportSaleDataAccess and
        /// to PermissionConfigurationBusiness.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Likewise only forwarded to the data access and permission objects; nothing here writes
        /// to it directly.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Stores both dependencies as given, with no null checks; they are first used when a
        /// report method forwards them.
        /// </summary>
        public ReportSaleBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Report of Payment Types

        /// <summary>
        /// Returns payment-type totals for the whole days from startDate through endDate. The three
        /// channel flags and the optional IDs pass straight through; a null ID is forwarded as
        /// null, and the data access decides how it filters.
        /// </summary>
        public List<ReportSaleByPaymentType> ListReportSaleByPaymentType(DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? OperatorID, int? PaymentTypeID, int? PaymentConditionID)
        {
            // Dropping the time of day makes the range start at midnight, so a start value of
            // 14:30 still includes that morning's sales.
            startDate = startDate.Date;
            // Moving the end to 23:59:59.997 of the same day makes the end day inclusive; an end
            // value of 08:00 would otherwise leave out the rest of that day. Every dated method
            // here repeats this pair before querying.
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            // The normalized dates are what the data access receives, so callers need not strip
            // times themselves.
            return dataBase.ListReportSaleByPaymentType(startDate, endDate, Pdv, Erp, Ecommerce, OperatorID, PaymentTypeID, PaymentConditionID);            
        }

        /// <summary>
        /// Builds a three-column sheet (payment type, condition, total) from the same query as
        /// ListReportSaleByPaymentType and returns the serialized workbook. Only the Total column
        /// is summed, and the sum is written as a number under Valor Total.
        /// </summary>
        public byte[] ExportReportSaleByPaymentType(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? OperatorID, int? PaymentTypeID, int? PaymentConditionID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            // Starts with the .xls format (HSSF) and switches to .xlsx (XSSF) only when the
            // request asks for Xlsx; any other FileType value yields an .xls file.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            // Row 0 is created here and reused by the header loop; data rows start at index 1
            // because rowNumber is incremented before each CreateRow.
            ISheet sheet1 = wb.CreateSheet("Plan 1");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            // One bold 12-point Arial font is shared by both styles. Fonts and styles belong to
            // the workbook that made them, so they are created from wb only after the format has
            // been chosen.
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            // Header style: solid grey fill with centred bold text, used for row 0.
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            // Totals style: solid light-green fill, right-aligned bold text, applied once a totals
            // row is fully filled.
            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            // Each entry pairs a header label with a width in characters. The list drives both the
            // header loop and the final width loop, so a new column here also needs a matching
            // cell in the data rows.
            List<ExportColumnInfo> createColumnList = new List<ExportColumnInfo>();
            createColumnList.Add(new ExportColumnInfo { Name = "Forma de Pagamento", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Condição", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor Total", Width = 25 });

            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            // The query runs only after the header is written; if it throws, the method returns
            // nothing and no partial file is produced.
            List<ReportSaleByPaymentType> list = new ReportSaleDataAccess(this.installAttributes, logger).ListReportSaleByPaymentType(startDate, endDate, Pdv, Erp, Ecommerce, OperatorID, PaymentTypeID, PaymentConditionID);

            // Sum of every record's Total, converted the same way as the numeric cells in the
            // loop.
            double totalPriceSum = 0;
            foreach (ReportSaleByPaymentType rlist in list)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                // The post-increment gives columns 0, 1 and 2 in the order of createColumnList;
                // reordering these calls puts values under the wrong headers.
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.PaymentType);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.PaymentCondition);
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Total));

                totalPriceSum += Convert.ToDouble(rlist.Total);
            }

            // The totals row follows the last record directly; with an empty list it becomes row
            // 1.
            rowNumber += 1; //Sheet 1
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("Totais ");
            // The sum is written as a number, not as text, so the spreadsheet can still calculate
            // with it.
            row.CreateCell(2).SetCellValue(totalPriceSum);

            // row.Cells holds only the cells created on this row, so exactly the three totals
            // cells get the green style.
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            // Adds filler rows up to index 20 when the content is shorter. With 3 records the
            // totals row is 4, and rows 5 through 20 are created with a single space in columns 0
            // and 1; longer sheets skip the loop.
            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                // NPOI widths are in 1/256 of a character, so a Width of 40 becomes 10240 units.
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            // Writing into a MemoryStream and copying it with ToArray yields the whole file, while
            // the using block disposes the stream.
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }
        #endregion


        #region Report of Sales by Pos

        /// <summary>
        /// Returns per-POS sale rows for whole days; the optional seller, operator and POS IDs are
        /// forwarded unchanged.
        /// </summary>
        public List<ReportSaleByPos> ListReportSaleByPos(DateTime startDate, DateTime endDate, int? sellerID, int? operatorID, int? posID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            return dataBase.ListReportSaleByPos(startDate, endDate, sellerID, operatorID, posID);
        }

        /// <summary>
        /// Writes six columns per record (operator, seller, product, POS, quantity, gross value)
        /// and a seventh for the service total when HasTip is true. HasTip is nullable, and every
        /// == true test treats null the same as false.
        /// </summary>
        public byte[] ExportReportSaleByPos(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, int? sellerID, int? operatorID, int? posID, bool? HasTip)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Plan 1");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            List<ExportColumnInfo> createColumnList = new List<ExportColumnInfo>();
            createColumnList.Add(new ExportColumnInfo { Name = "Operador", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Vendedor", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Produto", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "POS", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Quantidade", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor Total", Width = 25 });
            // The tip header is added only here, so this check and the per-row tip check below
            // must stay under the same condition to keep the columns aligned.
            if (HasTip == true)
            {
                createColumnList.Add(new ExportColumnInfo { Name = "Total de Serviço", Width = 25 });
            }

            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            // Same query and filters as ListReportSaleByPos, with the already-normalized dates.
            List<ReportSaleByPos> listReportSaleByPos = new ReportSaleDataAccess(this.installAttributes, logger).ListReportSaleByPos(startDate, endDate, sellerID, operatorID, posID);

            double totalQuantitySum = 0;
            double totalGrossValue = 0;
            double totalTipCount = 0;
            double totaltipGrossValueSum = 0;
            foreach (ReportSaleByPos rsbp in listReportSaleByPos)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                row.CreateCell(numberOfColumns++).SetCellValue(rsbp.Operator);
                row.CreateCell(numberOfColumns++).SetCellValue(rsbp.Seller);
                row.CreateCell(numberOfColumns++).SetCellValue(rsbp.Product);
                row.CreateCell(numberOfColumns++).SetCellValue(rsbp.Pos);
                // Quantity and gross value are numeric cells; the two sums below add the same
                // converted values.
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rsbp.Quantity));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rsbp.GrossValue));
                totalGrossValue += Convert.ToDouble(rsbp.GrossValue);
                totalQuantitySum += Convert.ToDouble(rsbp.Quantity);
                if (HasTip == true)
                {
                    // The service total is written through the double's default ToString, so this
                    // cell holds text rather than a number.
                    row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rsbp.TotalService).ToString());
                    totaltipGrossValueSum += Convert.ToDouble(rsbp.TotalService);
                    totalTipCount += 1;
                }
            }

            // Totals row: the label sits in column 3 under POS, followed by quantity as a number
            // and the gross value as N2 text in the current culture, so 1234.5 shows as 1,234.50
            // under an English culture.
            rowNumber += 1; //Sheet 1
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("Totais ");
            row.CreateCell(4).SetCellValue(totalQuantitySum);
            row.CreateCell(5).SetCellValue(totalGrossValue.ToString("N2"));
            row.CreateCell(6).SetCellValue(totaltipGrossValueSum.ToString("N2"));

            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }

        #endregion

        #region Report of Sales by Seller

        /// <summary>
        /// Returns per-seller, per-product rows for whole days; saleOrigin and the seller, client
        /// and product IDs are passed through as given.
        /// </summary>
        public List<ReportSaleBySeller> ListReportSaleBySeller(DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? saleOrigin, int? SellerID, int? ClientID, int? ProductID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            return dataBase.ListReportSaleBySeller(startDate, endDate, Pdv, Erp, Ecommerce, saleOrigin, SellerID, ClientID, ProductID);
        }

        /// <summary>
        /// Builds a five-column sheet (seller, product, commission, quantity, total) and sums
        /// commission, quantity and total over all records.
        /// </summary>
        public byte[] ExportReportSaleBySeller(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? saleOrigin, int? OperatorID, int? ClientID, int? ProductID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Plan 1");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            List<ExportColumnInfo> createColumnList = new List<ExportColumnInfo>();
            createColumnList.Add(new ExportColumnInfo { Name = "Vendedor", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Produto", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Comissão", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Quantidade", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor Total", Width = 25 });

            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            List<ReportSaleBySeller> list = new ReportSaleDataAccess(this.installAttributes, logger).ListReportSaleBySeller(startDate, endDate, Pdv, Erp, Ecommerce, saleOrigin, OperatorID, ClientID, ProductID);

            double totalSum = 0;
            double totalQuantity = 0;
            double totalCommission = 0;
            foreach (ReportSaleBySeller rlist in list)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Seller);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Product);
                // Commission, quantity and total are numeric cells, in the same order as the
                // header list.
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Commission));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Quantity));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Total));

                totalSum += Convert.ToDouble(rlist.Total);
                totalQuantity += Convert.ToDouble(rlist.Quantity);
                totalCommission += Convert.ToDouble(rlist.Commission);
            }

            // Totals row: commission and quantity are numbers in columns 2 and 3, while the grand
            // total in column 4 is N2 text.
            rowNumber += 1; //Sheet 1
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("Totais ");
            row.CreateCell(2).SetCellValue(totalCommission);
            row.CreateCell(3).SetCellValue(totalQuantity);
            row.CreateCell(4).SetCellValue(totalSum.ToString("N2"));

            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }


        #endregion

        #region Report of Ticket Sales by Seller

        /// <summary>
        /// Returns per-seller, per-client ticket rows for whole days, filtered by saleOrigin and
        /// the optional seller and client IDs.
        /// </summary>
        public List<ReportTicketSaleBySeller> ListReportTicketSaleBySeller(DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? saleOrigin, int? SellerID, int? ClientID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            return dataBase.ListReportTicketSaleBySeller(startDate, endDate, Pdv, Erp, Ecommerce, saleOrigin, SellerID, ClientID);
        }

        /// <summary>
        /// Follows the seller export layout, with client and sale type in place of product and
        /// commission; only quantity and total are summed.
        /// </summary>
        public byte[] ExportReportTicketSaleBySeller(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? saleOrigin, int? SellerID, int? ClientID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Plan 1");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            List<ExportColumnInfo> createColumnList = new List<ExportColumnInfo>();
            createColumnList.Add(new ExportColumnInfo { Name = "Vendedor", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Cliente", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Venda", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Quantidade", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor Total", Width = 25 });

            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            List<ReportTicketSaleBySeller> list = new ReportSaleDataAccess(this.installAttributes, logger).ListReportTicketSaleBySeller(startDate, endDate, Pdv, Erp, Ecommerce, saleOrigin, SellerID, ClientID);

            double totalSum = 0;
            double totalQuantity = 0;
            foreach (ReportTicketSaleBySeller rlist in list)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Seller);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Client);
                // Type is written under the Venda header as given by the data access.
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Type);
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Quantity));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Total));

                totalSum += Convert.ToDouble(rlist.Total);
                totalQuantity += Convert.ToDouble(rlist.Quantity);
            }

            // The label moves to column 2 so it sits beside the quantity sum in column 3 and above
            // no data column of its own.
            rowNumber += 1; //Sheet 1
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("Totais ");
            row.CreateCell(3).SetCellValue(totalQuantity);
            row.CreateCell(4).SetCellValue(totalSum.ToString("N2"));

            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }


        #endregion

        #region Report of Sales by Total

        /// <summary>
        /// Returns per-product sale totals for whole days; besides the channel flags it forwards
        /// saleOrigin, operator, the nullable flags jalriNia and lorlatix, item, category,
        /// subcategory and origin partner unchanged.
        /// </summary>
        public List<ReportSaleByTotal> ListReportSaleByTotal(DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? saleOrigin, int? OperatorID, bool? jalriNia, bool? lorlatix, int? itemID, int? categoryID, int? subCategoryID, int? originPartner)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            return dataBase.ListReportSaleByTotal(startDate, endDate, Pdv, Erp, Ecommerce, saleOrigin, OperatorID, jalriNia, lorlatix, itemID, categoryID, subCategoryID, originPartner);
        }

        /// <summary>
        /// Writes twelve columns per product, hides four cost columns unless the permission list
        /// grants ReportSaleByTotalView with CanView, and adds a totals block and a summary block
        /// below the data. Averages are weighted by quantity: they divide summed values by summed
        /// quantity, not by the number of rows.
        /// </summary>
        public byte[] ExportReportSaleByTotal(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, IList<Permission> permissions, bool Pdv, bool Erp, bool Ecommerce, int? saleOrigin, int? OperatorID, bool? jalriNia, bool? lorlatix, int? itemID, int? categoryID, int? subCategoryID, int? originPartner)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            // The permission lookup runs before any sheet work; its result is read once per record
            // inside the loop.
            PermissionConfigurationBusiness business = new PermissionConfigurationBusiness(this.installAttributes, logger);
            Permission permissionSaleByTotal = business.GetPermissionValue(permissions, EnumPermissions.ReportSaleByTotalView);

            // A missing permission becomes a new Permission with CanView false, so an absent entry
            // acts as denied and the loop can read CanView with no null check.
            if (permissionSaleByTotal == null)
            {
                permissionSaleByTotal = new Permission();
                permissionSaleByTotal.CanView = false;
            }

            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Plan 1");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            // Twelve headers; positions 7 to 10 are the cost-related columns that receive
            // Protegido text when costs are hidden.
            List<ExportColumnInfo> createColumnList = new List<ExportColumnInfo>();
            createColumnList.Add(new ExportColumnInfo { Name = "Categoria", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Sub-Categoria", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Produto", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Qtd.Vendida", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor Médio", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Subtotal", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor de Vendas", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Custo Médio", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Custo Direto", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Lucratividade", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Margem de Lucro", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Vendedor", Width = 25 });


            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            List<ReportSaleByTotal> list = new ReportSaleDataAccess(this.installAttributes, logger).ListReportSaleByTotal(startDate, endDate, Pdv, Erp, Ecommerce, saleOrigin, OperatorID, jalriNia, lorlatix, itemID, categoryID, subCategoryID, originPartner);

            double totalQuantity = 0;
            double totalAveragePrice = 0;
            double totalPrice = 0;
            double totalCost = 0;
            double totalAverageCost = 0;
            double totalTotalCost = 0;
            double totalProfitability = 0;
            double totalProfitMargin = 0;

            foreach (ReportSaleByTotal rlist in list)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Category);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.SubCategory);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Product);
                // Quantity, average price, subtotal and total price are numeric cells in columns 3
                // to 6, written for every user.
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Quantity));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.AveragePrice));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.SubTotal));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.TotalPrice));

                totalQuantity += Convert.ToDouble(rlist.Quantity);
                totalAveragePrice += Convert.ToDouble(rlist.AveragePrice * rlist.Quantity);
                totalPrice += Convert.ToDouble(rlist.TotalPrice);

                // Both branches write exactly four cells, so Seller always lands in column 11
                // under Vendedor whether costs are shown or not.
                if (permissionSaleByTotal.CanView)
                {
                    row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.AverageCost));
                    // Average cost is summed only when the user may view costs.
                    totalAverageCost += Convert.ToDouble(rlist.AverageCost);
                    row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.TotalCost));
                    row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Profitability));
                    row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.ProfitMargin));

                    // Cost is weighted by quantity: a row with AverageCost 5 and Quantity 3 adds
                    // 15, so the final sum over total quantity gives a quantity-weighted average
                    // cost.
                    totalCost += Convert.ToDouble(rlist.AverageCost * rlist.Quantity);
                    totalTotalCost += Convert.ToDouble(rlist.TotalCost);
                    totalProfitMargin += Convert.ToDouble(rlist.ProfitMargin);
                    totalProfitability += Convert.ToDouble(rlist.Profitability);
                }
                else
                {
                    // Text placeholders keep the column positions without exposing values; the
                    // cost sums stay 0 for these rows.
                    row.CreateCell(numberOfColumns++).SetCellValue("Protegido");
                    row.CreateCell(numberOfColumns++).SetCellValue("Protegido");
                    row.CreateCell(numberOfColumns++).SetCellValue("Protegido");
                    row.CreateCell(numberOfColumns++).SetCellValue("Protegido");
                }

                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Seller);
            }
            // Three increments leave two empty rows between the data and the totals header.
            rowNumber += 1;
            rowNumber += 1;
            rowNumber += 1;

            //Totais
            row = sheet1.CreateRow(rowNumber);
            // Totals block: a grey row with only the label in column 1, then a green row of values
            // lined up with the data columns.
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("Totais");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("");
            row.CreateCell(4).SetCellValue("");
            row.CreateCell(5).SetCellValue("");
            row.CreateCell(6).SetCellValue("");
            row.CreateCell(7).SetCellValue("");
            row.CreateCell(8).SetCellValue("");
            row.CreateCell(9).SetCellValue("");
            row.CreateCell(10).SetCellValue("");
            row.CreateCell(11).SetCellValue("");
            // cellStyle is the header style, so this label row is grey like row 0.
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = cellStyle;
            }

            rowNumber += 1;
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue(totalQuantity);
            // Overall average price is total price over total quantity: 65 across 5 units gives
            // 13.00. With no records both are 0, and the double division gives NaN, written as
            // that value's text.
            row.CreateCell(4).SetCellValue(((totalPrice / totalQuantity)).ToString("N2"));
            row.CreateCell(5).SetCellValue("");
            row.CreateCell(6).SetCellValue(totalPrice);
            // Column 7 shows the plain sum of per-row average costs, while the summary below uses
            // the quantity-weighted cost; with hidden costs both are 0.
            row.CreateCell(7).SetCellValue(totalAverageCost);
            row.CreateCell(8).SetCellValue((totalTotalCost).ToString("N2"));
            row.CreateCell(9).SetCellValue(totalProfitability);
            row.CreateCell(10).SetCellValue("");
            row.CreateCell(11).SetCellValue("");
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            // Another two-row gap before the summary block.
            rowNumber += 1;
            rowNumber += 1;
            rowNumber += 1;

            row = sheet1.CreateRow(rowNumber);
            // Summary header: total sales, the date range, total quantity and three per-unit
            // averages.
            row.CreateCell(0).SetCellValue("Total de Vendas");
            row.CreateCell(1).SetCellValue("De");
            row.CreateCell(2).SetCellValue("Até");
            row.CreateCell(3).SetCellValue("Total QTD Vendida ");
            row.CreateCell(4).SetCellValue("Custo Médio");
            row.CreateCell(5).SetCellValue("Valor Médio de Venda");
            row.CreateCell(6).SetCellValue("Lucro Médio Unitário");
            row.CreateCell(7).SetCellValue("");
            row.CreateCell(8).SetCellValue("");
            row.CreateCell(9).SetCellValue("");
            row.CreateCell(10).SetCellValue("");
            row.CreateCell(11).SetCellValue("");
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = cellStyle;
            }

            rowNumber += 1;
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue(totalPrice);
            // The normalized dates are printed, so the start shows its own day and the end shows
            // the day that 23:59:59.997 falls on, matching the queried range.
            row.CreateCell(1).SetCellValue(startDate.ToString("dd/MM/yyyy"));
            row.CreateCell(2).SetCellValue(endDate.ToString("dd/MM/yyyy"));
            row.CreateCell(3).SetCellValue(totalQuantity);
            // Per-unit cost, price and profit all divide by total quantity; for example a
            // totalCost of 30 over 5 units gives 6.00.
            row.CreateCell(4).SetCellValue((totalCost / totalQuantity).ToString("N2"));
            row.CreateCell(5).SetCellValue((totalPrice / totalQuantity).ToString("N2"));
            row.CreateCell(6).SetCellValue((totalProfitability / totalQuantity).ToString("N2"));
            row.CreateCell(7).SetCellValue("");
            row.CreateCell(8).SetCellValue("");
            row.CreateCell(9).SetCellValue("");
            row.CreateCell(10).SetCellValue("");
            row.CreateCell(11).SetCellValue("");
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            // The last summary row sits at index records + 8, so this padding adds rows only when
            // there are fewer than 12 records.
            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }

        #endregion

        #region Report of Sales by Person ABC Curve

        /// <summary>
        /// Returns per-client ABC rows for whole days, filtered only by the three channel flags.
        /// </summary>
        public List<ReportSalePersonAbcCurve> ListReportSalePersonAbcCurve(DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            return dataBase.ListReportSalePersonAbcCurve(startDate, endDate, Pdv, Erp, Ecommerce);
        }

        /// <summary>
        /// Writes one row per client with total sales, last sale date, share of sales and group,
        /// then one totals row; the group value is written as the data access returns it.
        /// </summary>
        public byte[] ExportReportSalePersonAbcCurve(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Plan 1");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            List<ExportColumnInfo> createColumnList = new List<ExportColumnInfo>();
            createColumnList.Add(new ExportColumnInfo { Name = "Cliente", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Vendas Totais", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Data da Ultima Venda", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "% nas Vendas", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Grupo", Width = 15 });

            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            List<ReportSalePersonAbcCurve> list = new ReportSaleDataAccess(this.installAttributes, logger).ListReportSalePersonAbcCurve(startDate, endDate, Pdv, Erp, Ecommerce);

            double totalTotalSales = 0;
            double totalSalesProportion = 0;

            foreach (ReportSalePersonAbcCurve rlist in list)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Client);
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.TotalSales));
                // The last sale date is written as dd/MM/yyyy text, not as a date cell.
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.LastSaleDate.ToString("dd/MM/yyyy"));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.SalesProportion));
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Group);

                totalTotalSales += Convert.ToDouble(rlist.TotalSales);
                // Shares are summed as returned, so the total shows whatever the per-row
                // SalesProportion values add up to.
                totalSalesProportion += Convert.ToDouble(rlist.SalesProportion);
            }
            rowNumber += 1;

            row = sheet1.CreateRow(rowNumber);
            // There is no leading empty cell here: the label takes column 0 under Cliente.
            row.CreateCell(0).SetCellValue("Totais ");
            row.CreateCell(1).SetCellValue(totalTotalSales.ToString("N2"));
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue(totalSalesProportion.ToString("N2"));
            row.CreateCell(4).SetCellValue("");
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; 
            }

            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }

        #endregion

        #region Report of Sales by Period

        /// <summary>
        /// Returns one row per sale for whole days; deliveryTypeID and the nullable flags are
        /// forwarded together with the channel, operator and seller filters.
        /// </summary>
        public List<ReportSalesByPeriod> ListReportSaleByPeriod(DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? OperatorID, int? SellerID, bool? jalriNia, bool? lorlatix, int? deliveryTypeID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            return dataBase.ListReportSaleByPeriod(startDate, endDate, Pdv, Erp, Ecommerce, OperatorID, SellerID, jalriNia, lorlatix, deliveryTypeID);
        }

        /// <summary>
        /// Takes no date range. It appends one blank entry to the data access list, then names and
        /// sorts all entries; the appended entry must stay last until naming, because the naming
        /// step treats the last index as the store's own delivery.
        /// </summary>
        public List<ReportSalesByPeriodDeliveryPlus> ListReportSaleByPeriodDeliveryPlus()
        {
            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);
            var lst = dataBase.ListReportSaleByPeriodDeliveryPlus();
            // A default-constructed entry; it is the one later named Própria.
            lst.Add(new ReportSalesByPeriodDeliveryPlus());
            lst = setReportSaleByPeriodDeliveryPlusName(lst);
            return lst;
        }

        /// <summary>
        /// Writes one row per sale with 13 columns, or 14 when hasTip is true, then a totals row
        /// under the value columns and a two-row summary of sums and per-sale averages. Its first
        /// three flags are passed in the channel-flag positions of the shared query.
        /// </summary>
        public byte[] ExportReportSaleByPeriod(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool isCoupon, bool isSaleOrder, bool isEcommerce, int? operatorID, int? sellerID, bool? hasTip, bool? jalriNia, bool? lorlatix, int? deliveryTypeID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Plan 1");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            List<ExportColumnInfo> createColumnList = new List<ExportColumnInfo>();
            createColumnList.Add(new ExportColumnInfo { Name = "Canal de Venda", Width = 30 });
            createColumnList.Add(new ExportColumnInfo { Name = "Pedido/Cupom", Width = 30 });
            createColumnList.Add(new ExportColumnInfo { Name = "Origem", Width = 30 });
            createColumnList.Add(new ExportColumnInfo { Name = "Cliente", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Vendedor", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Data", Width = 30 });
            createColumnList.Add(new ExportColumnInfo { Name = "Tipo de NF", Width = 30 });
            createColumnList.Add(new ExportColumnInfo { Name = "N° NF", Width = 35 });
            createColumnList.Add(new ExportColumnInfo { Name = "Total de Produtos", Width = 35 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor de Entrega", Width = 35 });
            // The tip column is inserted before Valor Bruto, so when hasTip is true every later
            // column shifts right by one; the data rows and the totals row branch on the same flag
            // to follow it.
            if (hasTip == true)
            {
                createColumnList.Add(new ExportColumnInfo { Name = "Total de Serviço", Width = 35 });
            }
            createColumnList.Add(new ExportColumnInfo { Name = "Valor Bruto", Width = 35 });
            createColumnList.Add(new ExportColumnInfo { Name = "Desconto", Width = 35 });
            createColumnList.Add(new ExportColumnInfo { Name = "Total da Venda", Width = 35 });

            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            List<ReportSalesByPeriod> list = new ReportSaleDataAccess(this.installAttributes, logger).ListReportSaleByPeriod(startDate, endDate, isCoupon, isSaleOrder, isEcommerce, operatorID, sellerID, jalriNia, lorlatix, deliveryTypeID);

            double totalSum = 0;
            double grossValueSum = 0;
            double totalTipCount = 0;
            double totaltipGrossValueSum = 0;
            double totalDiscountCount = 0;
            double totalDiscount = 0;
            double totalFreightCount = 0;
            double totalFreightValueSum = 0;
            // totalQuantity, grossValueCount, totalDiscountCount and totalFreightCount each rise
            // by one per record, so every average below divides by the number of sales.
            int totalQuantity = 0;
            int grossValueCount = 0;
            int endLine = 0;

            foreach (ReportSalesByPeriod rlist in list)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.OrderOrigin);
                // The order ID and, further on, the invoice number are converted to doubles and
                // written as numeric cells.
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.OrderID));
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.DeliveryTypeName);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Client);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Seller);
                // The date keeps its time, written as dd/MM/yyyy HH:mm:ss text.
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.OrderDate.ToString("dd/MM/yyyy HH:mm:ss"));
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.InvoiceModel);
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.InvoiceNumber));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.TotalProducts));
                // Shipping is written as text through the double's default ToString, but summed
                // numerically on the next line.
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Shipping).ToString());
                totalFreightValueSum += Convert.ToDouble(rlist.Shipping);
                totalFreightCount += 1;
                if (hasTip == true)
                {
                    // The service cell shows a value only for rows whose OrderOrigin is exactly
                    // PDV and is empty text otherwise, while the sum and count that follow include
                    // every row.
                    row.CreateCell(numberOfColumns++).SetCellValue(rlist.OrderOrigin == "PDV" ? Convert.ToDouble(rlist.TotalService).ToString() : string.Empty);
                    totaltipGrossValueSum += Convert.ToDouble(rlist.TotalService);
                    totalTipCount += 1;
                }
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.GrossValue));
                grossValueSum += Convert.ToDouble(rlist.GrossValue);
                grossValueCount += 1;
                // Discount is also written as text, and both its sum and its count feed the
                // summary average.
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Discount).ToString());
                totalDiscount += Convert.ToDouble(rlist.Discount);
                totalDiscountCount += 1;
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.TotalPrice));
                totalSum += Convert.ToDouble(rlist.TotalPrice);
                totalQuantity += 1;
            }

            rowNumber += 1; //Sheet 1

            // endLine is reset and advanced with prefix += 1, so these calls fill columns 0
            // through 8, with the label in column 8 under Total de Produtos and the freight sum in
            // column 9.
            endLine = 0;
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(endLine).SetCellValue("");
            row.CreateCell(endLine += 1).SetCellValue("");
            row.CreateCell(endLine += 1).SetCellValue("");
            row.CreateCell(endLine += 1).SetCellValue("");
            row.CreateCell(endLine += 1).SetCellValue("");
            row.CreateCell(endLine += 1).SetCellValue("");
            row.CreateCell(endLine += 1).SetCellValue("");
            row.CreateCell(endLine += 1).SetCellValue("");
            row.CreateCell(endLine += 1).SetCellValue("Total ");
            row.CreateCell(endLine += 1).SetCellValue(totalFreightValueSum.ToString("N2"));
            // With a tip the four sums land in columns 10 to 13; without it the three remaining
            // sums land in 10 to 12, matching the header layout for each case.
            if (hasTip == true)
            {
                row.CreateCell(endLine += 1).SetCellValue(totaltipGrossValueSum.ToString("N2"));
                row.CreateCell(endLine += 1).SetCellValue(grossValueSum.ToString("N2"));
                row.CreateCell(endLine += 1).SetCellValue(totalDiscount.ToString("N2"));
                row.CreateCell(endLine += 1).SetCellValue(totalSum.ToString("N2"));
            }
            else
            {
                row.CreateCell(endLine += 1).SetCellValue(grossValueSum.ToString("N2"));
                row.CreateCell(endLine += 1).SetCellValue(totalDiscount.ToString("N2"));
                row.CreateCell(endLine += 1).SetCellValue(totalSum.ToString("N2"));
            }

            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            // Two empty rows separate the totals row from the summary block.
            rowNumber += 1;
            rowNumber += 1;
            rowNumber += 1;
            row = sheet1.CreateRow(rowNumber);
            // Summary labels are placed by explicit index, so the out-of-order calls for columns
            // 8, 6 and 7 still put each label above its value in the next row.
            row.CreateCell(0).SetCellValue("QUANTIDADE DE VENDAS");
            row.CreateCell(1).SetCellValue("VALOR TOTAL DE VENDA");
            row.CreateCell(2).SetCellValue("VALOR TOTAL BRUTO");
            row.CreateCell(3).SetCellValue("TOTAL ENTREGA");
            row.CreateCell(4).SetCellValue("TOTAL SERVIÇO");
            row.CreateCell(5).SetCellValue("VALOR MÉDIO DE VENDA");
            row.CreateCell(8).SetCellValue("VALOR MÉDIO DE DESCONTO");
            row.CreateCell(6).SetCellValue("VALOR MÉDIO BRUTO");
            row.CreateCell(7).SetCellValue("VALOR MÉDIO DE ENTREGA");
            if (hasTip == true)
            {
                row.CreateCell(9).SetCellValue("VALOR MÉDIO DE SERVIÇO");
            }
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = cellStyle;
            }
            rowNumber += 1;
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue(totalQuantity);
            row.CreateCell(1).SetCellValue(totalSum.ToString("N2"));
            row.CreateCell(2).SetCellValue(grossValueSum.ToString("N2"));
            row.CreateCell(3).SetCellValue(totalFreightValueSum.ToString("N2"));
            // Column 4 always gets the service sum, which stays 0.00 when hasTip is not true
            // because nothing is added to it.
            row.CreateCell(4).SetCellValue(totaltipGrossValueSum.ToString("N2"));
            // Average sale is total over sale count: 4 sales totalling 200.00 give 50.00. With no
            // sales the counts are 0, and each division yields NaN text.
            row.CreateCell(5).SetCellValue((totalSum / totalQuantity).ToString("N2"));
            row.CreateCell(8).SetCellValue((totalDiscount / totalDiscountCount).ToString("N2"));
            row.CreateCell(6).SetCellValue((grossValueSum / grossValueCount).ToString("N2"));
            row.CreateCell(7).SetCellValue((totalFreightValueSum / totalFreightCount).ToString("N2"));
            if (hasTip == true)
            {
                row.CreateCell(4).SetCellValue(totaltipGrossValueSum.ToString("N2"));
                // The per-sale service average appears only with the tip option, in column 9 under
                // its label.
                row.CreateCell(9).SetCellValue((totaltipGrossValueSum / totalTipCount).ToString("N2"));
            }
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }
            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }
        /// <summary>
        /// Names each entry in place and returns a new list sorted by DeliveryTypeID. The entry at
        /// the last index is named Própria; every other entry gets the PartnersEnum name for its
        /// PartnerID, which is null when the value matches no member. OrderBy is stable, so entries
        /// with equal DeliveryTypeID keep their incoming order.
        /// </summary>
        private List<ReportSalesByPeriodDeliveryPlus> setReportSaleByPeriodDeliveryPlusName(List<ReportSalesByPeriodDeliveryPlus> report)
        {
            for (int i = 0; i < report.Count; i++)
            {
                if (i == report.Count - 1)
                {
                    report[i].setName("Própria");
                }
                else
                {
                    report[i].setName(Enum.GetName(typeof(PartnersEnum), report[i].PartnerID));
                }
            }

            return report.OrderBy(obj => obj.DeliveryTypeID).ToList();
        }
        #endregion

        #region Report of Sales by Discount
        /// <summary>
        /// Returns per-sale discount rows for whole days, filtered by the channel flags and the
        /// optional operator.
        /// </summary>
        public List<ReportSalesByDiscount> ListReportSaleByDiscount(DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? OperatorID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            return dataBase.ListReportSaleByDiscount(startDate, endDate, Pdv, Erp, Ecommerce, OperatorID);
        }

        /// <summary>
        /// Writes one row per sale with gross, net, discount and return values, then a totals row
        /// and a two-row summary that repeats the same four sums alongside the sale count.
        /// </summary>
        public byte[] ExportReportSaleByDiscount(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? OperatorID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Plan 1");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            List<ExportColumnInfo> createColumnList = new List<ExportColumnInfo>();
            createColumnList.Add(new ExportColumnInfo { Name = "Canal de Venda", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Pedido/Cupom", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Operador", Width = 40 });
            createColumnList.Add(new ExportColumnInfo { Name = "Data", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor de Venda Bruto", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor de Venda Liquido", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor desconto", Width = 25 });
            createColumnList.Add(new ExportColumnInfo { Name = "Valor devoluções", Width = 25 });

            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            List<ReportSalesByDiscount> list = new ReportSaleDataAccess(this.installAttributes, logger).ListReportSaleByDiscount(startDate, endDate, Pdv, Erp, Ecommerce, OperatorID);

            double totalSum = 0;
            double totalNet = 0;
            double discountSum = 0;
            double devolutionSum = 0;
            int totalQuantity = 0;
            foreach (ReportSalesByDiscount rlist in list)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.OrderOrigin);
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.OrderID));
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Operator);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.OrderDate.ToString("dd/MM/yyyy HH:mm:ss"));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.GrossSaleValue));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.NetSaleValue));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.DiscountValue));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.DevolutionValue));
                // Counts sales for the summary; each record counts as one sale.
                totalQuantity += 1;
                totalSum += Convert.ToDouble(rlist.GrossSaleValue);
                totalNet += Convert.ToDouble(rlist.NetSaleValue);
                discountSum += Convert.ToDouble(rlist.DiscountValue);
                devolutionSum += Convert.ToDouble(rlist.DevolutionValue);
            }

            rowNumber += 1; //Sheet 1
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("Total ");
            // The totals are N2 text in columns 4 to 7, with the label in column 3 under Data.
            row.CreateCell(4).SetCellValue(totalSum.ToString("N2"));
            row.CreateCell(5).SetCellValue(totalNet.ToString("N2"));
            row.CreateCell(6).SetCellValue(discountSum.ToString("N2"));
            row.CreateCell(7).SetCellValue(devolutionSum.ToString("N2"));

            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            rowNumber += 1;
            rowNumber += 1;
            rowNumber += 1;
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("QUANTIDADE DE VENDAS");
            row.CreateCell(1).SetCellValue("VALOR TOTAL BRUTO");
            row.CreateCell(2).SetCellValue("VALOR TOTAL LIQUIDO");
            row.CreateCell(3).SetCellValue("TOTAL DESCONTO");
            row.CreateCell(4).SetCellValue("TOTAL DEVOLUÇÃO");
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = cellStyle;
            }
            rowNumber += 1;
            row = sheet1.CreateRow(rowNumber);
            // The sale count is the only numeric cell in the summary row; the four sums repeat the
            // N2 text of the totals row.
            row.CreateCell(0).SetCellValue(totalQuantity);
            row.CreateCell(1).SetCellValue(totalSum.ToString("N2"));
            row.CreateCell(2).SetCellValue(totalNet.ToString("N2"));
            row.CreateCell(3).SetCellValue(discountSum.ToString("N2"));
            row.CreateCell(4).SetCellValue(devolutionSum.ToString("N2"));
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }

        #endregion

        #region Report of Sales Consigned
        /// <summary>
        /// Returns consigned-sale rows for whole days; no other filter is applied.
        /// </summary>
        public List<ReportSaleConsigned> ListReportSaleConsigned(DateTime startDate, DateTime endDate)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            return dataBase.ListReportSaleConsigned(startDate, endDate);
        }

        /// <summary>
        /// Writes one row per consigned item on a sheet named Consignação, then a total, the item
        /// count and the average value per item.
        /// </summary>
        public byte[] ExportReportSaleConsigned(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate)
        {
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Consignação");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            List<ExportColumnInfo> createColumnList = new List<ExportColumnInfo>
            {
                new ExportColumnInfo { Name = "Pedido", Width = 15 },
                new ExportColumnInfo { Name = "Produto", Width = 40 },
                new ExportColumnInfo { Name = "Cliente", Width = 40 },
                new ExportColumnInfo { Name = "Data pedido", Width = 25 },
                new ExportColumnInfo { Name = "Data consignação", Width = 25 },
                new ExportColumnInfo { Name = "Contato", Width = 40 },
                new ExportColumnInfo { Name = "Email", Width = 50 },
                new ExportColumnInfo { Name = "Total", Width = 25 }
            };

            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            // Normalization runs after the header is written but still before the query, the only
            // step that uses the dates.
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            List<ReportSaleConsigned> list = new ReportSaleDataAccess(this.installAttributes, logger).ListReportSaleConsigned(startDate, endDate);

            double totalConsigned = 0;
            int quantitySold = 0;
            foreach (ReportSaleConsigned rlist in list)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.OrderId);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Product);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.ClientName);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.OrderDate.ToString("dd/MM/yyyy HH:mm:ss"));
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.ConsignmentDate.ToString("dd/MM/yyyy HH:mm:ss"));
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Contact);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.Email);
                // TotalPrice is written as N2 text, while the cast to double on the next line
                // feeds the numeric sum.
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.TotalPrice.ToString("N2"));
                totalConsigned += (double)rlist.TotalPrice;
                // Counts records, not units; each row adds one whatever its quantity.
                quantitySold++;
            }

            rowNumber += 1; //Sheet 1
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("");
            row.CreateCell(2).SetCellValue("");
            row.CreateCell(3).SetCellValue("");
            row.CreateCell(4).SetCellValue("");
            row.CreateCell(5).SetCellValue("");
            // The label sits in column 6 under Email so that the sum lands under Total.
            row.CreateCell(6).SetCellValue("Total das vendas consignadas");
            row.CreateCell(7).SetCellValue(totalConsigned.ToString("N2"));

            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            rowNumber += 1;
            rowNumber += 1;
            rowNumber += 1;
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("QUANTIDADE DE VENDAS CONSIGNADAS");
            row.CreateCell(1).SetCellValue("VALOR MÉDIO DE VENDA");

            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = cellStyle;
            }
            rowNumber += 1;
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue(quantitySold);
            // Average is total over record count: 3 records totalling 90.00 give 30.00; with none,
            // the 0/0 double division gives NaN text.
            row.CreateCell(1).SetCellValue((totalConsigned / quantitySold).ToString("N2"));
            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }

        #endregion

        #region Report of Sales by CFOP

        /// <summary>
        /// Returns per-CFOP tax rows. This method applies the same whole-day normalization as
        /// the export, so the screen and the file cover the same time span for the same inputs.
        /// </summary>
        public List<ReportSaleByCfop> ReportSaleByCfopList(DateTime startDate, DateTime endDate, int? cfopID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            ReportSaleDataAccess dataBase = new ReportSaleDataAccess(this.installAttributes, logger);

            return dataBase.ListReportSaleByCfop(startDate, endDate, cfopID);
        }

        /// <summary>
        /// Writes eleven columns per record (CFOP, product, quantity, average price, discount,
        /// total and five tax values) followed by one totals row.
        /// </summary>
        public byte[] ExportReportSaleByCfop(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate, int? cfopID)
        {
            startDate = startDate.Date;
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 997);

            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Plan 1");
            int rowNumber = 0, numberOfColumns;
            IRow row = sheet1.CreateRow(rowNumber);
            IFont boldFont = wb.CreateFont();
            boldFont.FontHeightInPoints = 12;
            boldFont.FontName = "Arial";
            boldFont.IsBold = true;
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(boldFont);

            ICellStyle totalCellStyle = wb.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(boldFont);

            // The column list comes from CreateReportCfopColumnList; its eleven entries must match
            // the eleven cells written per record.
            List<ExportColumnInfo> createColumnList = CreateReportCfopColumnList();

            //Header
            for (int k = 0; k < createColumnList.Count; k++)
            {
                ICell cell = row.CreateCell(k);
                cell.SetCellValue(createColumnList[k].Name);
                cell.CellStyle = cellStyle;
            }

            var dataAccess = new ReportSaleDataAccess(this.installAttributes, logger);

            List<ReportSaleByCfop> list = dataAccess.ListReportSaleByCfop(startDate, endDate, cfopID);

            double totalSum = 0;
            double totalQuantity = 0;

            double totalIcms = 0;
            double totalPis = 0;
            double totalCofins = 0;
            double totalIpi = 0;
            double totalIi = 0;

            foreach (ReportSaleByCfop rlist in list)
            {
                rowNumber += 1; //Sheet 1
                row = sheet1.CreateRow(rowNumber);

                numberOfColumns = 0;
                // CfopCode and ProductName are written as given; the remaining nine fields are
                // converted to doubles and written as numbers.
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.CfopCode);
                row.CreateCell(numberOfColumns++).SetCellValue(rlist.ProductName);
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Quantity));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.AverangePrice));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Discount));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.Total));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.IcmsValueTax));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.PisValueTax));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.CofinsValueTax));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.IpiValueTax));
                row.CreateCell(numberOfColumns++).SetCellValue(Convert.ToDouble(rlist.IiValueTax));

                totalSum += Convert.ToDouble(rlist.Total);
                totalQuantity += Convert.ToDouble(rlist.Quantity);

                totalIcms += Convert.ToDouble(rlist.IcmsValueTax);
                totalPis += Convert.ToDouble(rlist.PisValueTax);
                totalCofins += Convert.ToDouble(rlist.CofinsValueTax);
                totalIpi += Convert.ToDouble(rlist.IpiValueTax);
                totalIi += Convert.ToDouble(rlist.IiValueTax);
            }

            rowNumber += 1;
            row = sheet1.CreateRow(rowNumber);
            row.CreateCell(0).SetCellValue("");
            row.CreateCell(1).SetCellValue("Totais");
            // Quantity stays numeric; the average price and discount columns are left blank, and
            // the total and the five tax sums are N2 text.
            row.CreateCell(2).SetCellValue(totalQuantity);
            row.CreateCell(3).SetCellValue("");
            row.CreateCell(4).SetCellValue("");
            row.CreateCell(5).SetCellValue(totalSum.ToString("N2"));
            row.CreateCell(6).SetCellValue(totalIcms.ToString("N2"));
            row.CreateCell(7).SetCellValue(totalPis.ToString("N2"));
            row.CreateCell(8).SetCellValue(totalCofins.ToString("N2"));
            row.CreateCell(9).SetCellValue(totalIpi.ToString("N2"));
            row.CreateCell(10).SetCellValue(totalIi.ToString("N2"));

            foreach (ICell cell in row.Cells)
            {
                cell.CellStyle = totalCellStyle; //Verde claro
            }

            while (rowNumber < 20)
            {
                //Para que a tabela preencha até a página inteira no relatório.
                rowNumber += 1;
                row = sheet1.CreateRow(rowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (int i = 0; i < createColumnList.Count; i++)
            {
                sheet1.SetColumnWidth(i, createColumnList[i].Width * 256);
            }

            byte[] docTarget;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                docTarget = ms.ToArray();
            }

            return docTarget;
        }

        /// <summary>
        /// Builds a new list on each call, so a caller may change it without affecting later
        /// exports; the entry order sets the header column order.
        /// </summary>
        private List<ExportColumnInfo> CreateReportCfopColumnList()
        {
            return new List<ExportColumnInfo>
            {
                new ExportColumnInfo { Name = "CFOP", Width = 40 },
                new ExportColumnInfo { Name = "Produto", Width = 40 },
                new ExportColumnInfo { Name = "Quantidade", Width = 25 },
                new ExportColumnInfo { Name = "Preço Médio", Width = 25 },
                new ExportColumnInfo { Name = "Desconto", Width = 25 },
                new ExportColumnInfo { Name = "Valor Total", Width = 25 },
                new ExportColumnInfo { Name = "Valor do ICMS", Width = 25 },
                new ExportColumnInfo { Name = "Valor do PIS", Width = 25 },
                new ExportColumnInfo { Name = "Valor do COFINS", Width = 25 },
                new ExportColumnInfo { Name = "Valor do IPI", Width = 25 },
                new ExportColumnInfo { Name = "Valor do II", Width = 25 }
            };
        }

        #endregion
    }
}
