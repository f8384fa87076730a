/*
 * Has no members, so it holds no values.
 */
namespace RalsaZo.Models.Catalog
{
    public class VehicleSpecie
    {
    }
}
