/*
 * Holds one nullable decimal value, which stays null until assigned rather than reading 0.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class ReceivableTransactionFee
    {
        public decimal? value { get; set; }
    }
}
