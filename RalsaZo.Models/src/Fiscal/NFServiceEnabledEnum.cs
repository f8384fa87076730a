/*
 * Availability of an invoice service, numbered 1 to 3, with no default member.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum NFServiceEnabledEnum
    {
        Enabled = 1,
        NotImplemented = 2,
        Unavailable = 3
    }
}
