/*
 * Request for a list of GTINs with config and certificate data; the certificate object is left out
 * of JSON, so only the byte array field, name and password are serialized.
 */
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.InvoiceIssuer.Models.Configuration;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class GTINRequest
    {
        public byte[] certificateByteArray;
        public List<string> gtinList { get; set; }
        public Config config { get; set; }
        public string nameCert { get; set; }
        public string passwordCert { get; set; }
        [JsonIgnore]
        public ICertificate certificate { get; set; }
    }
}
