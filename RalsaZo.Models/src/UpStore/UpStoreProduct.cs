/*
 * UpStore product offer: price, name and quantity, a signature flag with its plan id, a list of
 * payment conditions, and a payment QR code as text and as Base64.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.UpStore
{
    public class UpStoreProduct
    {
        public int ProductID { get; set; }
        public int SignaturePlanID { get; set; }
        public string PaymentQrCode { get; set; }
        public string PaymentBase64QrCode { get; set; }
        public List<UpStorePaymentCondition> UpStorePaymentConditions { get; set; }
        public decimal Price { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
        public bool IsSignature { get; set; }
    }
}
