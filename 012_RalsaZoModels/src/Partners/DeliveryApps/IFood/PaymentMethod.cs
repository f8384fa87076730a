namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class PaymentMethod
    {
        public string method { get; set; }
        public string value { get; set; }
        public string cash { get; set; }
        public bool prepaid { get; set; }
        public string card { get; set; }
    }
}
