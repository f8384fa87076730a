/*
 * Describes the body of a received Pix notification: amounts, the payment date, the payer's
 * account details, the receiving key, a reconciliation id and reimbursement data.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixReceivedWebHookPayload
    {
        public string sourceId { get; set; } = default!;
        /// <summary>
        /// default! on a value type gives zero, false or DateTime.MinValue, so unlike the paid
        /// payload, a missing amount, date or flag cannot be told apart from a real zero or false.
        /// </summary>
        public decimal amountPaid { get; set; } = default!;
        public DateTime paymentDate { get; set; } = default!;
        public decimal documentValue { get; set; } = default!;
        public string hash { get; set; } = default!;
        public string payerAccountType { get; set; } = default!;
        public string payerAgency { get; set; } = default!;
        public string payerNumberAccount { get; set; } = default!;
        public string payerNameBank { get; set; } = default!;
        public string payerDocumentNumber { get; set; } = default!;
        public string payerName { get; set; } = default!;
        public string payerPersonType { get; set; } = default!;
        public string receiverKeyText { get; set; } = default!;
        public string transactionType { get; set; } = default!;
        public string receiverReconciliationId { get; set; } = default!;
        public bool reimbursement { get; set; } = default!;
        /// <summary>
        /// This is the only nullable value field here, so it stays null when it is absent.
        /// </summary>
        public decimal? originalAmountPaid { get; set; } = default;
        public string originalSourceId { get; set; } = default!;
    }
}
