using Ardalis.SmartEnum;
using System;

namespace RalsaZo.Models.Partners.Bradesco
{
    /// <summary>
    /// Bradesco account settings for one customer.
    /// </summary>
    public class Account
    {
        /// <summary>
        /// Represents a Pix key to be used when the Payment Type is PIX.
        /// </summary>
        public string PixKey { get; set; }

        /// <summary>
        /// JSON sent back by the validation site and also sent to the partner.
        /// </summary>
        public string CustomerJson { get; set; }

        /// <summary>
        /// Type of payment customer chose
        /// </summary>
        public int PaymentTypeID { get; set; }

        /// <summary>
        /// Whether this Bradesco setup is in use.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Access token kept with the account. It should be treated as a secret.
        /// </summary>
        public string Token { get; set; }
    }
}
