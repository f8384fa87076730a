/*
 * One shipping option of a fulfillment simulation. Its id doubles as the name, and the delivery
 * channel and pickup info are kept as passed.
 */
using System;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSellerFulfillmentSimulationSlaRequest
    {
        /// <summary>
        /// The price comes in reais and goes to VTEX in cents; the estimate comes in business days.
        /// </summary>
        public VtexSellerFulfillmentSimulationSlaRequest(string id, string deliveryChannel, decimal price, string shippingEstimate, VtexSellerFulfillmentSimulationPickupstoreInfoRequest pickupStoreInfo)
        {
            this.id = id;
            this.name = id;
            this.deliveryChannel = deliveryChannel;
            // Reais become integer cents with halves rounded away from zero, so 15.905 gives
            // 1590.5, stored as 1591.
            this.price = Convert.ToInt32(Math.Round(price * 100, MidpointRounding.AwayFromZero));
            // The suffix is appended to the text as given, so "3" becomes "3bd" and a null
            // estimate gives just "bd".
            this.shippingEstimate = shippingEstimate + "bd";
            this.pickupStoreInfo = pickupStoreInfo;
        }

        public string id { get; set; }
        public string deliveryChannel { get; set; }
        public string name { get; set; }
        public int price { get; set; }
        public string shippingEstimate { get; set; }
        public VtexSellerFulfillmentSimulationPickupstoreInfoRequest pickupStoreInfo { get; set; }
    }
}
