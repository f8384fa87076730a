/*
 * Builds two outputs for POS coupons. Export writes the coupons returned by PosCouponDataAccess
 * into a spreadsheet with a styled header, one row per coupon and a totals row, and returns the
 * file bytes. GetPrintableCouponOrder asks GetCouponOrderPrintable for a CouponPrintable. That
 * method loads the coupon through Get, adds company configuration and address, and composes
 * fixed-width receipt text, using whiteSpace for &nbsp; padding. Each property of the result then
 * fills a [PropertyName] placeholder in an HTML template. Finally the footer blocks are shown or
 * hidden from product signatures and the white-label flag.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Pos;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;


namespace RalsaZo.Business.Sale
{
    public class CouponBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CouponBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Each call creates a new PosCouponDataAccess from the stored install attributes and
        /// logger.
        /// </summary>
        public Coupon Get(int couponID)
        {
            return new PosCouponDataAccess(installAttributes, logger).Get(couponID);
        }

        public byte[] Export(DownloadFileInfo downloadFileInfo,
                            string searchTerm = null,
                            int? posID = null,
                            int? clientID = null,
                            int? employeeID = null,
                            int? couponIDFrom = null,
                            int? couponIDTo = null,
                            DateTime? issueDateFrom = null,
                            DateTime? issueDateTo = null)
        {
            // HSSF, the legacy .xls format, is the default. Only FileType Xlsx switches to XSSF,
            // so any other file type yields .xls bytes.
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            { workbook = new XSSFWorkbook(); }

            ISheet workSheet = workbook.CreateSheet("Plan 1");
            // rowCount holds the index of the last row written. The header uses row 0 and each
            // coupon increments it before its row is created.
            int rowCount = 0;

            IRow rowHeader = workSheet.CreateRow(rowCount);

            IFont headerFont = workbook.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            ICellStyle columnHeaderStyle = workbook.CreateCellStyle();
            columnHeaderStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            columnHeaderStyle.FillPattern = FillPattern.SolidForeground;
            columnHeaderStyle.Alignment = HorizontalAlignment.Center;
            columnHeaderStyle.SetFont(headerFont);

            ICellStyle totalCellStyle = workbook.CreateCellStyle();
            totalCellStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            totalCellStyle.FillPattern = FillPattern.SolidForeground;
            totalCellStyle.Alignment = HorizontalAlignment.Right;
            totalCellStyle.SetFont(headerFont);

            // These names set only the header text and the column count used for autosizing. The
            // coupon loop writes cells by the fixed indexes 0 to 5, so a new column must be added
            // in both places.
            List<ExportColumnInfo> columnInfos = new List<ExportColumnInfo>();
            columnInfos.Add(new ExportColumnInfo { Name = "# Cupom" });
            columnInfos.Add(new ExportColumnInfo { Name = "Data" });
            columnInfos.Add(new ExportColumnInfo { Name = "Consumidor" });
            columnInfos.Add(new ExportColumnInfo { Name = "Informações Fiscais" });
            columnInfos.Add(new ExportColumnInfo { Name = "Valor" });
            columnInfos.Add(new ExportColumnInfo { Name = "Status" });

            for (int i = 0; i < columnInfos.Count; i++)
            { var cell = rowHeader.CreateCell(i); cell.SetCellValue(columnInfos[i].Name); cell.CellStyle = columnHeaderStyle; }


            List<CouponExport> coupons = new PosCouponDataAccess(installAttributes, logger).Export(searchTerm, posID, clientID, employeeID, couponIDFrom, couponIDTo, issueDateFrom, issueDateTo);
            // Each ValueTotal is cast to double before summing, so the total is a floating-point
            // sum.
            double total = 0;
            foreach (var coupon in coupons)
            {
                rowCount++;
                var row = workSheet.CreateRow(rowCount);
                row.CreateCell(0).SetCellValue(coupon.CouponID);
                // The date is stored as dd/MM/yyyy text rather than as a date cell.
                row.CreateCell(1).SetCellValue(coupon.IssueDate.ToString("dd/MM/yyyy"));
                row.CreateCell(2).SetCellValue(coupon.Client);
                row.CreateCell(3).SetCellValue(coupon.InvoiceStatus);
                row.CreateCell(4).SetCellValue((double)coupon.ValueTotal);
                row.CreateCell(5).SetCellValue(coupon.CouponStatus);
                total += (double)coupon.ValueTotal;
            }

            // The totals row follows the last coupon directly. With no coupons it lands on row 1
            // with a total of 0.
            rowCount++;
            rowHeader = workSheet.CreateRow(rowCount);
            rowHeader.CreateCell(0).SetCellValue("");
            rowHeader.CreateCell(1).SetCellValue("");
            rowHeader.CreateCell(2).SetCellValue("");
            rowHeader.CreateCell(3).SetCellValue("Total ");
            // The total is written as N2-formatted text using the current culture, so this cell is
            // not numeric, unlike the value cells above it.
            rowHeader.CreateCell(4).SetCellValue(total.ToString("N2"));
            rowHeader.CreateCell(5).SetCellValue("");

            // All six cells were created, including the blank ones, so that the whole totals row
            // takes the green style.
            foreach (var cell in rowHeader.Cells)
            { cell.CellStyle = totalCellStyle; }

            // Pads the sheet with blank rows up to row index 20. For example, 3 coupons put the
            // totals at row 4 and add rows 5 to 20. Once the totals row is at 20 or beyond,
            // nothing is added.
            while (rowCount < 20)
            { rowCount++; var row = workSheet.CreateRow(rowCount); row.CreateCell(0).SetCellValue(" "); row.CreateCell(1).SetCellValue(" "); }

            // Autosizing runs after every row exists, so column widths account for the data and
            // totals rows.
            for (int i = 0; i < columnInfos.Count; i++)
            { workSheet.AutoSizeColumn(i); }

            byte[] bytes;
            using (MemoryStream ms = new MemoryStream())
            { workbook.Write(ms); bytes = ms.ToArray(); }

            return bytes;
        }

        /// <summary>
        /// Builds a run of &amp;nbsp; entities used to right-align receipt text. It always returns
        /// at least one: whiteSpace(4) gives four, while zero or a negative count gives one. For
        /// example, 12 minus the length of a value longer than 12 still yields one space.
        /// </summary>
        public string whiteSpace(int number)
        {
            if (number <= 0)
            { return "&nbsp;"; }

            string result = "";
            for (int i = 0; i < number; i++)
            { result = result + "&nbsp;"; }

            return result;
        }

        public string GetPrintableCouponOrder(int CouponID)
        {
            var coupon = GetCouponOrderPrintable(CouponID);
            var html = Application.GetHtmlTemplate("CouponTemplate.html", installAttributes.SourceId);

            // Each public property of CouponPrintable is read and cast to string, so those
            // properties must stay strings. A null value removes its placeholder, which is how
            // unset fields such as Client or Subtotal disappear from the page.
            foreach (PropertyInfo property in coupon.GetType().GetProperties())
            { html = html.Replace("[" + property.Name + "]", (string)property.GetValue(coupon)); }

            bool showRalsaZoMessage = new InstallSummaryInfoBusiness(installAttributes, logger)
                .HasRalsaZoProductSignature(UpStoreEnum.RalsaZo_Erp);

            bool hideOutMessage = new InstallSummaryInfoBusiness(installAttributes, logger)
                .HasRalsaZoProductSignature(UpStoreEnum.RalsaZo_Pdv_Prime);

            bool hideOutMessageWl = installAttributes.IsWhiteLabel;

            // Either product signature hides the "by-free" block and shows the "by" block by
            // rewriting the inline style text. This relies on the template containing exactly
            // these attribute strings.
            if (showRalsaZoMessage || hideOutMessage)
            {
                html = html.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                html = html.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }

            // This step runs after the signature check, so white-label mode ends with the "by"
            // block hidden even if that check had just revealed it.
            if (hideOutMessageWl)
            {
                html = html.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                html = html.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }

            return html;
        }

        private CouponPrintable GetCouponOrderPrintable(int couponID)
        {
            // A coupon ID of zero is rejected before any data is loaded.
            if (couponID == 0)
            { throw new Exception("CouponID não pode ser 0."); }

            var coupon = Get(couponID);

            var item = new CouponPrintable();
            var companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);

            // The 46-dash separator matches the receipt width used for alignment throughout.
            item.Separator = string.Concat(Enumerable.Repeat<string>("-", 46));
            // Company values are HTML-encoded because they are inserted raw into the HTML
            // template.
            item.CompanyOfficialName = WebUtility.HtmlEncode(Application.FormatOrEmpty(companyConfiguration.OfficialName, ""));
            item.CompanyCnpj = "Cnpj: " + WebUtility.HtmlEncode(Application.FormatOrEmpty(companyConfiguration.Cnpj, ""));
            item.CompanyIe = "IE: " + WebUtility.HtmlEncode(Application.FormatOrEmpty(companyConfiguration.Ie, ""));
            item.CompanyPhone = "TELEFONE: " + WebUtility.HtmlEncode(Application.FormatOrEmpty(companyConfiguration.Phone, ""));

            if (coupon.Client != null)
            { item.Client = "CLIENTE: " + WebUtility.HtmlEncode(coupon.Client.OfficialName); }

            // Uses the first address with InFatAddress above zero. If there is none, both address
            // properties stay null and their placeholders are removed.
            var companyAddress = new CompanyAddressBusiness(installAttributes, logger).List().Where(x => x.InFatAddress > 0).FirstOrDefault();
            if (companyAddress != null)
            {
                item.CompanyAddressFirstPart = !String.IsNullOrEmpty(companyAddress.StreetName) ? WebUtility.HtmlEncode(companyAddress.StreetName + ", " + companyAddress.StreetNumber) : string.Empty;
                // The second address line is built only when CompanyFullAddress is non-empty, yet
                // it is composed from quarter, city and state.
                item.CompanyAddressSecondPart = !String.IsNullOrEmpty(companyAddress.CompanyFullAddress) ? WebUtility.HtmlEncode(companyAddress.Quarter + " - " + companyAddress.City + " - " + companyAddress.StateUF) : string.Empty;
            }

            item.CouponID = couponID.ToString();
            item.CouponOfflineID = "COD.: " + WebUtility.HtmlEncode(coupon.OfflineID);
            // The date uses the default DateTime.ToString format of the current culture.
            item.CouponDate = "Data: " + coupon.IssueDate.ToString();

            var couponTitle = "";
            couponTitle = string.Concat(string.Concat(Enumerable.Repeat<string>("&nbsp;", 3))) + "CUPOM NAO FISCAL - 2a VIA";
            item.CouponTitle = couponTitle;

            string itemHead = "";
            // This header mirrors the two-line item layout. The <br> after DESCRICAO starts the
            // quantity, unit price and item total line, padded to line up with the item columns.
            itemHead = "ITEM" + "&nbsp;" +
                       "CODIGO" + string.Concat(Enumerable.Repeat<string>("&nbsp;", 9)) +
                       "DESCRICAO<br>" + string.Concat(Enumerable.Repeat<string>("&nbsp;", 8)) +
                       "QTD/UN" + string.Concat(Enumerable.Repeat<string>("&nbsp;", 7)) +
                       "VL UNIT(R$)" + string.Concat(Enumerable.Repeat<string>("&nbsp;", 2)) +
                       "VL ITEM(R$)";

            item.ItemHead = itemHead;


            // The seller's Name is used, falling back to OfficialName when Name is empty.
            if (coupon.Seller != null)
            { item.Seller = Application.FormatOrEmpty(WebUtility.HtmlEncode(string.IsNullOrEmpty(coupon.Seller.Name) ? coupon.Seller.OfficialName : coupon.Seller.Name), "<br>" + "ATENDENTE/VENDEDOR: " + "{0}"); }

            // Placeholders: 0 is the sequence number, 1 the barcode and 2 the name on the first
            // line. On the next line, 3 is the padded quantity, 4 the unit code, 5 the unit price
            // and 6 the item total. Then 7 is an optional discount line that ends in its own <br>.
            string itemTemplate = "{0}" + string.Concat(Enumerable.Repeat<string>("&nbsp;", 2)) + "{1}" + "&nbsp;" + "{2}" + "<br>" + "{3} {4}" + "{5}" + "{6}" + "<br>{7}";
            StringBuilder items = new StringBuilder();
            foreach (var couponItem in coupon.Items.Select((value, index) => new { index, value }))
            {
                // Item index 0 becomes "001". Barcodes keep their last 14 characters or are
                // zero-padded to 14, so "789123" becomes "00000000789123". Quantities are padded
                // to 13 characters and totals to 12 before "R$": "1.500" gets whiteSpace(8) and
                // "25.90" gets whiteSpace(7). Grid items append the grid name.
                items.AppendFormat(itemTemplate, (couponItem.index + 1).ToString().PadLeft(3, '0'),
                                                 WebUtility.HtmlEncode(couponItem.value.Item.BarCode.Length >= 14
                                                    ? couponItem.value.Item.BarCode.Substring(couponItem.value.Item.BarCode.Length - 14, 14)
                                                     : couponItem.value.Item.BarCode.PadLeft(14,'0')),
                                                 couponItem.value.Item.InGrid ? WebUtility.HtmlEncode(couponItem.value.Item.Name) + " &nbsp; " + WebUtility.HtmlEncode(couponItem.value.ItemGrid.Name) : WebUtility.HtmlEncode(couponItem.value.Item.Name),
                                                 whiteSpace(13 - couponItem.value.Amount.ToString("#,##0.000").Length) + couponItem.value.Amount.ToString("#,##0.000"),
                                                 WebUtility.HtmlEncode(couponItem.value.ItemUnit.Code),
                                                 string.Concat(string.Concat(Enumerable.Repeat<string>("&nbsp;", 5))) + "R$ " + couponItem.value.Value.ToString("#,##0.00"),
                                                 whiteSpace(12 - couponItem.value.Total.ToString("#,##0.00").Length) + "R$ " + couponItem.value.Total.ToString("#,##0.00"),
                                                 couponItem.value.Discount > 0 ? string.Format("- DESCONTO SOBRE O ITEM #{0} (R$ {1})<br>", (couponItem.index + 1).ToString().PadLeft(3, '0'), couponItem.value.Discount.ToString("#,##0.00")) : ""
                                                );
            }

            item.Items = items.ToString();

            // The total is right-aligned like the item totals. For example, an 8-character value
            // such as "1,234.50" gets four spaces before "R$".
            item.TotalValue = string.Concat(string.Concat(Enumerable.Repeat<string>("&nbsp;", 23))) + "TOTAL:" + whiteSpace(12 - coupon.Total.ToString("#,##0.00").Length) + "R$ " + coupon.Total.ToString("#,##0.00");

            // Subtotal and total-discount lines are set only when there is a discount. Otherwise
            // their placeholders are removed.
            if (coupon.Discount > 0)
            {
                item.Subtotal = string.Concat(string.Concat(Enumerable.Repeat<string>("&nbsp;", 20))) + "SUBTOTAL:" + whiteSpace(12 - coupon.Subtotal.ToString("#,##0.00").Length) + "R$ " + coupon.Subtotal.ToString("#,##0.00");
                item.CouponDescount = "<br>" + string.Concat(string.Concat(Enumerable.Repeat<string>("&nbsp;", 14))) + "DESCONTO TOTAL:" + whiteSpace(12 - coupon.Discount.ToString("#,##0.00").Length) + "R$ " + coupon.Discount.ToString("#,##0.00") + "<br>" + string.Concat(Enumerable.Repeat<string>("-", 46));
            }

            item.PaymentsTitle = "PAGAMENTO";

            string paymentTemplate = "{0}:" + "{1}" + "<br>";
            StringBuilder payments = new StringBuilder();
            // Rows with IsCredit 1 are listed as payments. Names are right-aligned to 28
            // characters and values to 12.
            coupon.Payments.Where(x => x.IsCredit == 1).ToList().ForEach(y =>
            {
                payments.AppendFormat(paymentTemplate,
                                            whiteSpace(28 - y.PaymentType.Name.Length) + WebUtility.HtmlEncode(y.PaymentType.Name),
                                            whiteSpace(12 - y.PaymentValue.ToString("#,##0.00").Length) + "R$ " + y.PaymentValue.ToString("#,##0.00")
                                     );
            });
            item.Payments = payments.ToString();

            StringBuilder exchanges = new StringBuilder();
            // Rows with IsCredit -1 are listed under change. Rows with any other IsCredit value
            // appear in neither list.
            coupon.Payments.Where(x => x.IsCredit == -1).ToList().ForEach(y =>
            {
                exchanges.AppendFormat(paymentTemplate,
                                            whiteSpace(28 - y.PaymentType.Name.Length) + WebUtility.HtmlEncode(y.PaymentType.Name),
                                            whiteSpace(12 - y.PaymentValue.ToString("#,##0.00").Length) + "R$ " + y.PaymentValue.ToString("#,##0.00")
                                       );
            });
            // The TROCO heading is added only when at least one change row exists. Otherwise the
            // empty builder text is used.
            item.Exchanges = coupon.Payments.Count(x => x.IsCredit == -1) > 0 ? "<br>" + "TROCO:<br>" + exchanges.ToString() : exchanges.ToString();

            item.ComeBackTitle = "OBRIGADO, VOLTE SEMPRE!";

            return item;
        }

    }
}
