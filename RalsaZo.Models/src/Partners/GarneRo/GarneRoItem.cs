/*
 * Models for item synchronisation. GarneRoItem is one product row per install with codes, prices
 * and tax fields. SyncItemsLog reports one sync outcome with insert, update and error counts.
 * InstallItemsDataMapping is an empty internal class.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.GarneRo
{
    /// <summary>
    /// Internal and empty, so it is visible only inside this assembly and holds no data.
    /// </summary>
    internal class InstallItemsDataMapping {
    }

    [IgnoreAngularGenerator]
    public class GarneRoItem
    {
        public string InstallCode { get; set; }
        public int InstallID { get; set; }
        public string State { get; set; }
        public string InternalCode { get; set; }
        public string Model { get; set; }
        public bool IsActive { get; set; }
        public string Ncm { get; set; }
        public string BarCode { get; set; }
        public string Name { get; set; }
        public string IntegrationCode { get; set; }
        /// <summary>
        /// Prices and tax rates are decimal, so they keep exact base-ten values.
        /// </summary>
        public decimal SalesPrice { get; set; }
        public decimal PreviousPrice { get; set; }
        public decimal PromotionalPrice { get; set; }
        public decimal ICMS { get; set; }
        public decimal PIS { get; set; }
        public decimal COFINS { get; set; }
        /// <summary>
        /// Origin is an int code, while the other classifier fields of this item are strings.
        /// </summary>
        public int Origin { get; set; }
        public decimal FCP { get; set; }
        public string CEST { get; set; }
        
    }

    [IgnoreAngularGenerator]
    public class SyncItemsLog
    {
        /// <summary>
        /// For outcomes with no counts: the three quantities stay 0 and LogMessages stays null.
        /// </summary>
        public SyncItemsLog(bool success, string message)
        {
            this.Success = success;
            this.Message = message;
        }

        /// <summary>
        /// Sets the counts as well. Neither constructor creates LogMessages, so a caller must
        /// assign a list before adding to it.
        /// </summary>
        public SyncItemsLog(bool success, string message, int itemInsertQuantity, int itemUpdateQuantity,
            int itemErrorQuantity)
        {
            this.Success = success;
            this.Message = message;
            this.ItemInsertQuantity = itemInsertQuantity;
            this.ItemUpdateQuantity = itemUpdateQuantity;
            this.ItemErrorQuantity = itemErrorQuantity;
        }
        
        public bool Success { get; set; }
        public string Message { get; set; }
        public int ItemInsertQuantity { get; set; }
        public int ItemUpdateQuantity { get; set; }
        public int ItemErrorQuantity { get; set; }
        public List<string> LogMessages { get; set; }
    }
    
}
