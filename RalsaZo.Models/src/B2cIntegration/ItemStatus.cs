/*
 * Item statuses with implicit values from 0, so APPROVED is the default.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public enum ItemStatus
    {
        APPROVED,
        PENDING,
        REJECTED,
        AwaitingSendVtex,
    }
}
