/*
 * Wraps a chosen X509 certificate and exposes the simple name of its subject for display.
 */
using System.Security.Cryptography.X509Certificates;

namespace CyraRel.Models
{
    /// <summary>
    /// Dados de exibição do certificado escolhido
    /// </summary>
    public class CertificateInfo
    {
        X509Certificate2 certificate;

        public CertificateInfo(X509Certificate2 certificate)
        {
            this.certificate = certificate;
        }

        public string ShortName
        {
            // Passing false selects the subject name rather than the issuer's. The constructor
            // does not check for null, so a null certificate only fails when this property is
            // read.
            get { return certificate.GetNameInfo(X509NameType.SimpleName, false); }
        }
    }
}
