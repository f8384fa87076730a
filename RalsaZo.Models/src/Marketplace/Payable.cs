/*
 * Links a payable ID and installment number to a string payment installment ID.
 */
namespace RalsaZo.Models.Marketplace
{
    public class Payable
    {
        public int PayableId { get; set; }
        public int Installment { get; set; }
        public string ApplicationPaymentInstallmentId { get; set; }
    }
}
