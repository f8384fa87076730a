/*
 * Builds partner export files from sales data that QuaviZaDataAccess fetches for a date range, and
 * returns each file as a byte array. The two semicolon-separated sales reports write, for each
 * payment record, a header line followed by the product lines that share its PaymentTypeID and
 * DATA. They differ only in how many header fields they write. The NSU export writes either a
 * comma-separated text file or an NPOI workbook, and both use the shared Header column names in
 * the same order. Every method creates its own data-access instance, and text output is UTF-8
 * without a byte order mark.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Extensions;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.QuaviZa;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Partners
{
    public class QuaviZaBusiness
    {
        /// <summary>
        /// Passed unchanged, together with logger, into each new QuaviZaDataAccess the report
        /// methods create.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Only the NSU text report uses this delimiter; the sales reports write ';' directly.
        /// </summary>
        private const string NSUreportDelimiter = ",";
        /// <summary>
        /// Column order for both NSU writers, which fill fields by position: eleven names for
        /// eleven values per record, so any change here must be made in both row writers as well.
        /// </summary>
        private readonly string[] Header =
            {
                "ID_VDA",
                "NUMERO_VDA",
                "DATA_VDA",
                "NUMERO_PDV",
                "TIPO_REC",
                "VLRMERC_VDA",
                "DESCONTO_VDA",
                "VLRTOT_VDA",
                "NSU",
                "STATUS_VDA",
                "CHAVENFCE_VDA"
            };


        public QuaviZaBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Produces the full semicolon-separated report, with a 17-field header per payment record
        /// and 10-field product lines beneath it.
        /// </summary>
        public byte[] GetSalesReport(DateTime startDate, DateTime endDate)
        {
            var result = new StringBuilder();
            var salesReport = new QuaviZaDataAccess(installAttributes, logger).GetSalesReport(startDate, endDate);

            // These are reassigned inside the lambdas, and each line is rebuilt from scratch, so
            // nothing carries over between records.
            var lineHeader = string.Empty;
            var line = string.Empty;

            salesReport.pgtoList.ForEach(pgto =>
            {
                // Each field is trimmed before joining, so a null field in a payment record throws
                // instead of writing an empty column.
                lineHeader = pgto.FIXO_0.Trim();
                lineHeader += $";{pgto.FIXO_1.Trim()}";
                lineHeader += $";{pgto.FIXO_2.Trim()}";
                lineHeader += $";{pgto.FORMA_PGTO.Trim()}";
                lineHeader += $";{pgto.DATA.Trim()}";
                lineHeader += $";{pgto.FIXO_3.Trim()}";
                lineHeader += $";{pgto.FIXO_4.Trim()}";
                lineHeader += $";{pgto.FIXO_5.Trim()}";
                lineHeader += $";{pgto.FIXO_6.Trim()}";
                lineHeader += $";{pgto.FIXO_7.Trim()}";
                lineHeader += $";{pgto.FIXO_8.Trim()}";
                lineHeader += $";{pgto.DATA_2.Trim()}";
                lineHeader += $";{pgto.COND_PGTO.Trim()}";
                lineHeader += $";{pgto.FIXO_9.Trim()}";
                lineHeader += $";{pgto.EQUIPE.Trim()}";
                lineHeader += $";{pgto.FIXO_10.Trim()}";
                lineHeader += $";{pgto.FIXO_11.Trim()}";

                // Filters the whole product list again for every payment record. DATA is compared
                // untrimmed, although the header prints it trimmed.
                var prodList = salesReport.prodList
                    .Where(x => x.PaymentTypeID == pgto.PaymentTypeID
                    && x.DATA == pgto.DATA).ToList();

                // The count restarts for each payment record, and the header is written only when
                // a first matching product is found, so a payment record with no products produces
                // no output.
                var count = 0;
                prodList.ForEach(prod =>
                {
                    count++;
                    if (count == 1)
                        result.AppendLine(lineHeader);

                    line = prod.FIXO_0.Trim();
                    // Item numbers step by ten in product order: the first product is 10, the
                    // second 20, the third 30.
                    line += $";{count * 10}";
                    line += $";{prod.COD_PRODUTO.Trim()}";
                    line += $";{prod.QTDE.Trim()}";
                    line += $";{prod.UNIDADE_MEDIDA.Trim()}";
                    line += $";{prod.FIXO_1.Trim()}";
                    line += $";{prod.FIXO_2.Trim()}";
                    line += $";{prod.FIXO_3.Trim()}";
                    line += $";{prod.FIXO_4.Trim()}";
                    // The unit value's decimal point becomes a comma, so "12.50" is written as
                    // "12,50". Because ';' separates the fields, the comma does not split a
                    // column.
                    line += $";{prod.VLMU.Trim().Replace('.', ',')}";
                    result.AppendLine(line);
                });
            });

            var text = result.ToString();
            // UTF8Encoding(false) leaves out the byte order mark. Flush pushes the StreamWriter's
            // buffered text into the MemoryStream before ToArray copies the whole buffer.
            using (var stream = new MemoryStream())
            {
                var encoding = new UTF8Encoding(false);
                using (var tw = new StreamWriter(stream, encoding))
                {
                    tw.Write(text);
                    tw.Flush();
                    stream.Seek(0, SeekOrigin.Begin);

                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Same product lines as GetSalesReport, but each header stops after COND_PGTO, giving 13
        /// fields instead of 17.
        /// </summary>
        public byte[] GetMiniSalesReport(DateTime startDate, DateTime endDate)
        {
            var result = new StringBuilder();
            var salesReport = new QuaviZaDataAccess(installAttributes, logger).GetSalesReport(startDate, endDate);

            var lineHeader = string.Empty;
            var line = string.Empty;

            salesReport.pgtoList.ForEach(pgto =>
            {
                lineHeader = pgto.FIXO_0.Trim();
                lineHeader += $";{pgto.FIXO_1.Trim()}";
                lineHeader += $";{pgto.FIXO_2.Trim()}";
                lineHeader += $";{pgto.FORMA_PGTO.Trim()}";
                lineHeader += $";{pgto.DATA.Trim()}";
                lineHeader += $";{pgto.FIXO_3.Trim()}";
                lineHeader += $";{pgto.FIXO_4.Trim()}";
                lineHeader += $";{pgto.FIXO_5.Trim()}";
                lineHeader += $";{pgto.FIXO_6.Trim()}";
                lineHeader += $";{pgto.FIXO_7.Trim()}";
                lineHeader += $";{pgto.FIXO_8.Trim()}";
                lineHeader += $";{pgto.DATA_2.Trim()}";
                lineHeader += $";{pgto.COND_PGTO.Trim()}";

                var prodList = salesReport.prodList
                    .Where(x => x.PaymentTypeID == pgto.PaymentTypeID
                    && x.DATA == pgto.DATA).ToList();

                var count = 0;
                prodList.ForEach(prod =>
                {
                    count++;
                    if (count == 1)
                        result.AppendLine(lineHeader);

                    line = prod.FIXO_0.Trim();
                    line += $";{count * 10}";
                    line += $";{prod.COD_PRODUTO.Trim()}";
                    line += $";{prod.QTDE.Trim()}";
                    line += $";{prod.UNIDADE_MEDIDA.Trim()}";
                    line += $";{prod.FIXO_1.Trim()}";
                    line += $";{prod.FIXO_2.Trim()}";
                    line += $";{prod.FIXO_3.Trim()}";
                    line += $";{prod.FIXO_4.Trim()}";
                    line += $";{prod.VLMU.Trim().Replace('.', ',')}";
                    result.AppendLine(line);
                });
            });

            var text = result.ToString();
            using (var stream = new MemoryStream())
            {
                var encoding = new UTF8Encoding(false);
                using (var tw = new StreamWriter(stream, encoding))
                {
                    tw.Write(text);
                    tw.Flush();
                    stream.Seek(0, SeekOrigin.Begin);

                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Txt yields the comma-separated text file. Every other file type yields a workbook, which
        /// is .xlsx only for Xlsx and legacy .xls otherwise.
        /// </summary>
        public byte[] ExportReportSaleNSU(DownloadFileInfo downloadFileInfo, DateTime startDate, DateTime endDate)
        {
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Txt)
                return GetSalesNSUtextReport(startDate, endDate);

            return GetSalesNSUexcelReport(startDate, endDate, downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx);
        }

        private byte[] GetSalesNSUtextReport(DateTime startDate, DateTime endDate)
        {
            var result = new StringBuilder();
            var pgtoList = new QuaviZaDataAccess(installAttributes, logger).GetSalesNSUReport(startDate, endDate);
            // en-US formatting keeps '.' as the decimal separator with no grouping, so 1234.5m is
            // written as "1234.5" and cannot break the comma-delimited columns.
            var usCultureInfo = CultureInfo.CreateSpecificCulture("en-US");

            var textResult = new StringBuilder();
            // Puts the delimiter before every column name except the first, so the header has no
            // leading or trailing comma.
            var isFirstColumn = true;
            foreach (var colName in Header)
            {
                if (!isFirstColumn)
                    textResult.Append(NSUreportDelimiter);

                textResult.Append(colName);
                isFirstColumn = false;
            }
            // Ends the header row so that records start on the next line.
            textResult.AppendLine("");

            pgtoList.ForEach(pgto =>
            {
                // One line per record, with fields in Header order. The payment type id and name
                // are joined with " - " into a single TIPO_REC field.
                textResult.Append(pgto.CouponId.ToString());
                textResult.Append(NSUreportDelimiter);
                textResult.Append(pgto.InvoiceNumber.ToString());
                textResult.Append(NSUreportDelimiter);
                // The date is written as year, month and day digits with no separators.
                textResult.Append(pgto.CouponDate.ToString("yyyyMMdd"));
                textResult.Append(NSUreportDelimiter);
                textResult.Append(pgto.PDVId.ToString());
                textResult.Append(NSUreportDelimiter);
                textResult.Append(pgto.PaymentTypeId);
                textResult.Append(" - ");
                textResult.Append(pgto.PaymentType);
                textResult.Append(NSUreportDelimiter);
                textResult.Append(pgto.TotalPaymentType.ToString(usCultureInfo.NumberFormat));
                textResult.Append(NSUreportDelimiter);
                textResult.Append(pgto.DiscountPaymentType.ToString(usCultureInfo.NumberFormat));
                textResult.Append(NSUreportDelimiter);
                textResult.Append(pgto.ValuePaymentType.ToString(usCultureInfo.NumberFormat));
                textResult.Append(NSUreportDelimiter);
                textResult.Append(pgto.NSU);
                textResult.Append(NSUreportDelimiter);
                // STATUS_VDA is always the literal "A" here, and the same holds in the workbook
                // export.
                textResult.Append("A");
                textResult.Append(NSUreportDelimiter);
                textResult.AppendLine(pgto.DanfeKey);
            });

            using (var stream = new MemoryStream())
            {
                var encoding = new UTF8Encoding(false);
                using (var tw = new StreamWriter(stream, encoding))
                {
                    tw.Write(textResult.ToString());
                    tw.Flush();
                    stream.Seek(0, SeekOrigin.Begin);

                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Writes the NSU records to one sheet, with a styled header in row 0 and one row per
        /// record after it.
        /// </summary>
        private byte[] GetSalesNSUexcelReport(DateTime startDate, DateTime endDate, bool IsXLSX)
        {
            var PgtoQuaviZa = new QuaviZaDataAccess(installAttributes, logger).GetSalesNSUReport(startDate, endDate);

            // Starts as HSSF (.xls) and is replaced by XSSF only when IsXLSX is true; styles and
            // fonts are created later from whichever workbook is kept.
            IWorkbook workbook = new HSSFWorkbook();
            if (IsXLSX)
                workbook = new XSSFWorkbook();

            var sheet = workbook.CreateSheet("Plan 1");
            var rowCount = 0;
            var row = sheet.CreateRow(rowCount);

            // This bold 12-point Arial font is applied to the header cells through titleStyle.
            var titleFont = workbook.CreateFont();

            titleFont.FontHeightInPoints = 12;
            titleFont.FontName = "Arial";
            titleFont.IsBold = true;

            var titleStyle = workbook.CreateCellStyle();
            titleStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            titleStyle.FillPattern = FillPattern.SolidForeground;
            titleStyle.Alignment = HorizontalAlignment.Center;
            titleStyle.SetFont(titleFont);

            var columnHeaders = new List<ExportColumnInfo>();

            byte[] result;

            foreach (var colName in Header)
            {
                // Every column gets a width of 25 characters, which is applied after the rows are
                // written.
                columnHeaders.Add(new ExportColumnInfo { Name = colName, Width = 25 });
            }
            for (var i = 0; i < columnHeaders.Count; i++)
            {
                var cell = row.CreateCell(i);

                cell.SetCellValue(columnHeaders[i].Name);
                cell.CellStyle = titleStyle;
            }
            var alternateRowStyle = workbook.CreateCellStyle();
            alternateRowStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            alternateRowStyle.FillPattern = FillPattern.SolidForeground;
            alternateRowStyle.Alignment = HorizontalAlignment.Right;
            alternateRowStyle.SetFont(titleFont);

            // Data rows start at index 1, after the header in row 0, and rowCount ends at the
            // index of the last row written.
            foreach (var pgto in PgtoQuaviZa)
            {
                rowCount++;

                row = sheet.CreateRow(rowCount);

                var columnCount = 0;

                row.CreateCell(columnCount++).SetCellValue(pgto.CouponId.ToString());
                row.CreateCell(columnCount++).SetCellValue(pgto.InvoiceNumber.ToString());
                row.CreateCell(columnCount++).SetCellValue(pgto.CouponDate.ToString("yyyyMMdd"));
                row.CreateCell(columnCount++).SetCellValue(pgto.PDVId.ToString());
                row.CreateCell(columnCount++).SetCellValue($"{pgto.PaymentTypeId} - {pgto.PaymentType}");
                // Amounts are cast to double so the cells hold numbers that can be summed; the
                // identifiers and the date are written as text.
                row.CreateCell(columnCount++).SetCellValue((double)pgto.TotalPaymentType);
                row.CreateCell(columnCount++).SetCellValue((double)pgto.DiscountPaymentType);
                row.CreateCell(columnCount++).SetCellValue((double)pgto.ValuePaymentType);
                row.CreateCell(columnCount++).SetCellValue(pgto.NSU);
                row.CreateCell(columnCount++).SetCellValue("A");
                row.CreateCell(columnCount++).SetCellValue(pgto.DanfeKey);
            }

            // Pads the sheet up to row index 20 with single-space cells in the first two columns.
            // With 3 records, rows 4 through 20 are added; with 20 or more records, none are
            // added.
            while (rowCount < 20)
            {
                rowCount++;

                row = sheet.CreateRow(rowCount);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (var i = 0; i < columnHeaders.Count; i++)
            {
                // SetColumnWidth takes units of 1/256 of a character width, so 25 * 256 = 6400.
                sheet.SetColumnWidth(i, columnHeaders[i].Width * 256);
            }


            using (var stream = new MemoryStream())
            {
                // Write serializes the whole workbook into the memory stream, and ToArray then
                // copies it out before the stream is disposed.
                workbook.Write(stream);

                result = stream.ToArray();
            }
            return result;
        }
    }
}
