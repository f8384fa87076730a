/*
 * Has three statuses, and undefined comes first, so it is the default value 0.
 */
namespace RalsaZo.Models.Partners.Provu
{
    public enum ProvuEnumStatus
    {
        undefined,
        approved,
        denied
    }
}
