/*
 * Internal flat record for one row of a paged invoice manifest control listing. It holds the last
 * response and its code, send status, event date, protocol and XML, the certificate's validity,
 * issuer, type and subject, a desktop flag and the install ID.
 */
using System;

namespace RalsaZo.DataAccess.Fiscal
{
    internal class InvoiceManifestControlPagedListRecord
    {
        public int InvoiceManifestControlID { get; set; }
        public int InvoiceManifestID { get; set; }
        public string LastResponse { get; set; }
        /// <summary>
        /// Nullable, so a row without a response code maps to null instead of 0.
        /// </summary>
        public int? LastResponseCode { get; set; }
        public int? SendStatusID { get; set; }
        public string XmlUrl { get; set; }
        public DateTime? EventDate { get; set; }
        public string Protocol { get; set; }
        public string Xml { get; set; }
        public DateTime? CertificateValidity { get; set; }
        public string CertificateIssuer { get; set; }
        public string CertificateType { get; set; }
        public string CertificateSubject { get; set; }
        public bool UseDesktop { get; set; }
        public int InstallID { get; set; }
    }
}
