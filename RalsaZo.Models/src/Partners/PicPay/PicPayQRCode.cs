/*
 * Holds a QR code as its content string plus a second string in the Base64 property.
 */
namespace RalsaZo.Models.Partners.PicPay
{
    public class PicPayQrCode
    {
        public string Content { get; set; }
        public string Base64 { get; set; }
    }
}
