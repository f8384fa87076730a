namespace RalsaZo.Models.UpStore
{
    public class UpStoreSubscriberPhone
    {
    }
}
