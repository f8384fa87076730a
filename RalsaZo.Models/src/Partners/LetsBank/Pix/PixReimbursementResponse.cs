/*
 * Holds the result of a reimbursement: the time, the source id, the voucher type, and payer and
 * receiver information.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixReimbursementResponse : LetsBankApiBaseResponse
    {
        public string additionalInformations { get; set; }
        public DateTime transactionTime { get; set; }
        /// <summary>
        /// Held as text, unlike the decimal in the request, so it must be parsed before any
        /// arithmetic.
        /// </summary>
        public string documentValue { get; set; }
        public string sourceId { get; set; }
        public Receiverinformation receiverInformation { get; set; }
        public Payerinformation payerInformation { get; set; }
        public string voucherType { get; set; }
    }
}
