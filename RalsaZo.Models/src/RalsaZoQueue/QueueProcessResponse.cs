/*
 * Carries a processing outcome: success flag, message and response URL.
 */
namespace RalsaZo.Models.RalsaZoQueue
{
    public class QueueProcessResponse
    {
        public bool IsSuccess { get; set; }
        public string ResponseMessage { get; set; }
        public string ResponseUrl { get; set; }
    }
}
