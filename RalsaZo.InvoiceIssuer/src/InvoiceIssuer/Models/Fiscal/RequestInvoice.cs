/*
 * Request envelope that bundles configuration, an invoice, event or consult payload, certificate
 * details and SAT device settings for one call. The constructor always creates a Config, so config
 * is non-null right after construction, while every other reference starts null.
 */
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Net;
using Newtonsoft.Json;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class RequestInvoice
    {
        /// <summary>
        /// Newtonsoft.Json skips this certificate object, so it never appears in the JSON form. The
        /// public certificateByteArray field is still serialized by default.
        /// </summary>
        [JsonIgnore]
        public RalsaZo.Interfaces.Security.Certificates.ICertificate certificate { get; set; }

        public Config config { get; set; }
        public Fiscal.Invoice invoice { get; set; }
        public string invoiceData { get; set; }
        public string invoiceControlData { get; set; }
        public Fiscal.Event incident { get; set; }
        public SkipNumber skipNumber { get; set; }
        public Fiscal.Consult consult { get; set; }
        public string certPath { get; set; }
        public string nameCert { get; set; }
        public string passwordCert { get; set; }
        public string userToken { get; set; }
        public long satCashierNumber { get; set; }
        public string satSignature { get; set; }
        public string satSerialNumber { get; set; }
        public string satActivationCode { get; set; }
        public string satBrand { get; set; }
        public string satIssuerCNPJ { get; set; }
        public string satIssuerIE { get; set; }
        public string satSoftwareHouseCNPJ { get; set; }
        public string satLayoutVersion { get; set; }
        /// <summary>
        /// Nullable, so "not given" stays distinct from false.
        /// </summary>
        public bool? signXml { get; set; }
        public byte[] certificateByteArray;
        public int inquireAttempts { get; set; }
        /// <summary>
        /// httpClient and methodRequest are nullable, so an unset choice stays null rather than a
        /// default member.
        /// </summary>
        public HttpClients? httpClient { get; set; }
        public EnumMethodRequest? methodRequest { get; set; }
        public RequestInvoice()
        {
            config = new Config();
        }
    }
}
