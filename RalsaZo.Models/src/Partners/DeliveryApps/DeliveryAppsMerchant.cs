/*
 * Holds a partner-side merchant profile: a string ID, display texts, an open flag, the partner,
 * the last update time, and an address typed as DeliveryAppsOrderAddress.
 */
using System;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsMerchant
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Description { get; set; }
        public bool IsOpen { get; set; }
        public PartnersEnum PartnerID { get; set; }
        public DateTime DateUpdated { get; set; }
        public DeliveryAppsOrderAddress Address { get; set; }
    }
}
