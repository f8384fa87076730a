/*
 * Describes one statement line: its codes, date, text, value, beneficiary and links to a financial
 * entry or event, by ID and by object.
 */
namespace RalsaZo.Models.Financial
{
    public class BankStatementEntry
    {
        public string Code { get; set; }

        public string AlternativeCode { get; set; }

        /// <summary>
        /// Date is a string, so comparing or sorting entries depends on whatever format the caller
        /// stores.
        /// </summary>
        public string Date { get; set; }

        public string Description { get; set; }

        public decimal Value { get; set; }

        public string Checknum { get; set; }

        public string Obs { get; set; }

        public string ReceiptUrl { get; set; }

        public int DiscardID { get; set; }

        public int EventID { get; set; }

        public int EntryID { get; set; }

        public int Envents { get; set; }

        public int Ocurrences { get; set; }

        public string Beneficiary { get; set; }

        public string BeneficiaryAccount { get; set; }

        /// <summary>
        /// Entry and Event sit beside EntryID and EventID; setting one does not update the other,
        /// so callers keep them in step.
        /// </summary>
        public virtual FinancialEntry Entry { get; set; }

        public virtual FinancialEvent Event { get; set; }
    }
}
