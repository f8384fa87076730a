/*
 * Pairs a cancellable flag with an int time whose unit is not stated here.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio.Cancel
{
    public class CheckCancelmentResponse
    {
        public bool cancellable { get; set; }
        public int time { get; set; }
    }
}
