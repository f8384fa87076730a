namespace RalsaZo.Models.Carrier.TotalExpress
{
    public class Encomenda
    {
    }
}
