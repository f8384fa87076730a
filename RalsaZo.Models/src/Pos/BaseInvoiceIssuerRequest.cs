/*
 * Base request that carries invoice JSON and a certificate hash.
 */
namespace RalsaZo.Models.Pos
{
    public class BaseInvoiceIssuerRequest
    {
        public string InvoiceJson { get; set; }
        public string CertificateHash { get; set; }
    }
}
