/*
 * Bundles a list of store items with a list of store sale orders.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cData
    {
        public List<B2cItem> B2cItemList { get; set; } 
        public List<B2cSaleOrder> B2cSaleOrderList { get; set; } 
    }
}
