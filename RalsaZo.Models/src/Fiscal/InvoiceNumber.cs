/*
 * Carries an invoice type with its serie and numbering values: the last number used, the last
 * issued and the next number to use.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceNumber
    { 
        public string InvoiceType { get; set; }

        /// <summary>
        /// An int, while InvoiceNumberToUse and InvoiceLastIssuedNumber are long, so moving values
        /// between them needs a cast.
        /// </summary>
        public int InvoiceLastUsedNumber { get; set; }

        public long InvoiceNumberToUse { get; set; }

        public int InvoiceSerie { get; set; }

        /// <summary>
        /// A string serie for NFS-e beside the int InvoiceSerie.
        /// </summary>
        public string InvoiceSerieNfse { get; set; }

        public long InvoiceLastIssuedNumber { get; set; }
    }
}
