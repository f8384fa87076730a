/*
 * One line of a work order: position, amount and unit value. It holds discount as a value and a
 * percentage with an ApplyDiscountPercentage flag, plus subtotal and total. Item and unit are each
 * kept as an id plus an object.
 */
namespace RalsaZo.Models.WorkOrder
{
    public class WorkOrderItem
    {
        public int WorkOrderItemID { get; set; }
        public int WorkOrderID { get; set; }
        public int Order { get; set; }
        public decimal Amount { get; set; }
        public decimal Value { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountPercentage { get; set; }
        public decimal Total { get; set; }
        public decimal Subtotal { get; set; }
        public bool ApplyDiscountPercentage { get; set; }
        public string Observation { get; set; }
        public int ItemID { get; set; }
        public int ItemUnitID { get; set; }
        public string GTIN { get; set; }
        public string Name { get; set; }
        public RalsaZo.Models.Catalog.Item Item { get; set; }
        /// <summary>
        /// The unit type comes from the invoice issuer models.
        /// </summary>
        public RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit ItemUnit { get; set; }
    }
}
