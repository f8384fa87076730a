/*
 * Has one member, None, set to zero, so a default value equals None.
 */
namespace RalsaZo.Models.Partners.Linker.Enums
{
    public enum NotificationMethodEnum
    {
        None = 0
    }
}
