/*
 * Maps the destinatario XML element with the recipient's name, phone, mobile, email and street
 * address parts, all held as strings.
 */
namespace RalsaZo.Models.Carrier.Correios
{
    using System.Xml.Serialization;

    /// <summary>
    /// XmlRoot names the element only when this class is serialized on its own; when it is nested
    /// under objeto_postal, the name comes from the XmlElement on the containing property.
    /// </summary>
    [XmlRoot(ElementName = "destinatario")]
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class Destinatario
    {

        [XmlElement(ElementName = "nome_destinatario")]
        public string Nome_destinatario { get; set; }

        [XmlElement(ElementName = "telefone_destinatario")]
        public string Telefone_destinatario { get; set; }

        [XmlElement(ElementName = "celular_destinatario")]
        public string Celular_destinatario { get; set; }

        [XmlElement(ElementName = "email_destinatario")]
        public string Email_destinatario { get; set; }

        [XmlElement(ElementName = "logradouro_destinatario")]
        public string Logradouro_destinatario { get; set; }

        [XmlElement(ElementName = "complemento_destinatario")]
        public string Complemento_destinatario { get; set; }

        [XmlElement(ElementName = "numero_end_destinatario")]
        public string Numero_end_destinatario { get; set; }
    }
}
