/*
 * Deserialization target for a loteDistDFeInt XML root in the portalfiscal nfe namespace. It
 * collects every docZip child element in that namespace into the DocZip list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal.Response
{
    [XmlRoot(ElementName = "loteDistDFeInt", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class LoteDistDFeInt
    {
        [XmlElement(ElementName = "docZip", Namespace = "http://www.portalfiscal.inf.br/nfe")]
        public List<DocZip> DocZip { get; set; }

        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }
}
