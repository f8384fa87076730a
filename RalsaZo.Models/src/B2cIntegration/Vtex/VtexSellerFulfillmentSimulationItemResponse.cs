/*
 * One item of a fulfillment simulation answer, built from the requested item and its B2C item. Id
 * and quantity come from the request, seller and merchant name from the arguments, and the price
 * from ItemB2cValue in integer cents.
 */
using System;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSellerFulfillmentSimulationItemResponse
    {
        /// <summary>
        /// Answers one requested item at the item's B2C price (reais, sent in cents).
        /// </summary>
        public VtexSellerFulfillmentSimulationItemResponse(VtexSellerFulfillmentSimulationItemRequest item, B2cItem b2cItem, string merchantName, string merchantId, int requestIndex)
        {
            this.id = item.id;
            this.requestIndex = requestIndex;
            this.quantity = item.quantity;
            this.seller = merchantId;
            this.merchantName = merchantName;
            // A missing B2C value prices the item at 0. Halves round away from zero, so 12.345
            // becomes 1234.5 and then 1235. listPrice repeats the same amount.
            this.price = Convert.ToInt32(Math.Round((b2cItem.ItemB2cValue ?? 0) * 100, MidpointRounding.AwayFromZero));
            this.listPrice = this.price;
        }

        public string id { get; set; }
        public int requestIndex { get; set; }
        public int quantity { get; set; }
        public string seller { get; set; }
        public string merchantName { get; set; }
        public int price { get; set; }
        public int listPrice { get; set; }
    }
}
