/*
 * Asks for a static Pix QR code for a decimal amount on a given key.
 */
namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixStaticQRCodeRequest
    {
        public string additionalInformations { get; set; }
        public decimal documentValue { get; set; }
        public Pixkey pixKey { get; set; }
    }
}
