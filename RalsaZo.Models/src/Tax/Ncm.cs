/*
 * Holds one Ncm code record: its name, a decimal tax value, an integer exception number, an active
 * flag and a nested TaxIBPT. TaxIBPT keeps its per-level values as doubles, while TaxValue here is
 * a decimal.
 */
namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// Represents a Ncm.
    /// </summary>
    public class Ncm
    {
        #region Properties
        /// <summary>NcmID.</summary>
        public int NcmID { get; set; }
        /// <summary>NcmCode.</summary>
        public string NcmCode { get; set; }
        /// <summary>Name.</summary>
        public string Name { get; set; }
        /// <summary>TaxValue.</summary>
        public decimal TaxValue { get; set; }
        /// <summary>Exception.</summary>
        public int Exception { get; set; }
        /// <summary>IBPT.</summary>
        public TaxIBPT IBPT { get; set; }
        /// <summary>IsActive.</summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Label is a plain string, and nothing in this class builds it from NcmCode or Name, so
        /// whoever fills the model must set it.
        /// </summary>
        public string Label { get; set; }
        #endregion
    }
}
