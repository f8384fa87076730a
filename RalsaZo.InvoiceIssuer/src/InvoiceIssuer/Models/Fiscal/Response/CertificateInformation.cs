/*
 * Summarizes an X.509 certificate's expiry date, issuer and subject, plus a derived A1/A3 label.
 * The parameterless constructor leaves every member at its default.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using RalsaZo.Interfaces.Security.Certificates;
using System.Security.Cryptography;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal.Response
{
    public class CertificateInformation
    {
        public DateTime validityDate { get; set; }
        public string issuer { get; set; }
        public string type { get; set; }
        public string subject { get; set; }
        public string ShortName { get; set; }
        public string FullName { get; set; }
        public CertificateType FileType { get; }

        public X509Certificate2 X509Certificate { get; }
        public RSA RSAPrivateKey { get; }

        public bool HasPrivateKey { get; }

        public CertificateData Certificate { get; set; }

        public CertificateInformation(X509Certificate2 certificate)
        {
            // A null certificate yields an object whose members all stay at their defaults, the
            // same as with the parameterless constructor.
            if (certificate == null)
            {
                return;
            }

            this.validityDate = certificate.NotAfter;
            this.issuer = certificate.Issuer;
            // The label is A3 when the subject name contains the text "A3,", and A1 otherwise.
            this.type = certificate.SubjectName.Name.IndexOf("A3,") > -1 ? "A3" : "A1";
            this.subject = certificate.Subject;
        }

        public CertificateInformation() { }
    }
}
