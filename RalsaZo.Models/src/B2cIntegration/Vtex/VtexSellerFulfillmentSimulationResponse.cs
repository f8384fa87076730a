/*
 * Gathers the item list, the logistics list and the postal code given to its constructor, and
 * stores them as given.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    /// <summary>
    /// The seller's answer to a VTEX fulfillment simulation.
    /// </summary>
    public class VtexSellerFulfillmentSimulationResponse
    {
        /// <summary>
        /// The lists are kept by reference, so changes made to them after construction show in the
        /// response.
        /// </summary>
        public VtexSellerFulfillmentSimulationResponse(List<VtexSellerFulfillmentSimulationItemResponse> items, List<VtexSellerFulfillmentSimulationLogisticsInfoResponse> logisticsInfo, string postalCode)
        {
            this.items = items;
            this.logisticsInfo = logisticsInfo;
            this.postalCode = postalCode;
        }

        public List<VtexSellerFulfillmentSimulationItemResponse> items { get; set; }
        public List<VtexSellerFulfillmentSimulationLogisticsInfoResponse> logisticsInfo { get; set; }
        public string postalCode { get; set; }
    }
}
