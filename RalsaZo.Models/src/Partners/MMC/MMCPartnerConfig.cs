/*
 * Two settings for the MMC partner: an API base URL and a token.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.MMC
{
    public class MMCPartnerConfig
    {
        public string ApiUrl { get; set; }

        public string Token { get; set; }
    }
}
