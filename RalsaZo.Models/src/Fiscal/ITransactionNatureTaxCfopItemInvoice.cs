/*
 * Per-item CFOP link, keyed by ItemID plus transaction nature; IsCfopSale is nullable.
 */
namespace RalsaZo.Models.Fiscal
{
    public interface ITransactionNatureTaxCfopItemInvoice
    {
        int TransactionNatureTaxCfopItemID { get; }
        int TransactionNatureID { get; }
        int TaxCfopID { get; }
        string TaxCfopCode { get; }
        int ItemID { get; }
        bool? IsCfopSale { get; }
    }
}
