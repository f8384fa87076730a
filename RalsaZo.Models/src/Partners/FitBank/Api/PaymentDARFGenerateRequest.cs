/*
 * DARF payment request that extends the shared tax operation request with type, period, revenue
 * code, reference, due date and amounts.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PaymentDARFGenerateRequest : BasePaymentTaxOperationRequest
    {
        public string FromBankAccountDIgit { get; set; }
        public int DARFType { get; set; }
        public string CalculationPeriod { get; set; }
        public string CodeRevenue { get; set; }
        public string ReferenceNumber { get; set; }
        public string DueDate { get; set; }
        /// <summary>
        /// Revenue, fine and interest are int, so fractional amounts do not fit, and the percentage
        /// is text.
        /// </summary>
        public int GrossRevenueValue { get; set; }
        public string GrossRevenuePercentage { get; set; }
        public int FineValue { get; set; }
        public int InterestValue { get; set; }
    }
}
