/*
 * Holds the settings for a client TLS handshake: the allowed protocols, the revocation check mode,
 * the client certificates and a callback that validates the server certificate. The last two may
 * be null.
 */
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace System.Net.Security
{
    internal sealed class SslClientAuthenticationOptions
    {
        public SslProtocols EnabledSslProtocols { get; set; }
        public X509RevocationMode CertificateRevocationCheckMode { get; set; }
        public X509CertificateCollection? ClientCertificates { get; set; }
        public RemoteCertificateValidationCallback? RemoteCertificateValidationCallback { get; set; }
    }
}
