/*
 * Carries a payment type number, a QR code as base64 text, and a link.
 */
namespace RalsaZo.Models.Partners.Whatsapp
{
    public class WhatsappAccount
    {
        public int PaymentTypeID { get; set; }
        public string QrCodeBase64 { get; set; }
        public string LinkWhatsapp { get; set; }
    }
}
