/*
 * Holds a provider's city and state codes as ints.
 */
namespace RalsaZo.Models.Fiscal.Provider
{
    public class Location
    {
        public int city { get; set; }

        public int state { get; set; }
    }
}
