/*
 * Asks for a Pix transfer to a key given by its type and text, with the amount, additional text
 * and the transfer date as a string.
 */
namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixTransferKeyRequest : LetsBankApiBaseResponse
    {
        public string additionalInformations { get; set; }
        public decimal documentValue { get; set; }
        public string keyTypePix { get; set; }
        public string textPixKey { get; set; }
        public string transferDate { get; set; }
    }
}
