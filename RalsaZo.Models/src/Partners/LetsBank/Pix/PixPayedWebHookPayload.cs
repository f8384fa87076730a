/*
 * Describes the body of a Pix payment notification: amounts, the payment date, the receiver's
 * details, a success flag with a failure reason, and reimbursement data.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixPayedWebHookPayload
    {
        #region Public Properties

        /// <summary>
        /// default! leaves each string null while silencing nullable warnings, so a field that is
        /// missing from the payload is still null at run time.
        /// </summary>
        public string sourceId { get; set; } = default!;

        /// <summary>
        /// The value fields here are nullable and default to null, so an absent amount, date or
        /// flag can be told apart from zero or false.
        /// </summary>
        public decimal? amountPaid { get; set; } = default;

        public DateTime? paymentDate { get; set; } = default;

        public decimal? documentValue { get; set; } = default;

        public string receiverAccountType { get; set; } = default!;

        public string receiverAgency { get; set; } = default!;

        public string receiverNumberAccount { get; set; } = default!;

        public string receiverBankName { get; set; } = default!;

        public string receiverName { get; set; } = default!;

        public string receiverPersonType { get; set; } = default!;

        public string receiverDocumentNumber { get; set; } = default!;

        public string receiverKeyText { get; set; } = default!;

        public bool? success { get; set; } = default;

        public string reasonFailed { get; set; } = default!;

        public string transactionType { get; set; } = default!;

        public bool? reimbursement { get; set; } = default;

        public decimal? originalAmountPaid { get; set; } = default;

        public string originalSourceId { get; set; } = default!;

        #endregion Public Properties
    }
}
