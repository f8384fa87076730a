namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Billet create
    /// </summary>
    public class BilletCreateResponse
    {
        /// <summary>
        /// Response code
        /// </summary>
        public string responseCode { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }

        /// <summary>
        /// Invoice UUID
        /// </summary>
        public string invoiceUUID { get; set; }

        /// <summary>
        /// Invoice view URL
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// Billet barcode
        /// </summary>
        public string barcode { get; set; }

        /// <summary>
        /// Unique number
        /// </summary>
        public string uniqueInvoiceNumber { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        public int invoiceStatus { get; set; }
    }
}
