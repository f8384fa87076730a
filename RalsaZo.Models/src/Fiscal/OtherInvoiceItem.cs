/*
 * Describes one item on an other invoice: item link, name, bar code, CST digit, quantity,
 * discounts, unit value and stored totals.
 */
namespace RalsaZo.Models.Fiscal
{
    public class OtherInvoiceItem
    {
        public int OtherInvoiceItemID { get; set; }

        public int ItemID { get; set; }

        public string Name { get; set; }

        public string BarCode { get; set; }

        /// <summary>
        /// An int, so any leading zero of the CST digit is not kept.
        /// </summary>
        public int CstDigit { get; set; }

        public decimal Amount { get; set; }

        public decimal Discount { get; set; }

        public decimal UnitValue { get; set; }

        /// <summary>
        /// A decimal beside DiscountPercentage; nothing here relates the two.
        /// </summary>
        public decimal ApplyDiscountPercentage { get; set; }

        public decimal DiscountPercentage { get; set; }

        /// <summary>
        /// Subtotal and Total are stored; nothing here derives them from Amount, UnitValue and the
        /// discounts.
        /// </summary>
        public decimal Subtotal { get; set; }

        public decimal Total { get; set; }
    }
}
