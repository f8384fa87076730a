namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Response for billet request
    /// </summary>
    public class BilletGetResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>27: Duplicate transaction</para>
        /// <para>28: Transaction type not supported</para>
        /// <para>74: Missing mandatory fields</para>
        /// <para>76: Missing mandatory fields</para>
        /// <para>77: Invalid mandatory fields</para>
        /// <para>99: Internal error</para>
        /// <para>109: Incoherent value entered</para>
        /// <para>115: Invalid value entered</para>
        /// <para>118: Destination UUID not found</para>
        /// <para>120: Merchant not active</para>
        /// <para>122: Origin UUID not found</para>
        /// </summary>
        public string responseCode { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }

        /// <summary>
        /// Billet data
        /// </summary>
        public Invoice invoice { get; set; }

        /// <summary>
        /// Creditor data
        /// </summary>
        public Assignor assignor { get; set; }

        /// <summary>
        /// Debitor data
        /// </summary>
        public Taken taken { get; set; }
    }
}
