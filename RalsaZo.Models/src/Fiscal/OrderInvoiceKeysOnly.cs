/*
 * Holds only the key fields of an order's invoice: model, serie, number, issue date, transaction
 * nature, access key and send status.
 */
namespace RalsaZo.Models.Fiscal
{
    public class OrderInvoiceKeysOnly
    {
        public int InvoiceID { get; set; }

        public int InvoiceModel { get; set; }

        public string InvoiceSerie { get; set; }

        /// <summary>
        /// Number is long and serie a string.
        /// </summary>
        public long InvoiceNumber { get; set; }       

        public System.DateTime IssueDate { get; set; }

        public int TransactionNatureID { get; set; }

        public string ReturnAccessKey { get; set; }

        /// <summary>
        /// Nullable, so null means no send status.
        /// </summary>
        public int? SendStatusID { get; set; }
    }
}
