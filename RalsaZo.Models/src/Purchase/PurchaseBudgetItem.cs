/*
 * Holds one line of a purchase budget: keys for its budget, item, grid and unit, amount, value,
 * discount fields, totals, order and a warnings flag, with optional loaded item, grid and unit
 * objects.
 */
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.Models.Catalog;
using System;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseBudgetItem
    {
        public Int32 PurchaseBudgetItemID { get; set; }
        public Int32 PurchaseBudgetID { get; set; }
        public Int32 ItemID { get; set; }
        public Int32 ItemGridID { get; set; }
        public Int32 ItemUnitID { get; set; }
        public Decimal Amount { get; set; }
        public Decimal Value { get; set; }
        public Decimal Discount { get; set; }
        public Decimal Subtotal { get; set; }
        public Decimal Total { get; set; }
        public Decimal DiscountPercentage { get; set; }
        /// <summary>
        /// Nothing in this class derives Discount or Total from DiscountPercentage, so whatever
        /// fills the line must keep these values consistent.
        /// </summary>
        public Boolean ApplyDiscountPercentage { get; set; }
        //Propriedades Auxilio
        public Item Item { get; set; }
        public ItemGrid ItemGrid { get; set; }
        /// <summary>
        /// ItemUnit resolves to the InvoiceIssuer fiscal type through the alias at the top of the
        /// file.
        /// </summary>
        public ItemUnit ItemUnit { get; set; }
        public String Observation { get; set; }

        public Int32 Order { get; set; }
        public bool HasWarnings { get; set; }
    }
}
