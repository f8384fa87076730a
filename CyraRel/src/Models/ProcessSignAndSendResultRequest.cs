/*
 * Input for processing a sign-and-send result: invoice data, provider, invoice ID, certificate,
 * XML request and response texts, a desktop flag and method code.
 */
using RalsaZo.InvoiceIssuer.Models.Configuration;
using System;

namespace CyraRel.Models
{
    public class ProcessSignAndSendResultRequest
    {
        public String invoiceData { get; set; }
        public Provider provider { get; set; }
        public int invoiceID { get; set; }
        public String certificate { get; set; }
        public String xmlRequest { get; set; }
        public String xmlResponse { get; set; }
        public Boolean useDesktop { get; set; }
        public int methodRequest { get; set; }
    }
}
