/*
 * Mutable record with no behavior that carries identifying fields, text, a nullable date, status
 * values and a list of InvoiceDisagreementControl entries.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceDisagreement
    {
        public int InvoiceDisagreementID { get; set; }
        public string AccessKey { get; set; }
        public int InvoiceNumber { get; set; }
        public string InvoiceSerie { get; set; }
        public string Justification { get; set; }
        public DateTime? IssueDate { get; set; }
        public string DisagreementStatus { get; set; }
        public int SendStatusID { get; set; }
        public int InvoiceModel { get; set; }
        public int Sequence { get; set; }
        public string XmlUrl { get; set; }
        public string Xml { get; set; }

        /// <summary>
        /// Starts null, so assign a list before adding; entries link back only when their own
        /// InvoiceDisagreementID is set to this record's key, and nothing here enforces that.
        /// </summary>
        public List<InvoiceDisagreementControl> InvoiceDisagreementControl { get; set; }
    }
}
