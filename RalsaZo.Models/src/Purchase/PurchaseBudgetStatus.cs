/*
 * Pairs a numeric purchase budget status ID with a name string.
 */
using System;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseBudgetStatus
    {
        public Int32 PurchaseBudgetStatusID { get; set; }
        public String Name { get; set; }        
    }
}
