/*
 * An empty class with no fields or properties.
 */
namespace RalsaZo.Models.Configuration
{
    public class BilletFinancialData
    {
    }
}
