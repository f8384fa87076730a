/*
 * Extends the base response with a long transactionId, which reads 0 when unset.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class LetsBankTransactionResponse : LetsBankApiBaseResponse
    {
        public long transactionId { get; set; }
    }
}
