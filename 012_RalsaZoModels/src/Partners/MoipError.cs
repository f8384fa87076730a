namespace RalsaZo.Models.Partners
{
    public class MoipError
    {
    }
}
