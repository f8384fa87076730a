using System;

namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    /// <summary>
    /// Every property has a public setter, so the values can be assigned on deserialization.
    /// </summary>
    public class PaidUtilityCompanySlip
    {
        public string accountAgency { get; set; }
        public string accountNumber { get; set; }
        public string agreementNumber { get; set; }
        public decimal amount { get; set; }
        public string barCode { get; set; }
        public string beneficiaryName { get; set; }
        public string payerName { get; set; }
        public DateTime paymentDate { get; set; }
        public string transactionId { get; set; }
    }
}
