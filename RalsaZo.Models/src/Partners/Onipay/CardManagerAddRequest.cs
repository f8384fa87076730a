namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Request for adding a credit card
    /// </summary>
    public class CardManagerAddRequest
    {
        /// <summary>
        /// Card type UUID
        /// </summary>
        public string cardTypeUUID { get; set; }

        /// <summary>
        /// Card number
        /// </summary>
        public string cardERPUniqueID { get; set; }

        /// <summary>
        /// Credit card
        /// </summary>
        public Card card { get; set; }

        /// <summary>
        /// Cardholder data
        /// </summary>
        public CardHolder cardHolder { get; set; }
    }
}
