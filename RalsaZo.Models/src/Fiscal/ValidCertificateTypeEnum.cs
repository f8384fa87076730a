/*
 * Certificate formats numbered 0 to 2, with Unknown last at 3.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum ValidCertificateTypeEnum
    {
        PKCS12 = 0,
        PKCS7 = 1,
        X509 = 2,
        Unknown = 3
    }
}
