/*
 * Declares an empty Dotz POS model class with no members.
 */
namespace RalsaZo.Models.Partners.Dotz
{
    public class DotzPos
    {
    }
}
