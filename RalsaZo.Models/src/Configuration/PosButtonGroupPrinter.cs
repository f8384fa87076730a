/*
 * Links a button to a group printer number, with an InUse flag for that link.
 */
namespace RalsaZo.Models.Configuration
{
    public class PosButtonGroupPrinter
    {
        public long PosButtonID { get; set; }
        public long CustomItemGroupPrinterID { get; set; }
        public int PrinterNumber { get; set; }
        public bool InUse { get; set; }
    }
}
