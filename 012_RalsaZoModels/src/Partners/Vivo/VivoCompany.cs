namespace RalsaZo.Models.Partners.Vivo
{
    public class VivoCompany
    {
    }
}
