/*
 * Reports a queueId with a success flag and an errorMessage string.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class WebHookContent
    {
        public string queueId { get; set; }
        public bool success { get; set; }
        public string errorMessage { get; set; }
    }
}
