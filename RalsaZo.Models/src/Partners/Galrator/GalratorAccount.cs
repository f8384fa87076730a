/*
 * GalratorAccount is an empty class, so its instances carry no data.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Galrator
{
    [IgnoreAngularGenerator]
    public class GalratorAccount
    {
    }
}
