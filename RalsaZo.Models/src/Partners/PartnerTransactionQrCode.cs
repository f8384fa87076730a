/*
 * QR code in two forms: the raw text and a Base64 string.
 */
namespace RalsaZo.Models.Partners
{
    public class PartnerTransactionQrCode
    {        
        public string QRCode { get; set; }
        public string QRCodeBase64 { get; set; }
    }
}
