/*
 * Minimal data record that maps an optional local item ID to a partner, that partner's item ID and
 * an external code.
 */
using System;
using Newtonsoft.Json;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;

namespace RalsaZo.Models.Sync
{
    public class DeliveryAppsMinimalItem
    {
        public int DeliveryAppsItemID { get; set; }

        public int? ItemID { get; set; }

        public PartnersEnum Partner { get; set; }

        public string PartnerItemID { get; set; }

        public string ExternalCode { get; set; }

        /// <summary>
        /// JsonIgnore keeps Status out of Newtonsoft JSON both when writing and when reading, and
        /// LastChange below is handled the same way.
        /// </summary>
        [JsonIgnore]
        public DeliveryAppsStatusEnum Status { get; set; }

        [JsonIgnore]        
        public DateTime? LastChange { get; set; }
    }
}
