/*
 * Describes one POS return: its value, payment type, date, user, optional stock location and
 * returned items.
 */
using System;
using System.Collections.Generic;


namespace RalsaZo.Models.Pos
{
    public class PosReturn
    {
        public PosReturn()
        {
            // The item list starts empty, so callers can add items without checking for null. The
            // setter can still replace the list with null.
            PosReturnItems = new List<PosReturnItem>();
        }

        public int PosReturnID { get; set; }
        public int OriginID { get; set; }
        public int ReferenceKey { get; set; }
        public double Value { get; set; }
        public int PaymentTypeID { get; set; }
        public string PaymentTypeName { get; set; }
        public DateTime Date { get; set; }
        public int? StockLocationID { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string OffLineID { get; set; }

        public List<PosReturnItem> PosReturnItems { get; set; }
    }
}
