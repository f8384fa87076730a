/*
 * Turns data into PDFs and edits existing PDF bytes. Product labels, stock position labels, free
 * HTML and tabular reports are first built as HTML strings. Each HTML string goes to HtmlToPdfApi
 * together with an options object from BildOptionsHtmlToPdfApi, and the remote renderer sends back
 * the PDF. The label builders pad the list to whole pages, then call a row helper that moves a
 * shared index forward through a ref parameter. Reports pick a split or unsplit layout and build
 * each table from InsertHeader and InsertBody. MergePdf, DownloadPdf, RemoveImagePdf and
 * ReplaceImageInPdf work on PDF bytes directly with PdfSharpCore or HttpClient.
 */
using RalsaZo.Common;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Stock;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using RalsaZo.Library;
using RalsaZo.Models.General.ReportPdfData;
using RalsaZo.Models.Common.Enums;
using System.IO;
using System.Linq;
using System.Net;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;

namespace RalsaZo.Utils
{
    /// <summary>
    /// Static and stateless: every method works only on its arguments, so concurrent calls share
    /// nothing held by the class.
    /// </summary>
    public static class PDF
    {
        /// <summary>
        /// Gera um PDF a partir de Html
        /// </summary>
        /// <returns>arrays de bytes</returns>
        public static byte[] HtmlToPdf(String html, string title, int? printOrientation = null, double topMargin = 1.5,
            double bottomMargin = 1.5, double leftMargin = 0, double rightMargin = 0,
            PaperSizeEnum pageSize = PaperSizeEnum.A4, string headerLeft = "")
        {
            // Both thermal-roll sizes change the markup before rendering; at most one of the two
            // replacements applies, because pageSize has only one value.
            if (pageSize == PaperSizeEnum.Custom80mm)
            {
                // Inserts the extra class right after the areaSat prefix in every class attribute
                // that starts with it, e.g. class="areaSat" becomes class="areaSat satMax".
                html = html.Replace("class=\"areaSat", "class=\"areaSat satMax");
            }

            if (pageSize == PaperSizeEnum.Custom58mm)
            {
                html = html.Replace("class=\"areaSat", "class=\"areaSat satMin");
            }

            // Only null or 21 map to 0, which BildOptionsHtmlToPdfApi turns into "Portrait". Any
            // other value, such as 22, gives 1 and so "Landscape".
            int orientation = printOrientation == null || printOrientation == 21 ? 0 : 1;
            // Free HTML is rendered with smart shrinking off, a 12-point footer font and an empty
            // footer text; headerLeft is passed through unchanged.
            return RalsaZo.Utils.PDF.HtmlToPdfApi(html, BildOptionsHtmlToPdfApi(title, orientation, topMargin, bottomMargin, leftMargin, rightMargin, pageSize, false, 12, "", headerLeft));
        }

        /// <summary>
        /// Each label is repeated Amount times, so an Amount of zero or less prints nothing for
        /// that item; unknown formats return null.
        /// </summary>
        public static byte[] PdfLabels(int labelFormat, string title, List<PrintLabel> labelsToPrint)
        {
            // Flattens the request into one entry per printed label, reusing the same PrintLabel
            // object for its copies, e.g. amounts 2 and 3 give five entries.
            List<PrintLabel> labels = new List<PrintLabel>();

            for (int i = 0; i < labelsToPrint.Count; i++)
            {
                for (int j = 0; j < labelsToPrint[i].Amount; j++)
                {
                    labels.Add(labelsToPrint[i]);
                }
            }

            // labelFormat is compared with the PrintLabelEnum values cast to int, so a caller
            // passes the enum's numeric value.
            switch (labelFormat)
            {
                case (int)PrintLabelEnum.Pimaco6680:
                    // This sheet is rendered on Letter paper with explicit margins of 5 left and
                    // right, 15 top and 10 bottom.
                    return RalsaZo.Utils.PDF.HtmlToPdfApi(Pimaco6680(labels), BildOptionsHtmlToPdfApi(title, leftMargin: 5, topMargin: 15, bottomMargin: 10, rightMargin: 5, pageSize: PaperSizeEnum.Letter));
                case (int)PrintLabelEnum.PimacoA4249:
                    // This sheet uses the option defaults: A4, portrait, margins 1.5 top and
                    // bottom and 0 at the sides.
                    return RalsaZo.Utils.PDF.HtmlToPdfApi(PimacoA4249(labels), BildOptionsHtmlToPdfApi(title));
                default:
                    return null;
            }
        }

        private static string Pimaco6680(List<PrintLabel> labels)
        {
            StringBuilder template = new StringBuilder();

            // The page-break-inside rule stops the renderer from splitting a label row across two
            // pages.
            template.Append("<html>" +
                "<style> table, tr, td, th, tbody, thead, tfoot " +
                "{ page-break-inside: avoid !important; } " +
                "</style>" +
                "<head>" +
                "</head>" +
                "<body style=\"margin:0; padding:0; border:none;\">");

            template.Append("<table style=\"margin: 0 auto;border:none; table-layout: fixed;\" cellspacing=0 cellpadding=0 >");
            // Rounds up to whole pages of 30 labels (3 per row, 10 rows), e.g. 31 labels give 2
            // pages and 60 cells, the extra cells rendered empty so the grid stays aligned.
            int pageQuantity = (labels.Count + 29) / 30;
            int amountOfLabels = pageQuantity * 30;

            // The loop has no increment of its own; each call to the row helper adds one to i, so
            // a row of three moves i by 3. Since 30 is a multiple of 3, i lands exactly on
            // amountOfLabels.
            for (int i = 0; i < amountOfLabels;)
            {
                template.Append("<tr>");
                for (int j = 0; j < 3; ++j)
                {
                    // The last cell of a row gets no spacer, so a row is three labels with two
                    // gaps between them.
                    Pimaco6680Line(ref i, labels, template, j == 2);
                }
                template.Append("</tr>");
            }

            template.Append("</table>");
            template.Append("</body>" +
                "</html>");

            return template.ToString();
        }

        /// <summary>
        /// Advances i by exactly one label per call, whether a label or an empty cell was written,
        /// so the caller's loop count stays in step with the cell count.
        /// </summary>
        private static void Pimaco6680Line(ref int i, List<PrintLabel> labels, StringBuilder template, bool skipSpacer = false)
        {
            // Once the real labels run out, blank cells of the same size fill the rest of the last
            // page.
            if (i < labels.Count)
            {
                // Sale value is formatted with a fixed "R$" pattern under the current culture,
                // then HTML-encoded like every other inserted value.
                template.AppendFormat("<td style=\"width:69mm; height:24.72mm; border:1px solid #fff; text-align:center; font-family: Arial; font-size: 8px;\">" +
                        "<img src=\"{0}\" style=\"width:100%; height:40px;\">" +
                        "<p style=\"margin-top:0px;\">{1} - {2}</p>" +
                        "<p style=\"margin-top:-8px;\">{3}</p>" +
                    "</td>",
                    WebUtility.HtmlEncode(labels[i].BarcodeImage), WebUtility.HtmlEncode(labels[i].Item.BarCode), WebUtility.HtmlEncode(labels[i].Item.SaleValue.ToString("R$ #,##0.00")), WebUtility.HtmlEncode(labels[i].Name.ToUpper()));
            }
            else
            {
                template.AppendFormat("<td style=\"width:69mm; height:24.72mm; border:1px solid #fff;\">" +
                    "</td>");
            }

            // The increment sits outside both branches, so blank cells also count toward
            // amountOfLabels.
            ++i;
            if (!skipSpacer)
            {
                // The narrow spacer column provides the horizontal gap between labels on the
                // sheet.
                template.AppendFormat("<td style=\"width:3.3mm; height:24.42mm; border:1px solid #fff;\">" +
                    "</td>");
            }
        }

        /// <summary>
        /// Builds a denser grid of seven small labels per row, showing only the upper-cased name
        /// and the price, with no barcode image.
        /// </summary>
        private static string PimacoA4249(List<PrintLabel> labels)
        {
            StringBuilder template = new StringBuilder();
            template.Append("<html>" +
                "<head>" +
                "</head>" +
                "<body style=\"margin:0; padding:0; border:none;\">");

            template.Append("<table style=\"margin: 0 auto;border:none; table-layout: fixed;\" cellspacing=0 cellpadding=0 >");
            // Rounds up to whole pages of 126 labels (7 per row, 18 rows), e.g. 127 labels give 2
            // pages and 252 cells.
            int pageQuantity = (labels.Count + 125) / 126;
            int amountOfLabels = pageQuantity * 126;

            // 126 is 18 rows of 7, so after the last row i equals amountOfLabels and the loop
            // stops.
            for (int i = 0; i < amountOfLabels;)
            {
                template.Append("<tr>");
                for (int j = 0; j < 7; ++j)
                {
                    PimacoA4249Line(ref i, labels, template, j == 6);
                }
                template.Append("</tr>");
            }

            template.Append("</table>");
            template.Append("</body>" +
                "</html>");

            return template.ToString();
        }

        private static void PimacoA4249Line(ref int i, List<PrintLabel> labels, StringBuilder template, bool skipSpacer = false)
        {
            if (i < labels.Count)
            {
                // The name is written as bare text above the price paragraph, and the cell's own
                // padding adds 2px on every side.
                template.AppendFormat("<td style=\"width:26.1mm; height:15.8mm; border:1px solid #fff; text-align:center; font-family: Arial; font-size: 8px; padding: 2px;\">" +
                        "{0}" +
                        "<p style=\"margin-top:0;\">{1}</p>" +
                    "</td>",
                    WebUtility.HtmlEncode(labels[i].Name.ToUpper()), WebUtility.HtmlEncode(labels[i].Item.SaleValue.ToString("R$ #,##0.00")));
            }
            else
            {
                template.AppendFormat("<td style=\"width:26.1mm; height:15.8mm; border:1px solid #fff;\">" +
                    "</td>");
            }

            ++i;
            if (!skipSpacer)
            {
                // Unlike the 3-column sheets, the spacer here has no border, only its 1.9mm width.
                template.AppendFormat("<td style=\"width:1.9mm; height:15.8mm; border:none;\">" +
                    "</td>");
            }
        }

        /// <summary>
        /// labelFormat is not used; every stock position label goes through the same 3-column
        /// layout.
        /// </summary>
        public static byte[] PdfStockPositionLabels(int labelFormat, string title, List<StockPosition> stockPositionLabels)
        {
            // Stock positions are printed on Letter paper with zero side and bottom margins and a
            // top margin of 150.
            return RalsaZo.Utils.PDF.HtmlToPdfApi(StockPositionPimaco6280(stockPositionLabels), BildOptionsHtmlToPdfApi(title, leftMargin: 0, topMargin: 150, bottomMargin: 0, rightMargin: 0, pageSize: PaperSizeEnum.Letter));
        }

        /// <summary>
        /// Lays out one position per cell, showing its code image over its code text, three per row
        /// and 30 per page, padded with blank cells.
        /// </summary>
        private static string StockPositionPimaco6280(List<StockPosition> labels)
        {
            StringBuilder template = new StringBuilder();
            template.Append("<html>" +
                "<head>" +
                "</head>" +
                "<body style=\"margin:0; padding:0; border:none;\">");

            template.Append("<table style=\"margin: 0 auto;border:none; table-layout: fixed;\" cellspacing=0 cellpadding=0 >");
            // Same page rounding as the 30-per-page shelf labels: 45 positions give 2 pages and 60
            // cells.
            int pageQuantity = (labels.Count + 29) / 30;
            int amountOfLabels = pageQuantity * 30;

            for (int i = 0; i < amountOfLabels;)
            {
                template.Append("<tr>");
                for (int j = 0; j < 3; ++j)
                {
                    StockPositionPimaco6280Line(ref i, labels, template, j == 2);
                }
                template.Append("</tr>");
            }

            template.Append("</table>");
            template.Append("</body>" +
                "</html>");

            return template.ToString();
        }

        private static void StockPositionPimaco6280Line(ref int i, List<StockPosition> labels, StringBuilder template, bool skipSpacer = false)
        {
            if (i < labels.Count)
            {
                // These cells are 26.72mm tall, 2mm taller than the product label cells, to leave
                // room for the image above the code.
                template.AppendFormat("<td style=\"width:69mm; height:26.72mm; border:1px solid #fff; text-align:center; font-family: Arial; font-size: 8px;\">" +
                        "<img src=\"{0}\" style=\"width:100%; height:40px;\">" +
                        "<p style=\"margin-top:2px;\">{1}</p>" +
                    "</td>",
                    WebUtility.HtmlEncode(labels[i].CodeImage), WebUtility.HtmlEncode(labels[i].Code));
            }
            else
            {
                template.AppendFormat("<td style=\"width:69mm; height:26.72mm; border:1px solid #fff;\">" +
                    "</td>");
            }

            ++i;
            if (!skipSpacer)
            {
                // The spacer has the same height as the label cells, so the row height stays even.
                template.AppendFormat("<td style=\"width:3.3mm; height:26.72mm; border:1px solid #fff;\">" +
                    "</td>");
            }
        }

        /// <summary>
        /// Chooses between two HTML layouts; both then go through the same Render call with the
        /// report's orientation and date.
        /// </summary>
        public static byte[] PdfReport(int sourceID, ReportPdfData data, string date)
        {
            // A single non-empty pageBreak in any table cell switches the whole report to the
            // split layout.
            bool hasPageBreak = data.content
                .Any(content => content.table != null &&
                    content.table.body.Any(row =>
                        row.Any(cell => !string.IsNullOrEmpty(cell?.pageBreak))));

            if (hasPageBreak)
            {
                return RenderTableWithPageBreak(sourceID, data, date);
            }
            else
            {
                return RenderTableWithoutPageBreak(sourceID, data, date);
            }
        }

        /// <summary>
        /// Renders every table as one continuous table and relies on the style rule to keep rows
        /// whole across page ends.
        /// </summary>
        private static byte[] RenderTableWithoutPageBreak(int sourceID, ReportPdfData data, string date)
        {
            StringBuilder template = new StringBuilder();
            template.Append("<html><head>" +
            "<style> table, tr, td, th, tbody, thead, tfoot " +
            "{ page-break-inside: avoid !important; } " +
            "</style>" +
            "</head>" +
            "<body style=\"margin:0; padding:0; height:100%; width:100%; border:none; font-family: Arial, sans-serif; font-size: 14px;\">");

            // Each content entry is shown as exactly one kind, checked in the order table, image,
            // text; an entry with none of them is skipped.
            foreach (var content in data.content)
            {
                if (content.table != null)
                {
                    // Header rows are taken from the start of the body and then removed from it,
                    // so this mutates the caller's data and must not run twice on the same object.
                    var headerRows = content.table.headerRows.GetValueOrDefault();
                    var header = content.table.body.Take(headerRows).ToList();
                    content.table.body.RemoveRange(0, headerRows);

                    // Each table entry becomes its own HTML table, in the same order as
                    // data.content.
                    template.Append("<table style=\"border:none; table-layout: fixed;\" cellspacing=0 cellpadding=0 >");
                    // Header rows are placed in thead, which HTML renderers usually repeat on
                    // every page a long table spans.
                    template.Append(InsertHeader(header, data));
                    template.Append(InsertBody(content.table.body, data));
                    template.Append("</table>");
                }
                else if(!String.IsNullOrEmpty(content.image))
                {
                    // Image width defaults to 750 px; pageBreak is inserted as
                    // "page-break-{value}: always", so it is expected to be a side such as before
                    // or after.
                    template.AppendFormat("<img src=\"{1}\" style=\"width:{0}px;margin:30px auto 0 auto; border: none; display: block; {2}\">", content.width.GetValueOrDefault(750), WebUtility.HtmlEncode(content.image), !string.IsNullOrEmpty(content.pageBreak) ? "page-break-" + WebUtility.HtmlEncode(content.pageBreak) + ": always;" : string.Empty);
                }
                else if (!String.IsNullOrEmpty(content.text))
                {
                    // Text is drawn two pixels larger than its requested fontSize, or 14 px when
                    // none is given.
                    template.AppendFormat("<p style=\"font-size:{0}px;margin:10px 0px;\">{1}</p>", content.fontSize.HasValue ? content.fontSize.Value + 2 : 14, WebUtility.HtmlEncode(content.text));
                }
            }

            template.Append("</body></html>");

            // fitToPage true turns on smart shrinking in the render options.
            return Render(sourceID, template.ToString(), date, data.pageOrientation, true);
        }

        private static byte[] RenderTableWithPageBreak(int sourceID, ReportPdfData data, string date)
        {
            StringBuilder template = new StringBuilder();
            // This layout has no page-break-inside style, because the chunk tables add their own
            // breaks.
            template.Append("<html><head></head>" +
                "<body style=\"margin:0; padding:0; height:100%; width:100%; border:none; font-family: Arial, sans-serif; font-size: 14px;\">");

            foreach (var content in data.content)
            {
                if (content.table != null)
                {
                    // Rows are grouped into chunks that each end at a row carrying a pageBreak;
                    // each chunk becomes its own table repeating the header.
                    var lines = new List<List<List<TableCol>>>();
                    var line = new List<List<TableCol>>();

                    // The header is taken out of the body in the same way as in the unsplit
                    // layout, so the shared body list is changed here too.
                    var headerRows = content.table.headerRows.GetValueOrDefault();
                    var header = content.table.body.Take(headerRows).ToList();

                    var rows = content.table.body;
                    rows.RemoveRange(0, headerRows);

                    // Example: five rows where the second and fourth carry a pageBreak give the
                    // chunks [r0,r1], [r2,r3] and [r4].
                    for (int i = 0; i < rows.Count; ++i)
                    {
                        line.Add(rows[i]);
                        // Checks for non-null here, whereas PdfReport checks for non-empty, so an
                        // empty pageBreak still ends a chunk once this path is taken.
                        if (rows[i].Any(x => x.pageBreak != null))
                        {
                            lines.Add(line);
                            line = new List<List<TableCol>>();
                        }
                    }

                    // Rows after the last break form a final chunk; without this they would be
                    // dropped.
                    if (line.Count > 0)
                    {
                        lines.Add(line);
                    }

                    // Each chunk repeats the full header, so every printed page section starts
                    // with the column titles.
                    for (int i = 0; i < lines.Count; ++i)
                    {
                        // Every chunk table forces a page break after it, including the last one.
                        template.AppendLine("<table style=\"border:none; table-layout: fixed; page-break-after: always;\" cellspacing=0 cellpadding=0>");
                        template.AppendLine(InsertHeader(header, data));
                        template.AppendLine(InsertBody(lines[i], data));
                        template.AppendLine("</table>");
                    }
                }
                else if (!String.IsNullOrEmpty(content.image))
                {
                    // Images and text are written in the same way as in the unsplit layout.
                    template.AppendFormat("<img src=\"{1}\" style=\"width:{0}px;margin:30px auto 0 auto; border: none; display: block; {2}\">", content.width.GetValueOrDefault(750), WebUtility.HtmlEncode(content.image), !string.IsNullOrEmpty(content.pageBreak) ? "page-break-" + WebUtility.HtmlEncode(content.pageBreak) + ": always;" : string.Empty);
                }
                else if (!String.IsNullOrEmpty(content.text))
                {
                    template.AppendFormat("<p style=\"font-size:{0}px;margin:10px 0px;\">{1}</p>", content.fontSize.HasValue ? content.fontSize.Value + 2 : 14, WebUtility.HtmlEncode(content.text));
                }
            }

            template.Append("</body></html>");

            return Render(sourceID, template.ToString(), date, data.pageOrientation, true);
        }

        /// <summary>
        /// Writes the rows as a tbody; for an empty or null group it returns an empty string, so a
        /// table can end up with only its header.
        /// </summary>
        private static string InsertBody(List<List<TableCol>> group, ReportPdfData data)
        {
            var template = new StringBuilder();

            // The empty check comes before any tag is written, so no empty tbody element is
            // produced.
            if (group == null || group.Count == 0)
            {
                return string.Empty;
            }

            template.Append("<tbody>");
            for (int i = 0; i < group.Count; ++i)
            {
                var row = group[i];
                template.Append("<tr>");
                // skipCol drops the cells covered by a colspan, e.g. colSpan 3 writes one cell and
                // skips the next two entries of the row.
                int skipCol = 0;

                // Cells are examined by position in the row, so the skipped cells are the ones
                // right after a spanning cell, whatever they contain.
                for (int j = 0; j < row.Count; j++)
                {
                    var col = row[j];
                    if (skipCol > 0)
                    {
                        skipCol -= 1;
                        continue;
                    }
                    
                    // A colSpan of 1 gives 0 skips. A colSpan of 0 or less gives a negative count,
                    // which fails the > 0 test, so the next cell is still written.
                    if (col.colSpan.HasValue)
                        skipCol = col.colSpan.Value - 1;
                    else
                        skipCol = 0;

                    // Placeholders: 0 is the encoded text, 1 the alignment (left by default), 2
                    // the optional nowrap, 3 the colspan attribute outside the style, and 4 the
                    // optional background colour.
                    template.AppendFormat("<td style=\"text-align:{1}; border: 1px solid #000; padding: 5px; {2}{4}\" {3}>{0}</td>",
                        WebUtility.HtmlEncode(col.text), WebUtility.HtmlEncode(col.alignment ?? "left"), (col.nowrap.HasValue && col.nowrap.Value) ? "white-space: nowrap;" : string.Empty, col.colSpan.HasValue ? string.Format("colspan={0}", col.colSpan.Value) : string.Empty, !string.IsNullOrEmpty(col.fillColor) ? string.Format("background-color: {0};" ,WebUtility.HtmlEncode(col.fillColor)) : string.Empty);
                }
                template.Append("</tr>");
            }
            template.Append("</tbody>");

            return template.ToString();
        }

        /// <summary>
        /// Builds thead with the same colspan skipping and cell styling as InsertBody, but writes
        /// header cells and ends lines with newlines.
        /// </summary>
        private static string InsertHeader(List<List<TableCol>> header, ReportPdfData data)
        {
            var template = new StringBuilder();

            // An empty or null header list yields no thead, which happens whenever headerRows is
            // zero or missing.
            if (header == null || header.Count == 0)
            {
                return string.Empty;
            }

            template.AppendLine("<thead>");
            // Each header row resets skipCol, so a span never carries over into the next row.
            foreach (var row in header)
            {
                template.AppendLine("<tr>");
                int skipCol = 0;

                foreach (var col in row)
                {
                    if (skipCol > 0)
                    {
                        skipCol -= 1;
                        continue;
                    }

                    if (col.colSpan.HasValue)
                        skipCol = col.colSpan.Value - 1;
                    else
                        skipCol = 0;

                    // The header cell is opened as th but closed with a td tag.
                    template.AppendFormat("<th style=\"text-align:{1}; border: 1px solid #000; padding: 5px; {2}{4}\" {3}>{0}</td>",
                        WebUtility.HtmlEncode(col.text), WebUtility.HtmlEncode(col.alignment ?? "left"), (col.nowrap.HasValue && col.nowrap.Value) ? "white-space: nowrap;" : string.Empty, col.colSpan.HasValue ? string.Format("colspan={0}", col.colSpan.Value) : string.Empty, !string.IsNullOrEmpty(col.fillColor) ? string.Format("background-color: {0};", WebUtility.HtmlEncode(col.fillColor)) : string.Empty);
                }
                template.AppendLine("</tr>");
            }
            template.AppendLine("</thead>");

            return template.ToString();
        }

        /// <summary>
        /// The page orientation comes from the string "landscape" only; any other value gives
        /// portrait.
        /// </summary>
        private static byte[] Render(int sourceID, string template, string date, string orientation, bool fitToPage = true)
        {
            // The footer always shows page x of y and the issue date; the site credit is left out
            // for the listed sourceID values.
            return RalsaZo.Utils.PDF.HtmlToPdfApi(template, BildOptionsHtmlToPdfApi(String.Empty, printOrientation: orientation == "landscape" ? 1 : 0, leftMargin: 10, rightMargin: 10, topMargin: 10, bottomMargin: 10, pageSize: PaperSizeEnum.A4, enableSmartShrinking: fitToPage, footerFontSize: 8, footerText: String.Format("Pagina [page] de [topage] - Emissao: {0}" + (sourceID != 78 && sourceID != 57 && sourceID != 64 && sourceID != 74 && sourceID != 93 && sourceID != 94 && sourceID != 46 && sourceID != 100 && sourceID != 103 ? " - Criado por: www.RalsaZo.example" : ""), date)));
        }

        /// <summary>
        /// Builds the options object sent to the rendering function; page sizes are in millimetres,
        /// and an unlisted PaperSizeEnum leaves width and height at 0.
        /// </summary>
        private static object BildOptionsHtmlToPdfApi(string title, int? printOrientation = null, double topMargin = 1.5, double bottomMargin = 1.5, double leftMargin = 0, double rightMargin = 0, PaperSizeEnum pageSize = PaperSizeEnum.A4, bool enableSmartShrinking = false, int footerFontSize = 12, string footerText = "", string headerLeft = "")
        {
            // Width and height stay 0 for any size not matched below, and those zeros are still
            // sent in the options.
            double pageWidth = 0;
            double pageHeight = 0;

            // In every case below the width holds the longer side, e.g. 297 by 210 for A4;
            // portrait or landscape is chosen separately by the orientation field.
            switch (pageSize)
            {
                case PaperSizeEnum.A4:
                    pageWidth = 297;
                    pageHeight = 210;
                    break;
                case PaperSizeEnum.Custom58mm:
                    pageWidth = 297;
                    pageHeight = 54;
                    break;
                case PaperSizeEnum.Custom80mm:
                    pageWidth = 297;
                    pageHeight = 80;
                    break;
                case PaperSizeEnum.Letter:
                    pageWidth = 279;
                    pageHeight = 216;
                    break;
            }

            // The property names of this anonymous object are the keys the renderer receives after
            // JSON serialisation, so renaming one changes the request.
            object options = new
            {
                printBackground = true,
                enableSmartShrinking =  enableSmartShrinking,
                encoding = "UTF-8",
                title = title,
                top = topMargin,
                bottom = bottomMargin,
                left = leftMargin,
                right = rightMargin,
                orientation = printOrientation.HasValue && printOrientation.Value != 0 ? "Landscape" : "Portrait",
                pageWidth = pageWidth,
                pageHeight = pageHeight,
                footerFontSize = footerFontSize,
                footerText = footerText,
                headerLeft = headerLeft,
                relativeHeaderDistance = !string.IsNullOrWhiteSpace(headerLeft) ? 5 : 0,
            };

            return options;
        }

        /// <summary>
        /// The HTML is sent base64-encoded, and the reply must hold a pdf_base64 field, otherwise
        /// the indexer yields null and ToString throws.
        /// </summary>
        public static byte[] HtmlToPdfApi(string html, object options = null)
        {
            // Every rendering path in this class ends here; options may be null, and the request
            // then holds a null options value.
            var request = new
            {
                htmlBase64 = html.ToBase64(),
                options = options,
            };

            // The request is serialised to JSON, sent to the named remote function through
            // AmazonHelper, and the reply text is parsed into a JObject.
            JObject resp = JsonHelper.DeserializeToJObject(AmazonHelper.ExecuteLambdaFunction("RalsaZoLambdaPDFWriter", JsonHelper.Serialize(request)));

            // The base64 PDF from the reply is decoded back into raw bytes for the caller.
            return Convert.FromBase64String(resp["pdf_base64"].ToString());
        }

        /// <summary>
        /// Each entry of pdfFiles is a base64-encoded PDF; pages are appended in list order.
        /// </summary>
        public static byte[] MergePdf(List<string> pdfFiles)
        {
            // The output stream outlives the document, so its bytes can still be read after the
            // document is disposed.
            using (var memoryStream = new MemoryStream())
            {
                using (var document = new PdfDocument())
                {
                    foreach (var file in pdfFiles)
                    {
                        // Import mode is the PdfSharpCore open mode that lets pages be copied into
                        // another document; each source is disposed as soon as its pages are
                        // copied.
                        using (var reader = PdfReader.Open(new MemoryStream(Convert.FromBase64String(file)), PdfDocumentOpenMode.Import))
                        {
                            for (int i = 0; i < reader.PageCount; i++)
                            {
                                // AddPage copies the imported page into the new document, so the
                                // order is every page of the first file, then every page of the
                                // next.
                                document.AddPage(reader.Pages[i]);
                            }
                        }
                    }

                    // Passing false keeps memoryStream open after saving, so ToArray can still
                    // read it.
                    document.Save(memoryStream, false);
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// This blocks on the request; the HTTP status is not checked, so an error
        /// page body is returned as bytes.
        /// </summary>
        public static byte[] DownloadPdf(string pdfUrl)
        {
            // A new client is created and disposed on every call.
            using (HttpClient client = new HttpClient())
            {
                // Allows slow servers up to 500 seconds before the request is cancelled as a
                // timeout.
                client.Timeout = TimeSpan.FromSeconds(500);
                try
                {
                    // The request is started asynchronously and then blocked on, so the calling
                    // thread waits for the whole download.
                    var downloadPdf = client.GetAsync(pdfUrl);
                    downloadPdf.Wait();
                    // Reading the content also blocks through Result; the bytes come back whatever
                    // the response status.
                    return downloadPdf.Result.Content.ReadAsByteArrayAsync().Result;
                }
                catch (TaskCanceledException e)
                {
                    // Timeouts are rethrown as a plain Exception that carries the original message
                    // but not the original exception type.
                    throw new Exception($"A requisição expirou: {e.Message}");
                }
                catch (HttpRequestException ex)
                {
                    throw new Exception($"Erro na requisição:  {ex.Message}");
                }
            }

        }

        /// <summary>
        /// Strips XObjects from every page's resources; by default only images are removed and form
        /// XObjects stay.
        /// </summary>
        public static byte[] RemoveImagePdf(byte[] pdfData, bool removeCanvas = false, bool removeImage = true)
        {
            try
            {
                byte[] returnValue = null;

                using (var inStream = new MemoryStream(pdfData))
                using (var outPutStream = new MemoryStream())
                {
                    // Modify mode opens the document for editing in place, so the removals below
                    // can be saved.
                    PdfDocument pdfDocument = PdfReader.Open(inStream, PdfDocumentOpenMode.Modify);

                    foreach (PdfPage page in pdfDocument.Pages)
                    {
                        // Only resources stored on the page itself are read; a page with no
                        // /Resources entry of its own is left unchanged.
                        PdfDictionary pageDic = page.Elements.GetDictionary("/Resources");
                        if (pageDic != null)
                        {
                            PdfDictionary xObject = pageDic.Elements.GetDictionary("/XObject");

                            if (xObject != null)
                            {
                                // Copies the keys first because entries are removed from the
                                // dictionary while iterating.
                                List<string> imageRemoveList = new List<string>(xObject.Elements.Keys);

                                foreach (string imageName in imageRemoveList)
                                {
                                    // Only indirect stream objects are examined; image XObjects
                                    // and form XObjects (canvas) are removed independently by
                                    // their flags.
                                    if (xObject.Elements[imageName] is PdfSharpCore.Pdf.Advanced.PdfReference reference && reference.Value is PdfDictionary imageObj && imageObj.Stream != null)
                                    {
                                        string type = imageObj.Elements.GetName("/Subtype");

                                        // The two flags are checked separately, so with both set,
                                        // images and forms are removed in the same pass.
                                        if (removeImage && type == "/Image")
                                        {
                                            xObject.Elements.Remove(imageName);
                                        }

                                        if (removeCanvas && type == "/Form")
                                        {
                                            xObject.Elements.Remove(imageName);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Saving with false keeps outPutStream open so its bytes can be copied out on
                    // the next line.
                    pdfDocument.Save(outPutStream, false);
                    returnValue = outPutStream.ToArray();
                }

                return returnValue;
            }
            catch (System.Exception ex)
            {
                // Any failure, such as bytes that are not a PDF, is rethrown as a plain Exception
                // with the original message added.
                throw new System.Exception($"Erro ao remover imagens e canvas do PDF: " + ex.Message);
            }
        }

        public static byte[] ReplaceImageInPdf(byte[] pdfData, byte[] imageBytes, float fitWidth, float fitHeight, float positionX, float positionY, string receiptType = null)
        {
            try
            {
                byte[] returnValue = null;

                // Install is called before XImage.FromStream is first used below.
                PdfSharpCoreImageSourceFix.Install();

                using (var inStream = new MemoryStream(pdfData))
                using (var outPutStream = new MemoryStream())
                {
                    PdfDocument pdfDocument = PdfReader.Open(inStream, PdfDocumentOpenMode.Modify);

                    if (!string.IsNullOrEmpty(receiptType))
                    {
                        // The title is changed only when receiptType has text; otherwise the
                        // existing title is kept.
                        pdfDocument.Info.Title = $"RalsaZo Banking : {receiptType} ";
                    }

                    // The image is loaded once and reused on every page; the factory gives XImage
                    // a fresh stream over the same bytes.
                    using (XImage replaceImage = XImage.FromStream(() => new MemoryStream(imageBytes)))
                    {
                        // Scaled to fit fitWidth by fitHeight keeping its aspect ratio; positionX
                        // and positionY place its lower left corner, measured from the page's
                        // lower left corner.
                        double scale = Math.Min(fitWidth / replaceImage.PixelWidth, fitHeight / replaceImage.PixelHeight);
                        double width = replaceImage.PixelWidth * scale;
                        double height = replaceImage.PixelHeight * scale;

                        foreach (PdfPage page in pdfDocument.Pages)
                        {
                            // Adds the same fixed-position image once per page.
                            using (XGraphics graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
                            {
                                // XGraphics measures y from the top, so the lower-left position is
                                // flipped, e.g. page height 842, positionY 20 and height 25 give y
                                // = 797. Append draws over the existing page content.
                                graphics.DrawImage(replaceImage, positionX, page.Height.Point - positionY - height, width, height);
                            }
                        }
                    }

                    pdfDocument.Save(outPutStream, false);
                    returnValue = outPutStream.ToArray();
                }

                return returnValue;
            }
            catch (System.Exception ex)
            {
                // Failures while loading the image or the PDF end up here and are rethrown with
                // the original message added.
                throw new System.Exception($"Erro ao substituir a imagem no PDF: " + ex.Message);
            }
        }
    }
}
