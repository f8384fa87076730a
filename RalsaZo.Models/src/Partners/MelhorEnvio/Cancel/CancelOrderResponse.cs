/*
 * Holds one bool, cancelled, which reads false when it is never set.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio.Cancel
{
    public class CancelOrderResponse
    {
        public bool cancelled { get; set; }
    }
}
