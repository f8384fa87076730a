/*
 * Shipping price and estimate for a state and city, with an optional box value.
 */
namespace RalsaZo.Models.Marketplace
{
    public class Restriction
    {
        public string state { get; set; }
        public string city { get; set; }
        public decimal value { get; set; }
        public int shippingEstimatedDays { get; set; }
        /// <summary>
        /// Defaults to true, so estimates count business days unless set otherwise.
        /// </summary>
        public bool shippingEstimateIsBusinessDays { get; set; } = true;
        public decimal? boxValue { get; set; }
    }

}
