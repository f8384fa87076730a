/*
 * Gathers what an invoice issuer call can return: a success flag and codes, protocol, key and
 * number, printable outputs, the Invoice, request and response XML, certificate and provider data,
 * contingency details, consulted and imported XMLs, manifests and an error list.
 */
using System;
using System.Collections.Generic;
using RalsaZo.InvoiceIssuer.Models.Fiscal.Response;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models
{
    /// <summary>
    /// What the invoice issuer service answers for a fiscal document (send, inquire, cancel,
    /// generate), as the ERP reads it.
    /// </summary>
    public class ResponseInvoiceIssuer
    {
        public bool success { get; set; }
        /// <summary>
        /// code is a string and statuscode below is an int; they are separate fields, and nothing
        /// here relates them.
        /// </summary>
        public string code { get; set; }
        public string protocol { get; set; }
        public string description { get; set; }
        public string danfe { get; set; }
        public string danfeUrl { get; set; }
        public string Html { get; set; }
        public string qrcode { get; set; }
        public string XML { get; set; }
        public string SentXmlUrl { get; set; }
        public string invoiceKey { get; set; }
        /// <summary>
        /// This is nullable, so null means no number came back; invoiceId, by contrast, is 0 when
        /// unset.
        /// </summary>
        public long? invoiceNumber { get; set; }
        public string sequence { get; set; }
        public string taxMessage { get; set; }
        public int invoiceId { get; set; }
        public Invoice invoice { get; set; }
        public File file { get; set; }
        public CertificateInformation certificateInformation { get; set; }
        /// <summary>
        /// This name resolves to RalsaZo.Models.Fiscal.Provider.Provider, relative to the enclosing
        /// namespace.
        /// </summary>
        public Fiscal.Provider.Provider provider { get; set; }
        public int statuscode { get; set; }
        public bool inquireProblem { get; set; }
        public bool isDuplicateRequest { get; set; }
        public bool isRecoveringIssuedInvoice { get; set; }
        public bool contingency { get; set; }
        public DateTime? contingencyDate { get; set; }
        public string contingencyReason { get; set; }
        public List<string> InvoiceConsultXmls { get; set; }
        /// <summary>
        /// nsu is a long but nsuMax is a string, so comparing the two needs a parse.
        /// </summary>
        public long nsu { get; set; }
        public string nsuMax { get; set; }
        public List<ImportInvoice> ImportedXmls { get; set; }
        public List<InvoiceManifest> InvoiceManifestList { get; set; }
        public List<Error> errors { get; set; }

        public class Error
        {
            public string message { get; set; }
        }

        /// <summary>
        /// The request sent and the response received, each as XML.
        /// </summary>
        public class File
        {
            public Type request { get; set; }
            public Type response { get; set; }

            /// <summary>
            /// Inside File, the name Type refers to this nested class and not to System.Type.
            /// </summary>
            public class Type
            {
                public string xml { get; set; }
            }
        }
    }
}
