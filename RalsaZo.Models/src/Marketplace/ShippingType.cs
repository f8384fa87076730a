/*
 * Named shipping type with a string ID and per-location Restriction entries.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Marketplace
{
    public class ShippingType
    {
        public string shippingTypeID { get; set; }
        public string name { get; set; }
        public List<Restriction> restrictions { get; set; }
    }
}
