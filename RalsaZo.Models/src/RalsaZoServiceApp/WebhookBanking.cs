/*
 * Keeps a webhook's payload and user configuration as raw strings beside a success flag.
 */
namespace RalsaZo.Models.RalsaZoServiceApp
{
    public class WebhookBanking
    {
        public int LegancyID { get; set; }
        public string Payload { get; set; }
        public string UserConfig { get; set; }
        public bool Success { get; set; }
    }
}
