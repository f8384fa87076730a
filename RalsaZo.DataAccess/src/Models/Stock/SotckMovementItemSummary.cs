/*
 * One stock movement row with its date, item name, decimal amount and two stock location names.
 */
using System;
namespace RalsaZo.Models.Stock
{
    public class SotckMovementItemSummary
    {
        public DateTime MovementDate { get; set; }
        public string ItemName { get; set; }
        public decimal Amount { get; set; }
        public string StockLocationName { get; set; }
        public string StockDestinationName { get; set; }
    }
}
