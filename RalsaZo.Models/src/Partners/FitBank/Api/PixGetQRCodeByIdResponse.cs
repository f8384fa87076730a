/*
 * Single QR code lookup result that wraps one info object.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGetQRCodeByIdResponse : BaseApiResponse
    {
        public PixQRCodeInfos GetPixQRCodeByIdInfo { get; set; }
    }
}
