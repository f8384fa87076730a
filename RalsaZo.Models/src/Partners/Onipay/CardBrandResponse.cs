namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Response for a card data request
    /// </summary>
    public class CardBrandResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>23: Invalid transaction token</para>
        /// <para>95: Card not enrolled</para>
        /// <para>99: Internal server error</para>
        /// <para>120: Merchant not active</para>
        /// <para>712: Transaction does not exist</para>
        /// </summary>
        public string responseCode { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }
    }

    
}
