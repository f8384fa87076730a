using System;
#if NETSTANDARD
namespace System.Diagnostics.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class UnscopedRefAttribute : Attribute
    {
        public UnscopedRefAttribute() { }
    }
}
#endif
namespace System.Net.Security
{
    internal sealed class SslClientAuthenticationOptions
    {
        public System.Security.Cryptography.X509Certificates.X509CertificateCollection ClientCertificates { get; set; }

        public System.Security.Authentication.SslProtocols EnabledSslProtocols { get; set; }

        public System.Security.Cryptography.X509Certificates.X509RevocationMode CertificateRevocationCheckMode { get; set; }

        public RemoteCertificateValidationCallback RemoteCertificateValidationCallback { get; set; }
    }
}
