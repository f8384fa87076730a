namespace RalsaZo.Models.Configuration
{
    public class FiscalCfe
    {
    }
}
