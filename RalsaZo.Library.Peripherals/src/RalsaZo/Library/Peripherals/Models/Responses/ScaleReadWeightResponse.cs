/*
 * Carries one scale reading: the weight and, where the scale sends them, the unit and total
 * prices.
 */
namespace RalsaZo.Library.Peripherals.Models.Responses
{
    public class ScaleReadWeightResponse
    {
        public decimal Weight { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal PricePerKilogram { get; set; }
    }
}
