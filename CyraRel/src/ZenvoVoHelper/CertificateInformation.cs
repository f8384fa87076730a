/*
 * Carries a certificate's issuer, subject, type and validity date, plus the UsedDesktop flag, all
 * as plain settable properties.
 */
using System;

namespace CyraRel.ZenvoVoHelper
{
    /// <summary>
    /// Certificado usado na emissão
    /// </summary>
    public class CertificateInformation
    {
        public string Issuer { get; set; }

        public string Subject { get; set; }

        public string Type { get; set; }

        public DateTime ValidityDate { get; set; }

        public bool UsedDesktop { get; set; }
    }
}
