/*
 * Result of a dynamic QR code change, returning a change document number.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixChangeDynamicQRCodeResponse : BaseApiResponse
    {
        public int ChangeDocumentNumber { get; set; }
    }
}
