/*
 * Maps one objeto_postal XML element: label number, client object code, posting service code,
 * cubage, weight and two rt fields. It also nests the destinatario, nacional, servico_adicional
 * and dimensao_objeto elements and holds processing results such as posting date, status, receipt
 * number and charged value.
 */
namespace RalsaZo.Models.Carrier.Correios
{
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "objeto_postal")]
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class Objeto_postal
    {
        [XmlElement(ElementName = "numero_etiqueta")]
        public string Numero_etiqueta { get; set; }

        [XmlElement(ElementName = "codigo_objeto_cliente")]
        public string Codigo_objeto_cliente { get; set; }

        [XmlElement(ElementName = "codigo_servico_postagem")]
        public string Codigo_servico_postagem { get; set; }

        [XmlElement(ElementName = "cubagem")]
        public string Cubagem { get; set; }

        /// <summary>
        /// Weight and cubage are strings, so units and formatting are set by whoever fills them.
        /// </summary>
        [XmlElement(ElementName = "peso")]
        public string Peso { get; set; }

        [XmlElement(ElementName = "rt1")]
        public string Rt1 { get; set; }

        [XmlElement(ElementName = "rt2")]
        public string Rt2 { get; set; }

        /// <summary>
        /// Nested elements take their names from these XmlElement attributes rather than from the
        /// XmlRoot on the nested classes, and a null nested object is left out of the output.
        /// </summary>
        [XmlElement(ElementName = "destinatario")]
        public Destinatario Destinatario { get; set; }

        [XmlElement(ElementName = "nacional")]
        public Nacional Nacional { get; set; }

        [XmlElement(ElementName = "servico_adicional")]
        public Servico_adicional Servico_adicional { get; set; }

        [XmlElement(ElementName = "dimensao_objeto")]
        public Dimensao_objeto Dimensao_objeto { get; set; }

        [XmlElement(ElementName = "data_postagem_sara")]
        public string Data_postagem_sara { get; set; }

        [XmlElement(ElementName = "status_processamento")]
        public string Status_processamento { get; set; }

        [XmlElement(ElementName = "numero_comprovante_postagem")]
        public string Numero_comprovante_postagem { get; set; }

        [XmlElement(ElementName = "valor_cobrado")]
        public string Valor_cobrado { get; set; }
    }

}
