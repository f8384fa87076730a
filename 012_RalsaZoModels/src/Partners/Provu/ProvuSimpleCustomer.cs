namespace RalsaZo.Models.Partners.Provu
{
    public class ProvuSimpleCustomer
    {
    }
}
