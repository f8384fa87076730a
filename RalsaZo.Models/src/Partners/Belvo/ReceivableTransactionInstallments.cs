/*
 * Wraps a single int total, which reads 0 until a caller sets it.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class ReceivableTransactionInstallments
    {
        public int total { get; set; }
    }
}
