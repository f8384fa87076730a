/*
 * Carries one IBPT row for an NCM number: an exception number, a description, four double values
 * (federal, imported, state and municipal), and key, version and source strings. The class
 * implements ITaxIBPTInvoice.
 */
using System;
using RalsaZo.Models;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models.Tax
{
    public class TaxIBPT : ITaxIBPTInvoice
    {
        #region Properties
        /// <summary>
        /// This is a long, not a string like Ncm.NcmCode, so leading zeros are not kept.
        /// </summary>
        public long NCM { get; set; }
        public int Exception { get; set; }
        public string Description { get; set; }
        public double Federal { get; set; }
        public double Imported { get; set; }
        public double State { get; set; }
        public double Municipal { get; set; }
        public string Key { get; set; }
        public string Version { get; set; }
        public string Source { get; set; }
        #endregion
    }
}
