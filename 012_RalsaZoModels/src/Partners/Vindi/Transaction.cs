namespace RalsaZo.Models.Partners.Vindi
{
    public class Transaction
    {
        public string gateway_message { get; set; }
    }
}
