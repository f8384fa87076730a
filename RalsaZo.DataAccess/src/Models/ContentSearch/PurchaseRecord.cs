/*
 * A class with no members and no stored data.
 */
namespace RalsaZo.Models.ContentSearch
{
    public class PurchaseRecord
    {
    }
}
