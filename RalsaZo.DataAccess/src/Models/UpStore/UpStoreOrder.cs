/*
 * The aggregate for one UpStore order. It holds the address, items, payment, latest transaction,
 * store and user, plus coupon, signature, status and date data. Reference-type parts, Items
 * included, stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.UpStore
{
    public class UpStoreOrder
    {
        public UpStoreAddress Address { get; set; }
        public string Coupon { get; set; }
        public System.DateTime? Expire { get; set; }
        public int? CouponID { get; set; }
        public bool IsReceivableAuthorizationDiscount { get; set; }
        public bool IsSignature { get; set; }
        public List<UpStoreOrderItem> Items { get; set; }
        public UpStorePaymentTransaction LastTransaction { get; set; }
        public int OrderID { get; set; }
        public UpStoreOrderPayment Payment { get; set; }
        public string Reference { get; set; }
        public UpStoreShippingOption ShippingOption { get; set; }
        public int? SignatureID { get; set; }
        public int? SignaturePlanID { get; set; }
        public string Status { get; set; }
        public decimal Total { get; set; }
        public UpStore UpStore { get; set; }
        public UpStoreUser User { get; set; }
        /// <summary>
        /// Value is an int while Total is a decimal. Neither is derived here from the other or from
        /// Items.
        /// </summary>
        public int Value { get; set; }
        public DateTime Date { get; set; }
    }
}
