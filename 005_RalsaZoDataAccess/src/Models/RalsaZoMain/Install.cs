namespace RalsaZo.Models.RalsaZoMain
{
    public class Install
    {
    }
}
