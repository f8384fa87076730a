/*
 * Request to cancel a Pix QR code by tax number and document number.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixCancelQRCodeRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public int DocumentNumber { get; set; }
    }
}
