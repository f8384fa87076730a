/*
 * Maps the servico_adicional XML element: a list of additional service codes and a declared value.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Carrier.Correios
{
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "servico_adicional")]
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class Servico_adicional
    {
        /// <summary>
        /// XmlElement on a List writes each code as its own repeated codigo_servico_adicional
        /// element, with no wrapper element.
        /// </summary>
        [XmlElement(ElementName = "codigo_servico_adicional")]
        public List<string> Codigo_servico_adicional { get; set; }

        [XmlElement(ElementName = "valor_declarado")]
        public string Valor_declarado { get; set; }
    }

}
