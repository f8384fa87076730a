/*
 * Links a bar tab to a printer number, with an InUse flag for that link.
 */
namespace RalsaZo.Models.Configuration
{
    public class PosBarTabPrinter
    {
        public long PosBarTabID { get; set; }
        public long CustomBarTabPrinterID { get; set; }
        public int PrinterNumber { get; set; }
        public bool InUse { get; set; }
    }
}
