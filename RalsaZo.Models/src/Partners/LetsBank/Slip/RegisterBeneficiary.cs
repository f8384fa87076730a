namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    /// <summary>
    /// Class to map the responses from the LB API given the requests made at the module
    /// </summary>
    public class RegisterBeneficiary
    {
        /// <summary>
        /// The agreementId returned here is needed by BankSlipRegisterRequest.
        /// </summary>
        public string agreementId { get; set; }
        public string hash { get; set; }
        public string status { get; set; }
    }
}
