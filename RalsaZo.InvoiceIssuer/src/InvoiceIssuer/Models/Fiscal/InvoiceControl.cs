/*
 * Tracks the transmission state of one invoice, keyed by InvoiceID: send status, receipt, the last
 * response and its code, the XML or its URL, and metadata of the certificate used.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceControl
    {
        public int InvoiceControlID { get; set; }
        public int InvoiceID { get; set; }
        public DateTime? IssueDate { get; set; }
        public int? SendStatusID { get; set; }
        public string SendStatusName { get; set; }
        public string Receipt { get; set; } //Recibo
        public string LastResponse { get; set; }
        public int? LastResponseCode { get; set; }
        public string Xml { get; set; }
        public string XmlUrl { get; set; }
        public int? ApplicationID { get; set; }
        /// <summary>
        /// Non-nullable, so a record that never sets it reads as false.
        /// </summary>
        public bool UseDesktop { get; set; }
        public DateTime? CertificateValidity { get; set; }
        public string CertificateIssuer { get; set; }
        public string CertificateType { get; set; }
        public string CertificateSubject { get; set; }
        public int InstallID { get; set; }
    }
}
