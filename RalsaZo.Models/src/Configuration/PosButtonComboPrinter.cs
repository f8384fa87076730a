/*
 * Links a combo to a printer number, with an InUse flag for that link.
 */
namespace RalsaZo.Models.Configuration
{
    public class PosButtonComboPrinter
    {
        public long PosComboID { get; set; }
        public long CustomItemComboPrinterID { get; set; }
        public int PrinterNumber { get; set; }
        public bool InUse { get; set; }
    }
}
