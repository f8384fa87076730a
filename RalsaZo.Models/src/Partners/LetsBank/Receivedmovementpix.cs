using System;

namespace RalsaZo.Models.Partners.LetsBank
{
    /// <summary>
    /// Received Pix movement. documentValue is a decimal, so an amount with cents is kept.
    /// </summary>
    public class Receivedmovementpix
    {
        public string additionalInformations { get; set; }
        public decimal documentValue { get; set; }
        public string identifier { get; set; }
        public string payerAccount { get; set; }
        public string payerAgency { get; set; }
        public string payerDocumentNumber { get; set; }
        public string payerName { get; set; }
        public string payerNameBank { get; set; }
        public string sourceId { get; set; }
        /// <summary>
        /// Holds the date exactly as given, with no time zone conversion.
        /// </summary>
        public DateTime transactionPixDate { get; set; }
    }
}
