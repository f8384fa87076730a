namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    /// <summary>
    /// Class to map the responses from the LB API given the requests made at the module
    /// </summary>
    public class BankSlipRegisterRequest
    {
        /// <summary>
        /// agreementId comes from RegisterBeneficiary, so the beneficiary must be registered before
        /// any slip is issued.
        /// </summary>
        public string agreementId { get; set; }
        public string walletType { get; set; }
        public string ourNumber { get; set; }
        public decimal amount { get; set; }
        /// <summary>
        /// Sent as a string, so the format expected by the bank is decided by the caller.
        /// </summary>
        public string expireAt { get; set; }
        public Payer payer { get; set; }
        public string notes { get; set; }
        public string documentType { get; set; }
        public string yourNumber { get; set; }
        public string bankSlipMarketingMessage { get; set; }
        public DTO fine { get; set; }
    }
}
