/*
 * Statuses are numbered 1 to 4, so the default 0 names no status.
 */
namespace RalsaZo.Models.Common
{
    public enum AccessKeyStatusEnum
    {
        Active = 1,
        PendentApproval = 2,
        Reproved = 3,
        AccessRevoked = 4
    }
}
