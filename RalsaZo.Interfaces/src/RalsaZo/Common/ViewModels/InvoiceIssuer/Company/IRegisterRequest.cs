/*
 * Request contract for registering a company certificate: the certificate data, its password, the
 * company CNPJ and the target environment.
 */
using RalsaZo.Enums;

namespace RalsaZo.Common.ViewModels.InvoiceIssuer.Company
{
    public interface IRegisterRequest
    {
        string AuthToken { get; }
        Environment Environment { get; }
        string Cnpj { get; }
        string X509Data { get; } 
        string CertificatePassword { get; }
    }
}
