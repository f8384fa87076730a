/*
 * Wraps one location value under the lowercase name location.
 */
namespace RalsaZo.Models.Location.ZipCodePartner
{
    public class Geometry
    {
        public Location location { get; set; }
    }
}
