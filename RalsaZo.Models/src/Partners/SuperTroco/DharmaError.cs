/*
 * Error entry holding a code and a message.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class DharmaError
    {
        public string code { get; set; }

        public string message { get; set; }
    }
}
