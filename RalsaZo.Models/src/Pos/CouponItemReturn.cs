/*
 * Describes the return of one coupon item: amounts, value, date, the user who recorded it, and the
 * stock location and payment type involved. Each scalar ID has a matching navigation property.
 */
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Stock;
using System;

namespace RalsaZo.Models.Pos
{
    public class CouponItemReturn
    {
        public int CouponItemID { get; set; }
        public int CouponID { get; set; }
        public int ItemID { get; set; }
        public int ItemGridID { get; set; }
        public int ItemUnitID { get; set; }
        public DateTime ReturnDate { get; set; }
        public decimal Amount { get; set; }
        public decimal ReturnValue { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public decimal Total { get; set; }

        public Item Item { get; set; }
        public ItemGrid ItemGrid { get; set; }
        /// <summary>
        /// ItemUnit is the fiscal type named by the alias at the top, not one found through the
        /// imported namespaces.
        /// </summary>
        public ItemUnit ItemUnit { get; set; }
        public int StockLocationID { get; set; }
        public StockLocation StockLocation { get; set; }
        /// <summary>
        /// PaymentTypeID pairs with ReturnPaymentType, whose name differs from the ID's.
        /// </summary>
        public int PaymentTypeID { get; set; }
        public PaymentType ReturnPaymentType { get; set; }
    }
}
