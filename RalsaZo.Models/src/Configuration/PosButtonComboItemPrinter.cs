/*
 * Links a combo item to a printer number, with an InUse flag for that link.
 */
namespace RalsaZo.Models.Configuration
{
    public class PosButtonComboItemPrinter
    {
        public long PosComboItemID { get; set; }
        public long CustomComboItemPrinterID { get; set; }
        public int PrinterNumber { get; set; }
        public bool InUse { get; set; }
    }
}
