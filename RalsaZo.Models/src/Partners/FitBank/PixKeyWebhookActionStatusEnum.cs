/*
 * Shares names with PixKeyStatusEnum but not numbers: Registered is 6 here and 2 there, so casting
 * between them mislabels.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum PixKeyWebhookActionStatusEnum
    {
        Created = 0,
        Processed = 1,
        Error = 2,
        Canceled = 3,
        Registering = 4,
        CanBeCancel = 5,
        Registered = 6,
        CanBeCompleted = 7,
        CanBeProcessed=8,
        Expected=9
    }
}
