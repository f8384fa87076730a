/*
 * A type with an empty body and no data.
 */
namespace RalsaZo.Models.Catalog
{
    public class VehicleType
    {
    }
}
