namespace RalsaZo.Models.Report
{
    public class MiniBillet
    {
    }
}
