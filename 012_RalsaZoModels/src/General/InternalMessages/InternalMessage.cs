namespace RalsaZo.Models.General.InternalMessages
{
    public class InternalMessage
    {
    }
}
