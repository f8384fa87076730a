/*
 * Tax calculation rule for sync, exposed to invoicing through ITaxCalcInvoice. Most rates, IDs and
 * dates are nullable, so a missing value arrives as null rather than zero. GetScore hands the
 * whole object to TaxCalcScore.Of. Any field that method reads can therefore change the score.
 */
using System;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models.Sync
{
    public class TaxCalculation : ITaxCalcInvoice
    {
        public int TaxCalcID { get; set; }
        public int? NfTaxIcmsSTModeID { get; set; }
        public int? NfTaxIcmsModeID { get; set; }
        public int InvoiceModelID { get; set; }
        public int OmegaID { get; set; }
        /// <summary>
        /// Both ends of the date range are nullable, so either one can be missing.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Rates are double?, while TaxMatrix holds the matching rates as plain double, so copying
        /// into TaxMatrix must decide what null becomes.
        /// </summary>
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
        /// <summary>
        /// An int? here, whereas TaxMatrix keeps the matching flag as the bool InNotPayer.
        /// </summary>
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
        public DateTime? SyncDate { get; set; }
        public DateTime LastChange { get; set; }

        /// <summary>
        /// Computed on every call, not stored, so the result follows the current field values.
        /// </summary>
        public int GetScore() => RalsaZo.Models.Fiscal.TaxCalcScore.Of(this);
    }
}
