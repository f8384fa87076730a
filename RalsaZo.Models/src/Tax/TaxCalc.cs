/*
 * Describes one tax calculation rule for an invoice model and tribute. It holds rates, reductions,
 * exemption and substitution values, and validity dates. It also links optionally to a state,
 * item, item type, NCM, CFOP, CST, class and regime. Most numeric fields are nullable, so an unset
 * value stays null rather than zero. Invoice code sees the rule through ITaxCalcInvoice, whose
 * ICMS mode ids map onto this class's own fields. TaxCalcScore gives the rule its ranking. The
 * copy constructor makes a shallow clone by reflecting over public properties.
 */
using System;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models.Tax
{
    public class TaxCalc : ITaxCalcInvoice
    {
        public int TaxCalcID { get; set; }
        public int? TaxIcmsModeID { get; set; }
        public int? TaxIcmsSTModeID { get; set; }
        public int InvoiceModelID { get; set; }
        public int OmegaID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public double? Aliquote { get; set; }
        public double? AliquoteMode { get; set; }
        public double? FixedPrice { get; set; }
        public double? AliquoteSubstitution { get; set; }
        public string Name { get; set; }
        public string ActivityCode { get; set; }
        public string TaxationCode { get; set; }
        public string Cnae { get; set; }
        public int? TaxClassID { get; set; }
        public int? ItemID { get; set; }
        public int? ItemTypeID { get; set; }
        public int? StateID { get; set; }
        public string StateName { get; set; }
        public int TaxTributeID { get; set; }
        public string TaxTributeName { get; set; }
        public int? TaxCstID { get; set; }
        public string TaxCstCode { get; set; }
        public int? TaxNcmCodeID { get; set; }
        public int? TaxCfopID { get; set; }
        public double? FcpValue { get; set; }
        public double? ReductionPercentual { get; set; }
        public double? AliquotModality { get; set; }
        public int? NotTaxPayer { get; set; }
        public double? EffectiveReductionPercentual { get; set; }
        public double? EffectiveTaxAliquote { get; set; }
        public double? SubstituteTax { get; set; }
        public double? ExemptionAliquote { get; set; }
        public double? TaxExemptionValue { get; set; }
        public int? ExemptionCode { get; set; }
        public double? SubstReductionPercentual { get; set; }
        public double? DeferralAliquote { get; set; }
        public double? PricePreviouslyRetained { get; set; }
        public bool? InHomologation { get; set; }
        public string BenefitCode { get; set; }
        public DateTime LastChange { get; set; }
        public DateTime? ValidateStart { get; set; }
        public DateTime? ValidateEnd { get; set; }
        public int? TaxRegimeID { get; set; }
        public int? StateDestinationID { get; set; }
        public double? ModeAliquote { get; set; }
        public double? AliquoteCredIcms { get; set; }
        public double? SubstitutionAliquote { get; set; }
        public double? FcpAliquote { get; set; }
        public int? ISSDemandabilityID { get; set; }
        public bool InMain { get; set; }
        public bool IsNotPayer { get; set; }
        public string PartnerLegacyCode { get; set; }
        public TaxCalcTribute TaxTribute { get; set; }
        public TaxClass TaxClass { get; set; }
        public TaxRegime TaxRegime { get; set; }
        public RalsaZo.Models.Location.State State { get; set; }
        public TaxCfop TaxCfop { get; set; }
        public TaxItemType TaxItemType { get; set; }
        public RalsaZo.Models.Catalog.Item Item { get; set; }
        public Ncm Ncm { get; set; }
        public TaxCst TaxCst { get; set; }

        /// <summary>
        /// Explicit implementation: the Nf-prefixed ids are visible only through ITaxCalcInvoice.
        /// They read TaxIcmsModeID and TaxIcmsSTModeID, so they are never separate stored values.
        /// </summary>
        int? ITaxCalcInvoice.NfTaxIcmsModeID => this.TaxIcmsModeID;

        int? ITaxCalcInvoice.NfTaxIcmsSTModeID => this.TaxIcmsSTModeID;

        /// <summary>
        /// TaxCalcScore.Of computes the score from the current field values on every call; this
        /// class caches nothing.
        /// </summary>
        public int GetScore() => RalsaZo.Models.Fiscal.TaxCalcScore.Of(this);
        public bool InSystem { get; set; }
        public bool IsGrouped { get; set; }
        public bool IsCfopST { get; set; }
        public string TaxRegimeName { get; set; }
        public int? TaxMatrixID { get; set; }

        /// <summary>
        /// Leaves every property at its default: null for nullable and reference types, 0 or false
        /// otherwise.
        /// </summary>
        public TaxCalc() { }

        /// <summary>
        /// Copies every settable property of the given rule (a shallow copy).
        /// </summary>
        public TaxCalc(TaxCalc taxCalc)
        {
            // GetProperties returns public properties only, so the explicit interface members and
            // GetScore are skipped. Navigation objects such as Item or TaxTribute are copied as
            // references and shared with the source. A null argument makes the first GetValue
            // throw TargetException.
            foreach (var property in typeof(TaxCalc).GetProperties())
                if (property.CanWrite)
                    property.SetValue(this, property.GetValue(taxCalc));
        }
    }
}
