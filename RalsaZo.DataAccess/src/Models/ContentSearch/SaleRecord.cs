/*
 * Has an empty body, so it carries nothing.
 */
namespace RalsaZo.Models.ContentSearch
{
    public class SaleRecord
    {
    }
}
