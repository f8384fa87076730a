/*
 * Holds one imported line: codes, quantity, value, discount and subtotal, optional fiscal ids,
 * unit, supplier and sale prices, and the Item it maps to.
 */
namespace RalsaZo.Models.Catalog
{
    public class ImportItem
    {
        public string Name { get; set; }
        public string BarCode { get; set; }
        public string InternalCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal Value { get; set; }
        public decimal Discount { get; set; }
        /// <summary>
        /// Subtotal is stored rather than derived from Quantity, Value and Discount, so nothing
        /// here keeps the three consistent.
        /// </summary>
        public decimal Subtotal { get; set; }
        public int? CstID { get; set; }
        public int? NcmID { get; set; }
        public int? CestID { get; set; }
        public string ItemUnit { get; set; }
        public int ItemUnitID { get; set; }
        public bool InGrid { get; set; }
        public Item Item { get; set; }
        public int? nItemImported { get; set; }
        public int OrderItemIndex { get; set; }
        public int SupplierID { get; set; }
        public decimal SaleValue { get; set; }
        public decimal WholesaleValue { get; set; }
        public decimal WholesaleAmount { get; set; }
    }
}
