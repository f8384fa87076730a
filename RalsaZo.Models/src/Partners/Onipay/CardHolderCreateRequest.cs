namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Request for create or register a cardholder
    /// </summary>
    public class CardHolderCreateRequest
    {
        /// <summary>
        /// Cardholder data
        /// </summary>
        public CardHolder cardHolder { get; set; }

        /// <summary>
        /// Merchant UUID
        /// </summary>
        public string merchantUUID { get; set; }

        /// <summary>
        /// Operation UUID
        /// </summary>
        public string operationUUID { get; set; }

        /// <summary>
        /// Cardholder portal info
        /// </summary>
        public CardHolderPortalInfo cardHolderPortalInfo { get; set; }

        /// <summary>
        /// Creates a cardholder request with the given vat number
        /// </summary>
        /// <param name="installID">Installation id</param>
        /// <param name="clientID">Client id</param>
        /// <param name="vatNumber">Cardholder vat number</param>
        /// <param name="merchantUUID">Merchant UUID</param>
        public CardHolderCreateRequest(int installID, int clientID, string vatNumber, string merchantUUID)
        {
            // Only the cardholder entity, its vat number and merchantUUID are filled here.
            // operationUUID and cardHolderPortalInfo stay null until the caller sets them. The
            // addresses and the other entity fields also start as null.
            this.merchantUUID = merchantUUID;
            this.cardHolder = new CardHolder()
            {
                entity = new EntityCardHolder()
                {
                    vatNumber = vatNumber
                }
            };
        }
    }
}
