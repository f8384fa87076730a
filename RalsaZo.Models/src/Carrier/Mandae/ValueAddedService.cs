/*
 * Declares an empty class that holds no data and has no behaviour.
 */
namespace RalsaZo.Models.Carrier.Mandae
{
    public class ValueAddedService
    {
    }
}
