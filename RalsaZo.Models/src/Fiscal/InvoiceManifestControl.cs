/*
 * Holds the state of one manifest submission: its manifest ID, last response text and code, send
 * status, returned protocol, XML and event date, the certificate data used, and whether a desktop
 * install sent it.
 */
#region Usings

using System;

#endregion

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceManifestControl
    {
        #region Properties

        public int InvoiceManifestControlID { get; set; }

        /// <summary>
        /// Not nullable, unlike the IDs on InvoiceManifest, so each control row points to one
        /// manifest.
        /// </summary>
        public int InvoiceManifestID { get; set; }

        public string LastResponse { get; set; }

        /// <summary>
        /// Nullable, so null means no response code was recorded.
        /// </summary>
        public int? LastResponseCode { get; set; }

        public int? SendStatusID { get; set; }

        public string XmlUrl { get; set; }

        public DateTime? EventDate { get; set; }

        public string Protocol { get; set; }

        public string Xml { get; set; }

        /// <summary>
        /// Certificate validity is nullable; issuer, type and subject are free strings.
        /// </summary>
        public DateTime? CertificateValidity { get; set; }

        public string CertificateIssuer { get; set; }

        public string CertificateType { get; set; }

        public string CertificateSubject { get; set; }

        public bool UseDesktop { get; set; }

        public int InstallID { get; set; }

        #endregion
    }
}
