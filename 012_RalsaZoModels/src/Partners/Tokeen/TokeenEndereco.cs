namespace RalsaZo.Models.Partners.Tokeen
{
    public class TokeenEndereco
    {
    }
}
