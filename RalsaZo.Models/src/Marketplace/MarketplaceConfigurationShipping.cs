/*
 * One shipping rule in an install's marketplace settings, typed by
 * MarketplaceConfigurationShippingTypeID and optionally limited to a state or a city. The
 * thresholds, delivery time and value are nullable, and the names come along as strings.
 */
namespace RalsaZo.Models.Marketplace
{
    public class MarketplaceConfigurationShipping
    {
        public int MarketplaceConfigurationShippingID { get; set; }
        public int MarketplaceConfigurationShippingTypeID { get; set; }
        public int? StateID { get; set; }
        public int? CityID { get; set; }
        public decimal? MinimumValue { get; set; }
        public decimal? MaximumPercentageValue { get; set; }
        public int? DeliveryTime { get; set; }
        public decimal? Value { get; set; }
        public int InstallID { get; set; }
        public string CityName { get; set; }
        public string StateName { get; set; }
        public string MarketplaceShippingTypeName { get; set; }
    }
}
