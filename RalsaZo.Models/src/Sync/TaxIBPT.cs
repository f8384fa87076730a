/*
 * Plain data record for one tax rate row, identified by NCM and Exception, with four separate
 * double rates, description, key, version and source, for use where an ITaxIBPTInvoice is
 * expected.
 */
using System;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models.Sync
{
    /// <summary>
    /// Alíquotas do IBPT
    /// </summary>
    public class TaxIBPT : ITaxIBPTInvoice
    {
        public long NCM { get; set; }

        public int Exception { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Federal, Imported, State and Municipal are independent values; nothing here sums or
        /// checks them.
        /// </summary>
        public double Federal { get; set; }

        public double Imported { get; set; }

        public double State { get; set; }

        public double Municipal { get; set; }

        public string Key { get; set; }

        public string Version { get; set; }

        public string Source { get; set; }
        public DateTime LastChange { get; set; }
    }
}
