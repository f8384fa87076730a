/*
 * Carries an item's stock quantity with its store item id and reference, plus per-grid quantities
 * in B2cItemGridStockList.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemStock
    {
        public int ItemID { get; set; }
        public int B2cItemID { get; set; }
        public string B2cItemRefId { get; set; }
        public decimal StockQuantity { get; set; }
        public List<B2cItemGridStock> B2cItemGridStockList { get; set; }
        public B2cItem B2cItem { get; set; }
    }
}
