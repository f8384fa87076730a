namespace RalsaZo.Models.Partners.CnpJa
{
    public class Address
    {
    }
}
