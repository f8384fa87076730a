/*
 * Declares a class with no members, so instances carry no data.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.Rappi
{
    public class Option
    {
    }
}
