/*
 * Asks to pay a QR code by its identifier, with a decimal amount and a payment date held as text.
 */
namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixTransferQrCodeRequest : LetsBankApiBaseResponse
    {
        public decimal documentValue { get; set; }
        public string identifier { get; set; }
        public string paymentDate { get; set; }
    }
}
