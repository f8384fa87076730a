using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Sale
{
    /// <summary>
    /// Quote line; same value fields as the order items.
    /// </summary>
    public class SaleBudgetItem
    {
        public int SaleBudgetItemID { get; set; }

        public int SaleBudgetID { get; set; }

        public int ItemID { get; set; }

        public int ItemGridID { get; set; }

        public int ItemUnitID { get; set; }

        public decimal Amount { get; set; }

        public decimal Value { get; set; }

        public decimal Discount { get; set; }

        /// <summary>
        /// Subtotal is before Discount and Total is after.
        /// </summary>
        public decimal Subtotal { get; set; }

        public decimal Total { get; set; }

        public decimal DiscountPercentage { get; set; }

        /// <summary>
        /// True means DiscountPercentage is the source and Discount is computed from it; false
        /// means the reverse.
        /// </summary>
        public bool ApplyDiscountPercentage { get; set; }

        public Item Item { get; set; }

        public ItemGrid ItemGrid { get; set; }

        public ItemUnit ItemUnit { get; set; }

        /// <summary>
        /// A propriedade é utilizada como flag quando o item é utilizado
        /// na tela de fracionar.
        /// É utilizada na controller WebApp/Sale/SaleOrderController e também no método
        /// public void  SaleBudgetToOrder(int budgetId)
        /// do SaleOrderService.cs. Para gerenciar a inclusão da data da fragmentação.
        /// </summary>
        public bool InFragmentation { get; set; }


        public string Observation { get; set; }
        
        /// <summary>
        /// Display position of the line in the quote.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Flag used to mark the line in listings.
        /// </summary>
        public bool HasWarnings { get; set; }

        /// <summary>
        /// Propriedade utilizada no Desktop para indicar no listing que o item já
        /// está em uma movimentação de estoque, tanto para compra como para venda.
        /// </summary>
        public bool InMoveStockComposite { get; set; }


    }
}
