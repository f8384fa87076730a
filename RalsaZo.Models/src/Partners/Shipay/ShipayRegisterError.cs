/*
 * Holds an error code and message, both kept as text.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class ShipayRegisterError
    {
        public string code { get; set; }
        public string message { get; set; }
    }
}
