namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class MerchantStatus
    {
        public bool available { get; set; }
    }
}
