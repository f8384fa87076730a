using System.Xml.Serialization;

namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Root of a processed NF-e document (nfeProc); ReadXmlReturn deserializes it only to check the root.
    /// </summary>
    [XmlRoot("nfeProc", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class nfeProc
    {
    }
}
