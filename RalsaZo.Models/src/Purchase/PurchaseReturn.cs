/*
 * Describes a purchase return as header values such as payment type, date, user and optional stock
 * location, plus its returned item lines.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseReturn
    {
        /// <summary>
        /// Starts the item list empty, so callers can add lines without a null check.
        /// </summary>
        public PurchaseReturn()
        {
            PurchaseReturnItems = new List<PurchaseReturnItem>();
        }
        public int PurchaseReturnID { get; set; }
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
        public List<PurchaseReturnItem> PurchaseReturnItems { get; set; }
    }
}
