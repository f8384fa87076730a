/*
 * Declares an empty class with no members.
 */
namespace RalsaZo.Models.Partners.Apple.Subscription
{
    public class Key
    {
    }
}
