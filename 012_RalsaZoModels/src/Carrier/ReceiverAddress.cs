namespace RalsaZo.Models.Carrier
{
    public class ReceiverAddress
    {
    }
}
