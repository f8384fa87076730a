/*
 * Export row for one stock room movement, carrying both IDs and names for movement type, item and
 * location, plus the date, a double quantity, and an optional invoice ID and number.
 */
using System;

namespace RalsaZo.Models.Stock
{
    public class StockRoomExport
    {
        public int StockRoomID { get; set; }
        public DateTime MovementDate { get; set; }
        public int MovementTypeID { get; set; }
        public string MovementType { get; set; }
        public int ItemID { get; set; }
        public string Item { get; set; }
        public double MovementQuantity { get; set; }
        public int? InvoiceID { get; set; }
        public int? InvoiceNumber { get; set; }
        public int StockLocationID { get; set; }
        public string StockLocation { get; set; }
    }
}
