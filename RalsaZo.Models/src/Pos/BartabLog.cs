/*
 * Records one bar-tab entry as auto-properties with no logic. Counts, totals and the linked
 * Consumption object are stored side by side, and the DateTime fields hold DateTime.MinValue until
 * set.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class BartabLog
    {
        public string ID { get; set; }
        public string CouponOfflineID { get; set; }
        public DateTime Date { get; set; }
        public BartabLogType BartabLogType { get; set; }
        public int QuantityAvailableBartab { get; set; }
        public int QuantityUsedBartab { get; set; }
        /// <summary>
        /// This total is stored apart from Consumption.ConsumptionTotal, and the class does not
        /// derive either one from the other.
        /// </summary>
        public decimal ConsumptionTotal { get; set; }
        public int ConsumptionClientQuantity { get; set; }
        public int ConsumptionItemQuantity { get; set; }
        public int BartabNumber { get; set; }
        public string ItemID { get; set; }
        public Consumption Consumption { get; set; }
        public DateTime SyncDate { get; set; }
    }
}
