/*
 * Flat coupon row for export that pairs IDs with text columns such as Pos, CouponStatus,
 * InvoiceStatus and Client instead of nested objects.
 */
using System;

namespace RalsaZo.Models.Sale
{
    public class CouponExport
    {

        public int CouponID { get; set; }

        public int PosID { get; set; }

        public string Pos { get; set; }

        public bool IsCanceled { get; set; }

        public string CouponStatus { get; set; }

        /// <summary>
        /// Unlike Coupon.InvoiceID, this is a non-nullable int, so a coupon without an invoice
        /// shows 0 here.
        /// </summary>
        public int InvoiceID { get; set; }

        public string InvoiceStatus { get; set; }

        public int ClientID { get; set; }

        public string Client { get; set; }

        public decimal ValueTotal { get; set; }

        public DateTime IssueDate { get; set; }
    }

}
