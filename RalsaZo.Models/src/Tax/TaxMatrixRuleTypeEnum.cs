/*
 * Kinds of tax matrix rule, numbered one to four; zero names none.
 */
namespace RalsaZo.Models.Tax
{
    public enum TaxMatrixRuleTypeEnum
    {
        State = 1,
        ProductType = 2,
        NCM = 3,
        Product = 4
    }
}
