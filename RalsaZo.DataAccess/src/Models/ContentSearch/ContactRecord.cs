/*
 * An empty record type with no properties.
 */
namespace RalsaZo.Models.ContentSearch
{
    public class ContactRecord
    {
    }
}
