namespace RalsaZo.Models.Fiscal
{
    public class Fiscal
    {
    }
}
