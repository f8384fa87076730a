/*
 * Holds what a Pix QR code resolves to: debtor, payer and receiver details, the amount, due and
 * expiry dates, the QR code type and calculated dynamic payment values.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixQrCodeTranslateResponse : LetsBankApiBaseResponse
    {
        public string additionalInformations { get; set; }
        public Debtorinformation debtorInformation { get; set; }
        public decimal documentValue { get; set; }
        public DateTime dueDate { get; set; }
        public Dynamicpaymentcalculatedvalues dynamicPaymentCalculatedValues { get; set; }
        public DateTime expirationDate { get; set; }
        public string identifier { get; set; }
        /// <summary>
        /// A plain bool, so an absent flag binds to false.
        /// </summary>
        public bool isAllowsValueChange { get; set; }
        public Payerinformation payerInformation { get; set; }
        public string payerRequest { get; set; }
        public Receiverinformation receiverInformation { get; set; }
        public string typeQrCode { get; set; }
    }
}
