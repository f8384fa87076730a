namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Classe que representa o formata de retorno de todos os Providers
    /// </summary>
    public class Response
    {
        /// <summary>
        /// Node do retorno de uma transmissão sucedida
        /// </summary>
        public string success { get; set; }

        /// <summary>
        /// Node do retorno de uma transmissão sucedida do valor da NF
        /// </summary>
        public string valueSuccess { get; set; }

        /// <summary>
        /// Node do retorno do protocolo de transmissão sucedida
        /// </summary>
        public string protocol { get; set; }

        /// <summary>
        /// Node do retorno de uma transmissão não sucedida
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// Node do retorno de uma transmissão não sucedida
        /// </summary>
        public string errorCorrection { get; set; }

        /// <summary>
        /// Node do retorno de uma transmissão não sucedida
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// Node do retorno da data do protocolo
        /// </summary>
        public string protocolDate { get; set; }

        /// <summary>
        /// Node do retorno da chave
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// Node do retorno do emissor
        /// </summary>
        public string issuer { get; set; }

        /// <summary>
        /// Node do retorno da data de emissão da invoice
        /// </summary>
        public string issuerDate { get; set; }

        /// <summary>
        /// Node do retorno do valor total da invoice
        /// </summary>
        public string total { get; set; }

        /// <summary>
        /// Node do retorno do XML Json das NFSe
        /// </summary>
        public string responseXMLOuterNode { get; set; }

        /// <summary>
        /// Node do retorno do XML url das NFSe
        /// </summary>
        public string responseXMLUrl { get; set; }

        /// <summary>
        /// Incide se o retorno virá com o node CDATA na primeira tag do XML de retorno
        /// </summary>
        public bool useCDATAFirstNode { get; set; }

        /// <summary>
        /// Node do retorno do numero incremental da NFe
        /// </summary>
        public string numeroNF { get; set; }
    }
}
