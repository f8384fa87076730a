/*
 * Per-location record of one movement item. It links movement, movement item, item and location
 * IDs with the date, grid, item text, input/output factor, several nullable quantities, dates,
 * batch and invoice number. StockLocation and StockMovementItem sit beside their ID fields, and
 * nothing in this class keeps each pair consistent.
 */
using System;

namespace RalsaZo.Models.Stock
{
    public class StockMovementRoom
    {
        // Public attributes
        public int StockMovementRoomID { get; set; }
        public int StockMovementID { get; set; }
        public int StockMovementItemID { get; set; }
        public int ItemID { get; set; }
        public int StockLocationID { get; set; }
        public DateTime MovementDate { get; set; }
        public int ItemGridID { get; set; }
        public string Item { get; set; }
        public int InputOutputFactor { get; set; }
        public decimal? MovementQuantity { get; set; }
        public decimal? AvailableQuantity { get; set; }
        public decimal? ItemAmount { get; set; }
        public decimal? ItemTotalAmount { get; set; }
        public decimal? ItemReservedAmount { get; set; }
        public DateTime? ManufactureDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string Batch { get; set; }
        public int? InvoiceNumber { get; set; }

        // Nav property
        public StockLocation StockLocation { get; set; }
        public StockMovementItem StockMovementItem { get; set; }
    }
}
