/*
 * Maps one docZip XML element: its NSU and schema attributes become properties, and the element's
 * text content becomes Text.
 */
using System.Xml.Serialization;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal.Response
{
    public class DocZip
    {
        [XmlAttribute(AttributeName = "NSU")]
        public string NSU { get; set; }

        [XmlAttribute(AttributeName = "schema")]
        public string Schema { get; set; }

        [XmlText]
        public string Text { get; set; }
    }
}
