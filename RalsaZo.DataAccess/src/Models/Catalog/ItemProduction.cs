/*
 * A production run of an item: its quantity, cost, dates and notes, and its origin and destination
 * stock locations as both IDs and objects. It also holds the component items and its stock
 * movement records. ItemProductionHistory nests further records of this same type.
 */
using RalsaZo.Models.Stock;
using System.Collections.Generic;
using System;

namespace RalsaZo.Models.Catalog
{
    public class ItemProduction
    {
        public decimal Cost { get; set; }
        public DateTime DateEnd { get; set; }
        public DateTime DateStart { get; set; }
        public List<ItemProduction> ItemProductionHistory { get; set; }
        public int ItemProductionID { get; set; }
        public List<ItemProductionItem> ItemProductionItems { get; set; }
        public string Observation { get; set; }
        public decimal Quantity { get; set; }
        public string Person { get; set; }
        public StockLocation StockLocationDestination { get; set; }
        public int StockLocationDestinationID { get; set; }
        public StockLocation StockLocationOrigin { get; set; }
        public int StockLocationOriginID { get; set; }
        public StockMovement StockMovement { get; set; }
        public int StockMovementComponentsID { get; set; }
        public List<StockMovementItem> StockMovementItems { get; set; }
    }
}
