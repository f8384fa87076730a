using System;

namespace RalsaZo.Models.Partners.LetsBank
{
    /// <summary>
    /// Received Pix movement. Money arrives as an int in documentValue, so any fraction is lost
    /// when the value is bound here.
    /// </summary>
    public class Receivedmovementpix
    {
        public string additionalInformations { get; set; }
        public int documentValue { get; set; }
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
