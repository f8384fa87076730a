/*
 * Returns coupon and invoice IDs with protocol, HTML, request text and invoice JSON, plus a
 * contingency flag with an optional date and reason.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class SaveNfStatusResponse
    {
        public int CouponID { get; set; }
        public int InvoiceID { get; set; }
        public string Protocol { get; set; }
        public string Html { get; set; }
        public bool IsContingency { get; set; }
        public DateTime? ContingencyDate { get; set; }
        public string ContingencyReason { get; set; }
        public string Request { get; set; }
        public string InvoiceJson { get; set; }
    }
}
