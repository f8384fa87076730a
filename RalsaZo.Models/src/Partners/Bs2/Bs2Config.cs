/*
 * API base URL with its key and secret.
 */
namespace RalsaZo.Models.Partners.Bs2
{
    public class Bs2Config
    {
        public string ApiUrl { get; set; }
        public string ApiKey { get; set; }
        public string ApiSecret { get; set; }
    }
}
