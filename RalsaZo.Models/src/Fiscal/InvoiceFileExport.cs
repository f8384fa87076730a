/*
 * Holds an invoice's identifying data and its exported documents. Each XML document (issue,
 * cancellation and their protocols) is kept twice: once as content and once as a URL. The
 * parameterless constructor leaves every property at its default, while the other constructor
 * fills in the issue side.
 */
using System;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceFileExport
    {
        public string XmlUrl { get; set; }
        public string Xml { get; set; }
        public string CancelXmlUrl { get; set; }
        public string CancelXml { get; set; }
        public string ProtocolXmlUrl { get; set; }
        public string ProtocolXml { get; set; }
        public string CancelProtocolXmlUrl { get; set; }
        public string CancelProtocolXml { get; set; }
        public int InvoiceID { get; set; }

        public int InvoiceModel { get; set; }

        public long InvoiceNumber { get; set; }

        public string InvoiceSerie { get; set; }

        public DateTime IssueDate { get; set; }

        public DateTime? CancelDate { get; set; }

        public string Danfe { get; set; }

        public string FileName { get; set; }

        public string FileCancelName { get; set; }
        
        public string ADFileName { get; set; }

        public string ADFileCancelName { get; set; }

        public string ADContent { get; set; }

        public string ADCancelContent { get; set; }
        /// <summary>
        /// Neither constructor assigns this, so it starts as null, which stays distinct from false.
        /// </summary>
        public bool? IsImported { get; set; }

        /// <summary>
        /// Leaves strings null, numbers zero and IssueDate at DateTime.MinValue, for callers that
        /// set properties one by one.
        /// </summary>
        public InvoiceFileExport()
        {
        }      

        /// <summary>
        /// Copies only the identifying data, the issue XML and its protocol. The cancellation XML,
        /// its protocol, both file names and the AD name and content fields stay null until
        /// assigned elsewhere.
        /// </summary>
        public InvoiceFileExport(int invoiceID,
                                 int invoiceModel,
                                 long invoiceNumber,
                                 string invoiceSerie,
                                 DateTime issueDate,
                                 DateTime? cancelDate,
                                 string danfe,
                                 string xml,
                                 string xmlUrl,
                                 string protocolXml,
                                 string protocolXmlUrl
                                 )
        {
            this.InvoiceID = invoiceID;
            this.InvoiceModel = invoiceModel;
            this.InvoiceNumber = invoiceNumber;
            this.InvoiceSerie = invoiceSerie;
            this.IssueDate = issueDate;
            this.CancelDate = cancelDate;
            this.Danfe = danfe;
            this.Xml = xml;
            this.XmlUrl = xmlUrl;
            this.ProtocolXml = protocolXml;
            this.ProtocolXmlUrl = protocolXmlUrl;
        }

    }
}
