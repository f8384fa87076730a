namespace RalsaZo.Models.Report
{
    public class ReportPurchaseConsigned
    {
    }
}
