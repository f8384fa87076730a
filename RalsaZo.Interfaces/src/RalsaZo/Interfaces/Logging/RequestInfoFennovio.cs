/*
 * Carries one request's context: its stage, installation, request id, HTTP verb, URL and client
 * address, plus an optional invoice series and number.
 */
using RalsaZo.Enums;

namespace RalsaZo.Interfaces.Logging
{
    public class RequestInfoFennovio
    {
        public Environment Environment { get; set; }
        public int InstallID { get; set; }
        public string RequestID { get; set; }
        public string HttpVerb { get; set; }
        public string Url { get; set; }
        public string Ip { get; set; }
        public string InvoiceSerie { get; set; }
        public long? InvoiceNumber { get; set; }

        /// <summary>
        /// Maps Development to "dev" and Homologation to "homolog". Every other value gives "prod",
        /// including Production and an unset 0.
        /// </summary>
        public string EnvironmentName
        {
            get
            {
                if (Environment == Environment.Development) return "dev";
                if (Environment == Environment.Homologation) return "homolog";
                return "prod";
            }
        }

        /// <summary>
        /// Only the environment, installation and request id must be given; all other fields
        /// default to null.
        /// </summary>
        public RequestInfoFennovio(Environment environment, int installID, string requestID, string httpVerb = null, string url = null, string ip = null, string invoiceSerie = null, long? invoiceNumber = null)
        {
            Environment = environment;
            InstallID = installID;
            RequestID = requestID;
            HttpVerb = httpVerb;
            Url = url;
            Ip = ip;
            InvoiceSerie = invoiceSerie;
            InvoiceNumber = invoiceNumber;
        }
    }
}
