namespace RalsaZo.Models.Pos
{
    public class CfeConfiguration
    {
    }
}
