/*
 * An invoice control ID with its XML content and that XML's URL.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceControlSendXmlToS3
    {
        public int InvoiceControlID { get; set; }
        public string Xml { get; set; }
        public string XmlUrl { get; set; }
    }
}
