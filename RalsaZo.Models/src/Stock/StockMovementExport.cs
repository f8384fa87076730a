/*
 * Flattened movement row for export, with type, item, location, reasons and person held as strings
 * rather than IDs, alongside date, quantity and invoice number.
 */
using System;

namespace RalsaZo.Models.Stock
{
    public class StockMovementExport
    {
        public DateTime MovementDate { get; set; }
        public string Type { get; set; }
        public string Item { get; set; }
        public decimal MovementQuantity { get; set; }
        public int InvoiceNumber { get; set; }
        public string StockLocationName { get; set; }
        public string Reason { get; set; }
        public string MovementReason { get; set; }
        public string PersonName { get; set; }
    }
}
