/*
 * Class with no members, so an instance carries no data.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class Agreements
    {
    }
}
