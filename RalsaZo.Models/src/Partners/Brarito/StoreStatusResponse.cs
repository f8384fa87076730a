/*
 * Response type with no members, so it carries no data and serves only as a type.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class StoreStatusResponse
    {
    }
}
