/*
 * Holds one purchase order line. It has keys for the order, item, grid, unit and supplier item,
 * ordered, received and returned quantities, price, discount and totals, batch and expiry, import
 * markers and consigned stock location keys, with optional loaded objects. The quantities are
 * independent decimals, and nothing here keeps Received or Returned within Amount.
 */
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Person;
using System;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseOrderItem
    {
        public Int32 PurchaseOrderItemID { get; set; }
        public Int32 PurchaseOrderID { get; set; }
        public Int32 ItemID { get; set; }
        public Int32 ItemGridID { get; set; }
        public Int32 ItemUnitID { get; set; }
        public Int32 SupplierItemID { get; set; }
        public String Name { get; set; }
        public Decimal Amount { get; set; }
        public Decimal Received { get; set; }
        public Decimal Returned { get; set; }
        public DateTime? ReturnDate { get; set; }
        public Decimal ReturnValue { get; set; }
        public Decimal Value { get; set; }
        public Decimal Discount { get; set; }
        public Decimal Subtotal { get; set; }
        public Decimal Total { get; set; }
        public Decimal DiscountPercentage { get; set; }
        public Boolean ApplyDiscountPercentage { get; set; }
        /// <summary>
        /// Nullable, so null when no imported line number is set; ImportedHasChange is a separate
        /// flag and is not derived from it.
        /// </summary>
        public Int32? NItemImported { get; set; }
        public bool ImportedHasChange { get; set; }
        public Boolean InStock { get; set; }
        public String Batch { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public String Observation { get; set; }
        public Int32 Order { get; set; }
        public bool HasWarnings { get; set; }
        /// <summary>
        /// Plain ints, so both read 0 when no location is assigned.
        /// </summary>
        public Int32 ConsignedStockLocationIdSource { get; set; }
        public Int32 ConsignedStockLocationIdDestination { get; set; }
        //Propriedade Auxiliar
        public Item Item { get; set; }
        public ItemGrid ItemGrid { get; set; }
        /// <summary>
        /// ItemUnit resolves to the InvoiceIssuer fiscal type through the alias at the top of the
        /// file.
        /// </summary>
        public ItemUnit ItemUnit { get; set; }
        public SupplierItem SupplierItem { get; set; }
    }
}
