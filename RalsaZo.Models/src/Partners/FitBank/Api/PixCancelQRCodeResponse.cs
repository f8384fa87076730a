/*
 * Result of cancelling a QR code, with no fields beyond the base response.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixCancelQRCodeResponse : BaseApiResponse
    {
    }
}
