/*
 * Links a bar tab to a consumption printer number, with an InUse flag.
 */
namespace RalsaZo.Models.Configuration
{
    public class PosConsumptionPrinter
    {
        public long PosBarTabID { get; set; }

        public long CustomConsumptionPrinterID { get; set; }

        public int PrinterNumber { get; set; }

        public bool InUse { get; set; }
    }
}
