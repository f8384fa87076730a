namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    /// <summary>
    /// Issuing company's fiscal and certificate settings for invoice emission.
    /// </summary>
    public class PartnerCompany
    {
        /// <summary>
        /// Token de Autenticação do Parceiro Custom (Cada Parceiro @Custom Terá Um Token Diferente).
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Identificador da Company em Sistemas Externos.
        /// </summary>
        public string CompanyLegacyCode { get; set; }
        /// <summary>
        /// Nome Fantasia da Empresa
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Razão Social da Empresa
        /// </summary>
        public string AlternativeName { get; set; }
        /// <summary>
        /// Nome do Responsável pela Empresa.
        /// </summary>
        public string Responsable { get; set; }
        /// <summary>
        /// Documento Federal da Empresa.
        /// </summary>
        public string CNPJ { get; set; }
        /// <summary>
        /// Documento Estadual da Empresa.
        /// </summary>
        public string IE { get; set; }
        /// <summary>
        /// Documento Municipal da Empresa.
        /// </summary>
        public string IM { get; set; }
        /// <summary>
        /// Email Principal da Empresa. (Não São Aceitos Três Emails pela Arquitetura, Se Necessário Algo Parecido Adicionar Campos Auxiliares e Ajustar Alguns Códigos).
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Telefone Comercial da Empresa.
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// Logo da Empresa Base64, Quando Passado o Mesmo (Custom Pretende Poder Customizar o Logo na UI Para Documentos).
        /// </summary>
        public string Logo { get; set; }
        /// <summary>
        /// Certificado da Empresa.
        /// </summary>
        public string Certificate { get; set; }
        /// <summary>
        /// Nome do Certificado.
        /// </summary>
        public string CertificateName { get; set; }
        /// <summary>
        /// Senha do Certificado.
        /// </summary>
        public string CertificatePassword { get; set; }
        /// <summary>
        /// Regime Tributario da Empresa Geradora de Nota (Coloca as Regras Fiscais do Estado e Município da Loja).
        /// </summary>
        public int TaxRegime { get; set; }
        /// <summary>
        /// Certificado de Regime Simplificado (Alguns Contadores Configuram Configurações Avulsas, Ex: CRT = 1 mas tem Regras de CRT = 2).
        /// </summary>
        public int CrtNumber { get; set; }
        /// <summary>
        /// Frase Para ser Adicionada no Corpo da Nota Fiscal
        /// </summary>
        public string InvoiceAdditionalInformation { get; set; }
        /// <summary>
        /// Habilita Se a Nota Fiscal Pode Enviar E-mail com o XML Vinculado.
        /// </summary>
        public int InvoiceSendEmail { get; set; }
        /// <summary>
        /// Escolha o Tipo de Impressão da Nota Fiscal, Se é Retrato ou Paisagem.
        /// </summary>
        public int InvoicePrintOrientation { get; set; }
        /// <summary>
        /// Sequencial de Numeração da Nota Fiscal.
        /// </summary>
        public int InvoiceNumber { get; set; }
        /// <summary>
        /// Série de Numeração da Nota Fiscal.
        /// </summary>
        public int InvoiceSerie { get; set; }
        /// <summary>
        /// Informe o Endereço Vinculado a Esta Empresa.
        /// </summary>
        public PartnerCompanyAddress CompanyAddress { get; set; }
    }
}
