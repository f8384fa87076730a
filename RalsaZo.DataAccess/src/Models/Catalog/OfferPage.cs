/*
 * An offer page entry that carries only one item's ID.
 */
namespace RalsaZo.Models.Catalog
{
    public class OfferPage
    {
        public int ItemID { get; set; }
    }
}
