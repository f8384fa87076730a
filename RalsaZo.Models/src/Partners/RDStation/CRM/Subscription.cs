/*
 * SubscriptionInfo holds a subscription name with start, optional cancel and expiry dates. DbInfo
 * groups an organization, a contact, a deal and a list of subscriptions.
 */
using System;

namespace RalsaZo.Models.Partners.RDStation.CRM
{
    public class SubscriptionInfo
    {
        public string Subscription { get; set; }
        public DateTime Since { get; set; }
        /// <summary>
        /// Only Cancel is nullable; Since and Expire read DateTime.MinValue when unset.
        /// </summary>
        public DateTime? Cancel { get; set; }
        public DateTime Expire { get; set; }
    }
    
    public class DbInfo
    {
        public OrganizationInfo Organization { get; set; }
        public ContactInfo Contact { get; set; }
        public DealInfo Deal { get; set; }
        public System.Collections.Generic.List<SubscriptionInfo> Subscriptions { get; set; }
    }
}
