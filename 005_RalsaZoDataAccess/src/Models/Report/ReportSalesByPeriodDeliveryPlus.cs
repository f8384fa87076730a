namespace RalsaZo.Models.Report
{
    public class ReportSalesByPeriodDeliveryPlus
    {
    }
}
