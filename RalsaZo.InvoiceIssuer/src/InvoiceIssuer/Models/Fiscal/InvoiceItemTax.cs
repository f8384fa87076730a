/*
 * Holds one tax computed for an invoice line, linked by InvoiceItemID. It carries the situation
 * code; bases, rates and amounts for regular, substituted, retained and single-phase taxation;
 * interstate shares; effective and deferral values; and service activity codes. It can be built
 * empty or seeded from a TaxMatrix, which copies configuration such as rates, reductions and codes
 * and sets the base and tax amounts to zero.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceItemTax
    {
        public int InvoiceItemTaxID { get; set; }
        public int InvoiceItemID { get; set; }
        public string Name { get; set; }
        public int? Cst { get; set; }
        public int? IcmsSTTaxModeID { get; set; }
        public int? IcmsTaxModeID { get; set; }
        public double? Bc { get; set; }
        public double? BcST { get; set; }
        public double? BcRetained { get; set; }
        public double? BcSinglePhase { get; set; }
        public double? BcSinglePhaseRetained { get; set; }
        public double? Aliq { get; set; }
        public double? Tax { get; set; }
        public double? TaxSinglePhase { get; set; }
        public double? TaxRetained { get; set; }
        public int TaxTributeID { get; set; }
        public double? AliqCred { get; set; }
        public double? IcmsCred { get; set; }        
        public string ActivityCode { get; set; }
        public string TaxationCode { get; set; }
        public string Cnae { get; set; }
        public string NationalActivityCode { get; set; }
        public string NbsCode { get; set; }
        public string IndOpCode { get; set; }
        //DIFAL
        public Double? FcpAliquote { get; set; }
        public Double? StateAliquote { get; set; }
        public Double? InterStateAliquote { get; set; }
        public Double? InterStatePercentage { get; set; }
        public Double? BasisDestinationCalculation { get; set; }
        public Double? Fcp { get; set; }
        public Double? FcpST { get; set; }
        public Double? ReductionPercentual { get; set; }
        public Double? AliquotModality { get; set; }
        public Double? AliquoteSubstitution { get; set; }

        public Double? SenderIcms { get; set; }
        public Double? ReceiverIcms { get; set; }
        public int TempID { get; set; }
        public Double? pST { get; set; }
        public Double? SubstituteTax { get; set; }
        public Double? EffectiveBcReduction { get; set; }
        public Double? EffectiveBc { get; set; }
        public Double? EffectiveTaxAliquote { get; set; }
        public Double? EffectiveTax { get; set; }
        public Double? vICMSSTRet { get; set; }
        public bool? in_icmsst { get; set; }
        public Double? vFCPSTRet { get; set; }
        public Double? TaxExemptionValue { get; set; }
        public int? ExemptionCode { get; set; }
        public Double? SubstReductionPercentual { get; set; }
        public Double? DeferralAliquote { get; set; }
        public Double? DeferralValue { get; set; }
        public Double? vDespAdu { get; set; }
        public Double? vIOF { get; set; }

        public string TaxClassificationCode { get; set; }
        public string TaxClassificationOriginalCode { get; set; }
        public int CstOriginal { get; set; }

        /// <summary>
        /// Leaves every nullable amount null and every int at 0, unlike the TaxMatrix constructor,
        /// which sets Bc, BcST, Tax and DeferralValue to 0.
        /// </summary>
        public InvoiceItemTax()
        { }

        /// <summary>
        /// tax must not be null, since its members are read right away.
        /// </summary>
        public InvoiceItemTax(TaxMatrix tax)
        {
            // Only a null TaxTributeName falls back to tax.Name; an empty string is kept as it is.
            this.Name = tax.TaxTributeName ?? tax.Name;
            // An empty or null code becomes 0. Anything else goes through int.Parse, so 060
            // becomes 60 with the leading zero dropped, and a non-numeric code throws
            // FormatException.
            this.Cst = string.IsNullOrEmpty(tax.TaxCstCode) ? 0 : int.Parse(tax.TaxCstCode);
            this.IcmsSTTaxModeID = tax.NfTaxIcmsSTModeID;
            this.IcmsTaxModeID = tax.NfTaxIcmsModeID;
            this.TaxTributeID = tax.TaxTributeID;
            this.Aliq = tax.Aliquote;
            // The base, substituted base, tax and deferral amount start at 0 rather than null, so
            // they read as set values before any calculation fills them.
            this.Bc = 0;
            this.BcST = 0;
            this.BcRetained = tax.PricePreviouslyRetained;
            this.Tax = 0;
            this.DeferralValue = 0;
            this.ActivityCode = tax.ActivityCode;
            this.TaxationCode = tax.TaxationCode;
            this.Cnae = tax.Cnae;
            this.NationalActivityCode = tax.NationalActivityCode;
            this.NbsCode = tax.NbsCode;
            this.IndOpCode = tax.IndOpCode;
            // FcpAliquote takes the matrix's FcpValue.
            this.FcpAliquote = tax.FcpValue;
            this.ReductionPercentual = tax.ReductionPercentual;
            this.AliquotModality = tax.AliquotModality;
            this.AliquoteSubstitution = tax.AliquoteSubstitution;
            this.SubstReductionPercentual = tax.SubstReductionPercentual;
            this.DeferralAliquote = tax.DeferralAliquote;
            // StateAliquote copies the same Aliquote only when NotTaxPayer equals 1; for any other
            // value it stays null.
            if (tax.NotTaxPayer == 1) 
            {
                this.StateAliquote = tax.Aliquote;
            }
        }
    }
}
