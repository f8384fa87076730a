using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Anti Fraud
    /// </summary>
    public class Fraudmanager
    {
        /// <summary>
        /// DSession data key
        /// </summary>
        public string visitor { get; set; }

        /// <summary>
        /// Value for the freight cost
        /// </summary>
        public int shippingAmount { get; set; }

        /// <summary>
        /// Value for the tax cost
        /// </summary>
        public int taxAmount { get; set; }

        /// <summary>
        /// Buyer IP
        /// </summary>
        public string ip { get; set; }

        /// <summary>
        /// Date of the buyer's first visit to the seller's site yyyy-MM-dd’’T’’HH:mm:ss.SS+000
        /// </summary>
        public string dateFirst { get; set; }

        /// <summary>
        /// Date of purchase yyyy-MM-dd’’T’’HH:mm:ss.SS+000
        /// </summary>
        public string datePurchase { get; set; }

        /// <summary>
        /// SAC calls
        /// </summary>
        public int messagesExchanged { get; set; }
        /// <summary>
        /// None of these nested parts are created here, so each one is null until assigned.
        /// Newtonsoft.Json writes nulls as JSON null unless its settings say otherwise. Cart items
        /// are needed only for the merchant category named on Cart.
        /// </summary>
        public List<Cart> cart { get; set; }
        public Customer customer { get; set; }
        /// <summary>
        /// The travel, pickup and dropoff parts are separate objects, and each can be left null on
        /// its own.
        /// </summary>
        public Travel travel { get; set; }
        public Billing billing { get; set; }
        public Seller seller { get; set; }
        public Shipping shipping { get; set; }
        public TravelPickup travelPickup { get; set; }
        public TravelDropoff travelDropoff { get; set; }
    }
}
