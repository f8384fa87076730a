namespace RalsaZo.Models.Partners.Brabedor
{
    public class BrabedorTokenInfo
    {
    }
}
