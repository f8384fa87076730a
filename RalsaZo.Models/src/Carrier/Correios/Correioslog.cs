/*
 * Maps the root correioslog XML element for System.Xml.Serialization: file type and version, the
 * plp block, the sender, the payment form and one objeto_postal element.
 */
namespace RalsaZo.Models.Carrier.Correios
{
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "correioslog")]
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class Correioslog
    {

        [XmlElement(ElementName = "tipo_arquivo")]
        public string Tipo_arquivo { get; set; }

        [XmlElement(ElementName = "versao_arquivo")]
        public string Versao_arquivo { get; set; }

        [XmlElement(ElementName = "plp")]
        public Plp Plp { get; set; }

        [XmlElement(ElementName = "remetente")]
        public Remetente Remetente { get; set; }

        [XmlElement(ElementName = "forma_pagamento")]
        public string Forma_pagamento { get; set; }

        /// <summary>
        /// Typed as a single object rather than a list, so it maps one objeto_postal element.
        /// </summary>
        [XmlElement(ElementName = "objeto_postal")]
        public Objeto_postal Objeto_postal { get; set; }
    }

}
