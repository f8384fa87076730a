/*
 * Data shapes for FitBank webhook payloads about Pix key claims and payment orders, including the
 * result of a beneficiary qualification check. They hold fields only. Claim types and statuses,
 * like payment order statuses, arrive as strings, not enums.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    public class WebhookPixKeyClaim
    {
        public string PixKeyClaimOrigin { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
        public string BankCode { get; set; }
        public string ExpirationDate { get; set; }
        /// <summary>
        /// ExpirationDate is a string while ExpirationCycle is an int, and neither is derived from
        /// the other here.
        /// </summary>
        public int ExpirationCycle { get; set; }
        public string CancelReason { get; set; }
    }

    public class WebhookPaymentOrderQualifiedBeneficiary
    {
        public bool Qualified { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Qualified defaults to false and DataRequiredList is null until assigned.
        /// </summary>
        public List<string> DataRequiredList { get; set; }
    }

    public class WebhookPaymentOrder
    {
        public int PaymentOrderId { get; set; }
        public string PaymentOrderStatus { get; set; }
        public string TaxNumber { get; set; }
        public DateTime PaymentDate { get; set; }
        public int PartnerId { get; set; }
        public string ReceiptUrl { get; set; }
        public string Identifier { get; set; }
        /// <summary>
        /// ReasonCode, EndToEndId and SubReasonCode are typed as object, so any value bound to them
        /// must be cast or inspected before use.
        /// </summary>
        public object ReasonCode { get; set; }
        public object EndToEndId { get; set; }
        public object SubReasonCode { get; set; }
    }
}
