/*
 * Static QR code generation result that returns only a document number.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGenerateStaticQRCodeResponse : BaseApiResponse
    {
        public int DocumentNumber { get; set; }
    }
}
