/*
 * Key kinds are numbered from 1, so the default 0 is unnamed.
 */
namespace RalsaZo.Models.Common
{
    public enum AccessKeyTypeEnum
    {
        Service = 1,
        User = 2
    }
}
