/*
 * Declares a class with no members, so instances carry no data.
 */
namespace RalsaZo.Models.Report
{
    public class ReportFinancialDre
    {
    }
}
