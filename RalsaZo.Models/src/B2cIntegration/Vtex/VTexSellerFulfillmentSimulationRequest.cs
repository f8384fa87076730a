/*
 * Shapes for a VTEX seller fulfillment simulation, with no logic. The request lists items by id,
 * quantity and seller, along with a postal code, country and coordinates. The other classes
 * describe attachment offerings with a name and number schema, per-item logistics with SLAs and
 * delivery channels, and delivery windows.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSellerFulfillmentSimulationRequest
    {
        public List<VtexSellerFulfillmentSimulationItemRequest> items { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
        /// <summary>
        /// geoCoordinates is a list of strings, so any numeric parsing is left to the caller.
        /// </summary>
        public List<string> geoCoordinates { get; set; }
    }

    public class VtexSellerFulfillmentSimulationItemRequest
    {
        public string id { get; set; }
        public int quantity { get; set; }
        public string seller { get; set; }
    }

    public class VtexSellerFulfillmentSimulationAttachmentOfferingRequest
    {
        public string name { get; set; }
        /// <summary>
        /// The @ prefix is only C# syntax for using the word required as a name; the property is
        /// still named required.
        /// </summary>
        public bool @required { get; set; }
        public VtexSellerFulfillmentSimulationSchemaRequest schema { get; set; }
    }

    public class VtexSellerFulfillmentSimulationSchemaRequest
    {
        /// <summary>
        /// Name and Number share one type that holds only a maximum character count.
        /// </summary>
        public VtexSellerFulfillmentSimulationNameNumberRequest Name { get; set; }
        public VtexSellerFulfillmentSimulationNameNumberRequest Number { get; set; }
    }

    public class VtexSellerFulfillmentSimulationNameNumberRequest
    {
        public int maximumNumberOfCharacters { get; set; }
    }

    public class VtexSellerFulfillmentSimulationLogisticsInfoRequest
    {
        public int itemIndex { get; set; }
        public int quantity { get; set; }
        public List<string> shipsTo { get; set; }
        public List<VtexSellerFulfillmentSimulationSlaRequest> slas { get; set; }
        /// <summary>
        /// stockBalance appears both here and on each delivery channel, and each value is kept on
        /// its own.
        /// </summary>
        public int stockBalance { get; set; }
        public List<VtexSellerFulfillmentSimulationDeliveryChannelRequest> deliveryChannels { get; set; }
    }

    public class VtexSellerFulfillmentSimulationAvailableDeliveryWindowRequest
    {
        public DateTime startDateUtc { get; set; }
        public DateTime endDateUtc { get; set; }
        /// <summary>
        /// price is an int, so it cannot hold a fractional amount.
        /// </summary>
        public int price { get; set; }
    }

    public class VtexSellerFulfillmentSimulationDeliveryChannelRequest
    {
        public string id { get; set; }
        public int stockBalance { get; set; }
    }
}
