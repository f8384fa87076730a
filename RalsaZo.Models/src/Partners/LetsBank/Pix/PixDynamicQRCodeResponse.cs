/*
 * Holds the result of creating a dynamic Pix QR code: the emv text, a payment link, a base64
 * string, due and expiry dates, the key, and the discount, fine, interest and rebate objects.
 * These come on top of the members it inherits from LetsBankApiBaseResponse.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixDynamicQRCodeResponse : LetsBankApiBaseResponse
    {
        public string additionalInformations { get; set; }
        public Debtorinformation debtorInformation { get; set; }
        public Discount discount { get; set; }
        public decimal documentValue { get; set; }
        public DateTime dueDate { get; set; }
        public string emv { get; set; }
        public DateTime expirationDate { get; set; }
        public Fine fine { get; set; }
        public string identifier { get; set; }
        public Interest interest { get; set; }
        public string payerRequest { get; set; }
        public Pixkey pixKey { get; set; }
        public Rebate rebate { get; set; }
        public string urlLinkPayment { get; set; }
        public string QrCodeBase64 { get; set; }
    }
}
