namespace RalsaZo.Models.Report
{
    public class ReportPersonBirthday
    {
    }
}
