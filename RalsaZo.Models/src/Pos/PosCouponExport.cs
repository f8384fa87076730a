/*
 * Flattens a coupon into an export row with client name, document, status text, payment data,
 * invoice data, and one item's description and quantity.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class PosCouponExport
    {
        public int CouponID { get; set; }
        public decimal Total { get; set; }
        public DateTime IssueDate { get; set; }
        public string OfficialName { get; set; }
        public string DocumentNumber { get; set; }
        public string Status { get; set; }
        public string PaymentStatus { get; set; }
        public string PaymentMethod { get; set; }
        public decimal? PaymentValue { get; set; }
        /// <summary>
        /// Invoice is a nullable long while InvoiceSerie is a string, unlike Coupon, where both are
        /// long?.
        /// </summary>
        public long? Invoice { get; set; }
        public string InvoiceSerie { get; set; }
        public string DANFE { get; set; }
        public string InvoiceInformation { get; set; }
        public long RowNumber { get; set; }
        public string ItemDescription { get; set; }
        /// <summary>
        /// ItemQnt is a string, so the quantity arrives already formatted.
        /// </summary>
        public string ItemQnt { get; set; }
    }
}
