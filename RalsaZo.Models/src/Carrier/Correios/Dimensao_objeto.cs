/*
 * Maps the dimensao_objeto XML element: the object type and its height, width, length and
 * diameter. Each value is a string, so numbers are written exactly as given, and any parsing or
 * formatting happens outside this class.
 */
namespace RalsaZo.Models.Carrier.Correios
{
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "dimensao_objeto")]
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class Dimensao_objeto
    {

        [XmlElement(ElementName = "tipo_objeto")]
        public string Tipo_objeto { get; set; }

        [XmlElement(ElementName = "dimensao_altura")]
        public string Dimensao_altura { get; set; }

        [XmlElement(ElementName = "dimensao_largura")]
        public string Dimensao_largura { get; set; }

        [XmlElement(ElementName = "dimensao_comprimento")]
        public string Dimensao_comprimento { get; set; }

        [XmlElement(ElementName = "dimensao_diametro")]
        public string Dimensao_diametro { get; set; }
    }

}
