/*
 * Holds the details of one Pix transaction: a received movement object, a sent movement object and
 * a history type text.
 */
namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixTransactionDetailResponse : LetsBankApiBaseResponse
    {
        public string historicTransactionEnum { get; set; }
        public Receivedmovementpix receivedMovementPix { get; set; }
        public Sentmovementpix sentMovementPix { get; set; }
    }
}
