/*
 * Declares no properties, so it holds no values.
 */
namespace RalsaZo.Models.ContentSearch
{
    public class FinancialRecord
    {
    }
}
