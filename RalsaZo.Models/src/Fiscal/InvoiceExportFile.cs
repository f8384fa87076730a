/*
 * Five string fields with no logic, pairing Xml with FileName and ADContent with ADFileName, plus
 * Danfe; all start null.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceExportFile
    {
        public string Xml { get; set; }
        public string FileName { get; set; }
        public string ADContent { get; set; }
        public string ADFileName { get; set; }
        public string Danfe { get; set; }
    }
}
