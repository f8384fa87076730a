namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Merchant search request
    /// </summary>
    public class MerchantSearchRequest
    {
        /// <summary>
        /// Merchant vat number
        /// </summary>
        public string vatNumber { get; set; }
    }
}
