/*
 * Pairs a reconciliation line, with text kept as strings and amounts as decimals, with its
 * FinancialEntry, its event and a suggested event.
 */
namespace RalsaZo.Models.Financial
{
    public class ReceivableReconciliationEntry
    {
        public int AccountID { get; set; }
        public decimal Balance { get; set; }
        public string Checknum { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Date is a string, so nothing here parses or checks it.
        /// </summary>
        public string Date { get; set; }
        public string Description { get; set; }
        public FinancialEntry Entry { get; set; }
        public int EntryID { get; set; }
        public FinancialEvent Event { get; set; }
        public decimal FeeValue { get; set; }
        public int NumberInstallments { get; set; }
        public string Obs { get; set; }
        public int PaymentTypeID { get; set; }
        public FinancialEvent SuggestedEvent { get; set; }
        public int SuggestedEventID { get; set; }
        public decimal Value { get; set; }
    }
}
