using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    /// <summary>
    /// A tax matrix scored by the rule types it lists.
    /// </summary>
    public class TaxMatrixConsumption
    {
        /// <summary>
        /// TaxMatrixConsumptionID
        /// </summary>
        public int TaxMatrixConsumptionID { get; set; }

        /// <summary>
        /// TaxRegimeID
        /// </summary>
        public int TaxRegimeID { get; set; }

        /// <summary>
        /// TaxClassificationID
        /// </summary>
        public int TaxClassificationID { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// IsActive
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// IsHomologation
        /// </summary>
        public bool IsHomologation { get; set; }

        /// <summary>
        /// IsSystem
        /// </summary>
        public bool IsSystem { get; set; }

        /// <summary>
        /// TaxClassificationCode
        /// </summary>
        public string TaxClassificationCode { get; set; }

        /// <summary>
        /// OriginalTaxClassificationCode
        /// </summary>
        public string OriginalTaxClassificationCode { get; set; }

        /// <summary>
        /// Aliquote
        /// </summary>
        public List<Aliquote> AliquoteList { get; set; }

        /// <summary>
        /// TaxRuleList
        /// </summary>
        public List<TaxRule> TaxRuleList { get; set; }

        #region Método de apoio
        /// <summary>
        /// Calcula a pontuação de especificidade da matriz conforme as regras preenchidas
        /// </summary>
        /// <returns>Retorna a pontuação da matriz</returns>
        public int GetScore()
        {
            // The weights double at each step, so any single factor outranks every factor below it
            // put together. Example: state, product type and NCM give 1 + 2 + 4 = 7, which is less
            // than 8 for the product alone.
            int score = 0;

            // TaxRuleList must not be null here, or Any throws. A rule with a value ID of zero or
            // below does not count, and a duplicate rule of the same type adds its weight only
            // once.
            if (this.TaxRuleList.Any(x => x.TaxRuleValueID > 0 && x.TaxRuleTypeID == Enumeration.Fiscal.TaxMatrixRuleTypeEnum.State))
                score++;
            if (this.TaxRuleList.Any(x => x.TaxRuleValueID > 0 && x.TaxRuleTypeID == Enumeration.Fiscal.TaxMatrixRuleTypeEnum.ProductType))
                score += 2;
            if (this.TaxRuleList.Any(x => x.TaxRuleValueID > 0 && x.TaxRuleTypeID == Enumeration.Fiscal.TaxMatrixRuleTypeEnum.NCM))
                score += 4;
            if (this.TaxRuleList.Any(x => x.TaxRuleValueID > 0 && x.TaxRuleTypeID == Enumeration.Fiscal.TaxMatrixRuleTypeEnum.Product))
                score += 8;
            if (this.TaxRuleList.Any(x => x.TaxRuleValueID > 0 && x.TaxRuleTypeID == Enumeration.Fiscal.TaxMatrixRuleTypeEnum.ExceptionType))
                score += 16;
            if (this.TaxRuleList.Any(x => x.TaxRuleValueID > 0 && x.TaxRuleTypeID == Enumeration.Fiscal.TaxMatrixRuleTypeEnum.Cfop))
                score += 32;
            // A system matrix scores at least 64, above any mix of rule types (the most they reach
            // is 63).
            if (this.IsSystem)
                score += 64;

            // The range is 0 to 127.
            return score;
        }
        #endregion
    }

    /// <summary>
    /// One condition of a TaxMatrixConsumption: a rule type and the value it must match.
    /// </summary>
    public class TaxRule
    {
        /// <summary>
        /// TaxRuleID
        /// </summary>
        public int TaxRuleID { get; set; }

        /// <summary>
        /// TaxMatrixConsumptionID
        /// </summary>
        public int TaxMatrixConsumptionID { get; set; }

        /// <summary>
        /// TaxRuleTypeID
        /// </summary>
        public Enumeration.Fiscal.TaxMatrixRuleTypeEnum TaxRuleTypeID { get; set; }

        /// <summary>
        /// TaxRuleValueID
        /// </summary>
        public int TaxRuleValueID { get; set; }
    }
}
