namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Describes how a provider's request is wrapped, signed and how its reply is read; every node
    /// name refers to the XML of that provider.
    /// </summary>
    public class Pattern
    {
        /// <summary>
        /// XML do envelope SOAP
        /// </summary>
        public string envelope { get; set; }

        /// <summary>
        /// Node do XML de retorno da mensagem do processamento da invoice
        /// </summary>
        public string nodeNameOut { get; set; }

        /// <summary>
        /// Node do XML de retorno do erro no processamento da invoice
        /// </summary>
        public string nodeNameOutError { get; set; }

        /// <summary>
        /// Método que indica como as propriedades do objeto serão montadas
        /// </summary>
        public string method { get; set; }

        /// <summary>
        /// Valor TargetNameSpace
        /// </summary>
        public string urlTargetNameSpace { get; set; }

        /// <summary>
        /// Valor defaultNamespace
        /// </summary>
        public string urlDefaultNameSpace { get; set; }

        /// <summary>
        /// RSA-SHA1 ou DSA-SHA1
        /// </summary>
        public string signMethod { get; set; }

        /// <summary>
        /// Node do XML que será assinado
        /// </summary>
        public string nodeNameSign { get; set; }

        /// <summary>
        /// Node pai do node do XML que será assinado
        /// </summary>
        public string outerNodeNameSign { get; set; }

        /// <summary>
        /// Node pai do node do XML de uma consulta
        /// </summary>
        public string nodeNameOutReturn { get; set; }

        /// <summary>
        /// Prefixo do node que sera assinado
        /// </summary>
        public string signNamespacePrefix { get; set; }

        /// <summary>
        /// Node que será assinado no envio do cancelamento
        /// </summary>
        public string nodeCancelSign { get; set; }

        /// <summary>
        /// Attributo do node usado para assinar o XML
        /// </summary>
        public string attributeSign { get; set; }

        /// <summary>
        /// Tipo do endpoint do Provider
        /// </summary>
        public string contentType { get; set; }

        /// <summary>
        /// Indica se o envelope SOAP tem o node 'header' com o XML do certificado digital
        /// </summary>
        public string header { get; set; }

        /// <summary>
        /// Indica que deverá ser usado o método UrlEncode para passar o XML no SOAP
        /// </summary>
        public bool isEncoding { get; set; }

        /// <summary>
        /// Indica que deverá ser usado o método IncludeXmlDeclaration para passar o XML no SOAP
        /// </summary>
        public bool includeXmlDeclaration { get; set; }

        /// <summary>
        /// Indica que pode haver propriedades duplicadas na assinatura (?)
        /// </summary>
        public bool nsKeepDuplicate { get; set; }

        /// <summary>
        /// Indica se a propriedade da string compactada estará formatada como CDATA no envelope SOAP
        /// </summary>
        public bool responseIsEncoded { get; set; }

        /// <summary>
        /// Node do XML de retorno do arquivo compactado
        /// </summary>
        public string nodeResultEncoded { get; set; }

        /// <summary>
        /// Tipo da criptografia do Hash
        /// </summary>
        public string hashType { get; set; }

        /// <summary>
        /// Indica se o CDATA do Hash retorna Line breaks. Indicado para decompactação do Hash
        /// </summary>
        public bool removeLineBreaks { get; set; }

        /// <summary>
        /// Indica se o Hash deve ser retornado pelo body
        /// </summary>
        public bool getHashFromBody { get; set; }

        /// <summary>
        /// Node do hash de retorno de uma consulta
        /// </summary>
        public string nodeNameHash { get; set; }

        /// <summary>
        /// Token do ambiente de emissão
        /// </summary>
        public string enviromentToken { get; set; }

        /// <summary>
        /// Configuração de retorno da SEFAZ
        /// </summary>
        public Response response { get; set; }
    }
}
