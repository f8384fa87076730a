/*
 * Holds a gateway message, an integer id and the gateway's response fields.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class Transaction
    {
        public string gateway_message { get; set; }
        public int id { get; set; }
        public GatewayResponseFields gateway_response_fields { get; set; }
    }
}
