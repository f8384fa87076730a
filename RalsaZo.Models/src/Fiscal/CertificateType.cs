/*
 * Certificate kinds; None is 0 and the default, A1 is 1, A3 is 2.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum CertificateType
    {
        None = 0,
        A1 = 1,
        A3 = 2
    }
}
