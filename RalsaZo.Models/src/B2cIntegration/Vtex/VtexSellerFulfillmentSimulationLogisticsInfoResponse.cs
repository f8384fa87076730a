/*
 * Logistics entry of a fulfillment simulation for one item index. It holds the fixed destination
 * BRA, the given SLAs and stock balance, and one delivery channel for each distinct channel the
 * SLAs name.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSellerFulfillmentSimulationLogisticsInfoResponse
    {
        /// <summary>
        /// Ships to Brazil; each SLA's delivery channel is offered with the same stock balance.
        /// </summary>
        public VtexSellerFulfillmentSimulationLogisticsInfoResponse(int itemIndex, int quantity, int stockBalance, List<VtexSellerFulfillmentSimulationSlaRequest> slas)
        {
            this.itemIndex = itemIndex;
            this.quantity = quantity;
            this.shipsTo = new List<string> { "BRA" };
            this.slas = slas;
            this.stockBalance = stockBalance;
            // Distinct keeps first-seen order, so SLAs on "delivery", "delivery" and
            // "pickup-in-point" yield two channels, each carrying the full stock balance. A null
            // slas list throws here.
            this.deliveryChannels = slas.Select(s => s.deliveryChannel).Distinct()
                .Select(channel => new VtexSellerFulfillmentSimulationDeliveryChannelRequest { id = channel, stockBalance = stockBalance }).ToList();
        }

        public int itemIndex { get; set; }
        public int quantity { get; set; }
        public List<string> shipsTo { get; set; }
        public List<VtexSellerFulfillmentSimulationSlaRequest> slas { get; set; }
        public int stockBalance { get; set; }
        public List<VtexSellerFulfillmentSimulationDeliveryChannelRequest> deliveryChannels { get; set; }
    }
}
