/*
 * Lookup of one QR code by document number and tax number.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGetQRCodeByIdRequest : BaseApiRequest
    {
        public int DocumentNumber { get; set; }
        public string TaxNumber { get; set; }
    }
}
