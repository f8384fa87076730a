/*
 * Carries a desktop processing round trip: config, invoice, skip number, XML request and response
 * strings, certificate text and the method used. Unlike RequestInvoice, methodRequest here is not
 * nullable and config is not created up front.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class RequestProcessDesktopResults
    {
        public Configuration.Config config { get; set; }
        public Fiscal.Invoice invoice { get; set; }
        public Fiscal.SkipNumber SkipNumber { get; set; }
        public string invoiceData { get; set; }
        public string xmlRequest { get; set; }
        public string xmlResponse { get; set; }
        public string nameCert { get; set; }
        public string passwordCert { get; set; }
        public Configuration.Provider provider { get; set; }
        public string certificate { get; set; }
        public bool useDesktop { get; set; }
        public RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration.EnumMethodRequest methodRequest { get; set; }
    }
}
