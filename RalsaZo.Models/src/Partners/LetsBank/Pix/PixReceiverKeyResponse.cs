/*
 * Holds a looked-up Pix key, its type, and two information objects of the same Receiverinformation
 * type.
 */
namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixReceiverKeyResponse : LetsBankApiBaseResponse
    {
        public string keyText { get; set; }
        public string keyTypePix { get; set; }
        public Receiverinformation receiverInformation { get; set; }
        public Receiverinformation recipientInformation { get; set; }
    }
}
