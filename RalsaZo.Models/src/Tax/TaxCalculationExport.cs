/*
 * Flattens one tax calculation for export. The tribute, the class and the regime each appear as an
 * ID and as a name string, next to a description, a decimal aliquot and an issue-date range.
 */
using System;

namespace RalsaZo.Models.Tax
{
    public class TaxCalculationExport
    {
        #region Properties
        public int TaxCalculationID { get; set; }
        public int TaxTributeID { get; set; }
        public string TaxTribute { get; set; }
        public int TaxClassID { get; set; }
        public string TaxClass { get; set; }
        public int TaxRegimeID { get; set; }
        public string TaxRegime { get; set; }
        public string Description { get; set; }
        public decimal Aliquot { get; set; }
        /// <summary>
        /// Both date bounds are nullable, so either end of the range can be left null.
        /// </summary>
        public DateTime? IssueDateFrom { get; set; }
        public DateTime? IssueDateTo { get; set; }
        #endregion
    }
}
