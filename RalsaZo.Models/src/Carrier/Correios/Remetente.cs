/*
 * Maps the remetente XML element with the sender's contract, directorate and administrative
 * numbers, name, address parts, postal code, city and state, and the phone, fax, email and mobile
 * contacts.
 */
namespace RalsaZo.Models.Carrier.Correios
{
    using System.Xml.Serialization;

    /// <summary>
    /// XmlRoot applies only when this class is serialized on its own; inside correioslog, the
    /// element name comes from the Remetente property's XmlElement.
    /// </summary>
    [XmlRoot(ElementName = "remetente")]
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class Remetente
    {
        /// <summary>
        /// The contract, directorate and administrative codes are strings, so leading zeros survive
        /// the round trip through XML.
        /// </summary>
        [XmlElement(ElementName = "numero_contrato")]
        public string Numero_contrato { get; set; }

        [XmlElement(ElementName = "numero_diretoria")]
        public string Numero_diretoria { get; set; }

        [XmlElement(ElementName = "codigo_administrativo")]
        public string Codigo_administrativo { get; set; }

        [XmlElement(ElementName = "nome_remetente")]
        public string Nome_remetente { get; set; }

        [XmlElement(ElementName = "logradouro_remetente")]
        public string Logradouro_remetente { get; set; }

        [XmlElement(ElementName = "numero_remetente")]
        public string Numero_remetente { get; set; }

        [XmlElement(ElementName = "complemento_remetente")]
        public string Complemento_remetente { get; set; }

        [XmlElement(ElementName = "bairro_remetente")]
        public string Bairro_remetente { get; set; }

        /// <summary>
        /// The postal code and phone numbers are strings written as given, so any masking or
        /// digit-only formatting must be done before they are set.
        /// </summary>
        [XmlElement(ElementName = "cep_remetente")]
        public string Cep_remetente { get; set; }

        [XmlElement(ElementName = "cidade_remetente")]
        public string Cidade_remetente { get; set; }

        [XmlElement(ElementName = "uf_remetente")]
        public string Uf_remetente { get; set; }

        [XmlElement(ElementName = "telefone_remetente")]
        public string Telefone_remetente { get; set; }

        [XmlElement(ElementName = "fax_remetente")]
        public string Fax_remetente { get; set; }

        [XmlElement(ElementName = "email_remetente")]
        public string Email_remetente { get; set; }

        [XmlElement(ElementName = "celular_remetente")]
        public string Celular_remetente { get; set; }
    }

}
