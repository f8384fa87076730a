/*
 * Summarizes a purchase with totals, status, payment text and timestamps.
 */
using System;

namespace RalsaZo.Models.Partners.MelhorEnvio
{
    public class MelhorEnvioCartPurchaseResponse
    {
        public string id { get; set; }
        public string protocol { get; set; }
        public decimal total { get; set; }
        public decimal discount { get; set; }
        public string status { get; set; }
        public string paid_at { get; set; }
        /// <summary>
        /// paid_at is text, but canceled_at, created_at and updated_at are non-nullable DateTime
        /// and read DateTime.MinValue when not set.
        /// </summary>
        public DateTime canceled_at { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public string payment { get; set; }
    }
}
