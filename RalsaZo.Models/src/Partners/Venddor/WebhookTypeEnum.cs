/*
 * Webhook kinds run 0 to 5 in sequence, then jump to 98 and 99; Test is 0, the default.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Venddor
{
    public enum WebhookTypeEnum
    {
        Test = 0,
        Order = 1,
        OrderTracking = 2,
        SingleSignOn = 3,
        ValidateToken = 4,
        ValidateEncodedToken = 5,
        SingleSignOnPayloadBuildRequest = 98,
        EncryptPayload = 99
    }
}
