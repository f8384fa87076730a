namespace RalsaZo.Models.Report
{
    public class ReportSaleBySeller
    {
    }
}
