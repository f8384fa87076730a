/*
 * Rule in a consumption tax matrix, holding a rule type enum and a value id and linked back by
 * TaxMatrixConsumptionID.
 */
namespace RalsaZo.Models.Tax
{
    public class TaxRule
    {
        public int TaxRuleID { get; set; }
        public int TaxMatrixConsumptionID { get; set; }
        public TaxMatrixRuleTypeEnum TaxRuleTypeID { get; set; }
        public int TaxRuleValueID { get; set; }
    }
}
