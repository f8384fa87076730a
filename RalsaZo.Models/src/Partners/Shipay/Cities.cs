/*
 * Wraps an array of city names in a property named cities.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class Cities
    {
        public string[] cities { get; set; }
    }
}
