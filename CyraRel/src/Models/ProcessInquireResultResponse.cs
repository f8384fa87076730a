/*
 * Extends BaseResponse with an invoice summary, the invoice data text and string fields for
 * protocol, event, QR code, DANFE, code, sequence and tax message, plus nullable number, flags and
 * method code.
 */
using RalsaZo.Models.Fiscal;
using System;

namespace CyraRel.Models
{
    public class ProcessInquireResultResponse : BaseResponse
    {
        public InvoiceBasicInfo invoice { get; set; }
        public String invoiceData { get; set; }

        public String name { get; set; }
        public String protocol { get; set; }
        public String description { get; set; }
        public String errorCorrection { get; set; }
        public String eventMessage { get; set; }
        public String eventDate { get; set; }
        public String qrcode { get; set; }
        public String danfe { get; set; }
        public String code { get; set; }
        public String protocolDate { get; set; }
        public String sequence { get; set; }
        public String taxMessage { get; set; }

        /// <summary>
        /// Nullable, so a response without an invoice number leaves it null rather than zero.
        /// </summary>
        public long? invoiceNumber { get; set; }

        /// <summary>
        /// Nullable flags keep an unset value apart from false; readers must handle null before
        /// testing them.
        /// </summary>
        public Boolean? processing { get; set; }
        public Boolean? inquireProblem { get; set; }

        public int? methodRequest { get; set; }
    }
}
