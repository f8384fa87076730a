/*
 * Formats an X509 certificate for display: a short subject name, a one-line summary with issuer
 * and expiry, and a multi-line dump of its main fields. Every property reads the wrapped
 * certificate when accessed, so a null certificate fails only then.
 */
using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.TestaCertificado.Models
{
    public class CertificateInfo
    {
        X509Certificate2 certificate;

        public CertificateInfo(X509Certificate2 certificate)
        {
            this.certificate = certificate;
        }

        public string ShortName
        {
            get { return certificate.GetNameInfo(X509NameType.SimpleName, false); }
        }

        public string ShortInfo
        {
            // GetNameInfo with true reads the issuer name. The expiry is NotAfter, shown as
            // dd/MM/yyyy.
            get { return string.Format("{0} -- Emissor: {1} -- Validade: {2:dd/MM/yyyy}", ShortName, certificate.GetNameInfo(X509NameType.SimpleName, true), certificate.NotAfter); }
        }

        public string FullInfo
        {
            get
            {
                return string.Format("Subject: {0}\r\nIssuer: {1}\r\nSerialNumber: {2}\r\nThumbprint: {3}\r\nNotBefore: {4}\r\nNotAfter: {5}\r\nHasPrivateKey: {6}",
                                     certificate.Subject, certificate.Issuer, certificate.SerialNumber, certificate.Thumbprint, certificate.NotBefore, certificate.NotAfter, certificate.HasPrivateKey);
            }
        }
    }
}
