/*
 * Pix key webhook actions numbered contiguously 0 to 7; CreatePixKey, at 0, is the default.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum PixKeyWebhookActionEnum
    {
        CreatePixKey = 0,
        ChangePixKey = 1,
        CancelPixKey = 2,
        ClaimPixKey = 3,
        CancelInternalClaimPixKey = 4,
        CancelExternalClaimPixKey = 5,
        ConfirmExternalClaimPixKey = 6,
        CheckExternalPixKeyClaim = 7
    }
}
