using System;

namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    /// <summary>
    /// Every property is get-only with no setter, so the values cannot be assigned here.
    /// </summary>
    public class PaidUtilityCompanySlip
    {
        public string accountAgency { get; }
        public string accountNumber { get; }
        public string agreementNumber { get; }
        public decimal amount { get; }
        public string barCode { get; }
        public string beneficiaryName { get; }
        public string payerName { get; }
        public DateTime paymentDate { get; }
        public string transactionId { get; }
    }
}
