using System.Collections.Generic;

namespace RalsaZo.Models.General.ReportPdfData
{
    /// <summary>
    /// A report as the pages send it to be printed: a list of blocks (a table, an image or a line
    /// of text) and the page orientation ("landscape" or portrait).
    /// </summary>
    public class ReportPdfData
    {
        public List<ReportPdfContent> content { get; set; }
        public string pageOrientation { get; set; }
    }

    public class ReportPdfContent
    {
        public ReportPdfTable table { get; set; }
        public string image { get; set; }
        public int? width { get; set; }
        public string pageBreak { get; set; }
        public string text { get; set; }
        public int? fontSize { get; set; }
    }

    /// <summary>
    /// The first headerRows rows of body are the table's header.
    /// </summary>
    public class ReportPdfTable
    {
        public int? headerRows { get; set; }
        public List<List<TableCol>> body { get; set; }
    }

    public class TableCol
    {
        public string text { get; set; }
        public string alignment { get; set; }
        public int? colSpan { get; set; }
        public bool? nowrap { get; set; }
        public string fillColor { get; set; }
        public string pageBreak { get; set; }
    }
}
