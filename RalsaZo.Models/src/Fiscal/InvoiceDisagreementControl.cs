/*
 * Mutable record with no logic holding one entry tied to an InvoiceDisagreement through
 * InvoiceDisagreementID, plus response, date, protocol, XML and certificate fields.
 */
using System;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceDisagreementControl
    {
        public int InvoiceDisagreementControlID { get; set; }
        public int InvoiceDisagreementID { get; set; }
        public string LastResponse { get; set; }
        /// <summary>
        /// LastResponseCode and SendStatusID are nullable, unlike the parent's int SendStatusID, so
        /// they can be left empty.
        /// </summary>
        public int? LastResponseCode { get; set; }
        public int? SendStatusID { get; set; }
        public DateTime? EventDate { get; set; }
        public string Protocol { get; set; }
        public string Xml { get; set; }
        public string XmlUrl { get; set; }
        public DateTime? CertificateValidity { get; set; }
        public string CertificateIssuer { get; set; }
        public string CertificateType { get; set; }
        public string CertificateSubject { get; set; }
        public int InstallID { get; set; }
    }
}
