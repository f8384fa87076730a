/*
 * Maps the parts of a provider response to names: success, protocol, description, codes, dates,
 * key, issuer, total, invoice number and XML location.
 */
namespace RalsaZo.Models.Fiscal.Provider
{
    public class Response
    {
        /// <summary>
        /// All mappings are strings, names for reading a response rather than response values.
        /// </summary>
        public string success { get; set; }
        
        public string protocol { get; set; }
        
        public string description { get; set; }
        
        public string errorCorrection { get; set; }
        
        /// <summary>
        /// valueSuccess pairs with success: the value that marks a successful response.
        /// </summary>
        public string valueSuccess { get; set; }
        
        public string code { get; set; }
        
        public string protocolDate { get; set; }
        
        public string key { get; set; }
        
        public string issuer { get; set; }
        
        public string issuerDate { get; set; }
        
        public string total { get; set; }
        
        public string numeroNF { get; set; }
        
        public string responseXMLOuterNode { get; set; }
        
        public string responseXMLUrl { get; set; }
        
        /// <summary>
        /// The only bool, so it reads false unless set.
        /// </summary>
        public bool useCDATAFirstNode { get; set; }
    }
}
