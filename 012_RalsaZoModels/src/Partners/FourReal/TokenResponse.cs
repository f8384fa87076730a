namespace RalsaZo.Models.Partners.FourReal
{
    public class TokenResponse
    {
    }
}
