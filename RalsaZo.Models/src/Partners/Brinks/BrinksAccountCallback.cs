/*
 * Callback payload for an account request. It pairs the externalIdentifier with the holder id,
 * account id, branch, account and status.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brinks
{
    [IgnoreAngularGenerator]
    public class BrinksAccountCallback
    {
        public string externalIdentifier { get; set; }
        public string accountHolderId { get; set; }
        public string accountId { get; set; }
        public string branch { get; set; }
        public string account { get; set; }
        public string status { get; set; }
    }
}
