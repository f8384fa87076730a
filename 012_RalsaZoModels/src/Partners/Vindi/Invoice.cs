namespace RalsaZo.Models.Partners.Vindi
{
    public class Invoice
    {
    }
}
