/*
 * Describes a payment preference by ID, item list and ExternalReference, plus nullable Expires and
 * ExpirationDate that stay null when not set.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners
{
    public class MercadoPagoPaymentPreference
    {
        public string ID { get; set; }              
        public List<MercadoPagoItem> Items { get; set; }
        public string ExternalReference { get; set; }        
        public bool? Expires { get; set; }
        public System.DateTime? ExpirationDate { get; set; }
    }
}
