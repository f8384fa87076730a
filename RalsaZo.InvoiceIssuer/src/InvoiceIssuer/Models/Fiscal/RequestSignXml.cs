/*
 * Signing input: the XML text, the certificate name and password, and a nodeSign string.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class RequestSignXml
    {
        public string Xml { get; set; }
        public string nameCert { get; set; }
        public string passwordCert { get; set; }
        public string nodeSign { get; set; }
    }
}
