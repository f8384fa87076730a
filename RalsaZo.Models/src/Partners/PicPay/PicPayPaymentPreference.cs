/*
 * Describes a payment request: a reference, callback and return URLs, a double amount, an expiry
 * time and a nested PicPayBuyer.
 */
using System;

namespace RalsaZo.Models.Partners.PicPay
{
    public class PicPayPaymentPreference
    {
        public string referenceId { get; set; }
        public string callbackUrl { get; set; }
        public string returnUrl { get; set; }
        public double value { get; set; }
        public DateTime expiresAt { get; set; }
        public PicPayBuyer buyer { get; set; }
    }
}
