namespace RalsaZo.Models.Partners.Google
{
    public class Item
    {
    }
}
