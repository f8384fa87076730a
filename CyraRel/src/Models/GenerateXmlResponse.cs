/*
 * Extends BaseResponse with the generated XML, the invoice data text and the provider
 * configuration.
 */
using RalsaZo.InvoiceIssuer.Models.Configuration;
using System;

namespace CyraRel.Models
{
    public class GenerateXmlResponse : BaseResponse
    {
        public String invoiceData { get; set; }
        public String xml { get; set; }
        public Provider provider { get; set; }
    }
}
