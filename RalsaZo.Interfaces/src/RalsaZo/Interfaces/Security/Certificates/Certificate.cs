/*
 * PKCS12 certificate holder: the caller sets the path, password and loaded certificate, and the
 * chain, private key and key flag are worked out from that certificate on each read.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.Interfaces.Security.Certificates
{
    public class Certificate : IPKCS12Certificate
    {
        #region Properties
        //Calculated
        public CertificateType Type { get { return CertificateType.PKCS12; } }
        //State
        public string CertificatePath { get; set; }
        public string Password { get; set; }
        public X509Certificate2 X509Certificate { get; set; }
        /// <summary>
        /// Builds a new collection on each read, empty when no certificate is loaded and otherwise
        /// holding only that certificate.
        /// </summary>
        public X509Certificate2Collection CertificateChain { get { return X509Certificate == null ? new X509Certificate2Collection() : new X509Certificate2Collection(X509Certificate); } }
        /// <summary>
        /// Null when no certificate is set; GetRSAPrivateKey also returns null when the certificate
        /// has no RSA private key.
        /// </summary>
        public RSA RSAPrivateKey { get { return X509Certificate?.GetRSAPrivateKey(); } }
        /// <summary>
        /// Gives false, not null, when no certificate is set.
        /// </summary>
        public bool HasPrivateKey { get { return X509Certificate?.HasPrivateKey ?? false; } }
        #endregion
    }
}
