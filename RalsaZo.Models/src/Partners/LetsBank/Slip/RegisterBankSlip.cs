namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    /// <summary>
    /// Class to map the responses from the LB API given the requests made at the module
    /// </summary>
    public class RegisterBankSlip
    {
        /// <summary>
        /// Result of issuing a slip. The hash identifies it in later webhooks.
        /// </summary>
        public string barCode { get; set; }
        public string digitalLine { get; set; }
        public string expireAt { get; set; }
        public string hash { get; set; }
        public string status { get; set; }
        public string url { get; set; }
    }
}
