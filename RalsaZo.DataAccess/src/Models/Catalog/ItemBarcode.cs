/*
 * Declares no members, so an instance carries no data.
 */
namespace RalsaZo.Models.Catalog
{
    public class ItemBarcode
    {
    }
}
