namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Request for card payment
    /// </summary>
    public class CardAuthorizeRequest
    {
        /// <summary>
        /// Transaction amount
        /// </summary>
        public decimal amount { get; set; }

        /// <summary>
        /// Number of installments 
        /// </summary>
        public int installments { get; set; }

        /// <summary>
        /// Capture now
        /// </summary>
        public bool capture { get; set; }

        /// <summary>
        /// Process bill
        /// </summary>
        public bool processBillingOnline { get; set; }

        /// <summary>
        /// Transaction UUID
        /// </summary>
        public string transactionUUID { get; set; }

        /// <summary>
        /// <para>1: Authorization</para>
        /// <para>2: Credit</para>
        /// <para>21: Refund</para>
        /// <para>22: Reverse</para>
        /// </summary>
        public int transactionType { get; set; }

        /// <summary>
        /// Merchant order number
        /// </summary>
        public string merchantOrderId { get; set; }

        /// <summary>
        /// Change callback URL
        /// </summary>
        public string callBackPaymentInfoURL { get; set; }

        /// <summary>
        /// Billing description
        /// </summary>
        public string softDescriptor { get; set; }

        /// <summary>
        /// Credit card holder
        /// </summary>
        public CardHolder cardHolder { get; set; }

        /// <summary>
        /// Credit card
        /// </summary>
        public Card card { get; set; }
    }

}
