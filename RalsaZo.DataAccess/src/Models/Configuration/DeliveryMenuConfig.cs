/*
 * Delivery menu QR code settings: an enable flag, the code as base64 text, and bitly, name and
 * description strings.
 */
namespace RalsaZo.Models.Configuration
{
    public class DeliveryMenuConfig
    {
        public bool EnableQRCode { get; set; }
        public string QRCodeBase64 { get; set; }
        public string QRCodeBitly { get; set; }
        public string QRCodeDescription { get; set; }
        public string QRCodeName { get; set; }
    }
}
