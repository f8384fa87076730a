/*
 * Mutable record with no logic that pairs each of four XML strings with a matching URL property,
 * alongside identifying fields and two nullable dates.
 */
using System;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceExportWithXmls
    {
        public int InvoiceID { get; set; }
        public string InvoiceSerie { get; set; }
        /// <summary>
        /// Nullable here, unlike the long InvoiceNumber in InvoiceExport, so a missing number reads
        /// as null rather than zero.
        /// </summary>
        public long? InvoiceNumber { get; set; }
        public int InvoiceModelID { get; set; }
        public string Danfe { get; set; }
        public DateTime? InvoiceCancelDate { get; set; }
        public DateTime? InvoiceIssueDate { get; set; }
        public string CompanyUf { get; set; }
        public string Xml { get; set; }
        public string ProtocolXml { get; set; }
        public string CancelXml { get; set; }
        public string CancelProtocolXml { get; set; }
        public string XmlUrl { get; set; }
        public string ProtocolXmlUrl { get; set; }
        public string CancelXmlUrl { get; set; }
        public string CancelProtocolXmlUrl { get; set; }
    }
}
