namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    /// <summary>
    /// Class to map the responses from the LB API given the requests made at the module
    /// </summary>
    public class PixScheduleCancelResponse : LetsBankApiBaseResponse
    {
        /// <summary>
        /// Id of the schedule cancel request.
        /// </summary>
        public string requestId { get; set; }
    }
}
