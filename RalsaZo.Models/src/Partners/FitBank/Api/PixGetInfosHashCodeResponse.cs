/*
 * QR code details found by hash, together with a search protocol number.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGetInfosHashCodeResponse : BaseApiResponse
    {
        public int SearchProtocol { get; set; }
        public PixQRCodeInfo Infos { get; set; }
    }
}
