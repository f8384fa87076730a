using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
#nullable enable
namespace System.Net.Security
{
    //
    // Summary:
    //     Provides the SslStream client configuration.
    internal sealed class SslClientAuthenticationOptions
    {
        //
        // Summary:
        //     Gets or sets the protocols that may be used for authentication.
        //
        // Returns:
        //     The protocols that may be used for authentication.
        public SslProtocols EnabledSslProtocols { get; set; }
        //
        // Summary:
        //     Gets or sets the certificate revocation mode to be used for certificate validation.
        //
        // Returns:
        //     Defines the revocation mode used during certificate validation.
        public X509RevocationMode CertificateRevocationCheckMode { get; set; }
        //
        // Summary:
        //     Gets or sets the collection that contains client certificates.
        //
        // Returns:
        //     An Collections.X509.X509CertificateCollection that contains client certificates
        //     for authentication.
        public X509CertificateCollection? ClientCertificates { get; set; }
        //
        // Summary:
        //     Gets or sets the callback that's called when the certificate is received while
        //     authenticating.
        //
        // Returns:
        //     The callback that's called when the certificate is received. The default value
        //     is null.
        public RemoteCertificateValidationCallback? RemoteCertificateValidationCallback { get; set; }
    }
}
