namespace RalsaZo.Models.B2cIntegration.OpenCart
{
    /// <summary>
    /// The OpenCart API settings kept as JSON in the store's B2C configuration.
    /// </summary>
    public class OpenCartB2cConfiguration
    {
        public string MerchantId { get; set; }
    }
}
