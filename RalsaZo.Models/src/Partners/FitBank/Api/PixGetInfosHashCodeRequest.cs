/*
 * Request for QR code details by hash and tax number.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGetInfosHashCodeRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string Hash { get; set; }
    }
}
