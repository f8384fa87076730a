namespace RalsaZo.Models.Carrier
{
    public class TrackingOccurrence
    {
    }
}
