using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    /// <summary>
    /// TaxMatrix
    /// </summary>
    public class TaxMatrix
    {
        /// <summary>
        /// TaxCalcID
        /// </summary>
        public int TaxCalcID { get; set; }

        /// <summary>
        /// NfTaxIcmsSTModeID
        /// </summary>
        public int? NfTaxIcmsSTModeID { get; set; }

        /// <summary>
        /// NfTaxIcmsModeID
        /// </summary>
        public int? NfTaxIcmsModeID { get; set; }

        /// <summary>
        /// InvoiceModelID
        /// </summary>
        public int InvoiceModelID { get; set; }

        /// <summary>
        /// ActivityCode
        /// </summary>
        public string ActivityCode { get; set; }

        /// <summary>
        /// OmegaID
        /// </summary>
        public int OmegaID { get; set; }

        /// <summary>
        /// StartDate
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// EndDate
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Aliquote
        /// </summary>
        public double? Aliquote { get; set; }

        /// <summary>
        /// AliquoteMode
        /// </summary>
        public double? AliquoteMode { get; set; }

        /// <summary>
        /// AliquoteCredIcms
        /// </summary>
        public double? AliquoteCredIcms { get; set; }

        /// <summary>
        /// FixedPrice
        /// </summary>
        public double? FixedPrice { get; set; }

        /// <summary>
        /// PricePreviouslyRetained
        /// </summary>
        public double? PricePreviouslyRetained { get; set; }

        /// <summary>
        /// AliquoteSubstitution
        /// </summary>
        public double? AliquoteSubstitution { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// TaxationCode
        /// </summary>
        public string TaxationCode { get; set; }

        /// <summary>
        /// Cnae
        /// </summary>
        public string Cnae { get; set; }

        /// <summary>
        /// NationalActivityCode
        /// </summary>
        public string NationalActivityCode { get; set; }

        /// <summary>
        /// NbsCode
        /// </summary>
        public string NbsCode { get; set; }

        /// <summary>
        /// IndOpCode
        /// </summary>
        public string IndOpCode { get; set; }

        /// <summary>
        /// TaxClassID
        /// </summary>
        public int? TaxClassID { get; set; }

        /// <summary>
        /// ItemID
        /// </summary>
        public int? ItemID { get; set; }

        /// <summary>
        /// ItemTypeID
        /// </summary>
        public int? ItemTypeID { get; set; }

        /// <summary>
        /// StateID
        /// </summary>
        public int? StateID { get; set; }

        /// <summary>
        /// StateName
        /// </summary>
        public string StateName { get; set; }

        /// <summary>
        /// TaxTributeID
        /// </summary>
        public int TaxTributeID { get; set; }

        /// <summary>
        /// TaxTributeName
        /// </summary>
        public string TaxTributeName { get; set; }

        /// <summary>
        /// TaxCstID
        /// </summary>
        public int? TaxCstID { get; set; }

        /// <summary>
        /// TaxCstCode
        /// </summary>
        public string TaxCstCode { get; set; }

        /// <summary>
        /// taxNcmCodeID
        /// </summary>
        public int? TaxNcmCodeID { get; set; }

        /// <summary>
        /// TaxCfopID
        /// </summary>
        public int? TaxCfopID { get; set; }

        /// <summary>
        /// FcpValue
        /// </summary>
        public double? FcpValue { get; set; }

        /// <summary>
        /// ReductionPercentual
        /// </summary>
        public double? ReductionPercentual { get; set; }

        /// <summary>
        /// AliquotModality
        /// </summary>
        public double? AliquotModality { get; set; }

        /// <summary>
        /// NotTaxPayer
        /// </summary>
        public int? NotTaxPayer { get; set; }

        /// <summary>
        /// BenefitCode
        /// </summary>
        public string BenefitCode { get; set; }

        /// <summary>
        /// EffectiveReductionPercentual
        /// </summary>
        public double? EffectiveReductionPercentual { get; set; }

        /// <summary>
        /// EffectiveTaxAliquote
        /// </summary>
        public double? EffectiveTaxAliquote { get; set; }

        /// <summary>
        /// SubstituteTax
        /// </summary>
        public double? SubstituteTax { get; set; }

        /// <summary>
        /// ExemptionAliquote
        /// </summary>
        public double? ExemptionAliquote { get; set; }

        /// <summary>
        /// ExemptionCode
        /// </summary>
        public int? ExemptionCode { get; set; }

        /// <summary>
        /// SubstReductionPercentual
        /// </summary>
        public double? SubstReductionPercentual { get; set; }

        /// <summary>
        /// DeferralAliquote
        /// </summary>
        public double? DeferralAliquote { get; set; }

        #region Método de apoio
        /// <summary>
        /// Calcula a pontuação de especificidade da regra conforme os campos preenchidos
        /// </summary>
        /// <returns>Retorna a pontuação da regra</returns>
        public int GetScore()
        {
            // Each filled field adds its own power of two, so a rule that names the item always
            // outscores any rule that doesn't, whatever else it sets. Example: state plus CFOP
            // plus NCM gives 1 + 2 + 8 = 11, which is still below 16 for the item alone.
            int score = 0;

            // Null IDs compare false with "> 0", so an unset field adds nothing, as does zero or a
            // negative ID.
            if (this.StateID > 0)
                score++;
            if (this.TaxCfopID > 0)
                score += 2;
            if (this.ItemTypeID > 0)
                score += 4;
            // 8 is more than state, CFOP and item type together (1 + 2 + 4 = 7), so an NCM match
            // ranks above all three at once.
            if (this.TaxNcmCodeID > 0)
                score += 8;
            if (this.ItemID > 0)
                score += 16;

            // The range is 0 to 31; 0 means a rule with no state, CFOP, item type, NCM or item
            // set.
            return score;
        }
        #endregion
    }
}
