/*
 * Bundles a payment's reference, URL, expiry and PicPayQrCode with a PartnerTransaction record, so
 * callers get both in one object.
 */
using System;

namespace RalsaZo.Models.Partners.PicPay
{
    public class PicPayPaymentResponse
    {
        public string ReferenceID { get; set; }
        public string PaymentUrl { get; set; }
        public DateTime ExpiresAt { get; set; }
        public PicPayQrCode QrCode { get; set; }
        public PartnerTransaction PartnerTransaction { get; set; }
    }
}
