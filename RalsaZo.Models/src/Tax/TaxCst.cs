/*
 * Plain data record for a tax situation code, tied by integer ids to a tribute and regime code,
 * with no logic.
 */
namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// Tax situation code belonging to one tribute.
    /// </summary>
    public class TaxCst
    {
        #region Properties
        public int TaxCstID { get; set; }
        public string Name { get; set; }
        public int Code { get; set; }
        public int TaxTributeID { get; set; }

        public bool IsNotPayer { get; set; }
        public int TaxRegimeCstID { get; set; }
        /// <summary>
        /// These two are nullable, so a record may leave them unset, unlike the integer ids above.
        /// </summary>
        public int? TaxIcmsSTModeTypeID { get; set; }
        public decimal? Reduction { get; set; }
        #endregion
    }
}
