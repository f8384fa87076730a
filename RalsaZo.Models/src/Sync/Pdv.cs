/*
 * Plain data record for a named Pdv with key control and stock location, for use where an
 * IPdvInvoice is expected.
 */
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models.Sync
{
    public class Pdv : IPdvInvoice
    {
        public int PdvID { get; set; }

        public string Name { get; set; }

        public string KeyControl { get; set; }

        public int StockLocationID { get; set; }
    }
}
