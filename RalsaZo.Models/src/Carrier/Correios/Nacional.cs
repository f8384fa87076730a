/*
 * Maps the nacional XML element: the destination's district, city, state code and postal code, the
 * postal user code and cost center, the invoice number, series, value and nature, an object
 * description and an amount to collect.
 */
namespace RalsaZo.Models.Carrier.Correios
{
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "nacional")]
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class Nacional
    {
        /// <summary>
        /// XmlSerializer leaves out a null string mapped with XmlElement, so each element appears
        /// only when its property is set.
        /// </summary>
        [XmlElement(ElementName = "bairro_destinatario")]
        public string Bairro_destinatario { get; set; }

        [XmlElement(ElementName = "cidade_destinatario")]
        public string Cidade_destinatario { get; set; }

        [XmlElement(ElementName = "uf_destinatario")]
        public string Uf_destinatario { get; set; }

        [XmlElement(ElementName = "cep_destinatario")]
        public string Cep_destinatario { get; set; }

        [XmlElement(ElementName = "codigo_usuario_postal")]
        public string Codigo_usuario_postal { get; set; }

        [XmlElement(ElementName = "centro_custo_cliente")]
        public string Centro_custo_cliente { get; set; }

        [XmlElement(ElementName = "numero_nota_fiscal")]
        public string Numero_nota_fiscal { get; set; }

        [XmlElement(ElementName = "serie_nota_fiscal")]
        public string Serie_nota_fiscal { get; set; }

        /// <summary>
        /// The invoice value and the amount to collect are strings, not decimals, so the separator
        /// and format in the XML are whatever the caller puts here.
        /// </summary>
        [XmlElement(ElementName = "valor_nota_fiscal")]
        public string Valor_nota_fiscal { get; set; }

        [XmlElement(ElementName = "natureza_nota_fiscal")]
        public string Natureza_nota_fiscal { get; set; }

        [XmlElement(ElementName = "descricao_objeto")]
        public string Descricao_objeto { get; set; }

        [XmlElement(ElementName = "valor_a_cobrar")]
        public string Valor_a_cobrar { get; set; }
    }
}
