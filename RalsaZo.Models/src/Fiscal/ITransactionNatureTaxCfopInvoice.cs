/*
 * A CFOP linked to a transaction nature through TransactionNatureID; IsCfopSale alone is nullable,
 * so it can hold an unknown state.
 */
namespace RalsaZo.Models.Fiscal
{
    public interface ITransactionNatureTaxCfopInvoice
    {
        int TransactionNatureTaxCfopID { get; }
        int TaxCfopID { get; }
        string TaxCfopCode { get; }
        int TransactionNatureID { get; }
        string Name { get; }
        bool IsDevolutionCFOP { get; }
        bool IsCfopST { get; }
        bool? IsCfopSale { get; }
    }
}
