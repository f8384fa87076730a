/*
 * Carries one tax rule as a flat row. It holds the rule's numeric keys, name and code text for
 * those keys, the rate fields, and the per-row Erros and RecordOperation. ConvertTaxCalc maps the
 * row to a TaxCalc, copying the keys, validity dates, rates and codes and leaving out the label
 * text. The nullable rate and code fields let a row omit values, and the conversion passes those
 * nulls through unchanged.
 */
using System;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Tax
{
    public class ExportTaxCalc
    {
        public int InvoiceModelID { get; set; }
        public int ItemID { get; set; }
        public int ItemTypeID { get; set; }
        public int? StateDestinationID { get; set; }
        public int TaxCalcID { get; set; }
        public int TaxCfopID { get; set; }
        public int TaxClassID { get; set; }
        public int TaxNcmCodeID { get; set; }
        public int TaxRegimeID { get; set; }
        public int TaxTributeID { get; set; }
        public DateTime? ValidateEnd { get; set; }
        public DateTime? ValidateStart { get; set; }
        public string Name { get; set; }
        public string TaxTributeName { get; set; }
        public string TaxClassName { get; set; }
        public string TaxRegimeName { get; set; }
        public string InvoiceModelName { get; set; }
        public string StateDestination { get; set; }
        public string BarCode { get; set; }
        public string ItemName { get; set; }
        public string ItemTypeName { get; set; }
        public string ItemTypeCode { get; set; }
        public string TaxCfopCode { get; set; }
        public string TaxNcmCode { get; set; }
        public string TaxNcmName { get; set; }
        /// <summary>
        /// IsNotPayer holds text while NotPayer is the nullable flag, and only NotPayer reaches
        /// ConvertTaxCalc.
        /// </summary>
        public string IsNotPayer { get; set; }
        public bool? NotPayer { get; set; }
        public int? TaxCstID { get; set; }
        /// <summary>
        /// TaxCstCode is stored as an int here but is converted to a string in ConvertTaxCalc.
        /// </summary>
        public int? TaxCstCode { get; set; }
        public string TaxCstName { get; set; }
        public int? TaxIcmsModeID { get; set; }
        public string TaxIcmsModeName { get; set; }
        public int? TaxIcmsSTModeID { get; set; }
        public string TaxIcmsSTModeName { get; set; }
        /// <summary>
        /// The rates are double? here, and ConvertTaxCalc assigns them to the TaxCalc as they are,
        /// nulls included.
        /// </summary>
        public double? Aliquote { get; set; }
        public double? ModeAliquote { get; set; }
        public double? FixedPrice { get; set; }
        public double? SubstitutionAliquote { get; set; }
        public double? FcpAliquote { get; set; }
        public double? ReductionPercentual { get; set; }
        public double? SubstReductionPercentual { get; set; }
        public double? EffectiveReductionPercentual { get; set; }
        public double? EffectiveTaxAliquote { get; set; }
        public double? SubstituteTax { get; set; }
        public double? ExemptionAliquote { get; set; }
        public int? ExemptionCode { get; set; }
        public string ExemptionName { get; set; }
        public double? DeferralAliquote { get; set; }
        public double? PricePreviouslyRetained { get; set; }
        public string BenefitCode { get; set; }
        public string ActivityCode { get; set; }
        public string TaxationCode { get; set; }
        public string Cnae { get; set; }
        public string Erros { get; set; }
        /// <summary>
        /// Neither Erros nor RecordOperation is carried into the TaxCalc that ConvertTaxCalc
        /// builds.
        /// </summary>
        public RecordOperations RecordOperation { get; set; }

        /// <summary>
        /// The tax rule this imported row describes, as TaxCalcDataAccess Insert/Update take it.
        /// </summary>
        public TaxCalc ConvertTaxCalc()
        {
            // Builds a new TaxCalc on each call. TaxCstCode 60 becomes "60", and null stays null.
            // IsNotPayer becomes true only when NotPayer is true, so null and false both give
            // false. Besides Name and TaxTributeName, the label fields tied to the numeric keys
            // are dropped: class, regime, invoice model, destination, item, barcode, type, Cfop,
            // Ncm, Cst, Icms mode and exemption names or codes, as well as the IsNotPayer text.
            return new TaxCalc
            {
                TaxCalcID = TaxCalcID,
                InvoiceModelID = InvoiceModelID,
                ItemID = ItemID,
                ItemTypeID = ItemTypeID,
                StateDestinationID = StateDestinationID,
                TaxCfopID = TaxCfopID,
                TaxClassID = TaxClassID,
                TaxNcmCodeID = TaxNcmCodeID,
                TaxRegimeID = TaxRegimeID,
                TaxTributeID = TaxTributeID,
                TaxTributeName = TaxTributeName,
                ValidateStart = ValidateStart,
                ValidateEnd = ValidateEnd,
                Name = Name,
                TaxCstID = TaxCstID,
                TaxCstCode = TaxCstCode?.ToString(),
                TaxIcmsModeID = TaxIcmsModeID,
                TaxIcmsSTModeID = TaxIcmsSTModeID,
                Aliquote = Aliquote,
                ModeAliquote = ModeAliquote,
                FixedPrice = FixedPrice,
                SubstitutionAliquote = SubstitutionAliquote,
                FcpAliquote = FcpAliquote,
                ReductionPercentual = ReductionPercentual,
                SubstReductionPercentual = SubstReductionPercentual,
                EffectiveReductionPercentual = EffectiveReductionPercentual,
                EffectiveTaxAliquote = EffectiveTaxAliquote,
                SubstituteTax = SubstituteTax,
                ExemptionAliquote = ExemptionAliquote,
                ExemptionCode = ExemptionCode,
                DeferralAliquote = DeferralAliquote,
                PricePreviouslyRetained = PricePreviouslyRetained,
                BenefitCode = BenefitCode,
                ActivityCode = ActivityCode,
                TaxationCode = TaxationCode,
                Cnae = Cnae,
                IsNotPayer = NotPayer == true
            };
        }
    }
}
