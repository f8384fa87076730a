namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueSaleProduct
    {
    }
}
