/*
 * Has no members, so search results of this kind carry no data.
 */
namespace RalsaZo.Models.ContentSearch
{
    public class CatalogRecord
    {
    }
}
