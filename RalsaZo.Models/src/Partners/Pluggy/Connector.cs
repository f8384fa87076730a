/*
 * Describes a Pluggy connector, with flags for MFA, sandbox, open finance and payment features.
 * Property names are used as JSON keys as they stand, and both timestamps stay strings, so no date
 * parsing happens on read.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Pluggy
{
    public class Connector
    {
        public int id { get; set; }
        public string name { get; set; }
        public string primaryColor { get; set; }
        public string institutionUrl { get; set; }
        public string country { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Credential entries are untyped objects, which leaves their structure to the consumer.
        /// </summary>
        public List<object> credentials { get; set; }
        public string imageUrl { get; set; }
        public bool hasMFA { get; set; }
        public List<string> products { get; set; }
        public string createdAt { get; set; }
        public bool isSandbox { get; set; }
        public bool isOpenFinance { get; set; }
        public string updatedAt { get; set; }
        public bool supportsPaymentInitiation { get; set; }
        public bool supportsScheduledPayments { get; set; }
        public bool supportsSmartTransfers { get; set; }
    }
}
