namespace RalsaZo.Models.Report
{
    public class ReportPersonNewsletter
    {
    }
}
