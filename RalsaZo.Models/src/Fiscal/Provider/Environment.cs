/*
 * Describes one webservice environment for a provider: method, URLs, template, schema and WSDL
 * names, emission and compression options, response handling and the message pattern.
 */
namespace RalsaZo.Models.Fiscal.Provider
{
    public class Environment
    {
        public string method { get; set; }

        public string url { get; set; }

        public string urlQRCode { get; set; }

        public string urlQRCodeForm { get; set; }

        public string template { get; set; }

        public string xsd { get; set; }

        public string wsdl { get; set; }

        /// <summary>
        /// isSyncEmission is a nullable int and needCompression and requireInquireSituation
        /// nullable bools, so null differs from 0 or false.
        /// </summary>
        public int? isSyncEmission { get; set; }

        public bool? needCompression { get; set; }

        /// <summary>
        /// A plain bool, so it reads false unless set.
        /// </summary>
        public bool skipMethod { get; set; }

        public string wcfClient { get; set; }

        public bool? requireInquireSituation { get; set; }

        public string invalidResponse { get; set; }

        public Pattern pattern { get; set; }
    }
}
