namespace RalsaZo.Models.Partners.Tokeen
{
    public class TokeenUsuario
    {
    }
}
