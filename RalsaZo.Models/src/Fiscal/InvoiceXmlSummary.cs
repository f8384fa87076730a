/*
 * Summarises one invoice's XML: its number, serie, model, key, issue and cancel dates, state, and
 * the issue and cancellation XML and protocols with their URLs.
 */
#region Usings



#endregion

using System;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceXmlSummary
    {
        #region Properties

        public int InvoiceID { get; set; }

        /// <summary>
        /// The serie is a string and the number a long, unlike the int serie in InvoiceNumber.
        /// </summary>
        public string InvoiceSerie { get; set; }

        public long InvoiceNumber { get; set; }

        public int InvoiceModelID { get; set; }

        public string Danfe { get; set; }

        /// <summary>
        /// CancelDate is not nullable, so an uncancelled invoice reads as DateTime.MinValue.
        /// </summary>
        public DateTime CancelDate { get; set; }

        public DateTime IssueDate { get; set; }

        public string UF { get; set; }

        public string Xml { get; set; }

        public string Protocol { get; set; }

        public string CancelXml { get; set; }

        public string CancelProtocol { get; set; }

        /// <summary>
        /// The four URL properties mirror the four XML and protocol strings above.
        /// </summary>
        public string XmlUrl { get; set; }

        public string ProtocolUrl { get; set; }

        public string CancelXmlUrl { get; set; }

        public string CancelProtocolUrl { get; set; }

        #endregion
    }
}
