namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    /// <summary>
    /// Class to map the responses from the LB API given the requests made at the module
    /// </summary>
    public class BeneficiaryRegisterRequest
    {
        /// <summary>
        /// Fine and interest share the DTO shape, with daysFor counting the days after due.
        /// </summary>
        public DTO fine { get; set; }
        public string integrationChannel { get; set; }
        public DTO interest { get; set; }
        public int paymentFloat { get; set; }
        public string walletType { get; set; }
    }
}
