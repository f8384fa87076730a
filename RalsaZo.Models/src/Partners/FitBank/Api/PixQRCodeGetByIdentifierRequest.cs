/*
 * QR code lookup by tax number, document number and an identifier string.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixQRCodeGetByIdentifierRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public int DocumentNumber { get; set; }
        public string Identifier { get; set; }
    }
}
