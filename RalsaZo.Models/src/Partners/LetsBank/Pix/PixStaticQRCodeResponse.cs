/*
 * Holds a created static QR code: the amount, key and additional text, plus an identifier, the emv
 * text, a payment link and a base64 string.
 */
namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixStaticQRCodeResponse : LetsBankApiBaseResponse
    {
        public string additionalInformations { get; set; }
        public decimal documentValue { get; set; }
        public string emv { get; set; }
        public string identifier { get; set; }
        public Pixkey pixKey { get; set; }
        public string urlLinkPayment { get; set; }
        public string QrCodeBase64 { get; set; }
    }
}
