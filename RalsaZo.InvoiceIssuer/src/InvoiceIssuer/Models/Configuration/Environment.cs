// ReSharper disable InconsistentNaming

namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Classe que represnta uma configuração (homologação ou produção)
    /// </summary>
    public class Environment
    {
        /// <summary>
        /// Método ao qual esta configuração se aplica, ex.: EnvioNFe, EnvioNFSe etc.
        /// </summary>
        public string method { get; set; }

        /// <summary>
        /// Url do endpoint da configuração
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// Url do endpoint QrCode da configuração
        /// </summary>
        public string urlQRCode { get; set; }

        /// <summary>
        /// Url do web form da SEFAZ para emissão do QR Code da NFC-e modelo 65
        /// </summary>
        public string urlQRCodeForm { get; set; }

        /// <summary>
        /// Template XML da configuração
        /// </summary>
        public string template { get; set; }

        /// <summary>
        /// Xsd da configuração
        /// </summary>
        public string xsd { get; set; }

        /// <summary>
        /// Wsdl da configuração
        /// </summary>
        public string wsdl { get; set; }

        /// <summary>
        /// Indica se o provedor faz emissão síncrona para o método especificado na configuração
        /// </summary>
        public int? isSyncEmission { get; set; }

        /// <summary>
        /// Indica se o endpoint aceita requisições compactadas (deflate)
        /// </summary>
        public bool? needCompression { get; set; }

        /// <summary>
        /// Indica se o método deve ser ignorado na configuração
        /// </summary>
        public bool skipMethod { get; set; }

        /// <summary>
        /// Indica o WCF Projeto que será utilizado como Client
        /// </summary>
        public string wcfClient { get; set; }

        /// <summary>
        /// Indica se a string  XML para obter a consulta via WebConsult é requerida
        /// </summary>
        public bool? requireInquireSituation { get; set; }

        /// <summary>
        /// Indica o XML de referência a ser removido da string utilizada na propriedade 'Template' (WebConsult)
        /// </summary>
        public string invalidResponse { get; set; }

        /// <summary>
        /// Per-environment SOAP and signing details for this method.
        /// </summary>
        public Pattern pattern { get; set; }
    }
}
