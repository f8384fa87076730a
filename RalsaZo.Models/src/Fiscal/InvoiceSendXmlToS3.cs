/*
 * Carries an install and invoice ID together with invoice, cancellation and correction XML and
 * protocol strings, each paired with a URL property.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceSendXmlToS3
    {
        public int InstallID { get; set; }

        public int InvoiceID { get; set; }

        /// <summary>
        /// Each XML property has a matching property ending in Url; nothing here fills one from the
        /// other.
        /// </summary>
        public string Xml { get; set; }

        public string XmlCancel { get; set; }

        public string XmlCorrection { get; set; }

        public string XmlProtocol { get; set; }

        public string XmlProtocolCancel { get; set; }

        public string XmlProtocolCorrection { get; set; }

        public string XmlUrl { get; set; }

        public string XmlCancelUrl { get; set; }

        public string XmlCorrectionUrl { get; set; }

        public string XmlProtocolUrl { get; set; }

        public string XmlProtocolCancelUrl { get; set; }

        public string XmlProtocolCorrectionUrl { get; set; }
    }
}
