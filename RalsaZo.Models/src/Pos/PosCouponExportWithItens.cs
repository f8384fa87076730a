/*
 * Repeats every field of PosCouponExport and adds the item unit description and internal code. It
 * is a separate class, not a subclass, so values must be copied property by property to move
 * between the two.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class PosCouponExportWithItens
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
        public long? Invoice { get; set; }
        public string InvoiceSerie { get; set; }
        public string DANFE { get; set; }
        public string InvoiceInformation { get; set; }
        public long RowNumber { get; set; }
        public string ItemDescription { get; set; }
        public string ItemQnt { get; set; }
        public string ItemUnitDesciption { get; set; }
        public string InternalCode { get; set; }
    }
}
