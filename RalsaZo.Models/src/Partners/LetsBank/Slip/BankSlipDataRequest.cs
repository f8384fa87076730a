namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    /// <summary>
    /// Class to map the responses from the LB API given the requests made at the module
    /// </summary>
    public class BankSlipDataRequest
    {
        /// <summary>
        /// Any one of these three fields may be filled in for the lookup.
        /// </summary>
        public string barCode { get; set; }
        public string barCodeOrDigitableLine { get; set; }
        public string digitableLine { get; set; }
    }
}
