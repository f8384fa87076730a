namespace RalsaZo.Models.Partners.Cora
{
    public class Address
    {
    }
}
