/*
 * Returns coupon and invoice IDs for a saved operation, with protocol, HTML, invoice JSON and
 * request text, plus a contingency flag with an optional date and reason.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class SaveOperationResponse
    {
        public int CouponID { get; set; }
        public int InvoiceID { get; set; }
        public string Protocol { get; set; }
        public string Html { get; set; }
        public string InvoiceJson { get; set; }
        public bool IsContingency { get; set; }
        public DateTime? ContingencyDate { get; set; }
        public string ContingencyReason { get; set; }
        public string Request { get; set; }
    }
}
