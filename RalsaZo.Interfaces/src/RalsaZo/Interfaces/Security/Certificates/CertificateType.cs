/*
 * Source kinds reported by ICertificate.Type: PKCS #11, PKCS #12 or Windows.
 */
namespace RalsaZo.Interfaces.Security.Certificates
{
    public enum CertificateType
    {
        PKCS11 = 0,
        PKCS12 = 1,
        Windows = 2
    }
}
