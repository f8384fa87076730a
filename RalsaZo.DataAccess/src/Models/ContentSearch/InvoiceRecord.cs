/*
 * An empty class; its body has no members.
 */
namespace RalsaZo.Models.ContentSearch
{
    public class InvoiceRecord
    {
    }
}
