/*
 * Stores one PBM authorization tied to a coupon and an invoice, with its NSU, receipts, and raw
 * authorization and cancel data.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Pos
{
    public class PBMAuth
    {
        public int PBMAuthBdID { get; set; }
        public PBMTypes PBMType { get; set; }
        public string PBMAuthID { get; set; }
        /// <summary>
        /// A long, matching the Int64 width of Coupon.CouponID.
        /// </summary>
        public long CouponID { get; set; }
        public string InvoiceDanfe { get; set; }
        public int InvoiceModel { get; set; }
        public string Nsu { get; set; }
        /// <summary>
        /// Receipts has no initializer, so it is null until assigned.
        /// </summary>
        public List<string> Receipts { get; set; }
        public string AuthData { get; set; }
        public string CancelData { get; set; }
        public string PbmAuthorizationCode { get; set; }
        public DateTime? TransactionDate { get; set; }
        public string NfceAuthorizationCode { get; set; }
    }
}
