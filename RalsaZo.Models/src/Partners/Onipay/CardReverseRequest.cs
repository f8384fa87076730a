using System;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Transaction reversal 
    /// </summary>
    public class CardReverseRequest
    {
        /// <summary>
        /// Transaction token
        /// </summary>
        public string paymentToken { get; set; }

        /// <summary>
        /// Transaction amount
        /// </summary>
        public decimal amount { get; set; }

        /// <summary>
        /// Void description
        /// </summary>
        public string softDescriptor { get; set; }

        /// <summary>
        /// Point of Service Data
        /// </summary>
        public string pdv { get; set; }
    }
}
