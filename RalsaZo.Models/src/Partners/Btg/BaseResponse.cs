/*
 * Base for the account and token replies: it holds token fields such as scope and expires_in next
 * to error, error_description and error_uri, so every derived type can carry either kind.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Btg
{
    [IgnoreAngularGenerator]
    public class BaseResponse
    {
        public string accounts { get; set; }
        public string scope { get; set; }
        public string session_id { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string error_description { get; set; }
        public string error { get; set; }
        public string error_uri { get; set; }
    }
}
