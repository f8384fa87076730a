namespace RalsaZo.Models.Report
{
    public class ReportFinancialPayable
    {
    }
}
