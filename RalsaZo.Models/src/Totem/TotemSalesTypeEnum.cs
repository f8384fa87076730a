/*
 * Declares TotemSalesTypeEnum for totem sales; it has no members.
 */
namespace RalsaZo.Models.Totem
{
    public enum TotemSalesTypeEnum
    {
    }
}
