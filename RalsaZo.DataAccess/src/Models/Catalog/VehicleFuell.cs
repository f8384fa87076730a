/*
 * An empty class; it declares no properties at all.
 */
namespace RalsaZo.Models.Catalog
{
    public class VehicleFuell
    {
    }
}
