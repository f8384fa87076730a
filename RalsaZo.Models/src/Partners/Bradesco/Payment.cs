using Ardalis.SmartEnum;

namespace RalsaZo.Models.Partners.Bradesco
{
    /// <summary>
    /// Payment record tracked against the Bradesco partner. Status uses TransactionStatusEnum.
    /// </summary>
    public class Payment
    {
        /// <summary>
        /// This value is obtaint from the payment partner. It can be the PixKey or even the BilletIdentifier.
        /// </summary>
        public string ReferenceID { get; set; }

        /// <summary>
        /// Authorization identifier returned for the payment.
        /// </summary>
        public string AuthorizationID { get; set; }

        public TransactionStatusEnum Status { get; set; }
    }
}
