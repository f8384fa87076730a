/*
 * Groups the details of a movement receipt: amounts, identifiers, times and key text, together
 * with nested debtor, payer, receiver, original transfer and dynamic QR code detail objects. Its
 * value fields are not nullable, so an absent documentValue, reimbursement flag or time binds to
 * zero, false or DateTime.MinValue.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank
{
    public class Movementvoucher
    {
        public string additionalInformations { get; set; }
        public Debtorinformation debtorInformation { get; set; }
        public decimal documentValue { get; set; }
        public string identifier { get; set; }
        public string keyText { get; set; }
        public Originaltransfer originalTransfer { get; set; }
        public Payerinformation payerInformation { get; set; }
        public Qrcodedynamicpaymentdetail qrCodeDynamicPaymentDetail { get; set; }
        public Receiverinformation receiverInformation { get; set; }
        public bool reimbursement { get; set; }
        public DateTime schedulingTime { get; set; }
        public string sourceId { get; set; }
        public string transactionHash { get; set; }
        public DateTime transactionTime { get; set; }
        public string typeQrCodeEnum { get; set; }
        public string voucherType { get; set; }
    }
}
