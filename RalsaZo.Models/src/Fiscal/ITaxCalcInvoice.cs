/*
 * Describes one tax calculation rule for invoices: its identifiers, optional validity dates, rates
 * and fixed price, and the item, item type, state, tax class and tax codes it is tied to. Most of
 * these fields are nullable, so a rule may leave them unset.
 */
using RalsaZo.Library;
using System;
using System.Linq.Expressions;

namespace RalsaZo.Models.Fiscal
{
    public interface ITaxCalcInvoice
    {
        int TaxCalcID { get; }
        int? NfTaxIcmsSTModeID { get; }
        int? NfTaxIcmsModeID { get; }
        int InvoiceModelID { get; }
        int OmegaID { get; }
        DateTime? StartDate { get; }
        DateTime? EndDate { get; }
        double? Aliquote { get; }
        double? AliquoteMode { get; }
        double? FixedPrice { get; }
        double? AliquoteSubstitution { get; }
        string Name { get; }
        string ActivityCode { get; }
        string TaxationCode { get; }
        string Cnae { get; }
        int? TaxClassID { get; }
        int? ItemID { get; }
        int? ItemTypeID { get; }
        int? StateID { get; }
        string StateName { get; }
        int TaxTributeID { get; }
        string TaxTributeName { get; }
        int? TaxCstID { get; }
        string TaxCstCode { get; }
        int? TaxNcmCodeID { get; }
        int? TaxCfopID { get; }
        double? FcpValue { get; }
        double? ReductionPercentual { get; }
        double? AliquotModality { get; }
        int? NotTaxPayer { get; }
        /// <summary>
        /// From here down each member has a setter, so these values can be assigned on an instance,
        /// while every member above is read-only.
        /// </summary>
        double? EffectiveReductionPercentual { get; set; }
        double? EffectiveTaxAliquote { get; set; }
        double? SubstituteTax { get; set; }
        double? ExemptionAliquote { get; set; }
        double? TaxExemptionValue { get; set; }
        int? ExemptionCode { get; set; }
        double? SubstReductionPercentual { get; set; }
        double? DeferralAliquote { get; set; }
        bool? InHomologation { get; set; }
        string BenefitCode { get; set; }

        /// <summary>
        /// The sole method; it takes no arguments, so an implementer can compute the score only
        /// from the instance's own state.
        /// </summary>
        int GetScore();
    }
}
