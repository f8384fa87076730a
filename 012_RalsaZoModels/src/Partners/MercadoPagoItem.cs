namespace RalsaZo.Models.Partners
{
    public class MercadoPagoItem
    {
    }
}
