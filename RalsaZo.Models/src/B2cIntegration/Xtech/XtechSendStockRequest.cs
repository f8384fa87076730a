/*
 * Shapes a stock body: one stock list, where each entry pairs product and variant ids with a
 * decimal quantity.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Xtech
{
    public class XtechSendStock
    {
        public List<XtechSendStockProduct> stock { get; set; }
    }

    public class XtechSendStockProduct
    {
        public string product_id { get; set; }
        public string variant_id { get; set; }
        public decimal quantity { get; set; }
    }
}
